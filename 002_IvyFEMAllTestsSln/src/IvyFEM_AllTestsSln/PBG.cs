using System.Windows;
using System.Numerics;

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
    /// フォトニック結晶のバンド計算
    /// </summary>
    public class PBGSolver
    {
        public bool IsTMMode { get; set; } = false;
        public double BoardEps { get; set; } = 1.0;
        public double RodEps { get; set; } = 8.9;
        public double RodRadiusRatio { get; set; } = 0.2;

        public void Solve(MainWindow mainWindow)
        {
            throw new System.NotImplementedException("Photonic band gap: the two lattice solvers, ChartWindow and DrawWindow");
        }
    }

    /// <summary>
    /// 正方格子
    /// </summary>
    public class SquareLatticePBGSolver : PBGSolver
    {
    }

    /// <summary>
    /// 三角形格子
    /// </summary>
    public class TriangleLatticePBGSolver : PBGSolver
    {
    }
}
