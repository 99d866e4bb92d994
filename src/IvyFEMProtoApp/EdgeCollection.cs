/*
 * Holds the edge ids of one port in order; the copy constructor copies the ids into its own new
 * list.
 */
using System.Collections.Generic;

namespace IvyFEMProtoApp {
	/// <summary>
	/// エッジコレクション (1つのポートのエッジを順に並べたもの)
	/// </summary>
	public class EdgeCollection {
		public IList<uint> EdgeIds { get; private set; } = new List<uint>();

		public EdgeCollection() {
		}

		public EdgeCollection(EdgeCollection src) {
			foreach (uint edgeId in src.EdgeIds) {
				EdgeIds.Add(edgeId);
			}
		}
	}
}
