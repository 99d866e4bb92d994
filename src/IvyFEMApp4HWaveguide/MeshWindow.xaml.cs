/*
 * Shows a mesh read-only: Init wraps the mesh's vertex and triangle lists in a light-gray
 * MeshDrawer with edges and hands it to a CalcDraw2D bound to the GL control. Resize and paint do
 * nothing until Init has run.
 */
using System;
using System.Windows;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace IvyFEMApp4HWaveguide {
	/// <summary>
	/// MeshWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MeshWindow : Window {
		private IvyFEMProtoApp.CalcDraw2D Draw = null;

		public MeshWindow() {
			InitializeComponent();
		}

		public void Init(IvyFEM.Mesher2D mesh, double width, double height) {
			Draw = new IvyFEMProtoApp.CalcDraw2D(GLControl, width, height);
			Draw.SetupRegionSize(0.0, 0.0, 1.4);
			Draw.DrawerArray.Add(new IvyFEM.MeshDrawer(mesh.Vertices, mesh.Triangles) { Color = Color4.LightGray, IsDrawEdge = true });
		}

		private void GLControl_Load(object sender, EventArgs e) {
			// MakeCurrent comes first so the GL calls go to this control's context.
			GLControl.MakeCurrent();
			GL.ClearColor(Color4.Black);
		}

		private void GLControl_Resize(object sender, EventArgs e) {
			if (Draw != null) {
				GLControl.MakeCurrent();
				Draw.PanelResize();
			}
		}

		private void GLControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			if (Draw != null) {
				GLControl.MakeCurrent();
				Draw.PanelPaint();
			}
		}
	}
}
