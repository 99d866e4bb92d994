using System;
using System.Windows;

namespace IvyFEMApp4HWaveguide {
	/// <summary>
	/// VertexPropertyWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class VertexPropertyWindow : Window {
		public VertexPropertyWindow() {
			InitializeComponent();
		}

		public void Init(IvyFEM.CadObject2DMove cad2D, uint cadId) {
			throw new NotImplementedException("Design tab: CadDesign2D, CalcDraw2D, drawing, and the vertex, material and mesh windows");
		}

		public delegate void PropertyChangeDelegate(object sender);
		public event PropertyChangeDelegate PropertyChange = null;
	}
}
