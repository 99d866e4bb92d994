/*
 * Saves a waveguide design and solver settings to an .ivy file and loads them back, then checks
 * the mesh and node exports and the per-frequency result files. Each test instance works in its
 * own temporary directory, which is created in the constructor and deleted with its contents in
 * Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using IvyFEM;
using IvyFEMApp4HWaveguide;
using IvyFEMProtoApp;
using Xunit;

namespace IvyFEMTests {
	public class IvyFileTests : IDisposable {
		/// <summary>
		/// A GUID in the name keeps parallel or repeated runs from sharing files.
		/// </summary>
		private readonly string Dir = Path.Combine(Path.GetTempPath(), "IvyFileTests" + Guid.NewGuid().ToString("N"));

		public IvyFileTests() {
			Directory.CreateDirectory(Dir);
		}

		public void Dispose() {
			Directory.Delete(Dir, true);
		}

		/// <summary>
		/// Flattens everything the file format should keep into one string: vertices, edges with
		/// their arc settings, loops, loop materials, ports, the incident port, materials, the
		/// selected material and the solver fields. If two strings are equal, the round trip kept
		/// all of it.
		/// </summary>
		private static string Describe(CadDesign2D design, Solver solver) {
			var cad = design.Cad2D;
			return string.Join("|", cad.GetVertexIds().Select(id => id + ":" + cad.GetVertexCoord(id))) + "#" +
				string.Join("|", cad.GetEdgeIds().Select(id => {
					bool isLeft;
					double distRatio;
					cad.GetEdge(id).GetCurveArc(out isLeft, out distRatio);
					return id + ":" + cad.GetEdge(id).V1 + "-" + cad.GetEdge(id).V2 + cad.GetEdge(id).CurveType + isLeft + distRatio;
				})) + "#" + string.Join(",", cad.GetLoopIds()) + "#" +
				string.Join("|", design.LoopInfos.Select(x => x.LoopId + ":" + x.MaterialIndex)) + "#" +
				string.Join("|", design.PortEdgeCollectionList.Select(port => string.Join(",", port.EdgeIds))) + "#" + design.IncidentPortNo + "#" +
				string.Join("|", design.Materials.Select(m => m.Epsilon + "," + m.Mu + "," + m.Title + "," + m.BackColor.ToArgb())) + "#" +
				design.SelectedMaterialIndex + "#" + solver.MeshLenRatio + solver.WaveguideAndModeType + solver.WaveguideWidthForEPlane +
				solver.StartNormalizedFreq + solver.EndNormalizedFreq + solver.FreqDelta + solver.IsSMatrixLogShow;
		}

		[Fact]
		public void DesignRoundTripsAndBadFilesFail() {
			CadDesign2D design = SolverTests.MakeGuide(2.5);
			// Bending one edge checks that the arc side and ratio are saved.
			design.Cad2D.GetEdge(1).SetCurveArc(false, 0.3);
			design.IncidentPortNo = 2;
			design.SelectedMaterialIndex = 2;
			var solver = new Solver { MeshLenRatio = 0.1, WaveguideAndModeType = WaveguideAndModeType.EPlane2DTE, WaveguideWidthForEPlane = 7.5, IsSMatrixLogShow = true };
			solver.SetNormalizedFreqRange(1.1, 1.9, 0.1);
			string filename = Path.Combine(Dir, "x.ivy");
			Assert.True(IvyFile.SaveToFile(filename, design, solver));

			CadDesign2D loaded = new CadDesign2D(new OpenTK.GLControl(), 100, 100);
			var loadedSolver = new Solver();
			Assert.True(IvyFile.LoadFromFile(filename, loaded, loadedSolver));
			Assert.Equal(Describe(design, solver), Describe(loaded, loadedSolver));
			// Meshing both models at length 1.0 must give identical vertices, so the geometry and
			// not just its ids came back.
			Assert.Equal(new Mesher2D(design.Cad2D, 1.0).Vertices, new Mesher2D(loaded.Cad2D, 1.0).Vertices);

			Assert.False(IvyFile.LoadFromFile(Path.Combine(Dir, "none.ivy"), loaded, loadedSolver));
			// The file is cut to its first 12 lines. Loading it fails, and the design that held
			// the earlier load is left with no loops.
			File.WriteAllLines(filename, File.ReadAllLines(filename).Take(12));
			Assert.False(IvyFile.LoadFromFile(filename, loaded, loadedSolver));
			Assert.Empty(loaded.Cad2D.GetLoopIds());

			var mesh = new Mesher2D(design.Cad2D, 2.0);
			IvyFile.MeshObjSaveToFile(IvyFile.GetMshObjFileName(filename), mesh);
			IvyFile.NodSaveToFile(IvyFile.GetNodFileName(filename), new FEWorld(mesh));
			// The .msh file has one line per vertex and one per triangle, plus two more lines.
			Assert.Equal(mesh.Vertices.Count + mesh.Triangles.Count + 2, File.ReadAllLines(Path.Combine(Dir, "x.msh")).Length);
			// The .nod file starts with "Nodes N", followed by one line per node.
			Assert.Equal("Nodes " + mesh.Vertices.Count, File.ReadAllLines(Path.Combine(Dir, "x.nod"))[0]);
			Assert.Equal(mesh.Vertices.Count + 1, File.ReadAllLines(Path.Combine(Dir, "x.nod")).Length);
		}

		[Fact]
		public void ResultsRoundTripAndClear() {
			// Index -1 only swaps the extension to .dat. Index 3 adds "_3" to the base name.
			Assert.Equal("x.dat", IvyFile.GetDatFileName("x.ivy", -1));
			Assert.Equal("x_3.dat", IvyFile.GetDatFileName("x.dat", 3));
			string datName = IvyFile.GetDatFileName(Path.Combine(Dir, "x.ivy"), -1);
			var Ez = new[] { new Complex(1, 2), new Complex(-3, 0.1) };
			var S = new[] { new[] { new Complex(0.6, 0.1), Complex.Zero }, new[] { new Complex(0, -0.8) } };
			var betass = new[] { new[] { new Complex(0.3, 0), new Complex(0, -0.2) }, new[] { new Complex(0.3, 0) } };
			var EzEVecss = new[] { new[] { Ez, Ez }, new[] { new[] { Complex.One } } };
			IvyFile.DatSaveToFile(datName, new Solver(), 0, Ez, S, betass, EzEVecss);
			Complex[] Ez2;
			Complex[][] S2;
			System.Collections.Generic.IList<Complex[]> betass2;
			System.Collections.Generic.IList<Complex[][]> EzEVecss2;
			// The same index 0 is used for saving and loading. The jagged results are compared
			// flattened.
			Assert.True(IvyFile.DatLoadFromFile(datName, 0, new Solver(), out Ez2, out S2, out betass2, out EzEVecss2));
			Assert.Equal(Ez, Ez2);
			Assert.Equal(S.SelectMany(x => x), S2.SelectMany(x => x));
			Assert.Equal(betass.SelectMany(x => x), betass2.SelectMany(x => x));
			Assert.Equal(EzEVecss.SelectMany(x => x.SelectMany(y => y)), EzEVecss2.SelectMany(x => x.SelectMany(y => y)));

			foreach (string name in new[] { "x.ivy", "x.dat", "x_12.dat", "x_a.dat", "y_0.dat" }) {
				File.WriteAllText(Path.Combine(Dir, name), "");
			}
			// Only x_12.dat goes: the base x.dat, the non-numeric x_a.dat and the other stem
			// y_0.dat all stay.
			IvyFile.DatFileClear(datName);
			Assert.Equal(new[] { "x.dat", "x.ivy", "x_a.dat", "y_0.dat" }, Directory.GetFiles(Dir).Select(Path.GetFileName).OrderBy(x => x, StringComparer.Ordinal));
		}
	}
}
