/*
 * Draws a triangle mesh with immediate-mode OpenGL in up to three passes. The first fills the
 * triangles, either in the single Color or by mapping per-vertex Values through a blue-to-red
 * scale. The second draws black triangle outlines, and the third draws one black arrow per
 * triangle, starting at its centroid. The vertex and triangle lists are held by reference, so
 * changes made to them show on the next Draw. Values is indexed by vertex number and Arrows by
 * triangle number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace IvyFEM {
	/// <summary>
	/// 三角形メッシュの描画 (OpenGL): 単色か頂点の値の色で塗り、辺と三角形ごとの矢印を描く
	/// </summary>
	public class MeshDrawer {
		/// <summary>
		/// The constructor stores the caller's list references; it does not copy the lists.
		/// </summary>
		private IList<Vector2d> Vertices;
		private IList<int[]> Triangles;

		public Color4 Color { get; set; } = Color4.White;

		/// <summary>
		/// 頂点の値 (nullなら単色で塗る)
		/// </summary>
		public double[] Values { get; set; } = null;

		public bool IsDrawFace { get; set; } = true;
		public bool IsDrawEdge { get; set; } = false;

		/// <summary>
		/// 三角形ごとのベクトル (nullなら描かない)
		/// </summary>
		public IList<Vector2d> Arrows { get; set; } = null;

		public MeshDrawer(IList<Vector2d> vertices, IList<int[]> triangles) {
			Vertices = vertices;
			Triangles = triangles;
		}

		public void Draw() {
			if (IsDrawFace) {
				// min and max scale each value to 0..1; for example, values from 2 to 6 map 4 to
				// 0.5. When every value is equal (max == min), all vertices get the middle color
				// 0.5 rather than dividing by zero.
				double min = Values != null ? Values.Min() : 0;
				double max = Values != null ? Values.Max() : 0;
				GL.Begin(PrimitiveType.Triangles);
				foreach (int[] tri in Triangles) {
					foreach (int node in tri) {
						// The color is set per vertex, so a triangle whose vertices have different
						// values is shaded between their colors.
						GL.Color4(Values != null ? GetColorMapColor(max > min ? (Values[node] - min) / (max - min) : 0.5) : Color);
						GL.Vertex2(Vertices[node].X, Vertices[node].Y);
					}
				}
				GL.End();
			}
			if (IsDrawEdge) {
				GL.Color4(Color4.Black);
				GL.Begin(PrimitiveType.Lines);
				foreach (int[] tri in Triangles) {
					// k and (k+1)%3 walk the edges 0→1, 1→2 and 2→0, so an edge shared by two
					// triangles is drawn twice.
					for (int k = 0; k < 3; k++) {
						GL.Vertex2(Vertices[tri[k]].X, Vertices[tri[k]].Y);
						GL.Vertex2(Vertices[tri[(k + 1) % 3]].X, Vertices[tri[(k + 1) % 3]].Y);
					}
				}
				GL.End();
			}
			if (Arrows != null && Arrows.Count > 0) {
				// 最大の矢印を三角形の辺の長さ程度にする
				double maxLength = Arrows.Max(v => v.Length);
				// The longest arrow is made as long as √(2·area) of the first triangle, the leg of
				// a right isosceles triangle of that area; an area of 0.5 gives length 1. If every
				// arrow has zero length, the scale is 0.
				double scale = maxLength > 0 ? Math.Sqrt(2.0 * Math.Abs(GetArea(Triangles[0]))) / maxLength : 0;
				GL.Color4(Color4.Black);
				GL.Begin(PrimitiveType.Lines);
				for (int i = 0; i < Triangles.Count; i++) {
					// The centroid is the mean of the three vertex positions.
					Vector2d p = Triangles[i].Aggregate(Vector2d.Zero, (sum, node) => sum + Vertices[node]) / 3.0;
					Vector2d v = Arrows[i] * scale;
					Vector2d q = p + v;
					// The two barb ends sit 30% of the arrow back from the tip and 15% of its
					// length to either side; the six points below form three segments: shaft,
					// barb, barb.
					Vector2d head1 = q - v * 0.3 + v.PerpendicularLeft * 0.15;
					Vector2d head2 = q - v * 0.3 - v.PerpendicularLeft * 0.15;
					foreach (Vector2d x in new[] { p, q, q, head1, q, head2 }) {
						GL.Vertex2(x.X, x.Y);
					}
				}
				GL.End();
			}
		}

		private double GetArea(int[] tri) {
			return MathExLib.GeometryUtils.GetPolygonArea(tri.Select(node => Vertices[node]).ToList());
		}

		/// <summary>
		/// 0～1の値の色 (青→水色→緑→黄→赤)
		/// </summary>
		public static Color4 GetColorMapColor(double x) {
			// The map is piecewise linear: 0 gives blue, 0.25 cyan, 0.5 green, 0.75 yellow and 1
			// red. Inputs outside 0..1 clamp to the end colors.
			float r = (float)Math.Max(0.0, Math.Min(1.0, 4.0 * x - 2.0));
			float g = (float)Math.Max(0.0, Math.Min(1.0, Math.Min(4.0 * x, 4.0 - 4.0 * x)));
			float b = (float)Math.Max(0.0, Math.Min(1.0, 2.0 - 4.0 * x));
			return new Color4(r, g, b, 1.0f);
		}
	}
}
