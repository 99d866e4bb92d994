/*
 * Solves complex sparse linear systems by banded Gaussian elimination after a reverse
 * Cuthill-McKee renumbering. Generalized eigenproblems with a positive definite B are reduced by
 * Cholesky to a standard problem that MathNet.Numerics solves. The sparse form is a list of row
 * dictionaries from column to value, the same row form that CalcGlobalMatrices produces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using MathNet.Numerics.LinearAlgebra;

namespace IvyFEM.Lapack {
	/// <summary>
	/// 線形代数: 複素バンド行列のLU分解 (逆Cuthill-McKee順)、一般化固有値問題 (Cholesky分解で標準形にしてMathNet.NumericsのEVD)
	/// </summary>
	public class MatrixFunctions {
		/// <summary>
		/// 逆Cuthill-McKee順 (行列のバンド幅を小さくする節点の順)
		/// </summary>
		public static int[] GetReverseCuthillMcKeeOrder<T>(IList<Dictionary<int, T>> rows) {
			int n = rows.Count;
			var order = new List<int>(n);
			bool[] visited = new bool[n];
			while (order.Count < n) {
				// まだたどっていない節点のうち、つながりの最も少ない節点から幅優先でたどる
				int start = Enumerable.Range(0, n).Where(i => !visited[i]).OrderBy(i => rows[i].Count).First();
				visited[start] = true;
				order.Add(start);
				// The order list doubles as the queue, read from position q; nodes are marked when
				// queued, so none is added twice. The outer loop restarts in each unreached
				// component.
				for (int q = order.Count - 1; q < order.Count; q++) {
					foreach (int j in rows[order[q]].Keys.Where(j => !visited[j]).OrderBy(j => rows[j].Count).ToList()) {
						visited[j] = true;
						order.Add(j);
					}
				}
			}
			order.Reverse();
			return order.ToArray();
		}

		/// <summary>
		/// 複素連立1次方程式 A x = b を解く (Aは行ごとの疎行列。バンド行列としてピボットなしでLU分解する)
		/// </summary>
		public static Complex[] SolveComplexSparse(IList<Dictionary<int, Complex>> rows, Complex[] b) {
			int n = rows.Count;
			int[] order = GetReverseCuthillMcKeeOrder(rows);
			int[] pos = new int[n];
			for (int i = 0; i < n; i++) {
				pos[order[i]] = i;
			}
			// w is the half bandwidth after renumbering. Elimination without row exchanges creates
			// fill only inside the band, so n × (2w + 1) storage holds the whole factorization.
			// Example: a tridiagonal matrix gives w = 1 and three stored columns.
			int w = Enumerable.Range(0, n).Max(i => rows[i].Keys.Select(j => Math.Abs(pos[i] - pos[j])).DefaultIfEmpty(0).Max());
			// band[i, j - i + w] = A[i, j] (並べ替えた番号)
			Complex[,] band = new Complex[n, 2 * w + 1];
			Complex[] x = new Complex[n];
			for (int i = 0; i < n; i++) {
				foreach (var pair in rows[i]) {
					band[pos[i], pos[pair.Key] - pos[i] + w] += pair.Value;
				}
				x[pos[i]] = b[i];
			}
			for (int k = 0; k < n; k++) {
				for (int i = k + 1; i <= Math.Min(n - 1, k + w); i++) {
					// Row i below pivot k is reduced by the multiplier l, and the right-hand side
					// is updated alongside, so no separate L factor is kept.
					Complex l = band[i, k - i + w] / band[k, w];
					if (l == Complex.Zero) {
						continue;
					}
					for (int j = k + 1; j <= Math.Min(n - 1, k + w); j++) {
						band[i, j - i + w] -= l * band[k, j - k + w];
					}
					x[i] -= l * x[k];
				}
			}
			// Back substitution over the upper band; the results are then mapped back to the
			// caller's numbering.
			for (int i = n - 1; i >= 0; i--) {
				for (int j = i + 1; j <= Math.Min(n - 1, i + w); j++) {
					x[i] -= band[i, j - i + w] * x[j];
				}
				x[i] /= band[i, w];
			}
			return Enumerable.Range(0, n).Select(i => x[pos[i]]).ToArray();
		}

		/// <summary>
		/// 実対称の一般化固有値問題 A x = λ B x (B正定値)。固有値は昇順、固有ベクトルは xT B x = 1
		/// </summary>
		public static void SolveGeneralizedSymmetricEigen(double[,] A, double[,] B, out double[] evals, out double[][] evecs) {
			SolveGeneralizedEigen(Matrix<double>.Build.DenseOfArray(A), Matrix<double>.Build.DenseOfArray(B), out evals, out evecs);
		}

		/// <summary>
		/// エルミートの一般化固有値問題 A x = λ B x (B正定値)。固有値は昇順、固有ベクトルは xH B x = 1
		/// </summary>
		public static void SolveGeneralizedHermitianEigen(Complex[,] A, Complex[,] B, out double[] evals, out Complex[][] evecs) {
			SolveGeneralizedEigen(Matrix<Complex>.Build.DenseOfArray(A), Matrix<Complex>.Build.DenseOfArray(B), out evals, out evecs);
		}

		private static void SolveGeneralizedEigen<T>(Matrix<T> A, Matrix<T> B, out double[] evals, out T[][] evecs)
			where T : struct, IEquatable<T>, IFormattable {
			// B = L LH, C = L^-1 A L^-H, x = L^-H y
			Matrix<T> invL = B.Cholesky().Factor.Inverse();
			Matrix<T> C = invL * A * invL.ConjugateTranspose();
			// 丸め誤差で崩れた対称性を戻す (C + CH は固有値が2倍)
			var evd = (C + C.ConjugateTranspose()).Evd(Symmetricity.Hermitian);
			Matrix<T> X = invL.ConjugateTranspose() * evd.EigenVectors;
			// EigenValues come back as complex numbers; the real part is halved to undo the
			// doubling from C + CH.
			evals = evd.EigenValues.Select(z => z.Real * 0.5).ToArray();
			// Column k of X is the eigenvector for evals[k].
			evecs = X.EnumerateColumns().Select(v => v.ToArray()).ToArray();
		}
	}
}
