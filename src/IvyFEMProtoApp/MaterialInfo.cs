/*
 * Describes one material by Epsilon, Mu, a title and a fill color; the CAD view paints loops with
 * that fill color. Two static indices mark which entries of a material list are the conductor and
 * the vacuum.
 */
namespace IvyFEMProtoApp {
	/// <summary>
	/// 材料情報
	/// </summary>
	public class MaterialInfo {
		/// <summary>
		/// 導体の材料のインデックス
		/// </summary>
		public static int MetalMaterialIndex { get; set; } = 0;

		/// <summary>
		/// 真空の材料のインデックス
		/// </summary>
		public static int VacuumMaterialIndex { get; set; } = 1;

		public double Epsilon { get; set; } = 1.0;
		public double Mu { get; set; } = 1.0;
		public string Title { get; set; } = "";
		public System.Drawing.Color BackColor { get; set; } = System.Drawing.Color.Gray;

		public MaterialInfo(double epsilon, double mu, string title, System.Drawing.Color backColor) {
			Epsilon = epsilon;
			Mu = mu;
			Title = title;
			BackColor = backColor;
		}

		public MaterialInfo(MaterialInfo src) : this(src.Epsilon, src.Mu, src.Title, src.BackColor) {
		}
	}
}
