/*
 * Computes photonic band diagrams for square and triangular lattices. It checks them against
 * free-space bands when the rods have permittivity 1, then checks the band gap with default rods
 * and its closing under IsTMMode.
 */
using System.Linq;
using IvyFEMApp4PhotonicBandGap;
using Xunit;

namespace IvyFEMTests {
	public class PBGSolverTests {
		private static double LowestBandAt(PBGSolver solver, string name) {
			// Bands are indexed by the position of the k-point's name, and [0] is the lowest band.
			return solver.Bands[solver.KPointNames.IndexOf(name)][0];
		}

		[Fact]
		public void EmptyLatticesGiveFreeSpaceBands() {
			// With RodEps 1 the lattice is uniform, so the lowest normalized frequency equals |k|
			// in units of 2π/a. That is 0.5 at X and 1/√2 ≈ 0.70711 at M.
			var square = new SquareLatticePBGSolver { RodEps = 1 };
			square.CalcBands();
			Assert.Equal(0.5, LowestBandAt(square, "X"), 2);
			Assert.InRange(LowestBandAt(square, "M") / 0.70711, 0.99, 1.01);

			var triangle = new TriangleLatticePBGSolver { RodEps = 1 };
			triangle.CalcBands();
			// For the triangular lattice this is 1/√3 ≈ 0.57735 at M and 2/3 at K.
			Assert.InRange(LowestBandAt(triangle, "M") / 0.57735, 0.99, 1.01);
			Assert.InRange(LowestBandAt(triangle, "K") / 0.66667, 0.99, 1.01);
		}

		[Fact]
		public void SquareLatticeOfRodsHasTMGapOnly() {
			var solver = new SquareLatticePBGSolver();
			solver.CalcBands();
			double band1Max = solver.Bands.Max(bands => bands[0]);
			double band2Min = solver.Bands.Min(bands => bands[1]);
			// The lowest point of band 2 sits above the highest point of band 1, so there is a gap
			// between them.
			Assert.True(band2Min > band1Max);
			Assert.InRange(band1Max, 0.28, 0.46);
			Assert.InRange(band2Min, 0.28, 0.46);
			double[] field = solver.LowestBandField.Select(x => x.Magnitude).ToArray();
			// A field that varies by more than a factor of 2 rules out a uniform one.
			Assert.True(field.Max() > 2 * field.Min());

			solver.IsTMMode = true;
			solver.CalcBands();
			Assert.True(solver.Bands.Min(bands => bands[1]) < solver.Bands.Max(bands => bands[0]));
		}
	}
}
