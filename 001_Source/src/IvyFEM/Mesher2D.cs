using System;
using System.Collections.Generic;
using OpenTK;

namespace IvyFEM {
	/// <summary>
	/// 2次元の三角形メッシュ
	/// </summary>
	public class Mesher2D {
		public IList<Vector2d> Vertices { get; } = new List<Vector2d>();
		public IList<int[]> Triangles { get; } = new List<int[]>();
		public IList<uint> TriangleLoopIds { get; } = new List<uint>();
		public IDictionary<uint, IList<int>> EdgeNodes { get; } = new SortedDictionary<uint, IList<int>>();

		public Mesher2D(CadObject2D cad, double eLen, IList<uint> loopIds = null) {
			throw new NotImplementedException("IvyFEM mesher and FEWorld");
		}
	}

	/// <summary>
	/// 有限要素の世界 (メッシュと解析に必要な情報)
	/// </summary>
	public class FEWorld {
		public Mesher2D Mesh { get; private set; } = null;
		public IList<IList<int>> PortNodess { get; } = new List<IList<int>>();

		public FEWorld(Mesher2D mesh) {
			throw new NotImplementedException("IvyFEM mesher and FEWorld");
		}
	}
}
