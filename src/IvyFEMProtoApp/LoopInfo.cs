/*
 * Links a loop id to a material index. The default of -1 matches no material, and the copy
 * constructor duplicates both values.
 */
namespace IvyFEMProtoApp {
	/// <summary>
	/// ループ情報
	/// </summary>
	public class LoopInfo {
		public uint LoopId { get; set; } = 0;

		/// <summary>
		/// 材料のインデックス
		/// </summary>
		public int MaterialIndex { get; set; } = -1;

		public LoopInfo(uint loopId, int materialIndex) {
			LoopId = loopId;
			MaterialIndex = materialIndex;
		}

		public LoopInfo(LoopInfo src) : this(src.LoopId, src.MaterialIndex) {
		}
	}
}
