/*
 * Hosts the main window's startup checks and file commands. On load it sets the title, then
 * verifies a license key: any key file found beside the executable is first moved into a per-user
 * folder, and the user is prompted up to two more times for a key. It then looks for an update,
 * and it exits the process with -1 if the license check fails or the user accepts an update. New,
 * Open, Save and Save As share ShowIsDirtyMessageBox to guard unsaved work, which checks both the
 * design's IsDirty and the window's own IsDirty. IvyFileName is the shared state: empty means
 * untitled, and it drives the title, Save's fallback to Save As, and where the analysis side reads
 * and writes result files.
 */
namespace IvyFEMApp4HWaveguide
{
  using IvyFEM;
  using IvyFEMProtoApp;
  using System;
  using System.Diagnostics;
  using System.IO;
  using System.Numerics;
  using System.Windows;
  using System.Windows.Input;
  using System.Windows.Threading;
  using OpenTK;
  using OpenTK.Graphics;
  using OpenTK.Graphics.OpenGL;

  /// <summary>
  /// MainWindow.xaml の相互作用ロジック
  /// </summary>
  public partial class MainWindow : Window
  {
    /// <summary>
    /// Empty string means the design has never been saved; SetTitle shows it as untitled and DoSave
    /// routes to DoSaveAs.
    /// </summary>
    private string IvyFileName = "";            // 編集中のファイル名
    /// <summary>
    /// Passed to the design and analysis drawers when they are created, and replaced by
    /// CanvasSizeBtn_Click.
    /// </summary>
    private double CanvasWidth = 100.0;          // 作成画面幅(mm)
    private double CanvasHeight = 100.0;         // 作成画面高さ(mm)

    /// <summary>
    /// Stays null until InitDesignTab runs when the design tab loads; the GL paint and resize
    /// handlers test for null before using it.
    /// </summary>
    internal CadDesign2D CadDesign = null;              // 設計

    private const string LicenseKeyBaseFilename = "licensekey.txt";
    private const string CheckLicenseUrl = "http://apps.example/ivyfemapp4hwaveguide/check_license.php";

    private const string CheckAppUpdateUrl = "http://apps.example/ivyfemapp4hwaveguide/update.txt";

    public MainWindow()
    {
      InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // The XAML-defined title is captured before the first SetTitle, because SetTitle overwrites
      // Title and rebuilds it from InitialTitle on every call.
      this.InitialTitle = this.Title;
      this.SetTitle();

      // A failed license check ends the process with exit code -1 before the update check runs.
      bool result = this.CheckLicenseKey();
      if (!result)
      {
        // 終了する
        System.Environment.Exit(-1);
      }

      // CheckUpdate returns true only when an update exists, the user chose Yes and its link was
      // handed to the system, after which the app exits.
      bool needUpdate = this.CheckUpdate();
      if (needUpdate)
      {
        // 終了する
        System.Environment.Exit(-1);
      }
    }

