/*
 * Checks the 2D CAD model: sharing, holes and splitting when polygons are added, loop merging when
 * an edge is removed, arc edges, vertex and loop moves, deep copy, and the camera's
 * screen-to-world mapping.
 */
using System;
using System.Linq;
using IvyFEM;
using IvyFEM.MathExLib;
using OpenTK;
using Xunit;

namespace IvyFEMTests {
	public class CadObject2DTests {
		/// <summary>
		/// The corners run counter-clockwise, starting at (x0, y0).
		/// </summary>
		internal static Vector2d[] Rect(double x0, double y0, double x1, double y1) {
			return new[] { new Vector2d(x0, y0), new Vector2d(x1, y0), new Vector2d(x1, y1), new Vector2d(x0, y1) };
		}

		/// <summary>
		/// The sum covers every polygon of the loop. For a loop with a hole it gives 100 - 4 = 96,
		/// so the hole's polygon counts negatively.
		/// </summary>
		internal static double LoopArea(CadObject2D cad, uint loopId) {
			return cad.GetLoopPolygons(loopId).Sum(polygon => GeometryUtils.GetPolygonArea(polygon));
		}

		[Fact]
		public void PolygonsShareEdgesMakeHolesAndSplitAtCrossings() {
			var cad = new CadObject2DMove();
			cad.AddPolygon(Rect(0, 0, 2, 1));
			// The second rectangle reuses the side at x = 2, giving 4 + 4 - 1 = 7 edges. That edge
			// is the only one with two loops.
			cad.AddPolygon(Rect(2, 0, 4, 1));
			Assert.Equal(2, cad.GetLoopIds().Count);
			Assert.Equal(7, cad.GetEdgeIds().Count);
			uint shared = cad.GetEdgeIds().Single(id => cad.GetLoopIdsOfEdge(id).Count == 2);
			Assert.Equal(2.0, LoopArea(cad, 1), 9);

			// 穴
			var cad2 = new CadObject2D();
			cad2.AddPolygon(Rect(0, 0, 10, 10));
			cad2.AddPolygon(Rect(4, 4, 6, 6));
			Assert.Equal(new uint[] { 1, 2 }, cad2.GetLoopIds());
			// Loop 1 is made of its outer boundary plus the hole's boundary.
			Assert.Equal(2, cad2.GetLoopPolygons(1).Count);
			Assert.Equal(96.0, LoopArea(cad2, 1), 9);
			Assert.Equal(4.0, LoopArea(cad2, 2), 9);
			Assert.False(cad2.IsPointInLoop(1, new Vector2d(5, 5)));
			Assert.True(cad2.IsPointInLoop(2, new Vector2d(5, 5)));

			// 交差: 辺 x=2 を横切る四角形
			var cad3 = new CadObject2D();
			cad3.AddPolygon(Rect(0, 0, 2, 2));
			// The sides of the second square are cut where they cross x = 2 and y = 2, giving 6
			// edges. The first square's right and top sides are also cut, for 12 in all. The loops
			// are the two remainders of area 3 and the overlap of area 1.
			var edgeIds = cad3.AddPolygon(Rect(1, 1, 3, 3));
			Assert.Equal(6, edgeIds.Count);
			Assert.Equal(12, cad3.GetEdgeIds().Count);
			Assert.Equal(3, cad3.GetLoopIds().Count);
			Assert.Equal(new[] { 3.0, 1.0, 3.0 }, cad3.GetLoopIds().Select(id => Math.Round(LoopArea(cad3, id), 9)));

			// 共有する辺を消すとループは1つになり、どちらかのIDを引き継ぐ
			Assert.True(cad.RemoveElement(CadElementType.Edge, shared));
			Assert.Equal(new uint[] { 1 }, cad.GetLoopIds());
			Assert.Equal(4.0, LoopArea(cad, 1), 9);
			// The endpoints of the removed edge stay as vertices, so all 6 are kept.
			Assert.Equal(6, cad.GetVertexIds().Count);
		}

		[Fact]
		public void ArcCurveAndMoveAndCopy() {
			var cad = new CadObject2DMove();
			var edgeIds = cad.AddPolygon(Rect(0, 0, 2, 2));
			Edge2D bottom = cad.GetEdge(edgeIds[0]);
			// 左 (内側) でなく右 (下) に膨らむ半円
			bottom.SetCurveArc(false, 0.0);
			Assert.Equal(CurveType.Arc, bottom.CurveType);
			Vector2d apex = bottom.GetPoint(0.5);
			Assert.Equal(1.0, apex.X, 9);
			Assert.Equal(-1.0, apex.Y, 9);
			Assert.Equal(Math.PI, bottom.GetLength(), 9);
			Assert.Equal(4.0 + Math.PI / 2, LoopArea(cad, 1), 2);
			bottom.SetCurveLine();
			Assert.Equal(4.0, LoopArea(cad, 1), 9);

			var copy = new CadObject2DMove();
			copy.Copy(cad);
			// Moving (2, 2) to (2, 4) gives the quadrilateral (0,0), (2,0), (2,4), (0,2). By the
			// shoelace formula its area is 12/2 = 6, while the copy keeps 4.
			cad.MoveVertex(3, new Vector2d(2, 4));
			Assert.Equal(6.0, LoopArea(cad, 1), 9);
			Assert.Equal(4.0, LoopArea(copy, 1), 9);
			Assert.Equal(cad.GetEdgeIds(), copy.GetEdgeIds());
			Assert.Equal(new Vector2d(2, 2), copy.GetVertexCoord(3));
			// MoveLoop shifts every vertex of the loop, so vertex 1 moves from (0, 0) to (1, 0).
			cad.MoveLoop(1, new Vector2d(1, 0));
			Assert.Equal(new Vector2d(1, 0), cad.GetVertexCoord(1));
		}

		[Fact]
		public void CameraScreenToWorld() {
			var camera = new Camera2D { WindowWidth = 200, WindowHeight = 100 };
			// The 200x100 window maps its centre pixel (100, 50) to the centre (50, 25) of the
			// 100x50 region.
			camera.SetupRegion(100, 50, 0, 0, 1.4);
			Assert.Equal(new Vector2d(50, 25), camera.ScreenToWorld(100, 50));
			Vector2d p = camera.ScreenToWorld(150, 50);
			camera.Scale = 2.8;
			// Doubling the scale halves the world distance from the centre for the same pixel.
			Vector2d q = camera.ScreenToWorld(150, 50);
			Assert.Equal((p.X - 50) / 2, q.X - 50, 9);
			// Pixel row 0 is the top of the window, so it maps to a larger world y.
			Assert.True(camera.ScreenToWorld(100, 0).Y > 25);
		}
	}
}
