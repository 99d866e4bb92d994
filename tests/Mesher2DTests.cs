/*
 * Meshes a CAD model with a hole and a circular arc region, then checks that the triangles are
 * valid, that each loop's area is covered, and that the mesh follows every CAD edge node by node.
 * It also checks that meshing is repeatable, scales with element length, and handles an empty
 * model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IvyFEM;
using IvyFEM.MathExLib;
using OpenTK;
using Xunit;

namespace IvyFEMTests {
	public class Mesher2DTests {
		/// <summary>
		/// 中心c、半径rの円 (4つの1/4円弧) を加える
		/// </summary>
		internal static IList<uint> AddCircle(CadObject2D cad, Vector2d c, double r) {
			// The four vertices lie right, top, left and bottom of c, and each side is then bent
			// into an arc.
			var edgeIds = cad.AddPolygon(new[] { c + new Vector2d(r, 0), c + new Vector2d(0, r), c + new Vector2d(-r, 0), c + new Vector2d(0, -r) });
			foreach (uint edgeId in edgeIds) {
				cad.GetEdge(edgeId).SetCurveArc(false, 0.5);
			}
			return edgeIds;
		}

		/// <summary>
		/// This is positive only for a non-degenerate triangle with counter-clockwise node order.
		/// </summary>
		private static double TriangleArea(Mesher2D mesh, int[] tri) {
			return GeometryUtils.GetPolygonArea(tri.Select(node => mesh.Vertices[node]).ToList());
		}

		[Fact]
		public void MeshConformsAndCoversLoops() {
			var cad = new CadObject2D();
			cad.AddPolygon(CadObject2DTests.Rect(0, 0, 10, 6));
			cad.AddPolygon(CadObject2DTests.Rect(1, 1, 3, 3));
			var circleEdgeIds = AddCircle(cad, new Vector2d(7, 3), 2);
			// ループ2 (小さい四角形) は穴として残す
			var mesh = new Mesher2D(cad, 0.5, new uint[] { 1, 3 });

			Assert.All(mesh.Triangles, tri => Assert.True(TriangleArea(mesh, tri) > 1.0e-6));
			double circleArea = Math.PI * 4;
			// The rectangle's 60 minus the hole's 4 gives 56, and the circle's area is taken off
			// that. The 0.2 margin allows for the circle's edge being meshed as chords.
			Assert.InRange(mesh.Triangles.Where((tri, i) => mesh.TriangleLoopIds[i] == 1).Sum(tri => TriangleArea(mesh, tri)), 56 - circleArea, 56.2 - circleArea);
			// Chords lie inside the arc, so the circle's meshed area is a little below πr².
			Assert.InRange(mesh.Triangles.Where((tri, i) => mesh.TriangleLoopIds[i] == 3).Sum(tri => TriangleArea(mesh, tri)), circleArea - 0.2, circleArea);

			// Each meshed loop gets the set of undirected triangle sides, stored as ordered pairs
			// (low node, high node).
			var triEdgesOfLoop = new[] { 1u, 3u }.ToDictionary(loopId => loopId, loopId => new HashSet<(int, int)>(
				mesh.Triangles.Where((tri, i) => mesh.TriangleLoopIds[i] == loopId)
					.SelectMany(tri => new[] { (tri[0], tri[1]), (tri[1], tri[2]), (tri[2], tri[0]) })
					.Select(e => (Math.Min(e.Item1, e.Item2), Math.Max(e.Item1, e.Item2)))));
			foreach (uint edgeId in cad.GetEdgeIds()) {
				IList<int> nodes = mesh.EdgeNodes[edgeId];
				Edge2D edge = cad.GetEdge(edgeId);
				Assert.Equal(cad.GetVertexCoord(edge.V1), mesh.Vertices[nodes[0]]);
				Assert.Equal(cad.GetVertexCoord(edge.V2), mesh.Vertices[nodes[nodes.Count - 1]]);
				// Every step along a CAD edge's node chain must be a triangle side in each meshed
				// loop next to that edge. This means triangles meet the boundary without gaps or
				// hanging nodes.
				foreach (uint loopId in cad.GetLoopIdsOfEdge(edgeId).Where(triEdgesOfLoop.ContainsKey)) {
					for (int i = 0; i + 1 < nodes.Count; i++) {
						Assert.Contains((Math.Min(nodes[i], nodes[i + 1]), Math.Max(nodes[i], nodes[i + 1])), triEdgesOfLoop[loopId]);
					}
				}
			}
			// The circle's edges border both the outer loop 1 and the circle loop 3.
			Assert.Equal(2, cad.GetLoopIdsOfEdge(circleEdgeIds[0]).Count);

			// 同じCADからは同じメッシュ、長さ半分で三角形はおよそ4倍
			var mesh2 = new Mesher2D(cad, 0.5, new uint[] { 1, 3 });
			Assert.Equal(mesh.Vertices, mesh2.Vertices);
			Assert.Equal(mesh.Triangles.SelectMany(tri => tri), mesh2.Triangles.SelectMany(tri => tri));
			var fine = new Mesher2D(cad, 0.25, new uint[] { 1, 3 });
			// Halving the element length should roughly quadruple the triangle count, so the ratio
			// is allowed between 3 and 5.
			Assert.InRange(fine.Triangles.Count / (double)mesh.Triangles.Count, 3.0, 5.0);

			var empty = new Mesher2D(new CadObject2D(), 0.5);
			Assert.Empty(empty.Triangles);
			Assert.Empty(empty.Vertices);
		}
	}
}
