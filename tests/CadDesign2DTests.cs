/*
 * Drives CadDesign2D through simulated mouse clicks and keys in each CAD mode and checks the
 * resulting geometry, materials, ports, events and undo/redo. Coordinates are given in model units
 * and converted to pixels by At. Every test starts from the constructor's fixed view, so that
 * conversion stays valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using IvyFEM;
using IvyFEMProtoApp;
using OpenTK;
using Xunit;
using Mode = IvyFEMProtoApp.CadDesign2DBase.CadModeType;

namespace IvyFEMTests {
	public class CadDesign2DTests {
		private readonly CadDesign2D Design;
		/// <summary>
		/// Collects the previous mode from each Change event, so tests can count and order
		/// completed operations.
		/// </summary>
		private readonly List<int> Changes = new List<int>();

		public CadDesign2DTests() {
			// 400x400ピクセル、100x100の背景: 1ピクセル = 100×2/1.4/400、中心(50, 50)が(200, 200)
			Design = new CadDesign2D(new GLControl { Size = new System.Drawing.Size(400, 400) }, 100, 100);
			Design.SetupRegionSize(0, 0, 1.4);
			Design.Change += (sender, e) => Changes.Add((int)e.PrevCadMode);
			Design.Materials.Add(new MaterialInfo(1, 1, "導体", System.Drawing.Color.Black));
			Design.Materials.Add(new MaterialInfo(1, 1, "真空", System.Drawing.Color.Gray));
			Design.Materials.Add(new MaterialInfo(2, 1, "誘電体", System.Drawing.Color.Green));
			// Index 1 is the second of the three materials added above.
			Design.SelectedMaterialIndex = 1;
			Design.InitUndoRedo();
		}

		/// <summary>
		/// Maps model units to pixels at 2.8 pixels per unit, with y flipped. For example, (25, 25)
		/// becomes (200 - 70, 200 + 70) = (130, 270).
		/// </summary>
		internal static MouseEventArgs At(double x, double y) {
			return new MouseEventArgs(MouseButtons.Left, 1, (int)Math.Round(200 + (x - 50) * 2.8), (int)Math.Round(200 - (y - 50) * 2.8), 0);
		}

		/// <summary>
		/// The values are x, y pairs, and each pair gets a down, an up and a click at the same
		/// point. An odd count would index past the end.
		/// </summary>
		internal static void Clicks(CadDesign2D design, Mode mode, params double[] xys) {
			design.CadMode = mode;
			for (int i = 0; i < xys.Length; i += 2) {
				design.CadPanelMouseDown(At(xys[i], xys[i + 1]));
				design.CadPanelMouseUp(At(xys[i], xys[i + 1]));
				design.CadPanelMouseClick(At(xys[i], xys[i + 1]));
			}
		}

		/// <summary>
		/// 左の辺が(25, 50)で2つに分かれた四角形
		/// </summary>
		internal static void DrawRect(CadDesign2D design) {
			// Ending on the starting point (25, 25) closes the polygon. The extra vertex at (25,
			// 50) gives the square five edges.
			Clicks(design, Mode.Polygon, 25, 25, 75, 25, 75, 75, 25, 75, 25, 50, 25, 25);
		}

		/// <summary>
		/// Single throws unless exactly one edge passes within 1e-6 of the point.
		/// </summary>
		private uint EdgeAt(double x, double y) {
			double t;
			return Design.Cad2D.GetEdgeIds().Single(id => (Design.Cad2D.GetEdge(id).GetNearestPoint(new Vector2d(x, y), out t) - new Vector2d(x, y)).Length < 1e-6);
		}

		[Fact]
		public void PolygonCircleFillAndUndoRedo() {
			Design.SelectedMaterialIndex = 2;
			Clicks(Design, Mode.Polygon, 25, 25, 75, 25);
			// Escape drops the unfinished two-point polyline. The next assertions show that it
			// made no loop and raised no Change.
			Design.CadPanelKeyDown(new KeyEventArgs(Keys.Escape));
			Clicks(Design, Mode.Polygon, 25, 25, 75, 25, 75, 75, 25, 75, 25, 25);
			Assert.Equal(new uint[] { 1 }, Design.Cad2D.GetLoopIds());
			Assert.Equal(2500, CadObject2DTests.LoopArea(Design.Cad2D, 1), 6);
			Assert.Equal(2, Design.GetLoopInfo(1).MaterialIndex);
			Assert.Equal(new[] { (int)Mode.Polygon }, Changes);

			// Centre (50, 50) and radius 10: four arc edges that form a second loop inside the
			// square.
			Clicks(Design, Mode.Circle, 50, 50, 60, 50);
			Assert.Equal(4, Design.Cad2D.GetEdgeIds().Count(id => Design.Cad2D.GetEdge(id).CurveType == CurveType.Arc));
			Assert.Equal(2, Design.Cad2D.GetLoopIds().Count);

			Design.SelectedMaterialIndex = 0;
			// (30, 30) lies in the square but outside the circle, so it hits loop 1.
			Clicks(Design, Mode.FillMaterial, 30, 30);
			Assert.Equal(0, Design.GetLoopInfo(1).MaterialIndex);
			Design.InvokeCadOperation();
			Assert.Equal(new[] { (int)Mode.Polygon, (int)Mode.Circle, (int)Mode.FillMaterial }, Changes);

			// Two undos are needed to get back to the state after the circle, where loop 1 still
			// has material 2. A third undo removes the circle.
			Design.Undo();
			Design.Undo();
			Assert.Equal(Mode.Circle, Design.CadMode);
			Assert.Equal(2, Design.GetLoopInfo(1).MaterialIndex);
			Design.Undo();
			Assert.Equal(Mode.Polygon, Design.CadMode);
			Assert.Single(Design.Cad2D.GetLoopIds());
			Assert.True(Design.CanRedo());
			Design.Redo();
			Assert.Equal(2, Design.Cad2D.GetLoopIds().Count);
			Assert.Equal(Mode.Circle, Design.CadMode);
		}

		[Fact]
		public void MoveArcEraseAndProperty() {
			DrawRect(Design);
			Design.CadMode = Mode.Move;
			// Dragging from vertex 1 at (25, 25) to (20, 20) moves it.
			Design.CadPanelMouseDown(At(25, 25));
			Design.CadPanelMouseMove(At(20, 20));
			Design.CadPanelMouseUp(At(20, 20));
			Assert.Equal(new Vector2d(20, 20), Design.Cad2D.GetVertexCoord(1));

			// 辺の2ピクセル上をクリック
			uint top = EdgeAt(50, 75);
			// Pixel row 128 maps to y = 50 + 72/2.8 = 75 + 2/2.8, the same point the next click
			// uses.
			Vector2d click = Design.ScreenPointToCoord(new System.Drawing.Point(200, 128));
			// In Arc mode, a first click near a line edge bends it into an arc through the clicked
			// point. A second click turns it back into a line.
			Clicks(Design, Mode.Arc, 50, 75 + 2 / 2.8);
			double t;
			Assert.Equal(CurveType.Arc, Design.Cad2D.GetEdge(top).CurveType);
			Assert.Equal(0, (Design.Cad2D.GetEdge(top).GetNearestPoint(click, out t) - click).Length, 6);
			Clicks(Design, Mode.Arc, 50, 75 + 2 / 2.8);
			Assert.Equal(CurveType.Line, Design.Cad2D.GetEdge(top).CurveType);

			var shown = new List<(CadElementType, uint)>();
			Design.ShowProperty += (sender, e) => shown.Add((e.CadElemType, e.CadId));
			// With no mode set, clicking an edge raises ShowProperty exactly once with that edge.
			Clicks(Design, Mode.None, 75, 50);
			Assert.Equal(new[] { (CadElementType.Edge, EdgeAt(75, 50)) }, shown);

			int changeCount = Changes.Count;
			// Erasing empty space removes nothing and raises no Change.
			Clicks(Design, Mode.Erase, 5, 95);
			Assert.Equal(changeCount, Changes.Count);
			// The square had five edges. Removing the right side leaves four, opens the loop, and
			// also clears its LoopInfo.
			Clicks(Design, Mode.Erase, 75, 50);
			Assert.Equal(4, Design.Cad2D.GetEdgeIds().Count);
			Assert.Empty(Design.Cad2D.GetLoopIds());
			Assert.Empty(Design.LoopInfos);
		}

		[Fact]
		public void PortsNumberingAndIncidentPort() {
			DrawRect(Design);
			// The two halves of the left side end up in one port (two edges) and the right side in
			// another.
			Clicks(Design, Mode.Port, 25, 65, 25, 35, 75, 50);
			Assert.Equal(new[] { 2, 1 }, Design.PortEdgeCollectionList.Select(port => port.EdgeIds.Count));
			uint right = EdgeAt(75, 50);
			// Clicking the right edge in PortNumbering mode makes its port the first in the list.
			Clicks(Design, Mode.PortNumbering, 75, 50);
			Assert.Equal(new[] { right }, Design.PortEdgeCollectionList[0].EdgeIds);
			// The left port is now number 2, and clicking it makes it the incident port.
			Clicks(Design, Mode.IncidentPort, 25, 35);
			Assert.Equal(2, Design.IncidentPortNo);
			// Clicking an edge that is already in a port removes that port.
			Clicks(Design, Mode.Port, 75, 50);
			Assert.Single(Design.PortEdgeCollectionList);
			// 前のポートがなくなれば入射ポートの番号も1つ前へ
			Assert.Equal(1, Design.IncidentPortNo);
		}

		[Fact]
		public void ScreenPointFollowsZoomAndPan() {
			// The view centre, pixel (200, 200), is the middle of the 100x100 background.
			Assert.Equal(new Vector2d(50, 50), Design.ScreenPointToCoord(new System.Drawing.Point(200, 200)));
			// Zoom 2.8 against the setup's 1.4 doubles the density to 5.6 pixels per unit. So 100
			// pixels right of centre is 100/5.6 ≈ 17.86 units.
			Design.ApplyZoom(2.8);
			Assert.Equal(50 + 100 / 2.8 / 2, Design.ScreenPointToCoord(new System.Drawing.Point(300, 200)).X, 9);
			// Panning 14 pixels shifts the centre pixel by 14/5.6 = 2.5 units, so it reads x =
			// 47.5.
			Design.ApplyPan(new System.Drawing.Point(14, 0));
			Assert.Equal(50 - 14 / 5.6, Design.ScreenPointToCoord(new System.Drawing.Point(200, 200)).X, 9);
		}
	}
}
