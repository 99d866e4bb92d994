/*
 * Dialog that shows and collects calculation settings: the mesh length ratio, the waveguide and
 * mode type, the waveguide width for the E-plane, the start and end frequencies and the frequency
 * step. The caller passes the current values to Init, which fills the controls through Set. When
 * the window closes, Get parses the controls back into the properties, which the caller reads
 * afterwards. The setters are private, so the values change only through Init and Get.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using IvyFEMProtoApp;

namespace IvyFEMApp4HWaveguide {
	/// <summary>
	/// CalcSettingsWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class CalcSettingsWindow : Window {
		/// <summary>
		/// Pairs a display text with its enum value; the combo box shows the ToString result, which
		/// is the text.
		/// </summary>
		public class WaveguideTypeComboBoxItem {
			public override string ToString() {
				return Text;
			}

			public string Text { get; set; } = "";
			public WaveguideAndModeType WaveguideAndModeType { get; set; } = WaveguideAndModeType.HPlane2DTE;
		}

		public double MeshLenRatio { get; private set; } = 0;
		public WaveguideAndModeType WaveguideAndModeType { get; private set; } = WaveguideAndModeType.HPlane2DTE;
		public double WaveguideWidthForEPlane { get; private set; } = 0;
		public double SFreq { get; private set; } = 0;
		public double EFreq { get; private set; } = 0;
		public double FreqDelta { get; private set; } = 0;

		public CalcSettingsWindow() {
			InitializeComponent();
		}

		public void Init(double meshLenRatio, WaveguideAndModeType waveguideAndModeType, double waveguideWidthForEPlane, double sFreq, double eFreq, double freqDelta) {
			MeshLenRatio = meshLenRatio;
			WaveguideAndModeType = waveguideAndModeType;
			WaveguideWidthForEPlane = waveguideWidthForEPlane;
			SFreq = sFreq;
			EFreq = eFreq;
			FreqDelta = freqDelta;

			Set();
		}

		/// <summary>
		/// Items must exist before SelectWaveguideTypeCombobox runs, because it searches the
		/// current item list.
		/// </summary>
		private void Set() {
			SetupWaveguideTypeCombobox();

			meshLenTextBox.Text = String.Format("{0}", MeshLenRatio);
			SelectWaveguideTypeCombobox(WaveguideAndModeType);
			waveguideWidthForEPlaneTextBox.Text = String.Format("{0}", WaveguideWidthForEPlane);
			sFreqTextBox.Text = String.Format("{0}", SFreq);
			eFreqTextBox.Text = String.Format("{0}", EFreq);
			freqDeltaTextBox.Text = String.Format("{0}", FreqDelta);
		}

		/// <summary>
		/// Both arrays are walked by the same index, so the label at index n describes the type at
		/// index n and the two must keep the same length and order; clearing first means repeated
		/// calls do not duplicate items.
		/// </summary>
		private void SetupWaveguideTypeCombobox() {
			// ComboBox表示はToStringに拠る
			string[] ss = new string[] { "H面導波路(TEモード)", "E面導波路(TEモード)", "平行平板導波路(TMモード)" };
			WaveguideAndModeType[] types = new WaveguideAndModeType[] { WaveguideAndModeType.HPlane2DTE, WaveguideAndModeType.EPlane2DTE, WaveguideAndModeType.ParallelPlate2DTM };
			waveguideTypeComboBox.Items.Clear();
			for (int n = 0; n < ss.Length; n++) {
				WaveguideAndModeType type = types[n];
				string s = ss[n];

				var item = new WaveguideTypeComboBoxItem() { Text = s, WaveguideAndModeType = type };
				waveguideTypeComboBox.Items.Add(item);
			}
		}

		/// <summary>
		/// If no item matches, the current selection is left unchanged.
		/// </summary>
		private void SelectWaveguideTypeCombobox(WaveguideAndModeType waveguideAndModeType) {
			// ComboBox選択項目を指定
			var items = waveguideTypeComboBox.Items;
			foreach (var item in items) {
				var typeItem = item as WaveguideTypeComboBoxItem;
				if (typeItem.WaveguideAndModeType == waveguideAndModeType) {
					waveguideTypeComboBox.SelectedItem = item;
					break;
				}
			}
		}

		/// <summary>
		/// Expects a selected item; Set gives one whenever the initial type is one of the three
		/// listed types.
		/// </summary>
		private WaveguideAndModeType GetValueFromWaveguideTypeCombobox() {
			// ComboBoxから値取得
			var retItem = waveguideTypeComboBox.SelectedItem;
			var typeItem = retItem as WaveguideTypeComboBoxItem;
			return typeItem.WaveguideAndModeType;
		}

		/// <summary>
		/// Each field is parsed in its own try block, so an unparsable entry shows a message and
		/// keeps its previous value while the other fields still update; parsing follows the
		/// current culture.
		/// </summary>
		private void Get() {
			try {
				string s = meshLenTextBox.Text;
				MeshLenRatio = double.Parse(s);
			} catch (Exception ex) {
				MessageBox.Show(ex.Message);
			}

			try {
				string s = sFreqTextBox.Text;
				SFreq = double.Parse(s);
			} catch (Exception ex) {
				MessageBox.Show(ex.Message);
			}

			WaveguideAndModeType = GetValueFromWaveguideTypeCombobox();
			try {
				string s = waveguideWidthForEPlaneTextBox.Text;
				WaveguideWidthForEPlane = double.Parse(s);
			} catch (Exception ex) {
				MessageBox.Show(ex.Message);
			}

			try {
				string s = eFreqTextBox.Text;
				EFreq = double.Parse(s);
			} catch (Exception ex) {
				MessageBox.Show(ex.Message);
			}

			try {
				string s = freqDeltaTextBox.Text;
				FreqDelta = double.Parse(s);
			} catch (Exception ex) {
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Reading in Closing updates the values however the window is closed, and parse errors do
		/// not cancel the close.
		/// </summary>
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			Get();
		}
	}
}
