using System;
using System.Windows;

namespace IvyFEMApp4HWaveguide {
	/// <summary>
	/// MeshWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MeshWindow : Window {
		public MeshWindow() {
			InitializeComponent();
		}

		public void Init(IvyFEM.Mesher2D mesh, double width, double height) {
			throw new NotImplementedException("Design tab: CadDesign2D, CalcDraw2D, drawing, and the vertex, material and mesh windows");
		}
	}
}
