/*
 * Holds a mesh with per-triangle material numbers and, for each port, an ordered list of node
 * numbers joined from mesh edge node lists.
 */
using System.Collections.Generic;
using System.Linq;

namespace IvyFEM {
	/// <summary>
	/// 有限要素の世界: メッシュ (節点 = メッシュの頂点) と、解析に必要な三角形の材料、ポートの節点の並び
	/// </summary>
	public class FEWorld {
		public Mesher2D Mesh { get; private set; } = null;

		/// <summary>
		/// 三角形の材料の番号
		/// </summary>
		public IList<int> TriangleMaterials { get; } = new List<int>();

		/// <summary>
		/// ポートの節点 (境界に沿った順)
		/// </summary>
		public IList<IList<int>> PortNodess { get; } = new List<IList<int>>();

		public FEWorld(Mesher2D mesh) {
			Mesh = mesh;
		}

		/// <summary>
		/// ポートを追加する: 辺の節点をつながる順に並べる
		/// </summary>
		public IList<int> AddPort(IList<uint> edgeIds) {
			// Edges missing from Mesh.EdgeNodes are skipped; each list is copied, so reversing it
			// leaves the mesh data untouched.
			var rest = edgeIds.Where(Mesh.EdgeNodes.ContainsKey).Select(edgeId => Mesh.EdgeNodes[edgeId].ToList()).ToList();
			List<int> nodes = new List<int>();
			while (rest.Count > 0) {
				// Example: chains [1,2,3] and [5,4,3] give [1,2,3], then [5,4,3] reversed to
				// [3,4,5] and joined without its repeated 3, giving [1,2,3,4,5]. A chain touching
				// neither end is appended whole.
				List<int> chain = rest.FirstOrDefault(x => nodes.Count == 0 || x.Contains(nodes[0]) || x.Contains(nodes[nodes.Count - 1])) ?? rest[0];
				rest.Remove(chain);
				if (nodes.Count == 0) {
					nodes.AddRange(chain);
					continue;
				}
				if (chain[chain.Count - 1] == nodes[0] || chain[0] == nodes[0]) {
					// 始まりにつなぐ
					nodes.Reverse();
				}
				if (chain[0] != nodes[nodes.Count - 1]) {
					chain.Reverse();
				}
				nodes.AddRange(chain.Skip(chain[0] == nodes[nodes.Count - 1] ? 1 : 0));
			}
			PortNodess.Add(nodes);
			return nodes;
		}
	}
}
