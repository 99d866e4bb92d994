/*
 * Wires the design tab. It builds the CadDesign2D editor over GLControl, forwards WinForms mouse
 * and keyboard events to it, and keeps the mode buttons, undo/redo buttons and canvas menus in
 * step with its state. Edits reported through CadDesign.Change or the property windows delete the
 * stored analysis results via DatFileClear, so old results are not shown against a changed design.
 * Every mode switch goes through ModeBtn_Click, and undo and redo reuse it with the current mode.
 * Canvas size and pan/zoom are offered only in the None mode, and canvas changes reach both the
 * design and analysis drawers, each with its own GL context made current first.
 */
namespace IvyFEMApp4HWaveguide
{
  using IvyFEM;
  using IvyFEMProtoApp;
  using OpenTK;
  using OpenTK.Graphics;
  using OpenTK.Graphics.OpenGL;
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Numerics;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Media;
  using System.Windows.Threading;

  /// <summary>
  /// 設計タブの処理
  /// </summary>
  public partial class MainWindow : Window
  {
    #region 設計タブ

    private void DesignTabItem_Initialized(object sender, EventArgs e)
    {

    }

    private void InitDesignTab()
    {
      // 設計ツールの初期化
      this.CadDesign = new CadDesign2D(this.GLControl, this.CanvasWidth, this.CanvasHeight);
      // Change and ShowProperty are how the editor reaches this window: Change refreshes buttons
      // and clears results, and ShowProperty opens a property dialog.
      this.CadDesign.Change += CadDesign_Change;
      this.CadDesign.ShowProperty += CadDesign_ShowProperty;
      this.CadDesign.CadMode = CadDesign2DBase.CadModeType.None;
      InitMaterials(this.CadDesign.Materials);
      this.CadDesign.SelectedMaterialIndex = MaterialInfo.VacuumMaterialIndex;       // 「真空」を選択状態に
      this.CadDesign.InitUndoRedo();
      this.SetupDesignTabEnableControls();

      // OpenGLの設定
      this.GLControl.MakeCurrent();
      // The same region setup (0, 0, 1.4) is used for the analysis view, so both views frame the
      // canvas alike.
      this.CadDesign.SetupRegionSize(0.0, 0.0, 1.4);
      this.CadDesign.CadPanelResize();
      this.GLControl.Invalidate();
      this.GLControl.Update();
    }

    /// <summary>
    /// 材質を初期化する
    /// </summary>
    /// <param name="materials">材質</param>
    private void InitMaterials(IList<MaterialInfo> materials)
    {
      //  0:金属
      materials.Add(new MaterialInfo(1.0, 1.0, "導体", System.Drawing.Color.Black));

      //  1:空気
      materials.Add(new MaterialInfo(1.0, 1.0, "真空", System.Drawing.Color.Gray));

      //  2〜6:誘電体
      MaterialInfo.MetalMaterialIndex = 0;
      // These static indices are global rather than per list: they match the positions of the
      // conductor and vacuum only when materials was empty before the call.
      MaterialInfo.VacuumMaterialIndex = 1;
      // Five dielectric entries at indices 2 to 6, created with the same 1.0, 1.0 values as the
      // others and differing only in name and color.
      for (int i = 0; i < 5; i++)
      {
        // RGB is (127, 255 − 16i, 127), so i = 0 gives (127, 255, 127) and i = 4 gives (127, 191,
        // 127).
        System.Drawing.Color color = System.Drawing.Color.FromArgb(127, 255 - i * 16, 127);
        materials.Add(new MaterialInfo(1.0, 1.0, "誘電体" + i.ToString(), color));
      }
    }

    private void SetupDesignTabEnableControls()
    {
      // Undo/redo availability comes from the editor; canvas size and pan/zoom are enabled only in
      // the None mode, matching the guards in their click handlers.
      this.UndoBtn.IsEnabled = this.CadDesign.CanUndo();
      this.RedoBtn.IsEnabled = this.CadDesign.CanRedo();

      bool isDesign = (this.CadDesign.CadMode == CadDesign2D.CadModeType.None);
      this.CanvasSizeMenuItem.IsEnabled = isDesign;
      this.PanZoomMenuItem.IsEnabled = isDesign;
    }

