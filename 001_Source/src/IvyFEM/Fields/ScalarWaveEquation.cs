using System;
using OpenTK;

namespace IvyFEM.Fields.InductionField {
	/// <summary>
	/// スカラー波動方程式 ∇・(p∇φ) + k0^2 q φ = 0 の要素行列
	/// </summary>
	public class ScalarWaveEquation {
		private const string NotImplementedMessage = "Analysis tab: the waveguide Solver (FEM sweep, S matrix, plots, field view)";

		public static void CalcTriangleMatrices(Vector2d p1, Vector2d p2, Vector2d p3, double p, double q, double[,] K, double[,] M) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public static void CalcLineMatrices(double length, double p, double q, double[,] K, double[,] M) {
			throw new NotImplementedException(NotImplementedMessage);
		}
	}
}
