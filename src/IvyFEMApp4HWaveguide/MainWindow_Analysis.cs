/*
 * Drives the analysis tab. It handles the solver settings, runs the frequency sweep, stores each
 * frequency's result next to the saved .ivy file and replays stored results for display. CalcBtn
 * starts a run through a one-second DispatcherTimer, and the run then loops over
 * Solver.CalcFreqCount frequencies on the UI thread; clearing IsCalclating makes the loop stop
 * before the next frequency. Each finished frequency raises Solver.CalcOneFreqDone, whose handler
 * writes a dat file, and DatLoadFromFile later reads those files back through SetCalculatedData.
 * Result files are read or written only when IvyFileName names an existing file, so an unsaved
 * design can be computed but its results are neither stored nor browsable. The layout method
 * splits the window between the GL view and three plots, or shows one of them alone.
 */
namespace IvyFEMApp4HWaveguide
{
  using IvyFEM;
  using IvyFEMProtoApp;
  using OpenTK;
  using OpenTK.Graphics;
  using OpenTK.Graphics.OpenGL;
  using OxyPlot.Wpf;
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Numerics;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Forms;
  using System.Windows.Input;
  using System.Windows.Threading;

  /// <summary>
  /// 解析タブの処理
  /// </summary>
  public partial class MainWindow : Window
  {
    /// <summary>
    /// Set when the solver settings change in CalcSettingsBtn_Click; ShowIsDirtyMessageBox checks
    /// it alongside CadDesign.IsDirty, and a successful save clears it.
    /// </summary>
    private bool IsDirty = false;                   // 解析情報を保存するスペースがアルからtrueにする
    /// <summary>
    /// True from CalcBtn_Click until DoCalc ends; clearing it is how a running sweep is stopped.
    /// </summary>
    private bool IsCalclating = false;              // 計算中はtrue
    /// <summary>
    /// True while DatLoadFromFile replays stored results, which keeps the frequency navigation
    /// buttons disabled meanwhile.
    /// </summary>
    private bool IsLoadingCalculatedData = false;   // 計算結果を読み込んでいるときはtrue
    internal CalcDraw2D CalcDraw = null;                // 解析用描画オブジェクト
    private Solver Solver = new Solver();           // 解析オブジェクト
    private string InitialTitle = "";               // 初期画面タイトル
    /// <summary>
    /// null means the split layout; otherwise it holds CalcGLControl or one of the three PlotViews,
    /// which DoAnalysisTabItemResizeControls then shows alone.
    /// </summary>
    private object MaximizedControl = null;         // 最大表示しているコントロール

    #region 解析タブ

