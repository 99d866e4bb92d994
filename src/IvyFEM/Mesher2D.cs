/*
 * Builds a triangle mesh in stages that share one growing point list. The points are the CAD
 * vertices, evenly spaced points on each CAD edge, and triangular-lattice points inside each loop
 * kept at least half a length from the edges. Triangulate is run repeatedly, and each edge segment
 * missing from its result is split at its parameter midpoint, until every segment appears or 50
 * rounds pass. Triangles are kept by the loop that contains their centroid. Only the points those
 * triangles use are renumbered into Vertices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;
using IvyFEM.MathExLib;

namespace IvyFEM {
	/// <summary>
	/// 2次元CADのループの三角形メッシュ。
	/// CADの辺を1度だけ一定の長さで分け、ループの内部に三角格子の点を置き、Delaunay分割 (Bowyer-Watson) する。
	/// 分割にない辺の線分は中点で分けて分割し直す。同じCADと長さからは同じメッシュができる。
	/// </summary>
	public class Mesher2D {
		/// <summary>
		/// 頂点の座標
		/// </summary>
		public IList<Vector2d> Vertices { get; } = new List<Vector2d>();

		/// <summary>
		/// 三角形 (頂点の番号、反時計回り)
		/// </summary>
		public IList<int[]> Triangles { get; } = new List<int[]>();

		/// <summary>
		/// 三角形のループのID
		/// </summary>
		public IList<uint> TriangleLoopIds { get; } = new List<uint>();

		/// <summary>
		/// CADの辺の上の頂点の番号 (V1からV2の順)
		/// </summary>
		public IDictionary<uint, IList<int>> EdgeNodes { get; } = new SortedDictionary<uint, IList<int>>();

		/// <summary>
		/// メッシュを作る
		/// </summary>
		/// <param name="eLen">要素の辺の長さ</param>
		/// <param name="loopIds">メッシュを切るループ (nullなら全て)</param>
		public Mesher2D(CadObject2D cad, double eLen, IList<uint> loopIds = null) {
			// A null list means every loop; an empty list leaves all outputs empty.
			loopIds = loopIds ?? cad.GetLoopIds();
			if (loopIds.Count == 0) {
				return;
			}

			// CADの頂点と辺の分割点 (辺のパラメータ)
			var pts = new List<Vector2d>();
			// Maps a CAD vertex id to its point index, so edges that meet at a vertex share one
			// point.
			var vertexNodes = new Dictionary<uint, int>();
			foreach (uint vId in cad.GetVertexIds()) {
				vertexNodes.Add(vId, pts.Count);
				pts.Add(cad.GetVertexCoord(vId));
			}
			var chains = new SortedDictionary<uint, List<(double T, int Node)>>();
			foreach (uint edgeId in cad.GetEdgeIds()) {
				Edge2D edge = cad.GetEdge(edgeId);
				// div is the segment count, ceil(length/eLen) with a small tolerance so an exact
				// multiple gets no extra segment: length 1.0 with eLen 0.25 gives 4, not 5. There
				// is always at least one segment.
				int div = Math.Max(1, (int)Math.Ceiling(edge.GetLength() / eLen - 1.0e-6));
				// A chain holds (edge parameter, point index) pairs ordered from V1 at t=0 to V2
				// at t=1; t is kept so later splits can place new points on the CAD edge itself.
				var chain = new List<(double T, int Node)> { (0.0, vertexNodes[edge.V1]) };
				for (int i = 1; i < div; i++) {
					chain.Add((i / (double)div, pts.Count));
					pts.Add(edge.GetPoint(i / (double)div));
				}
				chain.Add((1.0, vertexNodes[edge.V2]));
				chains.Add(edgeId, chain);
			}

			// ループの内部の三角格子の点 (辺から半分の長さ以上離す。辺の線分は長さの大きさの升目に登録して探す)
			var grid = new Dictionary<(long, long), List<(Vector2d, Vector2d)>>();
			foreach (var chain in chains.Values) {
				for (int i = 0; i + 1 < chain.Count; i++) {
					Vector2d a = pts[chain[i].Node];
					Vector2d b = pts[chain[i + 1].Node];
					// Each segment is registered in every cell its bounding box touches. Any point
					// within eLen/2 of a segment then lies within one cell of a cell holding that
					// segment, which is why a 3×3 search suffices.
					for (long gx = GetCell(Math.Min(a.X, b.X), eLen); gx <= GetCell(Math.Max(a.X, b.X), eLen); gx++) {
						for (long gy = GetCell(Math.Min(a.Y, b.Y), eLen); gy <= GetCell(Math.Max(a.Y, b.Y), eLen); gy++) {
							if (!grid.ContainsKey((gx, gy))) {
								grid.Add((gx, gy), new List<(Vector2d, Vector2d)>());
							}
							grid[(gx, gy)].Add((a, b));
						}
					}
				}
			}
			// The row spacing of an equilateral lattice is √3/2·eLen; odd rows shift right by half
			// a length.
			double dy = eLen * Math.Sqrt(3.0) * 0.5;
			foreach (uint loopId in loopIds) {
				IList<IList<Vector2d>> polygons = cad.GetLoopPolygons(loopId);
				// The first polygon bounds the lattice box; the full list, holes included, is used
				// for the inside test.
				IList<Vector2d> outer = polygons[0];
				double minX = outer.Min(p => p.X);
				double maxX = outer.Max(p => p.X);
				for (int j = (int)Math.Floor(outer.Min(p => p.Y) / dy); j * dy <= outer.Max(p => p.Y); j++) {
					double offset = (j % 2 == 0) ? 0.0 : eLen * 0.5;
					// The rows start one column left of floor(minX/eLen), so shifted rows still
					// reach minX.
					for (int i = (int)Math.Floor(minX / eLen) - 1; i * eLen + offset <= maxX; i++) {
						Vector2d p = new Vector2d(i * eLen + offset, j * dy);
						long gx = GetCell(p.X, eLen);
						long gy = GetCell(p.Y, eLen);
						bool isNearEdge = false;
						// Searches the point's cell and its eight neighbours; the loop stops at
						// the first segment closer than eLen/2.
						for (long x = gx - 1; x <= gx + 1 && !isNearEdge; x++) {
							for (long y = gy - 1; y <= gy + 1 && !isNearEdge; y++) {
								isNearEdge = grid.ContainsKey((x, y)) &&
									grid[(x, y)].Any(seg => GeometryUtils.DistanceToSegment(p, seg.Item1, seg.Item2) <= eLen * 0.5);
							}
						}
						if (!isNearEdge && GeometryUtils.IsPointInPolygonWithHoles(p, polygons)) {
							pts.Add(p);
						}
					}
				}
			}

			// Delaunay分割し、分割にない辺の線分を中点で分ける
			List<int[]> tris = null;
			// The recovery runs at most 50 rounds; if segments are still missing after that, the
			// last triangulation is used as it is.
			for (int iter = 0; iter < 50; iter++) {
				tris = Triangulate(pts);
				// Builds the unordered key set of every triangle edge, so a chain segment can be
				// found in either direction.
				var triEdges = new HashSet<long>(tris.SelectMany(tri => Enumerable.Range(0, 3).Select(k => GetKey(tri[k], tri[(k + 1) % 3]))));
				bool isRecovered = true;
				foreach (var pair in chains) {
					var chain = pair.Value;
					// Walks backward so Insert at i+1 does not shift the segments still to be
					// checked.
					for (int i = chain.Count - 2; i >= 0; i--) {
						if (!triEdges.Contains(GetKey(chain[i].Node, chain[i + 1].Node))) {
							// Takes the midpoint of the parameters: a segment from t=0.25 to t=0.5
							// gets t=0.375. The new point lies on the CAD edge, not on the
							// straight chord.
							double t = (chain[i].T + chain[i + 1].T) * 0.5;
							chain.Insert(i + 1, (t, pts.Count));
							pts.Add(cad.GetEdge(pair.Key).GetPoint(t));
							isRecovered = false;
						}
					}
				}
				if (isRecovered) {
					break;
				}
			}

			// 三角形の重心を含むループ (辺の分割でできた多角形で判定する)
			var edgePolylines = chains.ToDictionary(pair => pair.Key, pair => (IList<Vector2d>)pair.Value.Select(x => pts[x.Node]).ToList());
			var loopPolygons = loopIds.ToDictionary(loopId => loopId, loopId => cad.GetLoopPolygons(loopId, edgePolylines));
			// Maps a point index to a vertex index, staying -1 until a kept triangle uses the
			// point; unused points are dropped, and vertices are numbered in first-use order.
			int[] newNodes = Enumerable.Repeat(-1, pts.Count).ToArray();
			foreach (int[] tri in tris) {
				Vector2d c = (pts[tri[0]] + pts[tri[1]] + pts[tri[2]]) / 3.0;
				// The first listed loop containing the centroid wins. Triangles in holes, in
				// unlisted loops or outside every loop are dropped.
				foreach (uint loopId in loopIds) {
					if (GeometryUtils.IsPointInPolygonWithHoles(c, loopPolygons[loopId])) {
						Triangles.Add(tri.Select(node => newNodes[node] != -1 ? newNodes[node] : (newNodes[node] = NewVertex(pts[node]))).ToArray());
						TriangleLoopIds.Add(loopId);
						break;
					}
				}
			}
			foreach (var pair in chains) {
				// An edge is recorded only if all of its points survived, so edges lying wholly
				// outside the meshed loops get no entry.
				if (pair.Value.All(x => newNodes[x.Node] != -1)) {
					EdgeNodes.Add(pair.Key, pair.Value.Select(x => newNodes[x.Node]).ToList());
				}
			}
		}

		private int NewVertex(Vector2d p) {
			Vertices.Add(p);
			return Vertices.Count - 1;
		}

		private static long GetKey(int a, int b) {
			// Packs the smaller index into the upper 32 bits: (5, 3) gives 3·2³² + 5, the same as
			// (3, 5).
			return Math.Min(a, b) * 0x100000000L + Math.Max(a, b);
		}

		private static long GetCell(double x, double eLen) {
			// Floor keeps negative coordinates in negative cells: -0.1 with eLen 1 gives cell -1,
			// not 0.
			return (long)Math.Floor(x / eLen);
		}

		/// <summary>
		/// Delaunay分割 (Bowyer-Watson法)。三角形は反時計回り。
		/// </summary>
		private static List<int[]> Triangulate(IList<Vector2d> pts) {
			// The bounding box sets the super triangle, which is 20 times the larger box side and
			// counter-clockwise. Its three corners are appended at indices n, n+1 and n+2.
			double minX = pts.Min(p => p.X), maxX = pts.Max(p => p.X);
			double minY = pts.Min(p => p.Y), maxY = pts.Max(p => p.Y);
			Vector2d center = new Vector2d((minX + maxX) * 0.5, (minY + maxY) * 0.5);
			double size = Math.Max(maxX - minX, maxY - minY) * 20.0;
			var allPts = new List<Vector2d>(pts) {
				center + new Vector2d(-size, -size), center + new Vector2d(size, -size), center + new Vector2d(0, size)
			};
			int n = pts.Count;
			// 三角形の頂点、辺k (頂点k→k+1) の隣の三角形、外接円
			var nodes = new List<int[]>();
			// A neighbour of -1 means no triangle across that edge. Dead triangles stay in these
			// lists with alives false, so triangle numbers never shift.
			var neighbors = new List<int[]>();
			var circles = new List<(Vector2d Center, double R2)>();
			var alives = new List<bool>();
			Func<int, int, int, int> addTriangle = (a, b, c) => {
				Vector2d cc = GeometryUtils.GetCircumCenter(allPts[a], allPts[b], allPts[c]);
				nodes.Add(new int[] { a, b, c });
				neighbors.Add(new int[] { -1, -1, -1 });
				circles.Add((cc, (allPts[a] - cc).LengthSquared));
				alives.Add(true);
				return nodes.Count - 1;
			};
			int last = addTriangle(n, n + 1, n + 2);
			for (int i = 0; i < n; i++) {
				Vector2d p = allPts[i];
				// pを含む三角形まで歩く
				int t = last;
				// Starting from the newest triangle, the walk crosses any edge that has p strictly
				// on its right, which for a counter-clockwise triangle means outside it. It stops
				// at a triangle where no such edge exists, or after nodes.Count steps.
				for (int step = 0; step < nodes.Count; step++) {
					int k = -1;
					for (int m = 0; m < 3 && k == -1; m++) {
						Vector2d a = allPts[nodes[t][m]];
						k = GeometryUtils.Cross(allPts[nodes[t][(m + 1) % 3]] - a, p - a) < 0 ? m : -1;
					}
					if (k == -1) {
						break;
					}
					t = neighbors[t][k];
				}

				// 外接円がpを含む三角形をたどって穴をつくる (境界の辺がpから見えない三角形は外す)
				var excludes = new HashSet<int>();
				List<int> cavity;
				List<(int A, int B, int Outer)> boundary;
				while (true) {
					cavity = new List<int> { t };
					for (int q = 0; q < cavity.Count; q++) {
						foreach (int nb in neighbors[cavity[q]]) {
							// A breadth-first search grows the cavity through neighbours whose
							// circumcircle strictly contains p.
							if (nb != -1 && !cavity.Contains(nb) && !excludes.Contains(nb) && (p - circles[nb].Center).LengthSquared < circles[nb].R2) {
								cavity.Add(nb);
							}
						}
					}
					boundary = new List<(int A, int B, int Outer)>();
					int hidden = -1;
					foreach (int c in cavity) {
						for (int m = 0; m < 3; m++) {
							int nb = neighbors[c][m];
							if (nb != -1 && cavity.Contains(nb)) {
								continue;
							}
							Vector2d a = allPts[nodes[c][m]];
							Vector2d b = allPts[nodes[c][(m + 1) % 3]];
							// If p is not clearly left of a boundary edge (tolerance scaled by the
							// edge length squared), the new triangle on that edge would be flipped
							// or flat. That triangle is excluded and the cavity rebuilt. The start
							// triangle t is never excluded.
							if (c != t && GeometryUtils.Cross(b - a, p - a) <= 1.0e-12 * (b - a).LengthSquared) {
								hidden = c;
							}
							// Boundary edges keep the cavity's orientation A→B; Outer is the
							// triangle beyond the edge, or -1.
							boundary.Add((nodes[c][m], nodes[c][(m + 1) % 3], nb));
						}
					}
					if (hidden == -1) {
						break;
					}
					excludes.Add(hidden);
				}

				// 穴の境界とpで三角形をつくる
				var starts = new Dictionary<int, int>();
				var ends = new Dictionary<int, int>();
				foreach (var e in boundary) {
					// (A, B, p) is counter-clockwise because p lies left of A→B; its edge 0 is A→B
					// and faces Outer.
					int nt = addTriangle(e.A, e.B, i);
					neighbors[nt][0] = e.Outer;
					if (e.Outer != -1) {
						// Outer's side of this edge runs B→A and starts at B, so B's position in
						// Outer's nodes is that edge's index.
						neighbors[e.Outer][Array.IndexOf(nodes[e.Outer], e.B)] = nt;
					}
					// starts[v] is the new triangle whose boundary edge begins at v, and ends[v]
					// the one ending at v; the hole's boundary is one closed loop.
					starts[e.A] = nt;
					ends[e.B] = nt;
					last = nt;
				}
				foreach (var e in boundary) {
					// In (A, B, p), edge 1 (B→p) is shared with the triangle starting at B, and
					// edge 2 (p→A) with the triangle ending at A.
					neighbors[starts[e.A]][1] = starts[e.B];
					neighbors[starts[e.A]][2] = ends[e.A];
				}
				// Cavity triangles die only after the new triangles have been linked to their
				// outer neighbours.
				foreach (int c in cavity) {
					alives[c] = false;
				}
			}
			// Returns the live triangles that touch no super-triangle corner (index n or above).
			return Enumerable.Range(0, nodes.Count).Where(k => alives[k] && nodes[k].All(node => node < n)).Select(k => nodes[k]).ToList();
		}
	}
}
