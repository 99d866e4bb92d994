/*
 * Property dialog that chooses the material of one loop in a CadDesign2D. Init builds one combo
 * item for each material in list order, then Set selects the loop's current material index. Each
 * selection change calls Get, which stores the new index in the loop's LoopInfo, recolors all CAD
 * objects and raises PropertyChange.
 */
using IvyFEM;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IvyFEMApp4HWaveguide {
	/// <summary>
	/// LoopPropertyWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class LoopPropertyWindow : Window {
		public IvyFEMProtoApp.CadDesign2D CadDesign { get; private set; } = null;
		public int CadId { get; set; } = -1;

		/// <summary>
		/// Keeps Get from acting on the SelectionChanged that Set itself fires before the dialog is
		/// filled.
		/// </summary>
		private bool IsSet = false;

		public LoopPropertyWindow() {
			InitializeComponent();
		}

		public void Init(IvyFEMProtoApp.CadDesign2D cadDesign, uint cadId) {
			CadDesign = cadDesign;
			CadId = (int)cadId;

			setupMaterialComboBox();
			Set();
		}

		/// <summary>
		/// Items are added in the order of Materials, so a combo index equals a material index,
		/// which both Set and Get depend on.
		/// </summary>
		private void setupMaterialComboBox() {
			// 選択候補を設定する
			IList<IvyFEMProtoApp.MaterialInfo> materials = CadDesign.Materials;
			foreach (IvyFEMProtoApp.MaterialInfo material in materials) {

				// コンボボックス項目用 WPFデザイン

				// パネル
				var newItem = new WrapPanel();
				newItem.HorizontalAlignment = HorizontalAlignment.Center;

				// 色ラベル
				var colorLabel = new Label();
				colorLabel.Width = 50;
				System.Drawing.Color c = material.BackColor;
				// Alpha is fixed at 255, so the color swatch is opaque whatever alpha the material
				// color has.
				System.Windows.Media.Color newColor = System.Windows.Media.Color.FromArgb(255, c.R, c.G, c.B);
				colorLabel.Background = new SolidColorBrush(newColor);

				// 名前ラベル
				var nameLabel = new Label();
				nameLabel.Content = material.Title;

				newItem.Children.Add(colorLabel);
				newItem.Children.Add(nameLabel);

				materialComboBox.Items.Add(newItem);
			}
		}

		private void Set() {
			uint cadId = (uint)CadId;
			IvyFEMProtoApp.LoopInfo loopInfo = CadDesign.GetLoopInfo(cadId);
			Title = String.Format("ループ {0}", cadId);

			// 材料
			materialComboBox.SelectedIndex = loopInfo.MaterialIndex;

			IsSet = true;
		}

		private bool Get() {
			bool result = false;

			if (!IsSet) {
				return result;
			}

			uint cadId = (uint)CadId;
			IvyFEMProtoApp.LoopInfo loopInfo = CadDesign.GetLoopInfo(cadId);

			int selectedMaterialIndex = materialComboBox.SelectedIndex;
			if (selectedMaterialIndex == -1) {
				return result;
			}
			// The LoopInfo returned by GetLoopInfo is changed directly, so the design sees the new
			// index without a separate store step.
			loopInfo.MaterialIndex = selectedMaterialIndex;

			// Recoloring after the index change lets the drawing show the new material.
			CadDesign.SetupColorsOfAllCadObjects();

			result = true;
			return result;
		}

		public delegate void PropertyChangeDelegate(object sender);
		public event PropertyChangeDelegate PropertyChange = null;

		private void materialComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			bool result = Get();
			if (result) {
				if (PropertyChange != null) {
					PropertyChange(this);
				}
			}
		}
	}
}
