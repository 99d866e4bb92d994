/*
 * Builds linear finite element matrices for the scalar wave equation: element stiffness K and mass
 * M for triangles and line segments, plus a global row-wise sparse assembly over a mesh's
 * triangles with p and q chosen per triangle.
 */
using System;
using System.Collections.Generic;
using OpenTK;

namespace IvyFEM.Fields.InductionField {
	/// <summary>
	/// スカラー波動方程式 ∇・(p∇φ) + k0^2 q φ = 0 の線形要素
	/// </summary>
	public class ScalarWaveEquation {
		/// <summary>
		/// 三角形の形状関数の勾配 ∇Ni と面積
		/// </summary>
		public static Vector2d[] CalcTriangleGradients(Vector2d p1, Vector2d p2, Vector2d p3, out double area) {
			Vector2d[] pts = { p1, p2, p3 };
			// The area is signed, positive when p1, p2, p3 run counterclockwise. Example:
			// (0,0),(1,0),(0,1) gives area 0.5 and ∇N1 = (-1,-1).
			area = MathExLib.GeometryUtils.Cross(p2 - p1, p3 - p1) * 0.5;
			Vector2d[] grads = new Vector2d[3];
			for (int i = 0; i < 3; i++) {
				Vector2d pj = pts[(i + 1) % 3];
				Vector2d pk = pts[(i + 2) % 3];
				grads[i] = new Vector2d(pj.Y - pk.Y, pk.X - pj.X) / (2.0 * area);
			}
			return grads;
		}

		/// <summary>
		/// 三角形要素の K = ∫p∇Ni・∇Nj と M = ∫q Ni Nj
		/// </summary>
		public static void CalcTriangleMatrices(Vector2d p1, Vector2d p2, Vector2d p3, double p, double q, double[,] K, double[,] M) {
			double area;
			Vector2d[] grads = CalcTriangleGradients(p1, p2, p3, out area);
			for (int i = 0; i < 3; i++) {
				for (int j = 0; j < 3; j++) {
					K[i, j] = p * Vector2d.Dot(grads[i], grads[j]) * area;
					// The exact integral of Ni Nj over a triangle is A/6 on the diagonal and A/12
					// off it.
					M[i, j] = q * area / 12.0 * (i == j ? 2.0 : 1.0);
				}
			}
		}

		/// <summary>
		/// 線要素の K = ∫p dNi/ds dNj/ds と M = ∫q Ni Nj
		/// </summary>
		public static void CalcLineMatrices(double length, double p, double q, double[,] K, double[,] M) {
			for (int i = 0; i < 2; i++) {
				for (int j = 0; j < 2; j++) {
					// Example: length 2 and p = q = 1 give K = [[0.5,-0.5],[-0.5,0.5]] and M =
					// [[2/3,1/3],[1/3,2/3]].
					K[i, j] = p / length * (i == j ? 1.0 : -1.0);
					M[i, j] = q * length / 6.0 * (i == j ? 2.0 : 1.0);
				}
			}
		}

		/// <summary>
		/// 全体のKとM (行ごとの疎行列)
		/// </summary>
		/// <param name="getPQ">三角形の番号からpとq</param>
		public static void CalcGlobalMatrices(Mesher2D mesh, Func<int, (double P, double Q)> getPQ,
			out Dictionary<int, double>[] K, out Dictionary<int, double>[] M) {
			int n = mesh.Vertices.Count;
			K = new Dictionary<int, double>[n];
			M = new Dictionary<int, double>[n];
			for (int i = 0; i < n; i++) {
				K[i] = new Dictionary<int, double>();
				M[i] = new Dictionary<int, double>();
			}
			double[,] Ke = new double[3, 3];
			double[,] Me = new double[3, 3];
			// Ke and Me are overwritten for each triangle; entries are summed into rows keyed by
			// mesh vertex index, so a node shared by several triangles collects every
			// contribution.
			for (int t = 0; t < mesh.Triangles.Count; t++) {
				int[] tri = mesh.Triangles[t];
				var pq = getPQ(t);
				CalcTriangleMatrices(mesh.Vertices[tri[0]], mesh.Vertices[tri[1]], mesh.Vertices[tri[2]], pq.P, pq.Q, Ke, Me);
				for (int i = 0; i < 3; i++) {
					for (int j = 0; j < 3; j++) {
						K[tri[i]].TryGetValue(tri[j], out double k);
						K[tri[i]][tri[j]] = k + Ke[i, j];
						M[tri[i]].TryGetValue(tri[j], out double m);
						M[tri[i]][tri[j]] = m + Me[i, j];
					}
				}
			}
		}
	}
}
