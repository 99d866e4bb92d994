/*
 * Dialog for editing a license key: the caller sets LicenseKeyToCheck before showing it, Loaded
 * puts the key in the text box, and Closing copies the text back however the window is closed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace IvyFEMApp4HWaveguide {
	/// <summary>
	/// LicenseKeyWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class LicenseKeyWindow : Window {
		// プロパティ

		public string LicenseKeyToCheck { get; set; } = "";

		public LicenseKeyWindow() {
			InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e) {
			LicenseKeyTextBox.Text = LicenseKeyToCheck;
		}

		private void Window_Closing(object sender, CancelEventArgs e) {
			LicenseKeyToCheck = LicenseKeyTextBox.Text;
		}
	}
}
