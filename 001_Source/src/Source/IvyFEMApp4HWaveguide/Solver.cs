using System;
using System.Collections.Generic;
using System.Numerics;
using OpenTK;
using OxyPlot.Wpf;
using IvyFEM;
using IvyFEMProtoApp;

namespace IvyFEMApp4HWaveguide {
	/// <summary>
	/// 導波路の解析
	/// </summary>
	public class Solver {
		private const string NotImplementedMessage = "Analysis tab: the waveguide Solver (FEM sweep, S matrix, plots, field view)";

		public class CalcOneFreqDoneEventArgs : EventArgs {
			public int FreqIndex { get; set; } = -1;
			public Complex[] Ez { get; set; } = null;
			public Complex[][] S { get; set; } = null;
			public IList<Complex[]> Betass { get; set; } = null;
			public IList<Complex[][]> EzEVecss { get; set; } = null;
		}

		public event EventHandler<CalcOneFreqDoneEventArgs> CalcOneFreqDone;

		public double MeshLenRatio { get; set; } = 0.05;
		public WaveguideAndModeType WaveguideAndModeType { get; set; } = WaveguideAndModeType.HPlane2DTE;
		public double WaveguideWidthForEPlane { get; set; } = 10.0;
		public double StartNormalizedFreq { get; private set; } = 1.0;
		public double EndNormalizedFreq { get; private set; } = 2.0;
		public double FreqDelta { get; private set; } = 0.02;
		public int CalcFreqCount { get; private set; } = 51;
		public int CurFreqIndex { get; private set; } = -1;
		public bool IsSMatrixLogShow { get; set; } = false;
		public FEWorld World { get; private set; } = null;

		public void Copy(Solver src) { throw new NotImplementedException(NotImplementedMessage); }
		public void SetNormalizedFreqRange(double sFreq, double eFreq, double freqDelta) { throw new NotImplementedException(NotImplementedMessage); }
		public void Setup(CadDesign2D cadDesign, CalcDraw2D calcDraw) { throw new NotImplementedException(NotImplementedMessage); }
		public void Calc(CalcDraw2D calcDraw, GLControl glControl, PlotView sMatrixPlot, PlotView betaPlot, PlotView distriPlot) { throw new NotImplementedException(NotImplementedMessage); }
		public void SetupPlots(PlotView sMatrixPlot, PlotView betaPlot, PlotView distriPlot) { throw new NotImplementedException(NotImplementedMessage); }
		public void SetupDrawerArray(CalcDraw2D calcDraw, GLControl glControl) { throw new NotImplementedException(NotImplementedMessage); }
		public void SetCalculatedData(bool isFirst, CalcDraw2D calcDraw, GLControl glControl, PlotView sMatrixPlot, PlotView betaPlot, PlotView distriPlot,
			int freqIndex, Complex[] Ez, Complex[][] S, IList<Complex[]> betass, IList<Complex[][]> EzEVecss) { throw new NotImplementedException(NotImplementedMessage); }
		public void SetupFieldValue(DistributionType distributionType) { throw new NotImplementedException(NotImplementedMessage); }
		public string GetEzTitle() { throw new NotImplementedException(NotImplementedMessage); }
		public string GetHxTitle() { throw new NotImplementedException(NotImplementedMessage); }
		public string GetHyTitle() { throw new NotImplementedException(NotImplementedMessage); }
	}
}