    /// <summary>
    /// Returns true once a key passes CheckLicenseKey2. The key file lives in an
    /// IvyFEMApp4HWaveguide folder under the local application data directory, and that folder is
    /// created here if it is absent.
    /// </summary>
    private bool CheckLicenseKey()
    {
      // ライセンスキー
      string dir = IvyFEMProtoApp.Utils.GetLocalApplicationDataDirectioy();
      dir += "\\IvyFEMApp4HWaveguide";
      if (!Directory.Exists(dir))
      {
        Directory.CreateDirectory(dir);
      }
      string licenseFilename = dir + "\\" + LicenseKeyBaseFilename;

      {
        string curLicenseKey = "";
        bool result = false;

        // アプリケーションのディレクトリにデータがあったら移動する
        string curDir = IvyFEMProtoApp.Utils.GetApplicationDirectory();
        string curFilename = curDir + "\\" + LicenseKeyBaseFilename;
        // A key file next to the executable takes precedence: it is read, deleted and rewritten
        // into the per-user folder before any check, so the move happens even if that key then
        // fails.
        if (File.Exists(curFilename))
        {
          curLicenseKey = AppLicenseAndUpdate.LoadLicenseKeyFromFile(curFilename);

          // 削除
          File.Delete(curFilename);

          // 移動先へ保存
          AppLicenseAndUpdate.SaveLicenseKeyToFile(licenseFilename, curLicenseKey);
        }
        else
        {
          // With nothing to migrate, the key comes from the per-user file; what a missing file
          // yields is up to LoadLicenseKeyFromFile.
          curLicenseKey = AppLicenseAndUpdate.LoadLicenseKeyFromFile(licenseFilename);
        }

        string url = MainWindow.CheckLicenseUrl + IvyFEMProtoApp.Utils.MakeTimeParameterForUrl();

        result = AppLicenseAndUpdate.CheckLicenseKey2(url, curLicenseKey);
        if (result)
        {
          return true;
        }

        // Two further attempts through LicenseKeyWindow, each prefilled with the last key tried;
        // closing the dialog without editing just rechecks the same key. Only a key that passes is
        // saved, and after two failures result stays false.
        for (int count = 0; count < 2; count++)
        {
          LicenseKeyWindow licenseKeyWindow = new LicenseKeyWindow();
          licenseKeyWindow.Owner = this;
          // Centers the dialog on the main window, e.g. Left 100, Width 800 and a dialog width of
          // 400 give 100 + 400 − 200 = 300.
          licenseKeyWindow.Left = this.Left + this.Width * 0.5 - licenseKeyWindow.Width * 0.5;
          licenseKeyWindow.Top = this.Top + this.Height * 0.5 - licenseKeyWindow.Height * 0.5;
          licenseKeyWindow.LicenseKeyToCheck = curLicenseKey;
          licenseKeyWindow.ShowDialog();

          // ライセンスキー取得
          curLicenseKey = licenseKeyWindow.LicenseKeyToCheck;

          string url2 = MainWindow.CheckLicenseUrl + IvyFEMProtoApp.Utils.MakeTimeParameterForUrl();
          result = AppLicenseAndUpdate.CheckLicenseKey2(url2, curLicenseKey);
          if (result)
          {
            // 保存する
            AppLicenseAndUpdate.SaveLicenseKeyToFile(licenseFilename, curLicenseKey);

            break;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// result becomes true only when an update is reported, the user answers Yes, and curUrl parses
    /// as an absolute http or https URI; any other scheme or a malformed link is ignored and
    /// startup continues.
    /// </summary>
    private bool CheckUpdate()
    {
      bool result = false;

      // アップデートがないかチェックする
      string url = MainWindow.CheckAppUpdateUrl + IvyFEMProtoApp.Utils.MakeTimeParameterForUrl();

      string curVersion, curUrl;
      bool needUpdate = AppLicenseAndUpdate.CheckAppUpdate(url, out curVersion, out curUrl);
      if (needUpdate)
      {
        var rslt = System.Windows.MessageBox.Show("アップデートがあります。更新しますか？", "", MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (rslt == MessageBoxResult.Yes &&
            Uri.TryCreate(curUrl, UriKind.Absolute, out Uri curUri) &&
            (curUri.Scheme == Uri.UriSchemeHttp || curUri.Scheme == Uri.UriSchemeHttps))
        {
          // Opens the link with the system's default handler; the caller then terminates the app.
          System.Diagnostics.Process.Start(curUri.AbsoluteUri);
          result = true;
        }
      }

      return result;
    }

    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // A true result means the user declined to discard changes, so the close is cancelled.
      bool result = this.ShowIsDirtyMessageBox();
      if (result)
      {
        e.Cancel = true;
      }
    }

    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
      ModifierKeys modifierKeys = Keyboard.Modifiers;

      // Matches only when Control is the sole modifier, so combinations such as Ctrl+Shift+S fall
      // through unhandled.
      if (modifierKeys == ModifierKeys.Control && e.Key == Key.O)
      {
        this.DoOpen();
        e.Handled = true;
      }
      if (modifierKeys == ModifierKeys.Control && e.Key == Key.S)
      {
        this.DoSave();
        e.Handled = true;
      }
    }

    private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      // The analysis tab's layout is computed from the window height, so it is redone on every
      // size change.
      this.DoAnalysisTabItemResizeControls();
    }

    /// <summary>
    /// 画面のタイトルを設定する
    /// </summary>
    private void SetTitle()
    {
      string filename = IvyFileName;
      if (filename == "")
      {
        filename = "(無題)";
      }
      else
      {
        filename = Path.GetFileNameWithoutExtension(filename);
      }
      string ver = IvyFEMProtoApp.Utils.GetFileVersion();
      this.Title = filename + " - " + this.InitialTitle + " " + ver;
    }

    /// <summary>
    /// 変更された場合メッセージボックスを表示する
    /// </summary>
    /// <returns>キャンセルの場合は、trueを返す</returns>
    private bool ShowIsDirtyMessageBox()
    {
      bool cancel = false;

      // The user is asked only if the CAD design or the window-level IsDirty flag is set;
      // answering Yes leaves cancel false, so the caller goes on and discards.
      if (this.CadDesign.IsDirty ||
          this.IsDirty)
      {
        // 変更されています。破棄しますか？
        MessageBoxResult mrslt = MessageBox.Show("変更されています。破棄しますか？", "", MessageBoxButton.YesNo);
        if (mrslt == MessageBoxResult.Yes)
        {
        }
        else
        {
          cancel = true;
          return cancel;
        }
      }
      return cancel;
    }

    private void NewBtn_Click(object sender, RoutedEventArgs e)
    {
      this.DoNew();
    }

    private void OpenBtn_Click(object sender, RoutedEventArgs e)
    {
      this.DoOpen();
    }

    private void SaveBtn_Click(object sender, RoutedEventArgs e)
    {
      this.DoSave();
    }

    private void SaveAsBtn_Click(object sender, RoutedEventArgs e)
    {
      this.DoSaveAs();
    }

    /// <summary>
    /// Whichever GL context was made current last receives GL calls. This restores the context for
    /// the selected tab and resizes and repaints its control; any other selected tab trips the
    /// debug assertion.
    /// </summary>
    private void ActiveGlControlMakeCurrent()
    {
      if (this.TabControl.SelectedItem == this.DesignTabItem)
      {
        this.GLControl.MakeCurrent();
        this.CadDesign.CadPanelResize();
        this.GLControl.Invalidate();
        this.GLControl.Update();
      }
      else if (this.TabControl.SelectedItem == this.AnalysisTabItem)
      {
        this.CalcGLControl.MakeCurrent();
        this.CalcDraw.PanelResize();
        this.CalcGLControl.Invalidate();
        this.CalcGLControl.Update();
      }
      else
      {
        Debug.Assert(false);
      }
    }

    /// <summary>
    /// Newコマンドを実行する
    /// </summary>
    private void DoNew()
    {
      bool cancel = this.ShowIsDirtyMessageBox();
      if (cancel)
      {
        return;
      }

      this.IsDirty = false;

      // 初期化
      this.CadDesign.Init();
      // Materials, the vacuum selection and the undo reset follow the same sequence as
      // InitDesignTab, so a new design starts from the same state as at startup.
      InitMaterials(this.CadDesign.Materials);
      this.CadDesign.SelectedMaterialIndex = MaterialInfo.VacuumMaterialIndex;       // 「真空」を選択状態に
      this.CadDesign.InitUndoRedo();
      SetupDesignTabEnableControls();

      // 図形描画
      this.GLControl.MakeCurrent();     // OpenGLの設定
      // Drawing goes to the design control first, then the selected tab's context is made current
      // again, because the analysis tab may be the one showing.
      this.CadDesign.RefreshDrawerAry();
      this.GLControl.Invalidate();
      this.GLControl.Update();

      // 現在アクティブなGlControlをMakeCurrentの状態にする
      this.ActiveGlControlMakeCurrent();

      // Back to untitled, so the next Save goes through Save As.
      this.IvyFileName = "";
      this.SetTitle();
    }

    /// <summary>
    /// Openコマンドを実行
    /// </summary>
    private void DoOpen()
    {
      bool cancel = this.ShowIsDirtyMessageBox();
      if (cancel)
      {
        return;
      }

      Microsoft.Win32.OpenFileDialog fdlg = new Microsoft.Win32.OpenFileDialog();
      fdlg.Title = "ファイルを開く";
      fdlg.Filter = "設定ファイル(*.ivy)|*.ivy";
      if (fdlg.ShowDialog() != true)
      {
        // キャンセルされた
        return;
      }

      // 読み込む
      string filename = fdlg.FileName;
      // The file is loaded into a fresh design and solver that reuse the current background size,
      // so a failed load leaves the open design untouched; on success both are copied into the
      // live objects.
      CadDesign2D design = new CadDesign2D(this.GLControl, this.CadDesign.BackgroundWidth, this.CadDesign.BackgroundHeight);
      Solver sol = new Solver();
      bool rslt = IvyFile.LoadFromFile(filename, design, sol);
      if (!rslt)
      {
        // 開けなかった
        MessageBox.Show("開けませんでした");
      }
      else
      {
        this.IsDirty = false;

        // 初期化
        this.CadDesign.Init();
        this.CadDesign.Copy(design);
        this.Solver.Copy(sol);
        this.IvyFileName = filename;
        this.SetTitle();

        // 図形描画
        this.GLControl.MakeCurrent();     // OpenGLの設定
        this.CadDesign.InitUndoRedo();     // 前の設計に戻れないよう、Undoの記録は開いた設計から
        this.CadDesign.RefreshDrawerAry();
        this.GLControl.Invalidate();
        this.GLControl.Update();

        // 現在アクティブなGlControlをMakeCurrentの状態にする
        this.ActiveGlControlMakeCurrent();

        // Stored results for the newly opened file are replayed only after the design and solver
        // have been replaced, because DatLoadFromFile rebuilds from both.
        this.DatLoadFromFile();
      }
    }

    /// <summary>
    /// Saveコマンドを実行
    /// </summary>
    private void DoSave()
    {
      // Untitled designs fall back to Save As, which asks for a name.
      if (this.IvyFileName == "")
      {
        this.DoSaveAs();
        return;
      }

      string filename = IvyFileName;
      // Both dirty flags are cleared only when SaveToFile succeeds; on failure they stay set, so
      // closing still warns.
      bool rslt = IvyFile.SaveToFile(filename, this.CadDesign, this.Solver);
      if (!rslt)
      {
        // 保存できなかった
        MessageBox.Show("保存できませんでした");
        return;
      }
      else
      {
        // 変更なし
        this.CadDesign.IsDirty = false;
        this.IsDirty = false;
      }
    }

    /// <summary>
    /// SaveAsコマンドを実行
    /// </summary>
    private void DoSaveAs()
    {
      string sfilename = "";
      string sinitdir = "";
      // The dialog opens in the current file's folder with its name prefilled; for an untitled
      // design both stay empty.
      if (IvyFileName != "")
      {
        sfilename = System.IO.Path.GetFileName(IvyFileName);
        sinitdir = System.IO.Path.GetDirectoryName(IvyFileName);
      }

      Microsoft.Win32.SaveFileDialog fdlg = new Microsoft.Win32.SaveFileDialog();
      fdlg.Title = "ファイルを保存";
      fdlg.Filter = "設定ファイル(*.ivy)|*.ivy";
      fdlg.FileName = sfilename;
      fdlg.InitialDirectory = sinitdir;
      if (fdlg.ShowDialog() != true)
      {
        // キャンセルされた
        return;
      }

      {
        string filename = fdlg.FileName;
        // The new name becomes IvyFileName only after a successful write, so a failed Save As
        // keeps the old name and title.
        bool rslt = IvyFile.SaveToFile(filename, this.CadDesign, this.Solver);
        if (!rslt)
        {
          // 保存できなかった
          MessageBox.Show("保存できませんでした");
          return;
        }
        else
        {
          this.IvyFileName = filename;
          this.SetTitle();

          // 変更なし
          this.CadDesign.IsDirty = false;
          this.IsDirty = false;

          // 保存しました
          MessageBox.Show("保存しました");
        }
      }
    }

  }
}
