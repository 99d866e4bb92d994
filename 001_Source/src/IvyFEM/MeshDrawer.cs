using System;
using System.Collections.Generic;
using OpenTK;
using OpenTK.Graphics;

namespace IvyFEM {
	/// <summary>
	/// 三角形メッシュの描画
	/// </summary>
	public class MeshDrawer {
		public Color4 Color { get; set; } = Color4.White;
		public double[] Values { get; set; } = null;
		public bool IsDrawEdge { get; set; } = false;
		public IList<Vector2d> Arrows { get; set; } = null;

		public MeshDrawer(IList<Vector2d> vertices, IList<int[]> triangles) {
		}

		public void Draw() {
			throw new NotImplementedException("Design tab: CadDesign2D, CalcDraw2D, drawing, and the vertex, material and mesh windows");
		}
	}
}
