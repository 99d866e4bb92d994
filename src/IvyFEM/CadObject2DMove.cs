/*
 * Moves vertices by assigning new coordinates and then calls UpdateLoops; MoveEdge and MoveLoop
 * shift each affected vertex once by the same delta, while MoveVertex sets one absolute position.
 */
using System.Collections.Generic;
using System.Linq;
using OpenTK;

namespace IvyFEM {
	/// <summary>
	/// 頂点・辺・ループを移動できる2次元CAD
	/// </summary>
	public class CadObject2DMove : CadObject2D {
		public void MoveVertex(uint id, Vector2d pos) {
			Vertexs[id] = pos;
			UpdateLoops();
		}

		public void MoveEdge(uint id, Vector2d delta) {
			MoveVertices(new uint[] { Edges[id].V1, Edges[id].V2 }, delta);
		}

		public void MoveLoop(uint id, Vector2d delta) {
			MoveVertices(GetLoopVertexIds(id), delta);
		}

		private void MoveVertices(IEnumerable<uint> vIds, Vector2d delta) {
			foreach (uint vId in vIds.Distinct()) {
				Vertexs[vId] += delta;
			}
			UpdateLoops();
		}
	}
}
