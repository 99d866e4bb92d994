/*
 * Lets the user edit one vertex's coordinates. Init binds the window to a CAD object and a vertex
 * id, then fills both boxes. From then on, every text change that parses as two numbers moves the
 * vertex at once and raises PropertyChange.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using OpenTK;

namespace IvyFEMApp4HWaveguide {
	/// <summary>
	/// VertexPropertyWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class VertexPropertyWindow : Window {
		public IvyFEM.CadObject2DMove Cad2D { get; private set; } = null;
		public int CadId { get; set; } = -1;

		/// <summary>
		/// Stays false until Set has filled both boxes, so the TextChanged events fired while
		/// filling them move nothing.
		/// </summary>
		private bool IsSet = false;

		public VertexPropertyWindow() {
			InitializeComponent();
		}

		public void Init(IvyFEM.CadObject2DMove cad2D, uint cadId) {
			Cad2D = cad2D;
			CadId = (int)cadId;

			Set();
		}

		private void Set() {
			uint cadId = (uint)CadId;
			Vector2d pt = Cad2D.GetVertexCoord(cadId);
			Title = String.Format("頂点 {0}", cadId);

			xTextBox.Text = String.Format("{0}", pt.X);
			yTextBox.Text = String.Format("{0}", pt.Y);

			IsSet = true;
		}

		private bool Get() {
			if (!IsSet) {
				return false;
			}

			double x;
			double y;
			if (!double.TryParse(xTextBox.Text, out x) || !double.TryParse(yTextBox.Text, out y)) {
				// 入力途中
				return false;
			}
			Cad2D.MoveVertex((uint)CadId, new Vector2d(x, y));
			return true;
		}

		public delegate void PropertyChangeDelegate(object sender);
		public event PropertyChangeDelegate PropertyChange = null;

		private void coordTextBox_TextChanged(object sender, TextChangedEventArgs e) {
			bool result = Get();
			if (result) {
				if (PropertyChange != null) {
					PropertyChange(this);
				}
			}
		}
	}
}
