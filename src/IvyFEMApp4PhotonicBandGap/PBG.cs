/*
 * Computes photonic band diagrams with finite elements for a unit cell with lattice constant 1.
 * CalcBands meshes a parallelogram cell with a central rod, assembles global stiffness and mass
 * matrices with a permittivity chosen per triangle, and maps the nodes on the far edges onto their
 * periodic partners. For each wave vector on a path through symmetry points, it applies the Bloch
 * phase and solves a Hermitian generalized eigenproblem. Eigenvalues become normalized frequencies
 * a/λ, and the field of the lowest band where that band peaks is kept. Subclasses supply only the
 * lattice vectors and symmetry points. Solve must run after the main window has created its chart
 * and drawing windows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Numerics;
using OpenTK;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;

using IvyFEM;
using IvyFEM.Lapack;
using IvyFEM.Fields.InductionField;
using IvyFEM.MathExLib;

namespace IvyFEMApp4PhotonicBandGap
{
    internal enum LatticeType
    {
        SquareLattice,
        TriangleLattice
    }

    internal enum WaveModeType
    {
        TMz,
        TEz,
    }
}

namespace IvyFEMApp4PhotonicBandGap
{
    /// <summary>
    /// フォトニック結晶のバンド計算 (格子定数a = 1)。単位セルの中心にロッドを置き、
    /// 向かい合う辺の節点をBloch条件 φ(r + ai) = exp(-j k・ai) φ(r) で結んで、K(k)φ = k0^2 M φ を解く。
    /// </summary>
    public abstract class PBGSolver
    {
        /// <summary>
        /// 単位セルの1辺の分割数
        /// </summary>
        private const int DivCount = 10;

        /// <summary>
        /// 対称点の間の波数ベクトルの数
        /// </summary>
        private const int KDivCount = 8;

        /// <summary>
        /// Number of lowest eigenvalues kept per wave vector; Solve reads exactly this many entries
        /// from each row of Bands.
        /// </summary>
        private const int BandCount = 8;

        /// <summary>
        /// false: TMz (φ = Ez, p = 1, q = ε)、true: TEz (φ = Hz, p = 1/ε, q = 1)
        /// </summary>
        public bool IsTMMode { get; set; } = false;
        /// <summary>
        /// Relative permittivity outside the rod, inside it, and the rod radius in units of the
        /// lattice constant.
        /// </summary>
        public double BoardEps { get; set; } = 1.0;
        public double RodEps { get; set; } = 8.9;
        public double RodRadiusRatio { get; set; } = 0.2;

        /// <summary>
        /// 単位セルのメッシュ
        /// </summary>
        public Mesher2D Mesh { get; private set; } = null;

        /// <summary>
        /// 波数ベクトルごとの名前 (対称点以外は"")、経路上の位置、バンド (a/λ、低い順)
        /// </summary>
        public IList<string> KPointNames { get; } = new List<string>();
        /// <summary>
        /// Distance along the k-path, summed step by step, used as the chart's x coordinate.
        /// </summary>
        public IList<double> KPointPositions { get; } = new List<double>();
        public IList<double[]> Bands { get; } = new List<double[]>();

        /// <summary>
        /// 最も低いバンドが最も高くなる波数ベクトル (バンド1の上端) での、そのバンドの界 (メッシュの頂点の値)
        /// </summary>
        public Complex[] LowestBandField { get; private set; } = null;

        /// <summary>
        /// 基本格子ベクトル
        /// </summary>
        protected abstract Vector2d[] GetLatticeVectors();

        /// <summary>
        /// 経路の対称点
        /// </summary>
        protected abstract (string Name, Vector2d K)[] GetSymmetryPoints();

        /// <summary>
        /// バンドを計算する
        /// </summary>
        public void CalcBands()
        {
            // The cell is the parallelogram 0, a1, a1 + a2, a2, with the rod centered at (a1 + a2)
            // / 2.
            Vector2d[] a = this.GetLatticeVectors();
            CadObject2D cad = new CadObject2D();
            cad.AddPolygon(new[] { Vector2d.Zero, a[0], a[0] + a[1], a[1] });
            Vector2d center = (a[0] + a[1]) * 0.5;
            double r = this.RodRadiusRatio;
            // The rod begins as four points at distance r from the center on the x and y axes,
            // e.g. center ± 0.2 for the default; each of its four edges is then set to an arc.
            var rodEdgeIds = cad.AddPolygon(new[] { center + new Vector2d(r, 0), center + new Vector2d(0, r), center - new Vector2d(r, 0), center - new Vector2d(0, r) });
            foreach (uint edgeId in rodEdgeIds)
            {
                cad.GetEdge(edgeId).SetCurveArc(false, 0.5);
            }
            // The loop containing the center is the rod region; First throws if no loop contains
            // it.
            uint rodLoopId = cad.GetLoopIds().First(loopId => cad.IsPointInLoop(loopId, center));
            // Passes 1 / DivCount = 0.1 to the mesher, matching DivCount divisions along a
            // unit-length side.
            this.Mesh = new Mesher2D(cad, 1.0 / DivCount);
            Dictionary<int, double>[] K;
            Dictionary<int, double>[] M;
            ScalarWaveEquation.CalcGlobalMatrices(this.Mesh, t =>
            {
                double eps = this.Mesh.TriangleLoopIds[t] == rodLoopId ? this.RodEps : this.BoardEps;
                // Returns the coefficient pair (p, q) per triangle: (1/ε, 1) when IsTMMode is true
                // and (1, ε) otherwise.
                return this.IsTMMode ? (1.0 / eps, 1.0) : (1.0, eps);
            }, out K, out M);

            // 節点 r = s1 a1 + s2 a2 の s1 や s2 が1の節点は、a1 や a2 だけ戻った節点 (マスター) に結ぶ
            int n = this.Mesh.Vertices.Count;
            // s1 = cross(p, a2) / det and s2 = cross(a1, p) / det are p's coordinates in the
            // lattice basis; with tolerance 1e-6, e.g. square p = (1, 0.3) has s1 = 1 and shifts
            // by a1, and corner (1, 1) shifts by a1 + a2 to the origin.
            double det = GeometryUtils.Cross(a[0], a[1]);
            Vector2d[] shifts = new Vector2d[n];
            int[] masters = new int[n];
            for (int i = 0; i < n; i++)
            {
                Vector2d p = this.Mesh.Vertices[i];
                shifts[i] = (GeometryUtils.Cross(p, a[1]) / det > 1 - 1.0e-6 ? a[0] : Vector2d.Zero) +
                    (GeometryUtils.Cross(a[0], p) / det > 1 - 1.0e-6 ? a[1] : Vector2d.Zero);
                Vector2d target = p - shifts[i];
                // The master is the vertex nearest to p minus its shift; for nodes with no shift
                // that is the node itself.
                masters[i] = Enumerable.Range(0, n).OrderBy(j => (this.Mesh.Vertices[j] - target).LengthSquared).First();
            }
            int[] reduced = new int[n];
            int nr = 0;
            for (int i = 0; i < n; i++)
            {
                // Masters get consecutive reduced indices; the -1 entries are never read, because
                // every lookup goes through masters[i] first.
                reduced[i] = masters[i] == i ? nr++ : -1;
            }

            // 経路 Γ→...→Γ の波数ベクトル
            var points = this.GetSymmetryPoints();
            var ks = new List<Vector2d>();
            this.KPointNames.Clear();
            this.KPointPositions.Clear();
            this.Bands.Clear();
            for (int s = 0; s < points.Length; s++)
            {
                // Each segment adds KDivCount points, starting at its first symmetry point, and
                // the last point is added once, e.g. 3 × 8 + 1 = 25 for four points.
                for (int d = 0; d < (s + 1 < points.Length ? KDivCount : 1); d++)
                {
                    Vector2d k = s + 1 < points.Length ? points[s].K + (points[s + 1].K - points[s].K) * d / KDivCount : points[s].K;
                    this.KPointNames.Add(d == 0 ? points[s].Name : "");
                    // For the square Γ→X segment, each step adds π / 8.
                    this.KPointPositions.Add(ks.Count == 0 ? 0 : this.KPointPositions[ks.Count - 1] + (k - ks[ks.Count - 1]).Length);
                    ks.Add(k);
                }
            }

            double lowestBandMax = -1.0;
            foreach (Vector2d k in ks)
            {
                // A node's value is its master's value times exp(-j k·shift); unshifted nodes get
                // phase 1.
                Complex[] phases = shifts.Select(shift => Complex.Exp(-Complex.ImaginaryOne * Vector2d.Dot(k, shift))).ToArray();
                Complex[,] Kr = new Complex[nr, nr];
                Complex[,] Mr = new Complex[nr, nr];
                for (int i = 0; i < n; i++)
                {
                    foreach (var pair in K[i])
                    {
                        // Multiplying by conj(phase_i) · phase_j and summing into master rows and
                        // columns forms Pᴴ K P and Pᴴ M P, which keeps the reduced matrices
                        // Hermitian.
                        Complex factor = Complex.Conjugate(phases[i]) * phases[pair.Key];
                        Kr[reduced[masters[i]], reduced[masters[pair.Key]]] += factor * pair.Value;
                        Mr[reduced[masters[i]], reduced[masters[pair.Key]]] += factor * M[i][pair.Key];
                    }
                }
                double[] evals;
                Complex[][] evecs;
                // Index 0 of evals and evecs is treated as the lowest band, so the code relies on
                // the ascending order that Bands also assumes.
                MatrixFunctions.SolveGeneralizedHermitianEigen(Kr, Mr, out evals, out evecs);
                // The eigenvalue is k0² with a = 1, so a/λ = √ev / 2π, e.g. ev = π² gives 0.5;
                // small negative values are clamped to 0.
                this.Bands.Add(evals.Take(BandCount).Select(ev => Math.Sqrt(Math.Max(ev, 0.0)) / (2.0 * Math.PI)).ToArray());
                // lowestBandMax starts at -1, so the first wave vector always sets a field, since
                // a/λ is never negative.
                if (this.Bands[this.Bands.Count - 1][0] > lowestBandMax)
                {
                    lowestBandMax = this.Bands[this.Bands.Count - 1][0];
                    // Expands the reduced eigenvector back to all vertices by applying each node's
                    // Bloch phase to its master's value.
                    this.LowestBandField = Enumerable.Range(0, n).Select(i => phases[i] * evecs[0][reduced[masters[i]]]).ToArray();
                }
            }
        }

        /// <summary>
        /// バンドを計算し、バンド図と界を表示する
        /// </summary>
        public void Solve(MainWindow mainWindow)
        {
            this.CalcBands();

            PlotModel model = new PlotModel { Title = "バンド図" };
            model.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom, Title = "波数ベクトル" });
            model.Axes.Add(new LinearAxis { Position = AxisPosition.Left, Title = "a/λ", Minimum = 0 });
            // One line series per band, plotted over the path positions.
            for (int band = 0; band < BandCount; band++)
            {
                LineSeries series = new LineSeries();
                for (int i = 0; i < this.Bands.Count; i++)
                {
                    series.Points.Add(new DataPoint(this.KPointPositions[i], this.Bands[i][band]));
                }
                model.Series.Add(series);
            }
            for (int i = 0; i < this.KPointNames.Count; i++)
            {
                if (this.KPointNames[i] != "")
                {
                    // A vertical line marks each named symmetry point, including the closing Γ.
                    model.Annotations.Add(new LineAnnotation { Type = LineAnnotationType.Vertical, X = this.KPointPositions[i], Text = this.KPointNames[i] });
                }
            }
            mainWindow.ChartWindow1.Plot.Model = model;

            Vector2d[] a = this.GetLatticeVectors();
            DrawWindow drawWindow = mainWindow.DrawWindow1;
            // The width covers the slanted cell: 1 for the square and 1.5 for the triangle cell;
            // the height is a2.Y.
            drawWindow.CalcDraw.SetBackgroundSize(Math.Max(a[0].X, a[0].X + a[1].X), a[1].Y);
            drawWindow.CalcDraw.SetupRegionSize(0.0, 0.0, 1.4);
            drawWindow.CalcDraw.DrawerArray.Clear();
            drawWindow.CalcDraw.DrawerArray.Add(new MeshDrawer(this.Mesh.Vertices, this.Mesh.Triangles)
            {
                Values = this.LowestBandField.Select(x => x.Magnitude).ToArray()
            });
            drawWindow.GLControl.Invalidate();
        }
    }

    /// <summary>
    /// 正方格子: 経路 Γ→X→M→Γ
    /// </summary>
    public class SquareLatticePBGSolver : PBGSolver
    {
        protected override Vector2d[] GetLatticeVectors()
        {
            return new[] { new Vector2d(1, 0), new Vector2d(0, 1) };
        }

        protected override (string Name, Vector2d K)[] GetSymmetryPoints()
        {
            // For a = 1, X = (π, 0) and M = (π, π).
            return new[] { ("Γ", Vector2d.Zero), ("X", new Vector2d(Math.PI, 0)), ("M", new Vector2d(Math.PI, Math.PI)), ("Γ", Vector2d.Zero) };
        }
    }

    /// <summary>
    /// 三角形格子 (菱形の単位セル a1 = (a, 0), a2 = (a/2, √3a/2)): 経路 Γ→M→K→Γ
    /// </summary>
    public class TriangleLatticePBGSolver : PBGSolver
    {
        protected override Vector2d[] GetLatticeVectors()
        {
            return new[] { new Vector2d(1, 0), new Vector2d(0.5, Math.Sqrt(3.0) / 2) };
        }

        protected override (string Name, Vector2d K)[] GetSymmetryPoints()
        {
            // For a = 1, M = (0, 2π/√3) and K = (2π/3, 2π/√3).
            double ky = 2.0 * Math.PI / Math.Sqrt(3.0);
            return new[] { ("Γ", Vector2d.Zero), ("M", new Vector2d(0, ky)), ("K", new Vector2d(2.0 * Math.PI / 3.0, ky)), ("Γ", Vector2d.Zero) };
        }
    }
}