    private void DesignTabItem_Loaded(object sender, RoutedEventArgs e)
    {
      this.InitDesignTab();
      // Applies the initial mode set in InitDesignTab, so the button highlight matches from the
      // start.
      this.ModeBtn_Click(this.CadDesign.CadMode);
    }

    private void DesignTabItem_GotFocus(object sender, RoutedEventArgs e)
    {
      // Restores this tab's GL context before repainting, because the analysis view may have made
      // its own context current.
      this.GLControl.MakeCurrent();     // OpenGLの設定
      this.GLControl.Invalidate();
      this.GLControl.Update();
    }

    private void GLControl_Load(object sender, EventArgs e)
    {
      this.GLControl.MakeCurrent();     // OpenGLの設定(DirectXのBeginScene相当)
      GL.Enable(EnableCap.DepthTest);
      GL.ClearColor(Color4.Black);
    }

    private void GLControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
    {
      // CadDesign is null until the tab's Loaded event runs InitDesignTab, so earlier paints and
      // resizes are skipped.
      if (this.CadDesign != null)
      {
        this.GLControl.MakeCurrent();     // OpenGLの設定
        this.CadDesign.CadPanelPaint();
      }
    }

    private void GLControl_Resize(object sender, EventArgs e)
    {
      if (this.CadDesign != null)
      {
        this.GLControl.MakeCurrent();     // OpenGLの設定
        this.CadDesign.CadPanelResize();
      }
    }

    private void GLControl_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      this.CadDesign.CadPanelMouseClick(e);
    }

