/*
 * Edits the shared design's materials. A combo box lists each material as a color swatch and its
 * title; choosing one makes it the selected material and loads its epsilon and mu into two text
 * boxes. Editing the text writes both values back into that material and marks the design dirty.
 * The IsSet flag blocks these write-backs while Init runs and while the selection handler fills
 * the boxes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IvyFEMApp4HWaveguide {
	/// <summary>
	/// MaterialWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MaterialWindow : Window {
		public IvyFEMProtoApp.CadDesign2D CadDesign { get; private set; } = null;

		/// <summary>
		/// False until Init finishes, so text events fired during setup change nothing.
		/// </summary>
		private bool IsSet = false;

		public MaterialWindow() {
			InitializeComponent();
		}

		public void Init(IvyFEMProtoApp.CadDesign2D cadDesign) {
			CadDesign = cadDesign;

			// 選択候補 (LoopPropertyWindowと同じ表示)
			foreach (IvyFEMProtoApp.MaterialInfo material in CadDesign.Materials) {
				var newItem = new WrapPanel();
				var colorLabel = new Label();
				colorLabel.Width = 50;
				System.Drawing.Color c = material.BackColor;
				colorLabel.Background = new SolidColorBrush(Color.FromArgb(255, c.R, c.G, c.B));
				var nameLabel = new Label();
				nameLabel.Content = material.Title;
				newItem.Children.Add(colorLabel);
				newItem.Children.Add(nameLabel);
				materialComboBox.Items.Add(newItem);
			}
			// Setting the index raises SelectionChanged, which fills the boxes while IsSet is
			// still false.
			materialComboBox.SelectedIndex = CadDesign.SelectedMaterialIndex;
			IsSet = true;
		}

		private void materialComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			int index = materialComboBox.SelectedIndex;
			if (index == -1) {
				return;
			}
			CadDesign.SelectedMaterialIndex = index;

			// 導体の比誘電率・比透磁率は変えない
			IvyFEMProtoApp.MaterialInfo material = CadDesign.Materials[index];
			// IsSet is saved and restored around filling the boxes, so this change is not written
			// back and stays blocked during Init.
			bool isSet = IsSet;
			IsSet = false;
			epsilonTextBox.Text = String.Format("{0}", material.Epsilon);
			muTextBox.Text = String.Format("{0}", material.Mu);
			IsSet = isSet;
			// The metal material's values are shown but locked.
			bool isEnabled = (index != IvyFEMProtoApp.MaterialInfo.MetalMaterialIndex);
			epsilonTextBox.IsEnabled = isEnabled;
			muTextBox.IsEnabled = isEnabled;
		}

		private void materialTextBox_TextChanged(object sender, TextChangedEventArgs e) {
			int index = materialComboBox.SelectedIndex;
			double epsilon;
			double mu;
			// Both boxes must parse; while one number is half typed, the material is left as it
			// was.
			if (!IsSet || index == -1 || index == IvyFEMProtoApp.MaterialInfo.MetalMaterialIndex ||
				!double.TryParse(epsilonTextBox.Text, out epsilon) || !double.TryParse(muTextBox.Text, out mu)) {
				return;
			}
			CadDesign.Materials[index].Epsilon = epsilon;
			CadDesign.Materials[index].Mu = mu;
			CadDesign.IsDirty = true;
		}
	}
}
