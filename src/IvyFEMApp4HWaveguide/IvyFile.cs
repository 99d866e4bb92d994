using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text.RegularExpressions;
using IvyFEM;
using IvyFEMProtoApp;

namespace IvyFEMApp4HWaveguide {
	/// <summary>
	/// ファイル: 設計と解析の設定 (.ivy)、周波数ごとの計算結果 (_N.dat)、メッシュ (.msh)、節点 (.nod)。どれもテキスト。
	/// </summary>
	public static class IvyFile {
		/// <summary>
		/// LoadFromFile rejects any file whose first line differs from this.
		/// </summary>
		private const string Header = "IvyFEMApp4HWaveguide";

		public static bool SaveToFile(string filename, CadDesign2D cadDesign, Solver solver) {
			try {
				using (StreamWriter sw = new StreamWriter(filename)) {
					sw.WriteLine(Header);
					cadDesign.Cad2D.Write(sw);
					sw.WriteLine("LoopInfos {0}", cadDesign.LoopInfos.Count);
					foreach (LoopInfo loopInfo in cadDesign.LoopInfos) {
						// One line per loop: loop id, then material index.
						sw.WriteLine("{0} {1}", loopInfo.LoopId, loopInfo.MaterialIndex);
					}
					sw.WriteLine("Ports {0}", cadDesign.PortEdgeCollectionList.Count);
					foreach (EdgeCollection port in cadDesign.PortEdgeCollectionList) {
						// Edge ids go on one line separated by spaces; a port with no edges writes
						// an empty line.
						sw.WriteLine(string.Join(" ", port.EdgeIds));
					}
					sw.WriteLine("IncidentPortNo {0}", cadDesign.IncidentPortNo);
					sw.WriteLine("Materials {0}", cadDesign.Materials.Count);
					foreach (MaterialInfo material in cadDesign.Materials) {
						// The title comes last because the loader splits into at most four parts,
						// which lets it contain spaces; the color is written as a signed ARGB
						// integer.
						sw.WriteLine("{0} {1} {2} {3}", IOUtils.ToText(material.Epsilon), IOUtils.ToText(material.Mu), material.BackColor.ToArgb(), material.Title);
					}
					sw.WriteLine("SelectedMaterialIndex {0}", cadDesign.SelectedMaterialIndex);
					// Writes seven values: the enum as its integer and the log flag as 1 or 0.
					sw.WriteLine("Solver {0} {1} {2} {3} {4} {5} {6}", IOUtils.ToText(solver.MeshLenRatio), (int)solver.WaveguideAndModeType,
						IOUtils.ToText(solver.WaveguideWidthForEPlane), IOUtils.ToText(solver.StartNormalizedFreq), IOUtils.ToText(solver.EndNormalizedFreq),
						IOUtils.ToText(solver.FreqDelta), solver.IsSMatrixLogShow ? 1 : 0);
				}
				return true;
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// 読み込む。ファイルがないか形式が違うときはfalse (設計は空にする)
		/// </summary>
		public static bool LoadFromFile(string filename, CadDesign2D cadDesign, Solver solver) {
			try {
				using (StreamReader sr = new StreamReader(filename)) {
					// A wrong header throws, so the catch below empties the design.
					if (sr.ReadLine() != Header) {
						throw new FormatException(filename);
					}
					// The design is emptied before reading, so the lists below fill from nothing.
					cadDesign.Init();
					cadDesign.Cad2D.Read(sr);
					// Each count is the second token of its tagged line; that many lines follow.
					for (int i = int.Parse(IOUtils.ReadTokens(sr, "LoopInfos")[1]); i > 0; i--) {
						string[] tokens = IOUtils.ReadTokens(sr, null);
						cadDesign.LoopInfos.Add(new LoopInfo(uint.Parse(tokens[0]), int.Parse(tokens[1])));
					}
					for (int i = int.Parse(IOUtils.ReadTokens(sr, "Ports")[1]); i > 0; i--) {
						EdgeCollection port = new EdgeCollection();
						foreach (string token in IOUtils.ReadTokens(sr, null)) {
							port.EdgeIds.Add(uint.Parse(token));
						}
						cadDesign.PortEdgeCollectionList.Add(port);
					}
					cadDesign.IncidentPortNo = int.Parse(IOUtils.ReadTokens(sr, "IncidentPortNo")[1]);
					for (int i = int.Parse(IOUtils.ReadTokens(sr, "Materials")[1]); i > 0; i--) {
						// Splits into at most four parts so the title keeps its spaces; a line
						// with three parts gets an empty title.
						string[] tokens = sr.ReadLine().Split(new char[] { ' ' }, 4);
						cadDesign.Materials.Add(new MaterialInfo(IOUtils.ToDouble(tokens[0]), IOUtils.ToDouble(tokens[1]), tokens.Length > 3 ? tokens[3] : "",
							System.Drawing.Color.FromArgb(int.Parse(tokens[2]))));
					}
					cadDesign.SelectedMaterialIndex = int.Parse(IOUtils.ReadTokens(sr, "SelectedMaterialIndex")[1]);
					string[] settings = IOUtils.ReadTokens(sr, "Solver");
					solver.MeshLenRatio = IOUtils.ToDouble(settings[1]);
					solver.WaveguideAndModeType = (WaveguideAndModeType)int.Parse(settings[2]);
					solver.WaveguideWidthForEPlane = IOUtils.ToDouble(settings[3]);
					// Goes through SetNormalizedFreqRange so CalcFreqCount is recomputed.
					solver.SetNormalizedFreqRange(IOUtils.ToDouble(settings[4]), IOUtils.ToDouble(settings[5]), IOUtils.ToDouble(settings[6]));
					// Only "1" turns the log view on.
					solver.IsSMatrixLogShow = settings[7] == "1";
				}
				return true;
			} catch (Exception) {
				// On any failure the design is emptied, but solver settings already read stay set.
				cadDesign.Init();
				return false;
			}
		}

		/// <summary>
		/// 計算結果のファイル名: (x.ivy, -1) → x.dat、(x.dat, N) → x_N.dat
		/// </summary>
		public static string GetDatFileName(string filename, int freqIndex) {
			// Strips the extension: ("a/b.ivy", -1) gives "a/b.dat", and ("a/b.dat", 3) gives
			// "a/b_3.dat".
			string baseName = filename.Substring(0, filename.Length - Path.GetExtension(filename).Length);
			return freqIndex < 0 ? baseName + ".dat" : baseName + "_" + freqIndex + ".dat";
		}

		/// <summary>
		/// 1つの周波数の計算結果を x_N.dat に保存する
		/// </summary>
		/// <param name="filename">x.dat</param>
		public static void DatSaveToFile(string filename, Solver solver, int freqIndex,
			Complex[] Ez, Complex[][] S, IList<Complex[]> betass, IList<Complex[][]> EzEVecss) {
			// Has no try block, so write errors reach the caller, unlike in SaveToFile.
			using (StreamWriter sw = new StreamWriter(GetDatFileName(filename, freqIndex))) {
				// The loader reads this line but does not use its values.
				sw.WriteLine("Freq {0} {1}", freqIndex, IOUtils.ToText(solver.GetNormalizedFreq(freqIndex)));
				WriteValues(sw, Ez);
				// S, betass and EzEVecss must each have an entry for every port counted here.
				sw.WriteLine("Ports {0}", S.Length);
				for (int k = 0; k < S.Length; k++) {
					WriteValues(sw, S[k]);
					WriteValues(sw, betass[k]);
					sw.WriteLine("Modes {0}", EzEVecss[k].Length);
					foreach (Complex[] EzEVec in EzEVecss[k]) {
						WriteValues(sw, EzEVec);
					}
				}
			}
		}

		/// <summary>
		/// 1つの周波数の計算結果を x_N.dat から読み込む
		/// </summary>
		/// <param name="filename">x.dat</param>
		public static bool DatLoadFromFile(string filename, int freqIndex, Solver solver,
			out Complex[] Ez, out Complex[][] S, out IList<Complex[]> betass, out IList<Complex[][]> EzEVecss) {
			// The out values are set before the try; after a failure the lists may hold what was
			// read so far.
			Ez = null;
			S = null;
			betass = new List<Complex[]>();
			EzEVecss = new List<Complex[][]>();
			try {
				using (StreamReader sr = new StreamReader(GetDatFileName(filename, freqIndex))) {
					IOUtils.ReadTokens(sr, "Freq");
					Ez = ReadValues(sr);
					S = new Complex[int.Parse(IOUtils.ReadTokens(sr, "Ports")[1])][];
					for (int k = 0; k < S.Length; k++) {
						S[k] = ReadValues(sr);
						betass.Add(ReadValues(sr));
						// ToArray forces the mode vectors to be read at once, in order, before the
						// next port's lines.
						EzEVecss.Add(Enumerable.Range(0, int.Parse(IOUtils.ReadTokens(sr, "Modes")[1])).Select(i => ReadValues(sr)).ToArray());
					}
				}
				return true;
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// x.dat の周波数ごとの計算結果 (x_N.dat) を全て削除する
		/// </summary>
		public static void DatFileClear(string filename) {
			// The full path lets a relative name resolve to its directory.
			string dir = Path.GetDirectoryName(Path.GetFullPath(filename));
			string baseName = Path.GetFileNameWithoutExtension(filename);
			// The wildcard also matches names like x_a.dat; the regex keeps only x_ followed by
			// digits and .dat.
			foreach (string path in Directory.GetFiles(dir, baseName + "_*.dat")) {
				if (Regex.IsMatch(Path.GetFileName(path), "^" + Regex.Escape(baseName) + @"_\d+\.dat$")) {
					File.Delete(path);
				}
			}
		}

		public static string GetMshObjFileName(string filename) {
			return Path.ChangeExtension(filename, ".msh");
		}

		/// <summary>
		/// メッシュ (頂点、三角形とそのループ) を保存する
		/// </summary>
		public static void MeshObjSaveToFile(string filename, Mesher2D mesh) {
			using (StreamWriter sw = new StreamWriter(filename)) {
				sw.WriteLine("Vertices {0}", mesh.Vertices.Count);
				foreach (OpenTK.Vector2d p in mesh.Vertices) {
					sw.WriteLine("{0} {1}", IOUtils.ToText(p.X), IOUtils.ToText(p.Y));
				}
				sw.WriteLine("Triangles {0}", mesh.Triangles.Count);
				for (int i = 0; i < mesh.Triangles.Count; i++) {
					// The three vertex indices come first, then the loop id.
					sw.WriteLine("{0} {1}", string.Join(" ", mesh.Triangles[i]), mesh.TriangleLoopIds[i]);
				}
			}
		}

		public static string GetNodFileName(string filename) {
			return Path.ChangeExtension(filename, ".nod");
		}

		/// <summary>
		/// 節点の座標 (計算結果の値の順) を保存する
		/// </summary>
		public static void NodSaveToFile(string filename, FEWorld world) {
			using (StreamWriter sw = new StreamWriter(filename)) {
				// Vertex i here is entry i of the solved field arrays.
				sw.WriteLine("Nodes {0}", world.Mesh.Vertices.Count);
				foreach (OpenTK.Vector2d p in world.Mesh.Vertices) {
					sw.WriteLine("{0} {1}", IOUtils.ToText(p.X), IOUtils.ToText(p.Y));
				}
			}
		}

		private static void WriteValues(StreamWriter sw, Complex[] values) {
			// For example, [1+2i, 3] is written as "2 1 2 3 0".
			sw.WriteLine("{0} {1}", values.Length, string.Join(" ", values.Select(x => IOUtils.ToText(x.Real) + " " + IOUtils.ToText(x.Imaginary))));
		}

		private static Complex[] ReadValues(StreamReader sr) {
			string[] tokens = IOUtils.ReadTokens(sr, null);
			// Token 0 is the count, and pair i sits at tokens 1+2i and 2+2i.
			return Enumerable.Range(0, int.Parse(tokens[0])).Select(i => new Complex(IOUtils.ToDouble(tokens[1 + 2 * i]), IOUtils.ToDouble(tokens[2 + 2 * i]))).ToArray();
		}
	}
}
