/*
 * Keeps a 2D drawing of vertices, edges and the bounded faces they enclose, each in a sorted
 * dictionary keyed by an ID from its own counter. AddPolygon snaps each point to an existing
 * vertex or splits the edge it lies on. It then adds straight segments, split at vertices and at
 * crossings with straight edges, and finally calls UpdateLoops. UpdateLoops rebuilds every face
 * from the edge graph and hands old loop IDs to the new faces that share the most edges with them.
 * RemoveElement, Edge2D curve changes and CadObject2DMove also end in UpdateLoops, while Read
 * restores loops exactly as written without recomputing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OpenTK;
using IvyFEM.MathExLib;

namespace IvyFEM {
	/// <summary>
	/// CAD要素の種類
	/// </summary>
	public enum CadElementType {
		/// <summary>
		/// NotSet matches no branch in RemoveElement, which then returns false.
		/// </summary>
		NotSet,
		Vertex,
		Edge,
		Loop
	}

	/// <summary>
	/// 2次元CAD (頂点、辺、ループ)。IDは1から振り、1つのオブジェクトの中では使い回さない。
	/// ループは辺のつくる平面グラフの有界な面で、境界の[0]が外側 (反時計回り)、残りが穴 (時計回り)。
	/// </summary>
	public class CadObject2D {
		/// <summary>
		/// 同じ点とみなす距離
		/// </summary>
		public const double Tolerance = 1.0e-6;

		/// <summary>
		/// Coordinates keyed by vertex ID; Edge2D reads its endpoints from here through
		/// GetVertexCoord, so changing an entry reshapes every edge that uses it.
		/// </summary>
		protected SortedDictionary<uint, Vector2d> Vertexs = new SortedDictionary<uint, Vector2d>();
		protected SortedDictionary<uint, Edge2D> Edges = new SortedDictionary<uint, Edge2D>();
		/// <summary>
		/// Each loop is a list of cycles, each an ordered list of (edge, direction) steps with the
		/// face on the left; IsSameDir false means the edge is walked from V2 to V1.
		/// </summary>
		protected SortedDictionary<uint, List<List<(uint EdgeId, bool IsSameDir)>>> Loops =
			new SortedDictionary<uint, List<List<(uint EdgeId, bool IsSameDir)>>>();
		/// <summary>
		/// Counters only grow, apart from Clear and Read, so a removed element's ID is not issued
		/// again; ID 0 is never issued, and AddSegment and UpdateLoops use 0 to mean none.
		/// </summary>
		private uint NextVertexId = 1;
		private uint NextEdgeId = 1;
		private uint NextLoopId = 1;

		public void Clear() {
			Vertexs.Clear();
			Edges.Clear();
			Loops.Clear();
			NextVertexId = 1;
			NextEdgeId = 1;
			NextLoopId = 1;
		}

		/// <summary>
		/// Returns at once on self-copy, because Clear would otherwise empty the source before it
		/// is read.
		/// </summary>
		public void Copy(CadObject2D src) {
			if (src == this) {
				return;
			}
			Clear();
			foreach (var pair in src.Vertexs) {
				Vertexs.Add(pair.Key, pair.Value);
			}
			foreach (var pair in src.Edges) {
				// Edges are cloned with this object as owner, so their geometry reads this
				// object's vertices and not the source's.
				Edges.Add(pair.Key, pair.Value.Clone(this));
			}
			foreach (var pair in src.Loops) {
				// Each cycle list is copied, so later changes to one object's loops do not show in
				// the other.
				Loops.Add(pair.Key, pair.Value.Select(cycle => cycle.ToList()).ToList());
			}
			// The counters are copied too, keeping later IDs clear of the copied ones.
			NextVertexId = src.NextVertexId;
			NextEdgeId = src.NextEdgeId;
			NextLoopId = src.NextLoopId;
		}

		/// <summary>
		/// 閉じた折れ線を追加する。既存の頂点・辺との交点で分割し、ループを作り直す。
		/// </summary>
		/// <returns>多角形の辺のID (順に)</returns>
		public IList<uint> AddPolygon(IList<Vector2d> pts) {
			// Example: (0,0),(1,0),(1,1),(0,1),(0,0) becomes vertex IDs [1,2,3,4,1]; consecutive
			// repeats are skipped here and the closing repeat is dropped below, leaving [1,2,3,4].
			List<uint> vIds = new List<uint>();
			foreach (Vector2d pt in pts) {
				uint vId = AddPoint(pt);
				if (vIds.Count == 0 || vIds[vIds.Count - 1] != vId) {
					vIds.Add(vId);
				}
			}
			if (vIds.Count > 1 && vIds[0] == vIds[vIds.Count - 1]) {
				vIds.RemoveAt(vIds.Count - 1);
			}
			List<uint> edgeIds = new List<uint>();
			for (int i = 0; i < vIds.Count; i++) {
				// The modulo closes the ring with the segment from the last vertex back to the
				// first; a split segment returns several edge IDs, so the result can be longer
				// than the vertex count.
				edgeIds.AddRange(AddSegment(vIds[i], vIds[(i + 1) % vIds.Count]));
			}
			// Loops are rebuilt once, after every segment is in place, rather than once per
			// segment.
			UpdateLoops();
			return edgeIds;
		}

		/// <summary>
		/// 点を追加する (近くの頂点があればそれを使い、辺の上なら辺を分割する)
		/// </summary>
		private uint AddPoint(Vector2d pt) {
			// The first vertex in ID order within Tolerance wins, so a point near two vertices
			// snaps to the lower ID.
			foreach (var pair in Vertexs) {
				if ((pair.Value - pt).Length < Tolerance) {
					return pair.Key;
				}
			}
			uint vId = NextVertexId++;
			Vertexs.Add(vId, pt);
			// The key list is copied because SplitEdge adds an edge during the loop; only the
			// first edge in ID order within Tolerance is split.
			foreach (uint edgeId in Edges.Keys.ToList()) {
				double t;
				if ((Edges[edgeId].GetNearestPoint(pt, out t) - pt).Length < Tolerance) {
					SplitEdge(edgeId, vId);
					break;
				}
			}
			return vId;
		}

		/// <summary>
		/// 辺を頂点で2つに分ける (前半は元のID)
		/// </summary>
		private void SplitEdge(uint edgeId, uint vId) {
			// Example: edge 5 from vertex 1 to vertex 2, split at vertex 9, becomes edge 5 (1→9)
			// plus a new edge (9→2) with the next ID, so ID 5 stays on the half at V1.
			Edge2D edge = Edges[edgeId];
			Edge2D newEdge = edge.Clone(this);
			newEdge.V1 = vId;
			if (edge.CurveType == CurveType.Arc) {
				bool isLeft;
				double distRatio;
				edge.GetCurveArc(out isLeft, out distRatio);
				Vector2d p1 = Vertexs[edge.V1];
				Vector2d p2 = Vertexs[edge.V2];
				Vector2d p = Vertexs[vId];
				// The center comes from the original endpoints before V2 changes; each half then
				// gets the ratio that keeps this center and side, so both halves stay on one
				// circle.
				Vector2d c = GeometryUtils.GetArcCenter(p1, p2, isLeft, distRatio);
				edge.SetCurveArcNoUpdate(isLeft, GeometryUtils.GetArcDistRatio(p1, p, c, isLeft));
				newEdge.SetCurveArcNoUpdate(isLeft, GeometryUtils.GetArcDistRatio(p, p2, c, isLeft));
			}
			edge.V2 = vId;
			Edges.Add(NextEdgeId++, newEdge);
		}

		/// <summary>
		/// 線分を追加する (線分上の頂点、直線の辺との交点で分け、同じ2頂点を結ぶ直線の辺は使い回す)
		/// </summary>
		private IList<uint> AddSegment(uint vId1, uint vId2) {
			Vector2d pa = Vertexs[vId1];
			Vector2d pb = Vertexs[vId2];
			// Points on the segment are held as (parameter along pa→pb, vertex ID), starting with
			// the two ends at 0 and 1.
			var pts = new List<(double T, uint VId)> { (0.0, vId1), (1.0, vId2) };
			// Existing vertices within Tolerance of the segment join the list at their projected
			// parameter.
			foreach (var pair in Vertexs) {
				double t;
				if (pair.Key != vId1 && pair.Key != vId2 &&
					(GeometryUtils.NearestPointOnSegment(pair.Value, pa, pb, out t) - pair.Value).Length < Tolerance) {
					pts.Add((t, pair.Key));
				}
			}
			// Only straight edges are tested, and only interior crossings count; each crossing
			// gets a new vertex on this segment and splits the other edge there. The key list is a
			// copy because SplitEdge adds edges.
			foreach (uint edgeId in Edges.Keys.ToList()) {
				Edge2D edge = Edges[edgeId];
				double t;
				double u;
				if (edge.CurveType == CurveType.Line &&
					GeometryUtils.IsCrossingSegments(pa, pb, Vertexs[edge.V1], Vertexs[edge.V2], Tolerance, out t, out u)) {
					uint vId = NextVertexId++;
					Vertexs.Add(vId, pa + t * (pb - pa));
					SplitEdge(edgeId, vId);
					pts.Add((t, vId));
				}
			}
			// After sorting by parameter, neighbouring entries give the pieces of the segment;
			// equal neighbours are skipped below, so no zero-length edge is made.
			pts.Sort((a, b) => a.T.CompareTo(b.T));

			List<uint> edgeIds = new List<uint>();
			for (int i = 0; i + 1 < pts.Count; i++) {
				uint u = pts[i].VId;
				uint v = pts[i + 1].VId;
				if (u == v) {
					continue;
				}
				// A straight edge already joining u and v in either direction is reused; with
				// none, FirstOrDefault gives the default pair whose Key is 0, which no edge has.
				uint edgeId = Edges.FirstOrDefault(pair => pair.Value.CurveType == CurveType.Line &&
					((pair.Value.V1 == u && pair.Value.V2 == v) || (pair.Value.V1 == v && pair.Value.V2 == u))).Key;
				if (edgeId == 0) {
					edgeId = NextEdgeId++;
					Edges.Add(edgeId, new Edge2D(this, u, v));
				}
				edgeIds.Add(edgeId);
			}
			return edgeIds;
		}

		/// <summary>
		/// ループ (有界な面) を作り直す。面は辺を最も多く共有する元のループのIDを引き継ぐ。
		/// </summary>
		internal void UpdateLoops() {
			// 半辺 h: 辺 edgeIds[h / 2] の順方向 (hが偶数) と逆方向
			List<uint> edgeIds = Edges.Keys.ToList();
			// Half-edge h belongs to edge edgeIds[h / 2]; h ^ 1 is its twin, the same edge walked
			// the other way.
			int halfEdgeCount = edgeIds.Count * 2;
			double[] angles = new double[halfEdgeCount];
			var outgoings = new Dictionary<uint, List<int>>();
			for (int h = 0; h < halfEdgeCount; h++) {
				Edge2D edge = Edges[edgeIds[h / 2]];
				bool isSameDir = (h % 2 == 0);
				uint vId = isSameDir ? edge.V1 : edge.V2;
				// The direction is sampled just inside the curve, t = 0.001 from the start vertex,
				// so an arc is ordered by its direction at the vertex rather than by its chord.
				Vector2d dir = edge.GetPoint(isSameDir ? 1.0e-3 : 1.0 - 1.0e-3) - Vertexs[vId];
				angles[h] = Math.Atan2(dir.Y, dir.X);
				if (!outgoings.ContainsKey(vId)) {
					outgoings.Add(vId, new List<int>());
				}
				outgoings[vId].Add(h);
			}
			// After sorting, each vertex lists its outgoing half-edges counterclockwise by angle
			// in (-π, π].
			foreach (List<int> outgoing in outgoings.Values) {
				outgoing.Sort((a, b) => angles[a].CompareTo(angles[b]));
			}

			// 左側を面として半辺をたどる
			var cycles = new List<List<(uint EdgeId, bool IsSameDir)>>();
			bool[] visited = new bool[halfEdgeCount];
			for (int h0 = 0; h0 < halfEdgeCount; h0++) {
				var cycle = new List<(uint EdgeId, bool IsSameDir)>();
				// At each vertex the walk finds the twin of the arriving half-edge and takes the
				// half-edge just before it in counterclockwise order, which keeps the traced face
				// on the left. Visited marks put each half-edge on exactly one cycle.
				for (int h = h0; !visited[h];) {
					visited[h] = true;
					Edge2D edge = Edges[edgeIds[h / 2]];
					cycle.Add((edgeIds[h / 2], h % 2 == 0));
					List<int> outgoing = outgoings[h % 2 == 0 ? edge.V2 : edge.V1];
					int index = outgoing.IndexOf(h ^ 1);
					h = outgoing[(index + outgoing.Count - 1) % outgoing.Count];
				}
				if (cycle.Count > 0) {
					cycles.Add(cycle);
				}
			}

			// 連結成分
			var parents = Vertexs.Keys.ToDictionary(vId => vId, vId => vId);
			// Union-find over vertices groups them into connected components; find compresses
			// paths as it recurses.
			Func<uint, uint> find = null;
			find = vId => parents[vId] == vId ? vId : (parents[vId] = find(parents[vId]));
			foreach (Edge2D edge in Edges.Values) {
				parents[find(edge.V1)] = find(edge.V2);
			}

			// 正の面積の閉路が面の外側、負の面積の閉路はそれを含む最小の面の穴
			var polygons = cycles.Select(cycle => GetCyclePolygon(cycle, null)).ToList();
			// Counterclockwise cycles (area above Tolerance²) bound faces; clockwise ones (below
			// -Tolerance²) are the outer sides of components. Near-zero ones, such as the walk
			// around a dangling tree of edges, are dropped.
			var areas = polygons.Select(polygon => GeometryUtils.GetPolygonArea(polygon)).ToList();
			double minArea = Tolerance * Tolerance;
			var outers = Enumerable.Range(0, cycles.Count).Where(i => areas[i] > minArea).ToList();
			var faces = outers.Select(i => new List<List<(uint EdgeId, bool IsSameDir)>> { cycles[i] }).ToList();
			// Each clockwise cycle becomes a hole of the smallest face of another component that
			// contains its first point; with no such face it is dropped. Faces of its own
			// component are skipped because that point lies on their edges.
			for (int i = 0; i < cycles.Count; i++) {
				if (areas[i] >= -minArea) {
					continue;
				}
				uint component = find(Edges[cycles[i][0].EdgeId].V1);
				int best = -1;
				for (int k = 0; k < outers.Count; k++) {
					int j = outers[k];
					if (find(Edges[cycles[j][0].EdgeId].V1) != component &&
						GeometryUtils.IsPointInPolygon(polygons[i][0], polygons[j]) &&
						(best == -1 || areas[j] < areas[outers[best]])) {
						best = k;
					}
				}
				if (best != -1) {
					faces[best].Add(cycles[i]);
				}
			}

			// IDを引き継ぐ
			var candidates = new List<(int Count, int Face, uint LoopId)>();
			// Each new face is scored against each old loop by how many distinct old edge IDs it
			// holds; a split edge keeps its ID on its first half, so it still matches.
			for (int f = 0; f < faces.Count; f++) {
				var faceEdgeIds = new HashSet<uint>(faces[f].SelectMany(cycle => cycle.Select(x => x.EdgeId)));
				foreach (var pair in Loops) {
					int count = pair.Value.SelectMany(cycle => cycle.Select(x => x.EdgeId)).Distinct().Count(faceEdgeIds.Contains);
					if (count > 0) {
						candidates.Add((count, f, pair.Key));
					}
				}
			}
			// Greedy matching, highest count first, ties by face order then lower loop ID.
			// Example: loop 1 on edges {1,2,3,4} cut by edge 5 into faces {1,2,5} and {3,4,5};
			// both score 2, the face found first keeps ID 1, the other gets NextLoopId.
			candidates = candidates.OrderByDescending(x => x.Count).ThenBy(x => x.Face).ThenBy(x => x.LoopId).ToList();
			uint[] faceLoopIds = new uint[faces.Count];
			var usedLoopIds = new HashSet<uint>();
			foreach (var candidate in candidates) {
				if (faceLoopIds[candidate.Face] == 0 && !usedLoopIds.Contains(candidate.LoopId)) {
					faceLoopIds[candidate.Face] = candidate.LoopId;
					usedLoopIds.Add(candidate.LoopId);
				}
			}
			Loops.Clear();
			for (int f = 0; f < faces.Count; f++) {
				Loops.Add(faceLoopIds[f] != 0 ? faceLoopIds[f] : NextLoopId++, faces[f]);
			}
		}

		/// <summary>
		/// 要素を削除する (頂点はその辺ごと、ループは他のループと共有しない辺を削除。辺のなくなった頂点も削除)
		/// </summary>
		public bool RemoveElement(CadElementType type, uint id) {
			// Removing a vertex removes its edges; the vertex itself then goes with the other
			// edgeless vertices below.
			if (type == CadElementType.Vertex && Vertexs.ContainsKey(id)) {
				foreach (var pair in Edges.Where(pair => pair.Value.V1 == id || pair.Value.V2 == id).ToList()) {
					Edges.Remove(pair.Key);
				}
			} else if (type == CadElementType.Edge && Edges.ContainsKey(id)) {
				Edges.Remove(id);
			} else if (type == CadElementType.Loop && Loops.ContainsKey(id)) {
				// For a loop, edges also used by any other loop stay, so neighbours keep their
				// boundaries.
				var sharedEdgeIds = new HashSet<uint>(Loops.Where(pair => pair.Key != id)
					.SelectMany(pair => pair.Value.SelectMany(cycle => cycle.Select(x => x.EdgeId))));
				foreach (var cycle in Loops[id]) {
					foreach (var x in cycle.Where(x => !sharedEdgeIds.Contains(x.EdgeId))) {
						Edges.Remove(x.EdgeId);
					}
				}
			} else {
				// An unknown ID or NotSet returns false with nothing changed and no loop rebuild.
				return false;
			}
			// Every vertex left without an edge is removed, including any that had none before
			// this call.
			var usedVIds = new HashSet<uint>(Edges.Values.SelectMany(edge => new[] { edge.V1, edge.V2 }));
			foreach (uint vId in Vertexs.Keys.Where(vId => !usedVIds.Contains(vId)).ToList()) {
				Vertexs.Remove(vId);
			}
			UpdateLoops();
			return true;
		}

		/// <summary>
		/// The ID getters return new lists, so callers may change them without touching the CAD.
		/// </summary>
		public IList<uint> GetVertexIds() {
			return Vertexs.Keys.ToList();
		}

		public IList<uint> GetEdgeIds() {
			return Edges.Keys.ToList();
		}

		public IList<uint> GetLoopIds() {
			return Loops.Keys.ToList();
		}

		public Vector2d GetVertexCoord(uint id) {
			return Vertexs[id];
		}

		public Edge2D GetEdge(uint id) {
			return Edges[id];
		}

		/// <summary>
		/// ループの多角形 ([0]が外側、残りが穴)
		/// </summary>
		/// <param name="edgePolylines">辺の折れ線 (V1からV2まで)。nullなら辺の GetPolyline</param>
		public IList<IList<Vector2d>> GetLoopPolygons(uint loopId, IDictionary<uint, IList<Vector2d>> edgePolylines = null) {
			// Each cycle becomes one point ring in the loop's order, so [0] is the outer boundary.
			// Given polylines must cover every edge of the loop and run V1 to V2.
			return Loops[loopId].Select(cycle => GetCyclePolygon(cycle, edgePolylines)).ToList();
		}

		/// <summary>
		/// Each polyline's last point is dropped because it is the next edge's first point, so the
		/// ring is open; a reversed edge is read from its last point down to index 1.
		/// </summary>
		private IList<Vector2d> GetCyclePolygon(IList<(uint EdgeId, bool IsSameDir)> cycle, IDictionary<uint, IList<Vector2d>> edgePolylines) {
			var pts = new List<Vector2d>();
			foreach (var x in cycle) {
				IList<Vector2d> polyline = edgePolylines != null ? edgePolylines[x.EdgeId] : Edges[x.EdgeId].GetPolyline();
				for (int i = 0; i < polyline.Count - 1; i++) {
					pts.Add(polyline[x.IsSameDir ? i : polyline.Count - 1 - i]);
				}
			}
			return pts;
		}

		/// <summary>
		/// The point must lie inside the outer ring and outside every hole.
		/// </summary>
		public bool IsPointInLoop(uint loopId, Vector2d pt) {
			return GeometryUtils.IsPointInPolygonWithHoles(pt, GetLoopPolygons(loopId));
		}

		/// <summary>
		/// 辺に接するループ
		/// </summary>
		public IList<uint> GetLoopIdsOfEdge(uint edgeId) {
			return Loops.Where(pair => pair.Value.Any(cycle => cycle.Any(x => x.EdgeId == edgeId)))
				.Select(pair => pair.Key).ToList();
		}

		/// <summary>
		/// Both ends of every edge in every cycle, each ID once.
		/// </summary>
		protected IList<uint> GetLoopVertexIds(uint loopId) {
			return Loops[loopId].SelectMany(cycle => cycle.SelectMany(x => new[] { Edges[x.EdgeId].V1, Edges[x.EdgeId].V2 }))
				.Distinct().ToList();
		}

		/// <summary>
		/// テキストに書き出す (IDを含めてそのまま)
		/// </summary>
		public void Write(TextWriter writer) {
			// Each header carries the count and the next ID, so Read can restore the counters and
			// later IDs do not collide.
			writer.WriteLine("Vertices {0} {1}", Vertexs.Count, NextVertexId);
			foreach (var pair in Vertexs) {
				writer.WriteLine("{0} {1} {2}", pair.Key, IOUtils.ToText(pair.Value.X), IOUtils.ToText(pair.Value.Y));
			}
			writer.WriteLine("Edges {0} {1}", Edges.Count, NextEdgeId);
			foreach (var pair in Edges) {
				bool isLeft;
				double distRatio;
				pair.Value.GetCurveArc(out isLeft, out distRatio);
				// Line edges also write their stored arc fields; Read applies them only when the
				// type is Arc.
				writer.WriteLine("{0} {1} {2} {3} {4} {5}", pair.Key, pair.Value.V1, pair.Value.V2,
					(int)pair.Value.CurveType, isLeft ? 1 : 0, IOUtils.ToText(distRatio));
			}
			writer.WriteLine("Loops {0} {1}", Loops.Count, NextLoopId);
			// Example: loop 3 with one cycle of edge 1, edge 2 walked backward, then edge 4 is
			// written as 3 1 3 1 -2 4.
			foreach (var pair in Loops) {
				// ID 閉路の数 (閉路の辺の数 辺のID(逆向きは負)...)...
				writer.WriteLine("{0} {1} {2}", pair.Key, pair.Value.Count, string.Join(" ", pair.Value.Select(cycle =>
					cycle.Count + " " + string.Join(" ", cycle.Select(x => (x.IsSameDir ? "" : "-") + x.EdgeId)))));
			}
		}

		/// <summary>
		/// Writeで書き出したテキストを読み込む
		/// </summary>
		public void Read(TextReader reader) {
			// Expects the three sections in Write's order; a wrong header raises FormatException
			// from ReadTokens, and a short file raises EndOfStreamException.
			Clear();
			string[] tokens = IOUtils.ReadTokens(reader, "Vertices");
			int count = int.Parse(tokens[1]);
			NextVertexId = uint.Parse(tokens[2]);
			for (int i = 0; i < count; i++) {
				tokens = IOUtils.ReadTokens(reader, null);
				Vertexs.Add(uint.Parse(tokens[0]), new Vector2d(IOUtils.ToDouble(tokens[1]), IOUtils.ToDouble(tokens[2])));
			}
			tokens = IOUtils.ReadTokens(reader, "Edges");
			count = int.Parse(tokens[1]);
			NextEdgeId = uint.Parse(tokens[2]);
			for (int i = 0; i < count; i++) {
				tokens = IOUtils.ReadTokens(reader, null);
				// Edges are built with this object as owner; only Arc edges get their side and
				// ratio, the rest stay straight.
				Edge2D edge = new Edge2D(this, uint.Parse(tokens[1]), uint.Parse(tokens[2]));
				if ((CurveType)int.Parse(tokens[3]) == CurveType.Arc) {
					edge.SetCurveArcNoUpdate(tokens[4] == "1", IOUtils.ToDouble(tokens[5]));
				}
				Edges.Add(uint.Parse(tokens[0]), edge);
			}
			tokens = IOUtils.ReadTokens(reader, "Loops");
			count = int.Parse(tokens[1]);
			NextLoopId = uint.Parse(tokens[2]);
			for (int i = 0; i < count; i++) {
				tokens = IOUtils.ReadTokens(reader, null);
				var cycles = new List<List<(uint EdgeId, bool IsSameDir)>>();
				// After the ID and cycle count come runs of a length n followed by n signed edge
				// IDs, a leading minus meaning V2 to V1.
				int index = 2;
				for (int c = int.Parse(tokens[1]); c > 0; c--) {
					int n = int.Parse(tokens[index++]);
					cycles.Add(tokens.Skip(index).Take(n).Select(s => (uint.Parse(s.TrimStart('-')), !s.StartsWith("-"))).ToList());
					index += n;
				}
				// Loops are stored as read, without UpdateLoops, so their IDs and cycle order
				// survive unchanged.
				Loops.Add(uint.Parse(tokens[0]), cycles);
			}
		}
	}
}
