/*
 * Dialog that edits the pan offsets and zoom of a view, with zoom shown as a percentage of a fixed
 * base scale. Init resets the pan to zero and takes the current scale. Each text change reparses
 * all three boxes and raises PropertyChange only when every box parses.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace IvyFEMApp4HWaveguide {
	/// <summary>
	/// PanZoomSettingsWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class PanZoomSettingsWindow : Window {
		/// <summary>
		/// Scale shown as 100 percent, e.g. a scale of 2.8 is shown as 200 and typing 50 gives a
		/// scale of 0.7.
		/// </summary>
		private const double InitialScale = 1.4;

		public int PanX { get; private set; } = 0;
		public int PanY { get; private set; } = 0;
		public double Scale { get; private set; } = 0;

		private bool IsSet = false;

		public PanZoomSettingsWindow() {
			InitializeComponent();
		}

		public void Init(double scale) {
			PanX = 0;
			PanY = 0;
			Scale = scale;

			Set();
		}

		private void Set() {
			panXTextBox.Text = String.Format("{0}", PanX);
			panYTextBox.Text = String.Format("{0}", PanY);

			double zoomPer = Scale / InitialScale * 100;
			zoomTextBox.Text = String.Format("{0}", zoomPer);

			IsSet = true;
		}

		/// <summary>
		/// Stops at the first box that fails to parse, after showing a message; properties parsed
		/// before it keep their new values, e.g. a valid PanX with an invalid PanY updates PanX and
		/// returns false.
		/// </summary>
		private bool Get() {
			if (!IsSet) {
				return false;
			}

			try {
				PanX = int.Parse(panXTextBox.Text);
			} catch (Exception ex) {
				MessageBox.Show(ex.Message);
				return false;
			}

			try {
				PanY = int.Parse(panYTextBox.Text);
			} catch (Exception ex) {
				MessageBox.Show(ex.Message);
				return false;
			}

			try {
				double zoomPer = double.Parse(zoomTextBox.Text);
				Scale = zoomPer / 100.0 * InitialScale;
			} catch (Exception ex) {
				MessageBox.Show(ex.Message);
				return false;
			}

			return true;
		}

		public delegate void PropertyChangeDelegate(object sender);
		public event PropertyChangeDelegate PropertyChange = null;

		private void panXTextBox_TextChanged(object sender, TextChangedEventArgs e) {
			bool result = Get();
			if (result) {
				if (PropertyChange != null) {
					PropertyChange(this);
				}
			}
		}

		private void panYTextBox_TextChanged(object sender, TextChangedEventArgs e) {
			bool result = Get();
			if (result) {
				if (PropertyChange != null) {
					PropertyChange(this);
				}
			}
		}

		private void zoomTextBox_TextChanged(object sender, TextChangedEventArgs e) {
			bool result = Get();
			if (result) {
				if (PropertyChange != null) {
					PropertyChange(this);
				}
			}
		}
	}
}
