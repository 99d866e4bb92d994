using System;
using OpenTK;

namespace IvyFEM.MathExLib {
	/// <summary>
	/// 幾何の補助関数
	/// </summary>
	public class GeometryUtils {
		private const string NotImplementedMessage = "IvyFEM CAD kernel: CadObject2D, CadObject2DMove, Edge2D, Camera2D";

		public static double DistanceToSegment(Vector2d p, Vector2d a, Vector2d b) {
			throw new NotImplementedException(NotImplementedMessage);
		}
	}
}
