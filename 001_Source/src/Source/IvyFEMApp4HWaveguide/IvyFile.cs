using System;
using System.Collections.Generic;
using System.Numerics;
using IvyFEM;
using IvyFEMProtoApp;

namespace IvyFEMApp4HWaveguide {
	/// <summary>
	/// ファイルの読み書き
	/// </summary>
	public static class IvyFile {
		private const string NotImplementedMessage = "Files: IvyFile (.ivy design, per-frequency results, mesh and node files)";

		public static bool LoadFromFile(string filename, CadDesign2D cadDesign, Solver solver) { throw new NotImplementedException(NotImplementedMessage); }
		public static bool SaveToFile(string filename, CadDesign2D cadDesign, Solver solver) { throw new NotImplementedException(NotImplementedMessage); }
		public static string GetDatFileName(string filename, int freqIndex) { throw new NotImplementedException(NotImplementedMessage); }
		public static void DatSaveToFile(string filename, Solver solver, int freqIndex,
			Complex[] Ez, Complex[][] S, IList<Complex[]> betass, IList<Complex[][]> EzEVecss) { throw new NotImplementedException(NotImplementedMessage); }
		public static bool DatLoadFromFile(string filename, int freqIndex, Solver solver,
			out Complex[] Ez, out Complex[][] S, out IList<Complex[]> betass, out IList<Complex[][]> EzEVecss) { throw new NotImplementedException(NotImplementedMessage); }
		public static void DatFileClear(string filename) { throw new NotImplementedException(NotImplementedMessage); }
		public static string GetMshObjFileName(string filename) { throw new NotImplementedException(NotImplementedMessage); }
		public static void MeshObjSaveToFile(string filename, Mesher2D mesh) { throw new NotImplementedException(NotImplementedMessage); }
		public static string GetNodFileName(string filename) { throw new NotImplementedException(NotImplementedMessage); }
		public static void NodSaveToFile(string filename, FEWorld world) { throw new NotImplementedException(NotImplementedMessage); }
	}
}