    private void GLControl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      this.CadDesign.CadPanelMouseDown(e);
    }

    private void GLControl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // The status bar shows the cursor in design coordinates with six decimals before the event
      // is passed on to the editor.
      System.Drawing.Point pt = e.Location;
      Vector2d v = this.CadDesign.ScreenPointToCoord(pt);
      this.CoordStatusLabel.Content = string.Format("({0:F6}, {1:F6})", v.X, v.Y);

      this.CadDesign.CadPanelMouseMove(e);
    }

    private void GLControl_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      this.CadDesign.CadPanelMouseUp(e);
    }

    private void GLControl_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      this.CadDesign.CadPanelMouseWheel(e);
    }

    private void GLControl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      // Ctrl+Z and Ctrl+Y are tried here first. The key reaches the editor only when neither undo
      // nor redo acted, so Ctrl+Z with nothing to undo passes through.
      if (e.Control && e.KeyCode == System.Windows.Forms.Keys.Z)
      {
        bool handled = this.DoUndo();
        if (handled)
        {
          e.Handled = true;
        }
      }
      if (e.Control && e.KeyCode == System.Windows.Forms.Keys.Y)
      {
        bool handled = this.DoRedo();
        if (handled)
        {
          e.Handled = true;
        }
      }
      if (e.Handled) { return; }

      CadDesign.CadPanelKeyDown(e);
    }

    private void GLControl_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
      CadDesign.CadPanelKeyPress(e);
    }

    private void GLControl_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      CadDesign.CadPanelKeyUp(e);
    }

    private void CadDesign_Change(object sender, CadDesign2D.ChangeEventArgs e)
    {
      // Any design change also deletes stored results, keeping the analysis tab from browsing
      // results computed for a different geometry.
      this.SetupDesignTabEnableControls();
      this.DatFileClear();
    }

    private void CadDesign_ShowProperty(object sender, CadDesign2D.ShowPropertyEventArgs e)
    {
      IvyFEM.CadElementType elemType = e.CadElemType;
      uint id = e.CadId;

      // Opens the modal property dialog for the clicked element type: vertex and edge dialogs get
      // Cad2D, and the loop dialog gets the whole CadDesign. Other element types are ignored.
      if (elemType == IvyFEM.CadElementType.Vertex)
      {
        VertexPropertyWindow propWindow = new VertexPropertyWindow();
        propWindow.Owner = this;
        propWindow.PropertyChange += VertexPropertyWindow_PropertyChange;
        propWindow.Init(CadDesign.Cad2D, id);
        propWindow.ShowDialog();
      }
      else if (elemType == IvyFEM.CadElementType.Edge)
      {
        EdgePropertyWindow propWindow = new EdgePropertyWindow();
        propWindow.Owner = this;
        propWindow.PropertyChange += EdgePropertyWindow_PropertyChange;
        propWindow.Init(CadDesign.Cad2D, id);
        propWindow.ShowDialog();
      }
      else if (elemType == IvyFEM.CadElementType.Loop)
      {
        LoopPropertyWindow propWindow = new LoopPropertyWindow();
        propWindow.Owner = this;
        propWindow.PropertyChange += LoopPropertyWindow_PropertyChange;
        propWindow.Init(CadDesign, id);
        propWindow.ShowDialog();
      }
    }

    private void PropertyWindow_Change()
    {
      // Shared by all three property dialogs. It marks the design dirty, invokes the editor's CAD
      // operation, redraws, and clears stored results, as CadDesign_Change does for edits made in
      // the editor.
      Debug.WriteLine("Property Changed!");
      CadDesign.IsDirty = true;
      CadDesign.InvokeCadOperation();
      CadDesign.RefreshDrawerAry();
      GLControl.Invalidate();
      GLControl.Update();
      WPFUtils.DoEvents();
      this.DatFileClear();
    }

    private void VertexPropertyWindow_PropertyChange(object sender)
    {
      this.PropertyWindow_Change();
    }

    private void EdgePropertyWindow_PropertyChange(object sender)
    {
      this.PropertyWindow_Change();
    }

    private void LoopPropertyWindow_PropertyChange(object sender)
    {
      this.PropertyWindow_Change();
    }

    /// <summary>
    /// モードを変更する
    /// </summary>
    private void ModeBtn_Click(CadDesign2D.CadModeType cadMode)
    {
      // 選択中のモードのボタンを水色の背景色にする
      Button[] btns = new Button[]{
                this.NoneBtn,
                this.PolygonBtn,
                this.CircleBtn,
                this.MoveBtn,
                this.ArcBtn,
                this.FillBtn,
                this.PortBtn,
                this.IncidentPortBtn,
                this.PortNumberingBtn,
                this.EraseBtn,
            };

      // btns and modeTypes are parallel arrays: entry i of one belongs to entry i of the other, so
      // a new mode needs both at the same index. A mode missing from the list leaves every button
      // unhighlighted.
      CadDesign2D.CadModeType[] modeTypes = new CadDesign2D.CadModeType[]{
                CadDesign2D.CadModeType.None,
                CadDesign2D.CadModeType.Polygon,
                CadDesign2D.CadModeType.Circle,
                CadDesign2D.CadModeType.Move,
                CadDesign2D.CadModeType.Arc,
                CadDesign2D.CadModeType.FillMaterial,
                CadDesign2D.CadModeType.Port,
                CadDesign2D.CadModeType.IncidentPort,
                CadDesign2D.CadModeType.PortNumbering,
                CadDesign2D.CadModeType.Erase
            };

      // The mode is set before the enable states are recomputed, because
      // SetupDesignTabEnableControls reads CadMode.
      this.CadDesign.CadMode = cadMode;

      for (int i = 0; i < modeTypes.Length; i++)
      {
        CadDesign2D.CadModeType modeType = modeTypes[i];
        Button btn = btns[i];
        if (modeType == cadMode)
        {
          btn.Background = Brushes.LightBlue;
        }
        else
        {
          btn.Background = null;
        }
      }

      this.SetupDesignTabEnableControls();
    }

    /// <summary>
    /// 何もクリックしていない状態（カメラ移動、シーン回転、図形選択）
    /// ボタンがクリックされたとき
    /// </summary>
    /// <param name="sender">イベント発生元のオブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void NoneBtn_Click(object sender, RoutedEventArgs e)
    {
      this.ModeBtn_Click(CadDesign2D.CadModeType.None);
    }

    /// <summary>
    /// 矩形をつくる状態ボタンがクリックされたとき
    /// </summary>
    /// <param name="sender">イベント発生元のオブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void PolygonBtn_Click(object sender, RoutedEventArgs e)
    {
      this.ModeBtn_Click(CadDesign2D.CadModeType.Polygon);
    }

    /// <summary>
    /// 円をつくる状態ボタンがクリックされたとき
    /// </summary>
    /// <param name="sender">イベント発生元のオブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void CircleBtn_Click(object sender, RoutedEventArgs e)
    {
      this.ModeBtn_Click(CadDesign2D.CadModeType.Circle);
    }

    /// <summary>
    /// 図形を移動する状態ボタンがクリックされたとき
    /// </summary>
    /// <param name="sender">イベント発生元のオブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void MoveBtn_Click(object sender, RoutedEventArgs e)
    {
      this.ModeBtn_Click(CadDesign2D.CadModeType.Move);
    }

    /// <summary>
    /// 円弧をつくる状態ボタンがクリックされたとき
    /// </summary>
    /// <param name="sender">イベント発生元のオブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void ArcBtn_Click(object sender, RoutedEventArgs e)
    {
      this.ModeBtn_Click(CadDesign2D.CadModeType.Arc);
    }

    /// <summary>
    /// 穴を塗りつぶす状態ボタンがクリックされたとき
    /// </summary>
    /// <param name="sender">イベント発生元のオブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void FillBtn_Click(object sender, RoutedEventArgs e)
    {
      // Fill mode is entered first, then the material window opens modally on CadDesign, and the
      // view is repainted after it closes.
      this.ModeBtn_Click(CadDesign2D.CadModeType.FillMaterial);

      // 材質ウインドウを開く
      MaterialWindow window = new MaterialWindow();
      window.Owner = this;
      window.Init(CadDesign);
      window.ShowDialog();

      GLControl.Invalidate();
      GLControl.Update();
      WPFUtils.DoEvents();
    }

    /// <summary>
    /// ポートを作る状態ボタンがクリックされたとき
    /// </summary>
    /// <param name="sender">イベント発生元のオブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void PortBtn_Click(object sender, RoutedEventArgs e)
    {
      this.ModeBtn_Click(CadDesign2D.CadModeType.Port);
    }

    /// <summary>
    /// ポート番号を作る状態ボタンがクリックされたとき
    /// </summary>
    /// <param name="sender">イベント発生元のオブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void PortNumberingBtn_Click(object sender, RoutedEventArgs e)
    {
      this.ModeBtn_Click(CadDesign2D.CadModeType.PortNumbering);
    }

    /// <summary>
    /// 入射ポートを作る状態ボタンがクリックされたとき
    /// </summary>
    /// <param name="sender">イベント発生元のオブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void IncidentPortBtn_Click(object sender, RoutedEventArgs e)
    {
      this.ModeBtn_Click(CadDesign2D.CadModeType.IncidentPort);
    }

    /// <summary>
    /// 図形を消す状態ボタンがクリックされたとき
    /// </summary>
    /// <param name="sender">イベント発生元のオブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void EraseBtn_Click(object sender, RoutedEventArgs e)
    {
      this.ModeBtn_Click(CadDesign2D.CadModeType.Erase);
    }

    /// <summary>
    /// 元に戻す（Undo）ボタンがクリックされたとき
    /// </summary>
    /// <param name="sender">イベント発生元のオブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void UndoBtn_Click(object sender, RoutedEventArgs e)
    {
      this.DoUndo();
    }

    /// <summary>
    /// やり直し（Redo）ボタンがクリックされたとき
    /// </summary>
    /// <param name="sender">イベント発生元のオブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void RedoBtn_Click(object sender, RoutedEventArgs e)
    {
      this.DoRedo();
    }

    /// <summary>
    /// Undoコマンドを実行する
    /// </summary>
    private bool DoUndo()
    {
      // Returns false when there is nothing to undo, which lets the key handler pass Ctrl+Z on to
      // the editor.
      if (!CadDesign.CanUndo())
      {
        return false;
      }

      CadDesign.Undo();

      this.ModeBtn_Click(CadDesign.CadMode); // ボタンの背景色を更新するため

      return true;
    }

    /// <summary>
    /// Redoコマンドを実行する
    /// </summary>
    private bool DoRedo()
    {
      // Returns false when there is nothing to redo, which lets Ctrl+Y reach the editor.
      if (!CadDesign.CanRedo())
      {
        return false;
      }

      CadDesign.Redo();

      this.ModeBtn_Click(CadDesign.CadMode); // ボタンの背景色を更新するため

      return true;
    }

    /// <summary>
    /// キャンバスサイズ設定ボタンがクリックされたとき
    /// </summary>
    /// <param name="sender">イベント発生元のオブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void CanvasSizeBtn_Click(object sender, RoutedEventArgs e)
    {
      // Ignored outside the None mode, mirroring the disabled menu item.
      if (this.CadDesign.CadMode != CadDesign2D.CadModeType.None)
      {
        return;
      }

      // キャンバスサイズ設定ウインドウを起動する
      CanvasSizeSettingsWindow window = new CanvasSizeSettingsWindow();
      window.Owner = this;
      window.Init(CanvasWidth, CanvasHeight);
      window.ShowDialog();
      // The dialog's values are taken whichever way it closed, and the design is marked dirty even
      // if they did not change.
      this.CanvasWidth = window.CanvasWidth;
      this.CanvasHeight = window.CanvasHeight;

      // Each drawer is updated with its own GL context current, and the design context is left
      // current at the end.
      this.GLControl.MakeCurrent();
      this.CadDesign.SetBackgroundSize(CanvasWidth, CanvasHeight);
      if (!this.CadDesign.IsDirty)
      {
        this.CadDesign.IsDirty = true;
      }

      this.CalcGLControl.MakeCurrent();
      this.CalcDraw.SetBackgroundSize(CanvasWidth, CanvasHeight);

      this.GLControl.MakeCurrent();
    }

    /// <summary>
    /// パンズームボタンがクリックされたときの処理
    /// </summary>
    /// <param name="sender">イベント発生元のオブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void PanZoomBtn_Click(object sender, RoutedEventArgs e)
    {
      if (this.CadDesign.CadMode != CadDesign2D.CadModeType.None)
      {
        return;
      }

      // Only the current scale prefills the dialog; pan and zoom are applied in the PropertyChange
      // handler.
      IvyFEM.Camera2D camera = this.CadDesign.Camera;

      // ズーム設定ウインドウを起動する
      PanZoomSettingsWindow propWindow = new PanZoomSettingsWindow();
      propWindow.PropertyChange += PanZoomSettingsWindow_PropertyChange;
      propWindow.Owner = this;
      propWindow.Init(camera.Scale);
      propWindow.ShowDialog();
    }

    private void PanZoomSettingsWindow_PropertyChange(object sender)
    {
      PanZoomSettingsWindow window = sender as PanZoomSettingsWindow;
      int x = window.PanX;
      int y = window.PanY;
      double scale = window.Scale;

      // The design context is made current first, then zoom is applied before pan, with PanX and
      // PanY passed as a point.
      GLControl.MakeCurrent();
      CadDesign.ApplyZoom(scale);
      CadDesign.ApplyPan(new System.Drawing.Point(x, y));
    }

    #endregion

  }
}
