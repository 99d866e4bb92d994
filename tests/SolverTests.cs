/*
 * Builds straight 50x10 waveguides, optionally with a dielectric slab and two end ports, and
 * solves them at single normalized frequencies. It checks transmission, propagation constants and
 * power balance against analytic values, then checks the frequency count, sweep indexing and
 * events.
 */
using System;
using System.Linq;
using System.Numerics;
using IvyFEM;
using IvyFEMApp4HWaveguide;
using IvyFEMProtoApp;
using OpenTK;
using Xunit;

namespace IvyFEMTests {
	public class SolverTests {
		/// <summary>
		/// 50x10の導波路 (ポート1: 左、ポート2: 右)。slabEpsが0でなければ x=20～25 に誘電体
		/// </summary>
		public static CadDesign2D MakeGuide(double slabEps, bool hasPorts = true) {
			var design = new CadDesign2D(new GLControl { Size = new System.Drawing.Size(400, 400) }, 100, 100);
			design.Materials.Add(new MaterialInfo(1, 1, "導体", System.Drawing.Color.Black));
			design.Materials.Add(new MaterialInfo(1, 1, "真空", System.Drawing.Color.Gray));
			design.Materials.Add(new MaterialInfo(slabEps, 1, "誘電体", System.Drawing.Color.Green));
			design.Cad2D.AddPolygon(CadObject2DTests.Rect(0, 0, 50, 10));
			// The slab rectangle lies inside the guide, so the guide splits into separate loops.
			// Only the loop that contains (22.5, 5) gets material 2.
			if (slabEps != 0) {
				design.Cad2D.AddPolygon(CadObject2DTests.Rect(20, 0, 25, 10));
			}
			foreach (uint loopId in design.Cad2D.GetLoopIds()) {
				design.LoopInfos.Add(new LoopInfo(loopId, slabEps != 0 && design.Cad2D.IsPointInLoop(loopId, new Vector2d(22.5, 5)) ? 2 : 1));
			}
			foreach (double x in hasPorts ? new[] { 0.0, 50.0 } : new double[0]) {
				var port = new EdgeCollection();
				// Single requires exactly one edge whose two ends both lie at this x.
				port.EdgeIds.Add(design.Cad2D.GetEdgeIds().Single(id => design.Cad2D.GetVertexCoord(design.Cad2D.GetEdge(id).V1).X == x &&
					design.Cad2D.GetVertexCoord(design.Cad2D.GetEdge(id).V2).X == x));
				design.PortEdgeCollectionList.Add(port);
			}
			design.IncidentPortNo = 1;
			return design;
		}

		public static Solver.CalcOneFreqDoneEventArgs SolveAt(CadDesign2D design, WaveguideAndModeType type, double freq) {
			var solver = new Solver { WaveguideAndModeType = type, WaveguideWidthForEPlane = 20 };
			// The range runs from freq to freq, so one call to CalcNextFreq solves that single
			// point.
			solver.SetNormalizedFreqRange(freq, freq, 0.02);
			solver.Setup(design, new CalcDraw2D(new GLControl(), 100, 100));
			return solver.CalcNextFreq();
		}

		[Fact]
		public void StraightGuidesTransmit() {
			// For width 10 the cutoff wavenumber is π/10, so k0 is 1.5 times the cutoff. The first
			// mode should then have β = √(k0² - (π/10)²).
			double k0 = Math.PI * 1.5 / 10;
			var e = SolveAt(MakeGuide(0), WaveguideAndModeType.HPlane2DTE, 1.5);
			Assert.True(e.S[0][0].Magnitude < 0.02);
			Assert.True(e.S[1][0].Magnitude > 0.98);
			Assert.Equal(1, e.Betass[0][0].Real / Math.Sqrt(k0 * k0 - Math.Pow(Math.PI / 10, 2)), 2);

			// E面 (a = 20) と平行平板
			double k0a = Math.PI * 1.5 / 20;
			e = SolveAt(MakeGuide(0), WaveguideAndModeType.EPlane2DTE, 1.5);
			Assert.True(e.S[1][0].Magnitude > 0.98);
			Assert.Equal(1, e.Betass[0][0].Real / Math.Sqrt(k0a * k0a - Math.Pow(Math.PI / 20, 2)), 2);
			e = SolveAt(MakeGuide(0), WaveguideAndModeType.ParallelPlate2DTM, 1.5);
			Assert.True(e.S[1][0].Magnitude > 0.98);
			// The parallel-plate TM result is checked on port 2, where β for the first mode should
			// equal k0.
			Assert.Equal(1, e.Betass[1][0].Real / k0, 2);
		}

		[Fact]
		public void DielectricSlabReflectsWithoutLoss() {
			var e = SolveAt(MakeGuide(2), WaveguideAndModeType.HPlane2DTE, 1.5);
			Assert.True(e.S[0][0].Magnitude > 0.05);
			// Without loss, the reflected and transmitted power add up to 1 to 6 places.
			Assert.Equal(1, Math.Pow(e.S[0][0].Magnitude, 2) + Math.Pow(e.S[1][0].Magnitude, 2), 6);
		}

		[Fact]
		public void SweepAndNothingToSolve() {
			var solver = new Solver { MeshLenRatio = 0.5 };
			solver.SetNormalizedFreqRange(1.0, 2.0, 0.02);
			// Steps of 0.02 from 1.0 to 2.0 give 50 intervals, which is 51 frequencies.
			Assert.Equal(51, solver.CalcFreqCount);
			int raised = 0;
			solver.CalcOneFreqDone += (sender, e) => raised++;
			solver.Setup(MakeGuide(0, false), new CalcDraw2D(new GLControl(), 100, 100));
			// Without ports there is nothing to solve: the result is null and no event is raised.
			Assert.Null(solver.CalcNextFreq());
			Assert.Equal(0, raised);

			solver.Setup(MakeGuide(0), new CalcDraw2D(new GLControl(), 100, 100));
			// Each call advances CurFreqIndex by one and raises one event. After all 51
			// frequencies, the next call returns null.
			for (int i = 0; i < 51; i++) {
				Assert.Equal(i, solver.CalcNextFreq().FreqIndex);
				Assert.Equal(i, solver.CurFreqIndex);
			}
			Assert.Null(solver.CalcNextFreq());
			Assert.Equal(51, raised);
		}
	}
}
