using System;
using System.Windows;

namespace IvyFEMApp4HWaveguide {
	/// <summary>
	/// MaterialWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MaterialWindow : Window {
		public MaterialWindow() {
			InitializeComponent();
		}

		public void Init(IvyFEMProtoApp.CadDesign2D cadDesign) {
			throw new NotImplementedException("Design tab: CadDesign2D, CalcDraw2D, drawing, and the vertex, material and mesh windows");
		}
	}
}
