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
