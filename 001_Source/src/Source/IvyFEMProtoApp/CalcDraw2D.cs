using System;
using System.Collections.Generic;
using OpenTK;
using IvyFEM;

namespace IvyFEMProtoApp {
	/// <summary>
	/// 解析結果の描画
	/// </summary>
	public class CalcDraw2D {
		private const string NotImplementedMessage = "Design tab: CadDesign2D, CalcDraw2D, drawing, and the vertex, material and mesh windows";

		public Camera2D Camera { get; } = new Camera2D();
		public IList<MeshDrawer> DrawerArray { get; } = new List<MeshDrawer>();

		public CalcDraw2D(GLControl glControl, double width, double height) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public void SetBackgroundSize(double width, double height) { throw new NotImplementedException(NotImplementedMessage); }
		public void SetupRegionSize(double offsetX, double offsetY, double scale) { throw new NotImplementedException(NotImplementedMessage); }
		public void PanelResize() { throw new NotImplementedException(NotImplementedMessage); }
		public void PanelPaint() { throw new NotImplementedException(NotImplementedMessage); }
	}
}
