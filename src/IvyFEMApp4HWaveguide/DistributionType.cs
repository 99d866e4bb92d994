namespace IvyFEMApp4HWaveguide {
	/// <summary>
	/// 分布の種類
	/// </summary>
	public enum DistributionType {
		/// <summary>
		/// 絶対値
		/// </summary>
		ZAbs,
		/// <summary>
		/// 実部
		/// </summary>
		ZReal,
		/// <summary>
		/// 微分 (Hx, Hy)
		/// </summary>
		ZDerivative
	}
}