    private void AnalysisTabItem_Initialized(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Runs on AnalysisTabItem_Loaded. It creates CalcDraw (until then the paint and resize
    /// handlers skip drawing), hooks the per-frequency result handler, and sets the default sweep:
    /// a mesh length ratio of 0.05 and normalized frequencies 1.0 to 2.0 in steps of 0.02.
    /// </summary>
    private void InitAnalysisTab()
    {
      // 解析
      this.CalcDraw = new CalcDraw2D(this.CalcGLControl, this.CanvasWidth, this.CanvasHeight);
      this.CalcGLControl.MakeCurrent();     // OpenGLの設定
      this.CalcDraw.SetupRegionSize(0.0, 0.0, 1.4);
      this.CalcDraw.PanelResize();
      this.CalcGLControl.Invalidate();
      this.CalcGLControl.Update();

      this.Solver.CalcOneFreqDone += Solver_CalcOneFreqDone;

      // 既定の解析の設定
      this.Solver.MeshLenRatio = 0.05;
      this.Solver.SetNormalizedFreqRange(1.0, 2.0, 0.02);

      this.DoAnalysisTabItemResizeControls();
      this.SetAnalysisTabEnableControls();
    }

    /// <summary>
    /// 解析タブ内のコントロールのEnable状態を設定する
    /// </summary>
    private void SetAnalysisTabEnableControls()
    {
      // Prev/next are enabled only when no sweep or replay is running, the .ivy file exists, and
      // the dat file for frequency index 0 exists; the checks stop at the first one that fails.
      bool enable = true;
      if (this.IsCalclating)
      {
        enable = false;
      }

      if (enable)
      {
        if (this.IsLoadingCalculatedData)
        {
          enable = false;
        }
      }

      if (enable)
      {
        if (!File.Exists(IvyFileName))
        {
          enable = false;
        }
      }

      if (enable)
      {
        // The dat name is built in two steps: index -1 gives the base name that DatSaveToFile and
        // DatLoadFromFile also receive, and index 0 applied to that base gives the first
        // frequency's file, the same lookup that SetCalculatedData does.
        string tmpFilename = IvyFile.GetDatFileName(IvyFileName, -1);
        string dataFilenmae = IvyFile.GetDatFileName(tmpFilename, 0);
        if (!File.Exists(dataFilenmae))
        {
          enable = false;
        }
      }

      this.prevFreqBtn.IsEnabled = enable;
      this.nextFreqBtn.IsEnabled = enable;
    }

    /// <summary>
    /// 解析タブのコントロールのリサイズに合わせて、コントロールのサイズ・位置を調整する
    /// </summary>
    private void DoAnalysisTabItemResizeControls()
    {
      // 解析欄のWindowsについてGLControlのWidthを設定できないので、WindowsのGLControlのサイズを直接修正する
      // これはWindowのレイアウトイベント(Window_SizeChanged)で行っていた
      double height = this.Height;
      double menuHeight = this.MainMenu.Height;
      double tabHeaderHeight = 30.0;
      // The layout works from the outer window height minus the menu and 30 for the tab header,
      // then subtracts the toolbar; e.g. height 800, menu 20 and toolbar 30 give a client height
      // of 750 and a rest of 720.
      double clientHeight = height - menuHeight - tabHeaderHeight;
      double toolBarHeight = this.AnalysisToolBar.Height;
      double restHeight = clientHeight - toolBarHeight;
      PlotView[] plotViews = { this.SMatrixPlot, this.BetaPlot, this.DistriPlot };

      // With the GL view maximized, the plots are hidden and the GL host fills the whole area
      // below the toolbar.
      if (this.MaximizedControl == this.CalcGLControl)
      {
        this.CalcFormsHost.Visibility = System.Windows.Visibility.Visible;
        this.PlotScrollViewer.Visibility = System.Windows.Visibility.Hidden;

        this.CalcFormsHost.Margin = new Thickness(0.0, toolBarHeight, 0.0, 0.0);
        this.CalcFormsHost.Height = restHeight;
      }
      else if (this.MaximizedControl == this.SMatrixPlot ||
          this.MaximizedControl == this.BetaPlot ||
          this.MaximizedControl == this.DistriPlot)
      {
        this.CalcFormsHost.Visibility = System.Windows.Visibility.Hidden;
        this.PlotScrollViewer.Visibility = System.Windows.Visibility.Visible;

        this.PlotScrollViewer.Margin = new Thickness(0.0, toolBarHeight, 0.0, 0.0);

        // A maximized plot keeps a 5:3 aspect from the available height; e.g. a rest of 720 gives
        // 690 high by 1150 wide. The other two plots are hidden and every margin is reset.
        double plotViewHeight = restHeight - 30.0;    // 30はスクロールバー
        double plotViewWidth = plotViewHeight * 5.0 / 3.0;
        PlotView plotView = (PlotView)this.MaximizedControl;
        plotView.Width = plotViewWidth;
        plotView.Height = plotViewHeight;

        foreach (PlotView curPlotView in plotViews)
        {
          System.Windows.Visibility visibility = curPlotView == plotView ? Visibility.Visible : Visibility.Hidden;
          curPlotView.Visibility = visibility;
          curPlotView.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
        }
      }
      else
      {
        this.CalcFormsHost.Visibility = System.Windows.Visibility.Visible;
        this.PlotScrollViewer.Visibility = System.Windows.Visibility.Visible;

        // Split layout: the GL host takes the upper half, and the scroll viewer below it stacks
        // the three plots, each offset by i times its height. With a rest of 720 the host is 360
        // and the plots are 330 × 550 at offsets 0, 330 and 660.
        double height2 = restHeight * 0.5;
        this.CalcFormsHost.Margin = new Thickness(0.0, toolBarHeight, 0.0, 0.0);
        this.CalcFormsHost.Height = height2;

        this.PlotScrollViewer.Margin = new Thickness(0.0, height2 + toolBarHeight, 0.0, 0.0);

        double plotViewHeight = height2 - 30.0;       // 30はスクロールバー
        double plotViewWidth = plotViewHeight * 5.0 / 3.0;
        for (int i = 0; i < plotViews.Length; i++)
        {
          PlotView plotView = plotViews[i];
          plotView.Width = plotViewWidth;
          plotView.Height = plotViewHeight;
          plotView.Visibility = System.Windows.Visibility.Visible;
          plotView.Margin = new Thickness(0.0, i * plotViewHeight, 0.0, 0.0);
        }
      }
    }

    /// <summary>
    /// 解析タブページが初期化されたときの処理
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void AnalysisTabItem_Loaded(object sender, RoutedEventArgs e)
    {
      this.InitAnalysisTab();
    }

    /// <summary>
    /// 解析タブページが選ばれたときの処理
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void AnalysisTabItem_GotFocus(object sender, RoutedEventArgs e)
    {
      // The analysis context is made current again before repainting, because the design tab's GL
      // control may hold it after a tab switch.
      this.CalcGLControl.MakeCurrent();     // OpenGLの設定
      this.CalcGLControl.Invalidate();
      this.CalcGLControl.Update();
    }

    /// <summary>
    /// 解析描画のGLControlのLoadイベントの発生時の処理
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void CalcGLControl_Load(object sender, EventArgs e)
    {
      // Depth testing and the black clear color are per-context GL state, so they are set on this
      // control's own context.
      this.CalcGLControl.MakeCurrent();     // OpenGLの設定(DirectXのBeginScene相当)
      GL.Enable(EnableCap.DepthTest);
      GL.ClearColor(Color4.Black);
    }

    /// <summary>
    /// 解析描画のGLControlのPaintイベントの発生時の処理
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void CalcGLControl_Paint(object sender, PaintEventArgs e)
    {
      // Paints can arrive before InitAnalysisTab creates CalcDraw; until then nothing is drawn.
      if (this.CalcDraw != null)
      {
        this.CalcGLControl.MakeCurrent();
        this.CalcDraw.PanelPaint();
      }
    }

    /// <summary>
    /// 解析描画のGLControlのResazeイベントの発生時の処理
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void CalcGLControl_Resize(object sender, EventArgs e)
    {
      if (this.CalcDraw != null)
      {
        this.CalcGLControl.MakeCurrent();     // OpenGLの設定
        this.CalcDraw.PanelResize();
      }
    }

    /// <summary>
    /// 解析設定ボタンがクリックされたときの処理
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void CalcSettingsBtn_Click(object sender, RoutedEventArgs e)
    {
      // 解析の設定ウインドウを開く
      double meshLenRatio = this.Solver.MeshLenRatio;
      // The current settings prefill the dialog, and the values are read back from the window
      // after ShowDialog whichever way it was closed.
      WaveguideAndModeType type = this.Solver.WaveguideAndModeType;
      double ePlaneWidth = this.Solver.WaveguideWidthForEPlane;
      double sFreq = this.Solver.StartNormalizedFreq;
      double eFreq = this.Solver.EndNormalizedFreq;
      double fDelta = this.Solver.FreqDelta;
      CalcSettingsWindow window = new CalcSettingsWindow();
      window.Owner = this;
      window.Init(meshLenRatio, type, ePlaneWidth, sFreq, eFreq, fDelta);
      window.ShowDialog();
      meshLenRatio = window.MeshLenRatio;
      type = window.WaveguideAndModeType;
      ePlaneWidth = window.WaveguideWidthForEPlane;
      sFreq = window.SFreq;
      eFreq = window.EFreq;
      fDelta = window.FreqDelta;
      // Exact equality on all six values, doubles included, decides whether anything changed. Any
      // difference applies the new settings, deletes the stored dat files that were computed with
      // the old ones, and marks the analysis dirty.
      if (meshLenRatio == this.Solver.MeshLenRatio && type == this.Solver.WaveguideAndModeType &&
          ePlaneWidth == this.Solver.WaveguideWidthForEPlane && sFreq == this.Solver.StartNormalizedFreq &&
          eFreq == this.Solver.EndNormalizedFreq && fDelta == this.Solver.FreqDelta)
      {
        // 変更なし: 計算結果は残す
        return;
      }
      this.Solver.MeshLenRatio = meshLenRatio;
      this.Solver.WaveguideAndModeType = type;
      this.Solver.WaveguideWidthForEPlane = ePlaneWidth;
      this.Solver.SetNormalizedFreqRange(sFreq, eFreq, fDelta);

      this.DatFileClear();

      if (!this.IsDirty)
      {
        this.IsDirty = true;
      }
    }

    /// <summary>
    /// メッシュ表示ボタンがクリックされたとき
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void MeshBtn_Click(object sender, RoutedEventArgs e)
    {
      // IvyFEMのオブジェクト作成
      // ここでは、メッシュの表示内容を更新する必要性だけがあるが、
      // 面倒なのでIvyFEMのオブジェクトも更新する
      this.Solver.Setup(this.CadDesign, this.CalcDraw);

      if (this.Solver.World == null ||
          this.Solver.World.Mesh == null)
      {
        return;
      }

      MeshWindow window = new MeshWindow();
      window.Owner = this;
      window.Init(this.Solver.World.Mesh, this.CanvasWidth, this.CanvasHeight);
      window.ShowDialog();
    }

    private void CalcBtn_Click(object sender, RoutedEventArgs e)
    {
      // The same button starts and stops a sweep. During a sweep it only clears IsCalclating, and
      // DoCalc sees this before the next frequency and restores the button itself.
      if (this.IsCalclating)
      {
        // 計算中に計算実行ボタンが押されたら中断する
        this.IsCalclating = false;
      }
      else
      {
        // 計算中に計算実行ボタンを押して中止にできるために
        // 非同期計算している
        this.IsCalclating = true;
        this.CalcBtn.Content = "計算中止";
        this.SetAnalysisTabEnableControls();

        // The sweep begins from a one-shot timer tick rather than directly, so this click handler
        // returns before the calculation starts.
        DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.Normal);
        timer.Interval = new TimeSpan(0, 0, 1);
        timer.Tick += CalcTimer_Tick;
        timer.Start();
      }
    }

    private void CalcTimer_Tick(object sender, EventArgs e)
    {
      DispatcherTimer timer = sender as DispatcherTimer;
      // Stopped immediately so the timer fires only once; DoCalc then runs synchronously on the UI
      // thread.
      timer.Stop();
      this.DoCalc();
    }

    /// <summary>
    /// 計算を実行する
    /// </summary>
    private void DoCalc()
    {
      // セーブされている場合に限り、保存する
      if (File.Exists(IvyFileName))
      {
        // Saving first makes the .ivy file match the design before the dat, msh and nod files are
        // written next to it; an unsaved design is computed without writing any files.
        this.DoSave();
      }

      // 解析
      this.Solver.Setup(this.CadDesign, this.CalcDraw);
      this.Solver.SetupPlots(this.SMatrixPlot, this.BetaPlot, this.DistriPlot);
      this.Solver.SetupDrawerArray(this.CalcDraw, this.CalcGLControl);

      // mshファイルとnodファイルは初回の計算前だけ保存する
      this.MshObjSaveToFile();
      this.NodSaveToFile();

      // 以前の計算結果を削除
      this.DatFileClear();

      // 設定した計算周波数分計算する
      int calcFreqCount = this.Solver.CalcFreqCount;
      // The count is read once before the loop. IsCalclating is checked before every frequency, so
      // a stop lets the current frequency finish and skips the rest.
      for (int freqLoop = 0; freqLoop < calcFreqCount; freqLoop++)
      {
        if (!this.IsCalclating)
        {
          // 中止ボタンが押された
          break;
        }

        this.Solver.Calc(this.CalcDraw, this.CalcGLControl, this.SMatrixPlot, this.BetaPlot, this.DistriPlot);
      }

      // Reached both after a full sweep and after a stop; resetting the flag and the caption here
      // re-evaluates frequency navigation against whatever dat files were written.
      this.IsCalclating = false;
      this.CalcBtn.Content = "計算実行";
      this.SetAnalysisTabEnableControls();
    }

    /// <summary>
    /// Persists one frequency's result (Ez, the S matrix, and the beta and Ez eigenvector lists)
    /// under the base dat name and e.FreqIndex. Nothing is written for an unsaved design, so its
    /// results cannot be browsed later.
    /// </summary>
    private void Solver_CalcOneFreqDone(object sender, Solver.CalcOneFreqDoneEventArgs e)
    {
      Solver solver = sender as Solver;
      int curFreqLoop = e.FreqIndex;
      Complex[] Ez = e.Ez;
      Complex[][] S = e.S;
      IList<Complex[]> betass = e.Betass;
      IList<Complex[][]> EzEVecss = e.EzEVecss;

      if (File.Exists(IvyFileName))
      {
        string filename = IvyFile.GetDatFileName(IvyFileName, -1);
        IvyFile.DatSaveToFile(filename, solver, curFreqLoop, Ez, S, betass, EzEVecss);
      }
    }

    /// <summary>
    /// Needs a saved .ivy file to derive the name from and a built World with a mesh; otherwise it
    /// returns without writing.
    /// </summary>
    private void MshObjSaveToFile()
    {
      if (!File.Exists(IvyFileName))
      {
        return;
      }

      if (this.Solver.World == null ||
          this.Solver.World.Mesh == null)
      {
        return;
      }

      string filename = IvyFile.GetMshObjFileName(IvyFileName);
      IvyFile.MeshObjSaveToFile(filename, this.Solver.World.Mesh);
    }

    /// <summary>
    /// Same rule as MshObjSaveToFile, but only World must exist.
    /// </summary>
    private void NodSaveToFile()
    {
      if (!File.Exists(IvyFileName))
      {
        return;
      }

      if (this.Solver.World == null)
      {
        return;
      }

      string filename = IvyFile.GetNodFileName(IvyFileName);
      IvyFile.NodSaveToFile(filename, this.Solver.World);
    }

    /// <summary>
    /// 以前計算したdatファイルを削除する
    /// </summary>
    private void DatFileClear()
    {
      // Without a saved file there is nothing to delete. After clearing, the navigation buttons
      // are re-evaluated, since they depend on frequency 0's dat file.
      if (!File.Exists(IvyFileName))
      {
        return;
      }

      string tmpFilename = IvyFile.GetDatFileName(IvyFileName, -1);

      IvyFile.DatFileClear(tmpFilename);

      this.SetAnalysisTabEnableControls();
    }

    /// <summary>
    /// datファイルを読み込む
    /// </summary>
    private void DatLoadFromFile()
    {
      if (!File.Exists(IvyFileName))
      {
        // With no saved file, only the button states are refreshed.
        this.SetAnalysisTabEnableControls();
        return;
      }
      // The loading flag disables navigation for the whole replay and is cleared at the end.
      this.IsLoadingCalculatedData = true;
      this.SetAnalysisTabEnableControls();

      // The analysis context is made current before Setup and drawer setup, and the selected tab's
      // context is restored at the end.
      this.CalcGLControl.MakeCurrent();

      int calcFreqCount = this.Solver.CalcFreqCount;

      // IvyFEMのオブジェクト作成
      this.Solver.Setup(this.CadDesign, this.CalcDraw);
      this.Solver.SetupPlots(this.SMatrixPlot, this.BetaPlot, this.DistriPlot);
      this.Solver.SetupDrawerArray(this.CalcDraw, this.CalcGLControl);

      // Each index up to CalcFreqCount is fed in with isFirst true, and frequency 0 is then set
      // again with isFirst false. Indices whose dat file is missing are skipped inside
      // SetCalculatedData, so a stopped sweep replays only what was written.
      for (int i = 0; i < calcFreqCount; i++)
      {
        this.SetCalculatedData(i, true);
      }

      // 最後の画面の表示
      this.SetCalculatedData(0, false);

      this.IsLoadingCalculatedData = false;
      this.SetAnalysisTabEnableControls();

      this.ActiveGlControlMakeCurrent();
    }

    /// <summary>
    /// 周波数番号の計算結果を設定する
    /// </summary>
    /// <param name="freqIndex">周波数番号</param>
    /// <param name="isFirst">最初のみを設定する場合にtrue。
    /// 保存しているデータ全部を設定する場合はfalse。</param>
    private void SetCalculatedData(int freqIndex, bool isFirst)
    {
      // The file for freqIndex is found with the same two-step lookup as in
      // SetAnalysisTabEnableControls. A missing file is a normal case (not yet computed, or
      // cleared), and the method returns without changing the display.
      string filename = IvyFile.GetDatFileName(IvyFileName, -1);
      string datFilename = IvyFile.GetDatFileName(filename, freqIndex);
      if (!File.Exists(datFilename))
      {
        // 計算する前は計算済みのものがないのでエラーでないので抜ける
        return;
      }
      Complex[] Ez;
      Complex[][] S;
      IList<Complex[]> betass;
      IList<Complex[][]> EzEVecss;
      // DatLoadFromFile takes the base name and the index, not the per-frequency name computed
      // above.
      IvyFile.DatLoadFromFile(filename, freqIndex, this.Solver, out Ez, out S, out betass, out EzEVecss);
      this.Solver.SetCalculatedData(isFirst, this.CalcDraw, this.CalcGLControl, this.SMatrixPlot, this.BetaPlot, this.DistriPlot,
        freqIndex, Ez, S, betass, EzEVecss);
      // Lets pending UI work run after each frequency is set, so the plots and GL view refresh
      // during a long replay.
      WPFUtils.DoEvents();
    }

    /// <summary>
    /// 前の周波数の解析を表示
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void PrevFreqBtn_Click(object sender, RoutedEventArgs e)
    {
      if (!File.Exists(IvyFileName))
      {
        // セーブしなければ使えない
        return;
      }

      int calcFreqCount = this.Solver.CalcFreqCount;
      int curFreqIndex = this.Solver.CurFreqIndex;
      // Wraps around: from index 0 it goes to CalcFreqCount − 1, e.g. 0 → 49 with 50 frequencies.
      curFreqIndex--;
      if (curFreqIndex < 0)
      {
        curFreqIndex = calcFreqCount - 1;
      }

      this.SetCalculatedData(curFreqIndex, false);
    }

    /// <summary>
    /// 次の周波数の解析を表示
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void NextFreqBtn_Click(object sender, RoutedEventArgs e)
    {
      if (!File.Exists(IvyFileName))
      {
        // セーブしなければ使えない
        return;
      }

      int calcFreqCount = this.Solver.CalcFreqCount;
      int curFreqIndex = this.Solver.CurFreqIndex;
      // Wraps to 0 past the last index, e.g. 49 → 0 with 50 frequencies.
      curFreqIndex++;
      if (curFreqIndex >= calcFreqCount)
      {
        curFreqIndex = 0;
      }
      this.SetCalculatedData(curFreqIndex, false);
    }

    private void SetMaximizedControl(object control)
    {
      // The layout is recomputed immediately; null restores the split view.
      this.MaximizedControl = control;
      this.DoAnalysisTabItemResizeControls();
    }

    /// <summary>
    /// 表示のボタンがクリックされたときの処理
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void CalcShowBtn_Click(object sender, RoutedEventArgs e)
    {
      // 資料と表示にはメニュー表示を行う
      this.CalcShowBtn.ContextMenu.IsOpen = true;
    }

    /// <summary>
    /// 全て表示メニューが押された時の処理
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void CalcAllShowMenuItem_Click(object sender, RoutedEventArgs e)
    {
      this.SetMaximizedControl(null);
    }

    /// <summary>
    /// 結果表示メニューが押された時の処理
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void CalcDistributionShowMenuItem_Click(object sender, RoutedEventArgs e)
    {
      this.SetMaximizedControl(this.CalcGLControl);
    }

    /// <summary>
    /// S行列表示メニューが押された時の処理
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void CalcSMatrixShowMenuItem_Click(object sender, RoutedEventArgs e)
    {
      this.SetMaximizedControl(this.SMatrixPlot);
    }

    /// <summary>
    /// 伝播定数表示メニューが押された時の処理
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void CalcModeBetaShowMenuItem_Click(object sender, RoutedEventArgs e)
    {
      this.SetMaximizedControl(this.BetaPlot);
    }

    /// <summary>
    /// モード分布表示メニューが押された時の処理
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void CalcModeDistriShowBtn_Click(object sender, RoutedEventArgs e)
    {
      this.SetMaximizedControl(this.DistriPlot);
    }

    /// <summary>
    /// S行列の対数表示メニューが押されたときの処理
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void SMatrixLogShowBtn_Click(object sender, RoutedEventArgs e)
    {
      // Toggling log display replays every stored result through DatLoadFromFile, so the toggle is
      // refused while a sweep is running.
      if (this.IsCalclating)
      {
        // 計算中は変更できません
        System.Windows.MessageBox.Show("計算中は変更できません");
        return;
      }

      bool isSMatrixLogShow = this.Solver.IsSMatrixLogShow;
      isSMatrixLogShow = !isSMatrixLogShow;
      this.Solver.IsSMatrixLogShow = isSMatrixLogShow;
      this.SMatrixLogShowBtn.IsChecked = isSMatrixLogShow;
      this.DatLoadFromFile();      // 計算し直すのではなく、計算し終わった結果から次の計算をしないやつ
    }

    /// <summary>
    /// 電界と磁界の分布の種類を設定する
    /// </summary>
    /// <param name="distributionType">電界と磁界の分布の種類</param>
    private void ChangeDistributionType(DistributionType distributionType)
    {
      // The field quantity and drawers are switched at once. Outside a sweep the current frequency
      // is reloaded from its dat file to redraw it; during a sweep no reload is done.
      this.Solver.SetupFieldValue(distributionType);
      this.Solver.SetupDrawerArray(this.CalcDraw, this.CalcGLControl);

      if (!this.IsCalclating)
      {
        this.SetCalculatedData(this.Solver.CurFreqIndex, false);
      }
    }

    /// <summary>
    /// 電磁界分布表示ボタンがクリックされたときの処理
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void CalcDistributionBtn_Click(object sender, RoutedEventArgs e)
    {
      // The menu headers are rebuilt on each click from the solver's titles, e.g. a title "Ez"
      // gives "|Ez|(_E)" and "Re(Ez)(_R)"; the underscore marks the WPF access key.
      string ezTitle = this.Solver.GetEzTitle();
      string hxTitle = this.Solver.GetHxTitle();
      string hyTitle = this.Solver.GetHyTitle();
      this.CalcDistributionAbsMenuItem.Header = "|" + ezTitle + "|(_E)";
      this.CalcDistributionRealMenuItem.Header = "Re(" + ezTitle + ")(_R)";
      this.CalcDistributionDerivativeMenuItem.Header = hxTitle + "," + hyTitle + "(_H)";

      this.CalcDistributionBtn.ContextMenu.IsOpen = true;
    }

    /// <summary>
    /// |Ez|とその各成分/|Hz|メニューをクリックした時の処理
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void CalcAbsDistributionMenuItem_Click(object sender, RoutedEventArgs e)
    {
      DistributionType type = DistributionType.ZAbs;
      this.ChangeDistributionType(type);
    }

    /// <summary>
    /// Ezとその各成分/Hzメニューをクリックした時の処理
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void CalcRealDistributionMenuItem_Click(object sender, RoutedEventArgs e)
    {
      DistributionType type = DistributionType.ZReal;
      this.ChangeDistributionType(type);
    }

    /// <summary>
    /// Zの微分表示メニューをクリックした時の処理
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void CalcDerivativeDistributionMenuItem_Click(object sender, RoutedEventArgs e)
    {
      DistributionType type = DistributionType.ZDerivative;
      this.ChangeDistributionType(type);
    }

    /// <summary>
    /// GlControlのダブルクリック時の処理
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void CalcGlControl_DoubleClick(object sender, EventArgs e)
    {
      // Double-click toggles: from the split view it maximizes this control, and from any
      // maximized state it returns to the split view.
      this.SetMaximizedControl(this.MaximizedControl == null ? this.CalcGLControl : null);
    }

    /// <summary>
    /// PlotView→SMatrixのダブルクリック時のイベント
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void SMatrixPlot_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // Same toggle as the GL view, for the S matrix plot.
      this.SetMaximizedControl(this.MaximizedControl == null ? this.SMatrixPlot : null);
    }

    /// <summary>
    /// PlotView→BetaPlotのダブルクリック時のイベント
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void BetaPlot_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      this.SetMaximizedControl(this.MaximizedControl == null ? this.BetaPlot : null);
    }

    /// <summary>
    /// PlotView→FieldPlotのダブルクリック時のイベント
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベント引数</param>
    private void DistriPlot_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      this.SetMaximizedControl(this.MaximizedControl == null ? this.DistriPlot : null);
    }

    #endregion

  }
}
