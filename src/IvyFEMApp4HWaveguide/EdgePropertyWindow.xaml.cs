/*
 * Property dialog for one edge of a 2D CAD object: it switches the edge between a straight line
 * and an arc and sets the arc's side and distance ratio. Init stores the CAD object and the edge
 * id, fills the controls from the edge with Set, then enables the arc controls only for an arc.
 * Each control change calls Get, which writes the values straight into the edge and, on success,
 * raises PropertyChange.
 */
using IvyFEM;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace IvyFEMApp4HWaveguide {
	/// <summary>
	/// EdgePropertyWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class EdgePropertyWindow : Window {
		public IvyFEM.CadObject2D Cad2D { get; private set; } = null;
		public int CadId { get; set; } = -1;

		/// <summary>
		/// Assigning SelectedIndex and Text in Set fires the change handlers; this flag keeps Get
		/// from writing half-filled control values back to the edge until Set has finished.
		/// </summary>
		private bool IsSet = false;

		public EdgePropertyWindow() {
			InitializeComponent();
		}

		public void Init(IvyFEM.CadObject2D cad2D, uint cadId) {
			Cad2D = cad2D;
			CadId = (int)cadId;

			Set();
			setEnabledControls();
		}

		private void Set() {
			uint cadId = (uint)CadId;
			Edge2D edge = Cad2D.GetEdge(cadId);
			Title = String.Format("エッジ {0}", cadId);

			// Index 0 stands for a line and index 1 for an arc, the same mapping that Get uses.
			int curveTypeIndex = -1;
			if (edge.CurveType == CurveType.Line) {
				curveTypeIndex = 0;
			} else if (edge.CurveType == CurveType.Arc) {
				curveTypeIndex = 1;
			} else {
				Debug.Assert(false);
			}
			curveTypeComboBox.SelectedIndex = curveTypeIndex;

			if (edge.CurveType == CurveType.Line) {
				// For a line, the arc controls get neutral values: side index 0 and a ratio of
				// "0".
				isLeftSideComboBox.SelectedIndex = 0;
				distRatioTextBox.Text = "0";
			} else if (edge.CurveType == CurveType.Arc) {
				bool isLeft;
				double distRatio;
				edge.GetCurveArc(out isLeft, out distRatio);

				// Index 0 means not left and index 1 means left, matching the switch in Get.
				int isLeftIndex = (isLeft ? 1 : 0);
				isLeftSideComboBox.SelectedIndex = isLeftIndex;

				distRatioTextBox.Text = String.Format("{0}", distRatio);
			}

			IsSet = true;
		}

		/// <summary>
		/// Reads the curve type from the edge itself, so after Get changes the edge this reflects
		/// the new type.
		/// </summary>
		private void setEnabledControls() {
			uint cadId = (uint)CadId;
			Edge2D edge = Cad2D.GetEdge(cadId);

			CurveType curveType = edge.CurveType;

			bool isEnabled = (curveType == CurveType.Arc); 
			isLeftSideComboBox.IsEnabled = isEnabled;
			distRatioTextBox.IsEnabled = isEnabled;			 
		}

		/// <summary>
		/// Returns true only when the edge was changed; an invalid side index or an unparsable
		/// ratio leaves the edge as it was, e.g. typing "-" as the first key of "-0.2" shows a
		/// parse message and raises no event.
		/// </summary>
		private bool Get() {
			bool result = false;

			if (!IsSet) {
				return result;
			}

			uint cadId = (uint)CadId;
			Edge2D edge = Cad2D.GetEdge(cadId);

			int curveTypeIndex = curveTypeComboBox.SelectedIndex;
			if (curveTypeIndex == -1) {
				return result;
			}

			// Choosing a line calls SetCurveLine, so the arc settings are not kept on the edge.
			if (curveTypeIndex == 0) {
				edge.SetCurveLine();
				result = true;
			} else if (curveTypeIndex == 1) {
				bool isLeft = false;
				switch (isLeftSideComboBox.SelectedIndex) {
				case 0:
					isLeft = false;
					break;
				case 1:
					isLeft = true;
					break;
				default:
					return result;
				}

				double distRatio;
				try {
					distRatio = double.Parse(distRatioTextBox.Text);
				} catch (Exception ex) {
					MessageBox.Show(ex.Message);
					return result;
				}

				edge.SetCurveArc(isLeft, distRatio);
				result = true;
			}

			return result;
		}

		public delegate void PropertyChangeDelegate(object sender);
		public event PropertyChangeDelegate PropertyChange = null;

		private void isLeftSideComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			bool result = Get();
			if (result) {
				if (PropertyChange != null) {
					PropertyChange(this);
				}
			}
		}

		private void distRatioTextBox_TextChanged(object sender, TextChangedEventArgs e) {
			bool result = Get();
			if (result) {
				if (PropertyChange != null) {
					PropertyChange(this);
				}
			}
		}

		private void curveTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			bool result = Get();
			if (result) {
				// Runs after Get has changed the edge, so the arc controls become enabled as soon
				// as an arc is chosen.
				setEnabledControls();

				if (PropertyChange != null) {
					PropertyChange(this);
				}
			}		
		}
	}
}
