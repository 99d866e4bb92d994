namespace IvyFEMApp4HWaveguide {
	/// <summary>
	/// 導波路とモードの種類
	/// </summary>
	public enum WaveguideAndModeType {
		/// <summary>
		/// H面導波路 TEモード
		/// </summary>
		HPlane2DTE,
		/// <summary>
		/// E面導波路 TEモード
		/// </summary>
		EPlane2DTE,
		/// <summary>
		/// 平行平板導波路 TMモード
		/// </summary>
		ParallelPlate2DTM
	}
}
