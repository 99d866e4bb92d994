/*
 * Runs a frequency sweep for a 2D waveguide circuit with finite elements. Setup copies the
 * materials, meshes the non-metal loops, gives each triangle its loop's material, registers the
 * ports and restarts the sweep. Each CalcNextFreq then solves the next frequency in index order
 * and raises CalcOneFreqDone. Per frequency, Solve assembles K − k0²M, finds each port's modes
 * from a one-dimensional eigenproblem, adds their boundary terms, excites the incident port's
 * first mode and derives S from the field. The display methods feed OxyPlot models and a
 * MeshDrawer, sharing Ez and CurFreqIndex with the solving side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using OpenTK;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Legends;
using OxyPlot.Series;
using OxyPlot.Wpf;
using IvyFEM;
using IvyFEM.Fields.InductionField;
using IvyFEM.Lapack;
using IvyFEMProtoApp;

namespace IvyFEMApp4HWaveguide {
	/// <summary>
	/// 導波路回路の解析 (周波数の掃引)。∇・(p∇φ) + k0^2 q φ = 0 をポートのモードによる境界条件で解く。
	/// </summary>
	public class Solver {
		public class CalcOneFreqDoneEventArgs : EventArgs {
			public int FreqIndex { get; set; } = -1;
			public Complex[] Ez { get; set; } = null;
			public Complex[][] S { get; set; } = null;
			public IList<Complex[]> Betass { get; set; } = null;
			public IList<Complex[][]> EzEVecss { get; set; } = null;
		}

		/// <summary>
		/// 1つの周波数の計算が終わったとき
		/// </summary>
		public event EventHandler<CalcOneFreqDoneEventArgs> CalcOneFreqDone;

		/// <summary>
		/// メッシュの長さ / ポート1の幅
		/// </summary>
		public double MeshLenRatio { get; set; } = 0.05;
		public WaveguideAndModeType WaveguideAndModeType { get; set; } = WaveguideAndModeType.HPlane2DTE;
		/// <summary>
		/// E面導波路の幅a (周波数は2a/λ)
		/// </summary>
		public double WaveguideWidthForEPlane { get; set; } = 10.0;
		public double StartNormalizedFreq { get; private set; } = 1.0;
		public double EndNormalizedFreq { get; private set; } = 2.0;
		public double FreqDelta { get; private set; } = 0.02;
		/// <summary>
		/// Changed only through SetNormalizedFreqRange; the default 51 equals (2 − 1)/0.02 + 1.
		/// </summary>
		public int CalcFreqCount { get; private set; } = 51;
		public int CurFreqIndex { get; private set; } = 0;
		public bool IsSMatrixLogShow { get; set; } = false;
		public FEWorld World { get; private set; } = null;
		public PlotModel SMatrixModel { get; private set; } = new PlotModel();
		public PlotModel BetaModel { get; private set; } = new PlotModel();
		public PlotModel DistriModel { get; private set; } = new PlotModel();

		/// <summary>
		/// Filled in Setup from the design's materials; indexed by material index.
		/// </summary>
		private IList<MaterialInfo> Materials = new List<MaterialInfo>();
		private int IncidentPortNo = 1;
		/// <summary>
		/// Total length of port 1's edges; it sets both the k0 scale and the mesh size.
		/// </summary>
		private double PortWidth = 0;
		/// <summary>
		/// The next frequency index to solve, while CurFreqIndex is the one shown.
		/// </summary>
		private int NextFreqIndex = 0;
		/// <summary>
		/// The displayed field, one value per mesh vertex.
		/// </summary>
		private Complex[] Ez = null;
		private DistributionType DistributionType = DistributionType.ZAbs;
		private MeshDrawer FieldDrawer = null;

		/// <summary>
		/// 設定をコピーする
		/// </summary>
		public void Copy(Solver src) {
			MeshLenRatio = src.MeshLenRatio;
			WaveguideAndModeType = src.WaveguideAndModeType;
			WaveguideWidthForEPlane = src.WaveguideWidthForEPlane;
			SetNormalizedFreqRange(src.StartNormalizedFreq, src.EndNormalizedFreq, src.FreqDelta);
			IsSMatrixLogShow = src.IsSMatrixLogShow;
		}

		public void SetNormalizedFreqRange(double sFreq, double eFreq, double freqDelta) {
			StartNormalizedFreq = sFreq;
			EndNormalizedFreq = eFreq;
			FreqDelta = freqDelta;
			// Both ends are included: 1 to 2 in steps of 0.02 gives round(50) + 1 = 51, and the
			// rounding absorbs values like 49.9999.
			CalcFreqCount = (int)Math.Round((eFreq - sFreq) / freqDelta) + 1;
		}

		public double GetNormalizedFreq(int freqIndex) {
			return StartNormalizedFreq + freqIndex * FreqDelta;
		}

		/// <summary>
		/// 波数 (正規化周波数は H面・平行平板: 2W/λ (W: ポート1の幅)、E面: 2a/λ)
		/// </summary>
		public double GetK0(int freqIndex) {
			// The frequency is defined as f = 2a/λ and k0 = 2π/λ, which gives k0 = πf/a; for
			// example, f = 1.5 and a = 10 give about 0.471.
			double a = WaveguideAndModeType == WaveguideAndModeType.EPlane2DTE ? WaveguideWidthForEPlane : PortWidth;
			return Math.PI * GetNormalizedFreq(freqIndex) / a;
		}

		/// <summary>
		/// 解析の準備: 導体以外のループのメッシュ、三角形の材料、ポートの節点。掃引を初めに戻す。
		/// </summary>
		public void Setup(CadDesign2D cadDesign, CalcDraw2D calcDraw) {
			// State is reset before any early return, so a failed setup leaves World null and
			// CalcNextFreq returns null.
			World = null;
			NextFreqIndex = 0;
			CurFreqIndex = 0;
			Ez = null;
			FieldDrawer = null;
			calcDraw.DrawerArray.Clear();
			Materials = cadDesign.Materials.Select(material => new MaterialInfo(material)).ToList();
			IncidentPortNo = cadDesign.IncidentPortNo;
			var ports = cadDesign.PortEdgeCollectionList;
			// With no ports, PortWidth is 0 and the mesh size below falls back to the background
			// size.
			PortWidth = ports.Count > 0 ? ports[0].EdgeIds.Sum(id => cadDesign.Cad2D.GetEdge(id).GetLength()) : 0;
			CreatePlotModels(ports.Count);

			// For example, a ratio of 0.05 and a port width of 10 give elements of length 0.5.
			double eLen = MeshLenRatio * (PortWidth > 0 ? PortWidth : Math.Max(calcDraw.BackgroundWidth, calcDraw.BackgroundHeight));
			// Loops with no LoopInfo or with the metal material are not meshed, so they act as
			// holes in the mesh.
			var loopIds = cadDesign.Cad2D.GetLoopIds().Where(id => cadDesign.GetLoopInfo(id) != null &&
				cadDesign.GetLoopInfo(id).MaterialIndex != MaterialInfo.MetalMaterialIndex).ToList();
			if (loopIds.Count == 0) {
				return;
			}
			Mesher2D mesh = new Mesher2D(cadDesign.Cad2D, eLen, loopIds);
			if (mesh.Triangles.Count == 0) {
				return;
			}
			World = new FEWorld(mesh);
			// TriangleLoopIds is in triangle order, so TriangleMaterials[t] belongs to triangle t.
			foreach (uint loopId in mesh.TriangleLoopIds) {
				World.TriangleMaterials.Add(cadDesign.GetLoopInfo(loopId).MaterialIndex);
			}
			foreach (EdgeCollection port in ports) {
				// The list order gives the port numbers, starting from 1.
				World.AddPort(port.EdgeIds);
			}
		}

		/// <summary>
		/// 掃引の次の周波数を解き、CalcOneFreqDoneを起こす
		/// </summary>
		/// <returns>結果。解くものがないとき (ポートがない、入射ポートがない、掃引の終わり) はnull</returns>
		public CalcOneFreqDoneEventArgs CalcNextFreq() {
			// IncidentPortNo counts from 1.
			if (World == null || NextFreqIndex >= CalcFreqCount || IncidentPortNo < 1 || IncidentPortNo > World.PortNodess.Count) {
				return null;
			}
			int freqIndex = NextFreqIndex++;
			CalcOneFreqDoneEventArgs e = Solve(freqIndex, GetK0(freqIndex));
			CurFreqIndex = freqIndex;
			CalcOneFreqDone?.Invoke(this, e);
			return e;
		}

		/// <summary>
		/// Returns p and q of ∇·(p∇φ) + k0²qφ = 0. H-plane uses p = 1/μ, q = ε; the parallel plate
		/// uses p = 1/ε, q = μ. E-plane uses q = 1 and p = 1/(εμ − kc²) with kc = π/(k0a) = 1/f; at
		/// f = 2 with εμ = 1, p = 1/0.75 ≈ 1.33.
		/// </summary>
		private (double P, double Q) GetPQ(int materialIndex, double k0) {
			MaterialInfo material = Materials[materialIndex];
			if (WaveguideAndModeType == WaveguideAndModeType.EPlane2DTE) {
				double kc = Math.PI / (k0 * WaveguideWidthForEPlane);
				return (1.0 / (material.Epsilon * material.Mu - kc * kc), 1.0);
			}
			if (WaveguideAndModeType == WaveguideAndModeType.ParallelPlate2DTM) {
				return (1.0 / material.Epsilon, material.Mu);
			}
			return (1.0 / material.Mu, material.Epsilon);
		}

		private CalcOneFreqDoneEventArgs Solve(int freqIndex, double k0) {
			Mesher2D mesh = World.Mesh;
			int n = mesh.Vertices.Count;
			Dictionary<int, double>[] K;
			Dictionary<int, double>[] M;
			ScalarWaveEquation.CalcGlobalMatrices(mesh, t => GetPQ(World.TriangleMaterials[t], k0), out K, out M);
			var A = Enumerable.Range(0, n).Select(i => K[i].ToDictionary(pair => pair.Key, pair => (Complex)(pair.Value - k0 * k0 * M[i][pair.Key]))).ToList();
			Complex[] b = new Complex[n];

			// 辺 → 三角形。境界 (三角形1つの辺) のうちポートでない辺の節点は、H面導波路では0
			var edgeTris = new Dictionary<(int, int), List<int>>();
			for (int t = 0; t < mesh.Triangles.Count; t++) {
				for (int k = 0; k < 3; k++) {
					var key = GetEdgeKey(mesh.Triangles[t][k], mesh.Triangles[t][(k + 1) % 3]);
					if (!edgeTris.ContainsKey(key)) {
						edgeTris.Add(key, new List<int>());
					}
					edgeTris[key].Add(t);
				}
			}
			// Port segments are left free, but a port's end nodes also lie on wall edges and so
			// are still fixed.
			var portSegments = new HashSet<(int, int)>(World.PortNodess.SelectMany(nodes =>
				Enumerable.Range(0, nodes.Count - 1).Select(i => GetEdgeKey(nodes[i], nodes[i + 1]))));
			var fixedNodes = new HashSet<int>();
			// Only the H-plane type holds wall nodes at zero; the other types leave the walls
			// unconstrained.
			if (WaveguideAndModeType == WaveguideAndModeType.HPlane2DTE) {
				foreach (var pair in edgeTris.Where(pair => pair.Value.Count == 1 && !portSegments.Contains(pair.Key))) {
					fixedNodes.Add(pair.Key.Item1);
					fixedNodes.Add(pair.Key.Item2);
				}
			}

			// ポートのモード: (k0^2 Mq - Kp) φ = β^2 Mp φ、境界条件 Σ jβ c cT (c = Mp φ)
			var betass = new List<Complex[]>();
			var EzEVecss = new List<Complex[][]>();
			var css = new List<double[][]>();
			foreach (IList<int> nodes in World.PortNodess) {
				int m = nodes.Count;
				double[,] Kp = new double[m, m];
				double[,] Mp = new double[m, m];
				double[,] Mq = new double[m, m];
				double[,] Ke = new double[2, 2];
				double[,] Mpe = new double[2, 2];
				double[,] Mqe = new double[2, 2];
				for (int s = 0; s + 1 < m; s++) {
					// The segment's material comes from the only triangle that touches that port
					// segment.
					var pq = GetPQ(World.TriangleMaterials[edgeTris[GetEdgeKey(nodes[s], nodes[s + 1])][0]], k0);
					double length = (mesh.Vertices[nodes[s + 1]] - mesh.Vertices[nodes[s]]).Length;
					ScalarWaveEquation.CalcLineMatrices(length, pq.P, pq.P, Ke, Mpe);
					ScalarWaveEquation.CalcLineMatrices(length, pq.P, pq.Q, Ke, Mqe);
					// Adds each 2×2 segment matrix at rows and columns s and s+1, building
					// tridiagonal port matrices.
					for (int i = 0; i < 2; i++) {
						for (int j = 0; j < 2; j++) {
							Kp[s + i, s + j] += Ke[i, j];
							Mp[s + i, s + j] += Mpe[i, j];
							Mq[s + i, s + j] += Mqe[i, j];
						}
					}
				}
				// Fixed nodes are left out of the eigenproblem, so their entries in phi remain 0.
				int[] free = Enumerable.Range(0, m).Where(i => !fixedNodes.Contains(nodes[i])).ToArray();
				double[,] A1 = new double[free.Length, free.Length];
				double[,] B1 = new double[free.Length, free.Length];
				for (int i = 0; i < free.Length; i++) {
					for (int j = 0; j < free.Length; j++) {
						A1[i, j] = k0 * k0 * Mq[free[i], free[j]] - Kp[free[i], free[j]];
						B1[i, j] = Mp[free[i], free[j]];
					}
				}
				double[] evals;
				double[][] evecs;
				// Solves A1·x = λ·B1·x, where each eigenvalue λ is β².
				MatrixFunctions.SolveGeneralizedSymmetricEigen(A1, B1, out evals, out evecs);
				int modeCount = evals.Length;
				Complex[] betas = new Complex[modeCount];
				Complex[][] EzEVecs = new Complex[modeCount][];
				double[][] cs = new double[modeCount][];
				for (int mode = 0; mode < modeCount; mode++) {
					// β^2の大きい順
					int index = modeCount - 1 - mode;
					// A positive β² gives a real, propagating β; a negative one gives β = −j√|β²|,
					// so β² = −4 gives −2j.
					betas[mode] = evals[index] >= 0 ? Math.Sqrt(evals[index]) : new Complex(0, -Math.Sqrt(-evals[index]));
					double[] phi = new double[m];
					for (int i = 0; i < free.Length; i++) {
						phi[free[i]] = evecs[index][i];
					}
					EzEVecs[mode] = phi.Select(x => (Complex)x).ToArray();
					cs[mode] = Enumerable.Range(0, m).Select(i => Enumerable.Range(0, m).Sum(j => Mp[i, j] * phi[j])).ToArray();
					for (int i = 0; i < m; i++) {
						for (int j = 0; j < m; j++) {
							A[nodes[i]].TryGetValue(nodes[j], out Complex value);
							// Adds jβ·c·cᵀ for each mode into the port's rows and columns;
							// TryGetValue yields 0 for entries not yet present.
							A[nodes[i]][nodes[j]] = value + Complex.ImaginaryOne * betas[mode] * cs[mode][i] * cs[mode][j];
						}
					}
				}
				betass.Add(betas);
				EzEVecss.Add(EzEVecs);
				css.Add(cs);
			}

			// 入射ポートの基本モードで励振
			int incident = IncidentPortNo - 1;
			Complex beta1 = betass[incident][0];
			for (int i = 0; i < World.PortNodess[incident].Count; i++) {
				// Sets b = 2jβ1·c1 on the incident port's nodes, with all other entries 0.
				b[World.PortNodess[incident][i]] = 2.0 * Complex.ImaginaryOne * beta1 * css[incident][0][i];
			}
			foreach (int node in fixedNodes) {
				// Replaces the row with the identity and zeroes b, so Ez is 0 at that node.
				A[node] = new Dictionary<int, Complex> { { node, 1.0 } };
				b[node] = 0;
			}
			Complex[] Ez = MatrixFunctions.SolveComplexSparse(A, b);

			// S = a √(β/β1)、a = cT φ (入射モードは1を引く)
			Complex[][] S = new Complex[World.PortNodess.Count][];
			// At the incident port the subtracted 1 removes the incoming wave from mode 0, leaving
			// the reflected part; elsewhere S is the transmitted amplitude scaled by √(β/β1).
			for (int k = 0; k < S.Length; k++) {
				IList<int> nodes = World.PortNodess[k];
				S[k] = Enumerable.Range(0, betass[k].Length).Select(mode =>
					(Enumerable.Range(0, nodes.Count).Aggregate(Complex.Zero, (sum, i) => sum + css[k][mode][i] * Ez[nodes[i]]) -
					(k == incident && mode == 0 ? 1.0 : 0.0)) * Complex.Sqrt(betass[k][mode] / beta1)).ToArray();
			}
			return new CalcOneFreqDoneEventArgs { FreqIndex = freqIndex, Ez = Ez, S = S, Betass = betass, EzEVecss = EzEVecss };
		}

		private static (int, int) GetEdgeKey(int a, int b) {
			return (Math.Min(a, b), Math.Max(a, b));
		}

		/// <summary>
		/// 掃引の次の周波数を解き、表示する
		/// </summary>
		public void Calc(CalcDraw2D calcDraw, GLControl glControl, PlotView sMatrixPlot, PlotView betaPlot, PlotView distriPlot) {
			CalcOneFreqDoneEventArgs e = CalcNextFreq();
			if (e != null) {
				// Two passes are made: the first adds this frequency's points to the S and β
				// plots, the second shows its field and mode profiles.
				SetCalculatedData(true, calcDraw, glControl, sMatrixPlot, betaPlot, distriPlot, e.FreqIndex, e.Ez, e.S, e.Betass, e.EzEVecss);
				SetCalculatedData(false, calcDraw, glControl, sMatrixPlot, betaPlot, distriPlot, e.FreqIndex, e.Ez, e.S, e.Betass, e.EzEVecss);
			}
			// Lets the window process pending events and repaint between frequencies.
			WPFUtils.DoEvents();
		}

		private void CreatePlotModels(int portCount) {
			string freqTitle = WaveguideAndModeType == WaveguideAndModeType.EPlane2DTE ? "2a/λ" : "2W/λ";
			var portNos = Enumerable.Range(1, portCount).ToList();
			// One series per port, showing |S(port, incident)|, using IncidentPortNo as it was
			// when Setup ran.
			SMatrixModel = CreatePlotModel("S行列", freqTitle, IsSMatrixLogShow ? "20log10|S| (dB)" : "|S|",
				portNos.Select(no => string.Format("|S{0}{1}|", no, IncidentPortNo)));
			BetaModel = CreatePlotModel("伝播定数", freqTitle, "β/k0", portNos.Select(no => "ポート" + no));
			DistriModel = CreatePlotModel("モード分布", "位置", GetEzTitle(), portNos.Select(no => "ポート" + no));
		}

		private static PlotModel CreatePlotModel(string title, string xTitle, string yTitle, IEnumerable<string> seriesTitles) {
			PlotModel model = new PlotModel { Title = title };
			model.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom, Title = xTitle });
			model.Axes.Add(new LinearAxis { Position = AxisPosition.Left, Title = yTitle });
			foreach (string seriesTitle in seriesTitles) {
				model.Series.Add(new LineSeries { Title = seriesTitle, MarkerType = MarkerType.Circle });
			}
			model.Legends.Add(new Legend());
			return model;
		}

		public void SetupPlots(PlotView sMatrixPlot, PlotView betaPlot, PlotView distriPlot) {
			sMatrixPlot.Model = SMatrixModel;
			betaPlot.Model = BetaModel;
			distriPlot.Model = DistriModel;
		}

		/// <summary>
		/// 計算結果を表示する
		/// </summary>
		public void SetCalculatedData(bool isFirst, CalcDraw2D calcDraw, GLControl glControl, PlotView sMatrixPlot, PlotView betaPlot, PlotView distriPlot,
			int freqIndex, Complex[] Ez, Complex[][] S, IList<Complex[]> betass, IList<Complex[][]> EzEVecss) {
			SetCalculatedValues(isFirst, freqIndex, Ez, S, betass, EzEVecss);
			foreach (PlotView plot in new[] { sMatrixPlot, betaPlot, distriPlot }) {
				plot.InvalidatePlot(true);
			}
			glControl.Invalidate();
		}

		/// <summary>
		/// 計算結果をグラフと分布に入れる
		/// </summary>
		/// <param name="isFirst">trueならその周波数の点をS行列と伝播定数のグラフに加える。falseならその周波数を今の周波数にして分布とモード分布を表示する</param>
		public void SetCalculatedValues(bool isFirst, int freqIndex, Complex[] Ez, Complex[][] S, IList<Complex[]> betass, IList<Complex[][]> EzEVecss) {
			if (isFirst) {
				double freq = GetNormalizedFreq(freqIndex);
				for (int k = 0; k < Math.Min(S.Length, SMatrixModel.Series.Count); k++) {
					// Only mode 0 is plotted; on the log scale, |S| = 0 gives −∞.
					double s = S[k][0].Magnitude;
					((LineSeries)SMatrixModel.Series[k]).Points.Add(new DataPoint(freq, IsSMatrixLogShow ? 20.0 * Math.Log10(s) : s));
					((LineSeries)BetaModel.Series[k]).Points.Add(new DataPoint(freq, betass[k][0].Real / GetK0(freqIndex)));
				}
				return;
			}
			CurFreqIndex = freqIndex;
			this.Ez = Ez;
			UpdateFieldValues();
			// The x value is the distance along the port's node chain: nodes 0.5 apart give 0,
			// 0.5, 1.0.
			for (int k = 0; World != null && k < Math.Min(EzEVecss.Count, DistriModel.Series.Count); k++) {
				IList<int> nodes = World.PortNodess[k];
				LineSeries series = (LineSeries)DistriModel.Series[k];
				series.Points.Clear();
				double s = 0;
				for (int i = 0; i < nodes.Count; i++) {
					s += i > 0 ? (World.Mesh.Vertices[nodes[i]] - World.Mesh.Vertices[nodes[i - 1]]).Length : 0;
					series.Points.Add(new DataPoint(s, EzEVecss[k][0][i].Real));
				}
			}
		}

		public void SetupDrawerArray(CalcDraw2D calcDraw, GLControl glControl) {
			calcDraw.DrawerArray.Clear();
			if (World != null) {
				// A new drawer is made on every call and filled from the current Ez and
				// distribution type.
				FieldDrawer = new MeshDrawer(World.Mesh.Vertices, World.Mesh.Triangles);
				UpdateFieldValues();
				calcDraw.DrawerArray.Add(FieldDrawer);
			}
			glControl.Invalidate();
		}

		public void SetupFieldValue(DistributionType distributionType) {
			DistributionType = distributionType;
			UpdateFieldValues();
		}

		/// <summary>
		/// 分布の描画: |φ|、Re(φ) の色、または三角形ごとの (∂φ/∂y, -∂φ/∂x) の矢印
		/// </summary>
		private void UpdateFieldValues() {
			if (FieldDrawer == null) {
				return;
			}
			// Both fields are cleared first, so switching type leaves no stale colors or arrows.
			FieldDrawer.Values = null;
			FieldDrawer.Arrows = null;
			if (Ez == null) {
				return;
			}
			if (DistributionType == DistributionType.ZAbs) {
				FieldDrawer.Values = Ez.Select(x => x.Magnitude).ToArray();
			} else if (DistributionType == DistributionType.ZReal) {
				FieldDrawer.Values = Ez.Select(x => x.Real).ToArray();
			} else {
				// Each triangle's gradient of Re φ sums the vertex values times the shape-function
				// gradients; the arrow is that gradient turned 90° clockwise, giving (∂φ/∂y,
				// −∂φ/∂x).
				FieldDrawer.Arrows = World.Mesh.Triangles.Select(tri => {
					double area;
					Vector2d[] grads = ScalarWaveEquation.CalcTriangleGradients(World.Mesh.Vertices[tri[0]], World.Mesh.Vertices[tri[1]], World.Mesh.Vertices[tri[2]], out area);
					Vector2d grad = Enumerable.Range(0, 3).Aggregate(Vector2d.Zero, (sum, i) => sum + grads[i] * Ez[tri[i]].Real);
					return new Vector2d(grad.Y, -grad.X);
				}).ToList();
			}
		}

		public string GetEzTitle() {
			// The H-plane type labels the field Ez; the other types label it Hz.
			return WaveguideAndModeType == WaveguideAndModeType.HPlane2DTE ? "Ez" : "Hz";
		}

		public string GetHxTitle() {
			return WaveguideAndModeType == WaveguideAndModeType.HPlane2DTE ? "Hx" : "Ex";
		}

		public string GetHyTitle() {
			return WaveguideAndModeType == WaveguideAndModeType.HPlane2DTE ? "Hy" : "Ey";
		}
	}
}
