using System;
using System.Collections.Generic;
using System.Numerics;

namespace IvyFEM.Lapack {
	/// <summary>
	/// 線形代数
	/// </summary>
	public class Functions {
		private const string NotImplementedMessage = "Analysis tab: the waveguide Solver (FEM sweep, S matrix, plots, field view)";

		public static Complex[] SolveComplexSparse(IList<Dictionary<int, Complex>> rows, Complex[] b) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public static void SolveGeneralizedSymmetricEigen(double[,] A, double[,] B, out double[] evals, out double[][] evecs) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public static void SolveGeneralizedHermitianEigen(Complex[,] A, Complex[,] B, out double[] evals, out Complex[][] evecs) {
			throw new NotImplementedException(NotImplementedMessage);
		}
	}
}
