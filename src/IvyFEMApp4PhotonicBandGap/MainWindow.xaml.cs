/*
 * Runs the main window of a photonic band-gap calculator. On load it checks the license key and
 * offers updates, and it ends the process if either check fails. It then fills the lattice and
 * wave-mode combo boxes and shows the parameters of the selected solver. The LatticeType field
 * decides which of two long-lived solver objects the text boxes read from and write to. Pressing
 * the calculate button recreates the chart and drawing windows, copies the GUI values into that
 * solver, and calls its Solve, which draws into those windows.
 */
using System;
using System.IO;
using System.Windows;

using System.Diagnostics;

using System.Numerics;

using IvyFEM;
using IvyFEM.Lapack;
using IvyFEM.Fields.InductionField;
using IvyFEM.MathExLib;
using IvyFEMApp4HWaveguide;

namespace IvyFEMApp4PhotonicBandGap
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        private const string LicenseKeyBaseFilename = "licensekey.txt";

        private const string CheckLicenseUrl =
            "http://app-vendor.example/ivyfemapp4photonicbandgap/check_license.php";

        private const string CheckAppUpdateUrl =
            "http://app-vendor.example/ivyfemapp4photonicbandgap/update.txt";

        // 描画
        public ChartWindow ChartWindow1 { get; set; } = null;
        /// <summary>
        /// Both windows are replaced on every CalcBtn_Click; PBGSolver.Solve writes into them
        /// through this window, so they must exist before Solve runs.
        /// </summary>
        public DrawWindow DrawWindow1 { get; set; } = null;

        /// <summary>
        /// The XAML title saved on load, so SetTitle appends the version to the base text and not
        /// to an already-versioned title.
        /// </summary>
        private string InitialTitle = "";   // 起動時のタイトルバーの文字列 

        /// <summary>
        /// Chooses which solver SetDataToGui and GetDataFromGui use; each solver keeps its own
        /// parameters, so switching lattice brings back that lattice's last values.
        /// </summary>
        private LatticeType LatticeType = LatticeType.SquareLattice;
        private SquareLatticePBGSolver SquareLatticeSolver = new SquareLatticePBGSolver();
        private TriangleLatticePBGSolver TriangleLatticeSolver = new TriangleLatticePBGSolver();

        public MainWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The license check comes before the update check, and Init runs only when both let the
        /// app continue.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // タイトルバーに名前とバージョンを入れる
            this.InitialTitle = this.Title;
            this.SetTitle();

            //------
            // 更新とライセンスキーのチェック

            // ライセンスキーが登録されているか確認
            bool isLicensed = this.CheckLicenseKey();
            // The key was not accepted by the web check, even after the dialog attempts, so the
            // process ends with code -1 before Init runs.
            if (!isLicensed)
            {
                System.Environment.Exit(-1);
            }

            // アップデートのチェック
            bool isUpdate = this.CheckUpdate();
            // True only when the user agreed to update and a browser was started, so the app exits
            // to let the download proceed.
            if (isUpdate)
            {
                System.Environment.Exit(-1);
            }

            this.Init();
        }

        /// <summary>
        /// Appends the file version from IvyFEMProtoApp.Utils to the title text saved in
        /// Window_Loaded.
        /// </summary>
        private void SetTitle()
        {
            // タイトルバーに名前とバージョンを入れる
            string version = IvyFEMProtoApp.Utils.GetFileVersion();
            Title = this.InitialTitle + " " + version;
        }

        /// <summary>
        /// ライセンスキーのチェック
        /// </summary>
        private bool CheckLicenseKey()
        {
            // ライセンスキー保存先フォルダがなければ作る
            string licenseKeyFileDir = IvyFEMProtoApp.Utils.GetLocalApplicationDataDirectioy();
            licenseKeyFileDir += "\\IvyFEMApp4PhotonicBandGap";
            if (!Directory.Exists(licenseKeyFileDir))
            {
                Directory.CreateDirectory(licenseKeyFileDir);
            }
            // The key file lives in a per-user subfolder of the local application data directory,
            // which is created above if missing.
            string licenseKeyFilename = licenseKeyFileDir + "\\" + LicenseKeyBaseFilename;

            // ライセンスキーの読み込み
            string licenseKey = "";
            bool isLicensed = false;

            string appFolder = IvyFEMProtoApp.Utils.GetApplicationDirectory();
            string oldLicenseFilename = appFolder + "\\" + LicenseKeyBaseFilename;

            // A key file beside the executable is moved: it is read, deleted, then written to the
            // per-user location, so later runs take the else branch.
            if (File.Exists(oldLicenseFilename))
            {
                // 古いアプリに保存されたライセンスキーの読み込み
                licenseKey = AppLicenseAndUpdate.LoadLicenseKeyFromFile(oldLicenseFilename);

                // 新しいライセンスキーの保存場所に保存
                File.Delete(oldLicenseFilename);
                AppLicenseAndUpdate.SaveLicenseKeyToFile(
                    licenseKeyFilename, licenseKey);
            }
            else
            {
                // 新しいライセンスキーの読み込み
                licenseKey = AppLicenseAndUpdate.LoadLicenseKeyFromFile(licenseKeyFilename);
            }

            // webサイトで使われているライセンスリストとのマッチング
            {
                // The key is checked against the web list once without UI; a match returns at once
                // and shows no dialog.
                string url = CheckLicenseUrl + IvyFEMProtoApp.Utils.MakeTimeParameterForUrl();
                isLicensed = AppLicenseAndUpdate.CheckLicenseKey2(
                    url, licenseKey);
            }

            if (isLicensed)
            {
                return true;
            }

            // ダイアログを表示する
            for (int i = 0; i < 2; ++i)
            {
                // The user gets at most two dialog attempts, each followed by a fresh web check;
                // after two failures the method returns false.
                LicenseKeyWindow window = new LicenseKeyWindow();
                window.Owner = this;

                // Centers the dialog over this window, e.g. Left 100, Width 800, dialog Width 400
                // gives 100 + 400 - 200 = 300.
                window.Left = this.Left + (this.Width * 0.5) - (window.Width * 0.5);
                window.Top = this.Top + (this.Height * 0.5) - (window.Height * 0.5);

                window.LicenseKeyToCheck = licenseKey;
                window.ShowDialog();    // モーダルで開く

                // The dialog edits LicenseKeyToCheck in place, so the value entered there becomes
                // the key checked next.
                licenseKey = window.LicenseKeyToCheck;

                // webサイトで使われているライセンスリストとのマッチング
                {
                    string url = CheckLicenseUrl + IvyFEMProtoApp.Utils.MakeTimeParameterForUrl();
                    isLicensed = AppLicenseAndUpdate.CheckLicenseKey2(
                        url, licenseKey);
                }

                // Only a key that passes the web check is written to the per-user file, so a
                // rejected entry never replaces the stored key.
                if (isLicensed)
                {
                    // ライセンスキーを保存する
                    AppLicenseAndUpdate.SaveLicenseKeyToFile(licenseKeyFilename, licenseKey);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true only when an update exists, the user answers Yes, and the download address
        /// is an absolute http or https URI that was opened; any other outcome lets the app
        /// continue.
        /// </summary>
        private bool CheckUpdate()
        {
            bool needExit = false;

            string url = CheckAppUpdateUrl + IvyFEMProtoApp.Utils.MakeTimeParameterForUrl();
            bool needUpdate = AppLicenseAndUpdate.CheckAppUpdate(
                url, out string latestVersion, out string downloadUrl);
            if (needUpdate)
            {
                // アップデートがある
                MessageBoxResult result = MessageBox.Show("アップデートがあります。更新しますか？", "",
                    MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    // ブラウザを開く
                    if (Uri.TryCreate(downloadUrl, UriKind.Absolute, out Uri downloadUri) &&
                        (downloadUri.Scheme == Uri.UriSchemeHttp || downloadUri.Scheme == Uri.UriSchemeHttps))
                    {
                        // Passing the URI to Process.Start opens it with the system's default
                        // handler for web addresses.
                        System.Diagnostics.Process.Start(downloadUri.AbsoluteUri);

                        needExit = true;
                    }
                }
            }

            return needExit;
        }

        /// <summary>
        /// Each ComboBoxItem pairs display text with an enum Value, which GetDataFromGui and the
        /// selection handler cast back.
        /// </summary>
        private void Init()
        {
            // 格子モードItems
            ComboBoxItem[] latticeTypeComboBoxItem = new ComboBoxItem[]
            {
                new ComboBoxItem{ Text="正方格子", Value=LatticeType.SquareLattice },
                new ComboBoxItem{ Text="三角形格子", Value=LatticeType.TriangleLattice },
            };

            LatticeTypeComboBox.Items.Clear();
            foreach (ComboBoxItem item in latticeTypeComboBoxItem)
            {
                LatticeTypeComboBox.Items.Add(item);
            }
            // The first entries are the defaults: square lattice and TMz.
            LatticeTypeComboBox.SelectedItem = latticeTypeComboBoxItem[0];

            // 波動モードItems
            ComboBoxItem[] WaveModeTypeComboBoxItem = new ComboBoxItem[]
            {
                new ComboBoxItem{ Text="TMz", Value=WaveModeType.TMz },
                new ComboBoxItem{ Text="TEz", Value=WaveModeType.TEz },
            };

            WaveModeTypeComboBox.Items.Clear();
            foreach (ComboBoxItem item in WaveModeTypeComboBoxItem)
            {
                WaveModeTypeComboBox.Items.Add(item);
            }
            WaveModeTypeComboBox.SelectedItem = WaveModeTypeComboBoxItem[0];

            // Overwrites the default wave-mode selection with the stored value of the current
            // solver.
            this.SetDataToGui();
        }

        /// <summary>
        /// Copies the active solver's parameters into the controls; the square and triangle
        /// branches are the same apart from the solver type.
        /// </summary>
        private void SetDataToGui()
        {
            if (this.LatticeType == LatticeType.SquareLattice)
            {
                SquareLatticePBGSolver solver = this.SquareLatticeSolver;

                ComboBoxItem foundItem = null;
                // Looks for the combo item that matches the solver flag: TMz matches IsTMMode
                // false and TEz matches true, the same mapping GetDataFromGui uses.
                foreach (object itemObj in WaveModeTypeComboBox.Items)
                {
                    ComboBoxItem item = itemObj as ComboBoxItem;
                    object valueObj = item.Value;
                    WaveModeType mode = (WaveModeType)valueObj;

                    if (mode == WaveModeType.TMz)
                    {
                        if (solver.IsTMMode == false)
                        {
                            foundItem = item;
                            break;
                        }
                    }
                    else
                    {
                        if (solver.IsTMMode)
                        {
                            foundItem = item;
                            break;
                        }
                    }
                }
                // Stays null, clearing the selection, if no item matched.
                WaveModeTypeComboBox.SelectedItem = foundItem;

                // Formatted with the current culture, which GetDataFromGui's double.Parse also
                // uses, so the values round-trip.
                this.BoardEpsTextBox.Text = string.Format("{0}", solver.BoardEps);
                this.RodEpsTextBox.Text = string.Format("{0}", solver.RodEps);
                this.RodRadiusRatioTextBox.Text = string.Format("{0}", solver.RodRadiusRatio);
            }
            else if(this.LatticeType == LatticeType.TriangleLattice)
            {
                TriangleLatticePBGSolver solver = this.TriangleLatticeSolver;

                ComboBoxItem foundItem = null;
                foreach (object itemObj in WaveModeTypeComboBox.Items)
                {
                    ComboBoxItem item = itemObj as ComboBoxItem;
                    object valueObj = item.Value;
                    WaveModeType mode = (WaveModeType)valueObj;

                    if (mode == WaveModeType.TMz)
                    {
                        if (solver.IsTMMode == false)
                        {
                            foundItem = item;
                            break;
                        }
                    }
                    else
                    {
                        if (solver.IsTMMode)
                        {
                            foundItem = item;
                            break;
                        }
                    }
                }
                WaveModeTypeComboBox.SelectedItem = foundItem;

                this.BoardEpsTextBox.Text = string.Format("{0}", solver.BoardEps);
                this.RodEpsTextBox.Text = string.Format("{0}", solver.RodEps);
                this.RodRadiusRatioTextBox.Text = string.Format("{0}", solver.RodRadiusRatio);
            }
            else
            {
                Debug.Assert(false);
            }
        }

        /// <summary>
        /// Reads the lattice type first because it decides which solver gets the parsed values; the
        /// wave mode and the three numbers go to that solver only.
        /// </summary>
        private void GetDataFromGui()
        {
            ComboBoxItem item = LatticeTypeComboBox.SelectedItem as ComboBoxItem;
            object value = item.Value;
            LatticeType latticeTyp = (LatticeType)value;
            this.LatticeType = latticeTyp;

            bool isTMMode = false;
            {
                ComboBoxItem waveModeTypeItem = WaveModeTypeComboBox.SelectedItem as ComboBoxItem;
                object waveModeTypeValueObj = waveModeTypeItem.Value;
                WaveModeType waveModeType = (WaveModeType)waveModeTypeValueObj;
                // TMz sets IsTMMode to false and TEz sets it to true; PBGSolver reads false as p =
                // 1, q = ε.
                if (waveModeType == WaveModeType.TMz)
                {
                    isTMMode = false;
                }
                else if (waveModeType == WaveModeType.TEz)
                {
                    isTMMode = true;
                }
                else
                {
                    Debug.Assert(false);
                }
            }

            // double.Parse throws on empty or non-numeric text; CalcBtn_Click catches this and
            // shows the message, and no solver field changes because the parsing happens before
            // any assignment.
            double boardEps = double.Parse(this.BoardEpsTextBox.Text);
            double rodEps = double.Parse(this.RodEpsTextBox.Text);
            double rodRadiusRatio = double.Parse(this.RodRadiusRatioTextBox.Text);

            if (this.LatticeType == LatticeType.SquareLattice)
            {
                SquareLatticePBGSolver solver = this.SquareLatticeSolver;
                solver.IsTMMode = isTMMode;
                solver.BoardEps = boardEps;
                solver.RodEps = rodEps;
                solver.RodRadiusRatio = rodRadiusRatio;
            }
            else if (this.LatticeType == LatticeType.TriangleLattice)
            {
                TriangleLatticePBGSolver solver = this.TriangleLatticeSolver;
                solver.IsTMMode = isTMMode;
                solver.BoardEps = boardEps;
                solver.RodEps = rodEps;
                solver.RodRadiusRatio = rodRadiusRatio;
            }
            else
            {
                Debug.Assert(false);
            }
        }

        /// <summary>
        /// Only switches LatticeType and reloads the controls from the newly chosen solver; text
        /// not yet saved by GetDataFromGui is replaced, not stored in the old solver.
        /// </summary>
        private void LatticeTypeComboBox_SelectionChanged(object sender,
            System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ComboBoxItem item = LatticeTypeComboBox.SelectedItem as ComboBoxItem;
            object value = item.Value;
            LatticeType latticeTyp = (LatticeType)value;
            this.LatticeType = latticeTyp;

            this.SetDataToGui();
        }

        private void Window_Activated(object sender, EventArgs e)
        {
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Old result windows are closed and new ones opened before the input is parsed, so the
        /// solver always draws into freshly created windows.
        /// </summary>
        private void CalcBtn_Click(object sender, RoutedEventArgs e)
        {
            // 描画ウィンドウ
            if (this.ChartWindow1 != null)
            {
                this.ChartWindow1.Close();
            }
            if (this.DrawWindow1 != null)
            {
                this.DrawWindow1.Close();
            }
            this.ChartWindow1 = new ChartWindow();
            this.ChartWindow1.Owner = this;
            // The chart sits to the right of the main window, and the drawing window below it.
            this.ChartWindow1.Left = this.Left + this.Width;
            this.ChartWindow1.Top = this.Top;
            this.ChartWindow1.Show();

            this.DrawWindow1 = new DrawWindow();
            this.DrawWindow1.Owner = this;
            this.DrawWindow1.Left = this.Left + this.Width;
            this.DrawWindow1.Top = this.ChartWindow1.Top + this.ChartWindow1.Height;
            this.DrawWindow1.Show();

            // A parse error stops the calculation before Solve, leaving the solver with its
            // previous values.
            try
            {
                this.GetDataFromGui();
            }
            catch (Exception ex)
            {
                // 数値でない入力
                MessageBox.Show(ex.Message);
                return;
            }

            // Solve runs on the UI thread, so the window stays unresponsive until the bands are
            // computed and drawn.
            if (LatticeType == LatticeType.SquareLattice)
            {
                SquareLatticePBGSolver solver = this.SquareLatticeSolver;
                solver.Solve(this);
            }
            else if (LatticeType == LatticeType.TriangleLattice)
            {
                TriangleLatticePBGSolver solver = this.TriangleLatticeSolver;
                solver.Solve(this);
            }
            else
            {
                Debug.Assert(false);
            }
        }
    }
}
