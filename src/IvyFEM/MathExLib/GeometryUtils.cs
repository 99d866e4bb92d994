/*
 * Plane geometry helpers for the CAD and element code: cross products, closest points on segments,
 * segment crossing, signed area, point-in-polygon tests, and conversion between an arc's center
 * and its stored side and distance ratio.
 */
using System;
using System.Collections.Generic;
using OpenTK;

namespace IvyFEM.MathExLib {
	/// <summary>
	/// 幾何の補助関数
	/// </summary>
	public class GeometryUtils {
		public static double Cross(Vector2d a, Vector2d b) {
			return a.X * b.Y - a.Y * b.X;
		}

		/// <summary>
		/// 線分ab上でpに最も近い点
		/// </summary>
		/// <param name="t">その点の線分上のパラメータ(0～1)</param>
		public static Vector2d NearestPointOnSegment(Vector2d p, Vector2d a, Vector2d b, out double t) {
			Vector2d ab = b - a;
			double len2 = ab.LengthSquared;
			// t is clamped to [0, 1]; a zero-length segment returns a with t = 0.
			t = len2 > 0 ? Math.Max(0.0, Math.Min(1.0, Vector2d.Dot(p - a, ab) / len2)) : 0.0;
			return a + t * ab;
		}

		public static double DistanceToSegment(Vector2d p, Vector2d a, Vector2d b) {
			double t;
			return (p - NearestPointOnSegment(p, a, b, out t)).Length;
		}

		/// <summary>
		/// 線分abと線分cdの交点 (端点を除いて交わるときのみtrue)
		/// </summary>
		/// <param name="t">交点の線分ab上のパラメータ</param>
		/// <param name="u">交点の線分cd上のパラメータ</param>
		public static bool IsCrossingSegments(Vector2d a, Vector2d b, Vector2d c, Vector2d d, double eps, out double t, out double u) {
			t = u = 0;
			Vector2d ab = b - a;
			Vector2d cd = d - c;
			double den = Cross(ab, cd);
			if (Math.Abs(den) < 1.0e-14 * ab.Length * cd.Length) {
				// 平行
				return false;
			}
			// t and u solve a + t·ab = c + u·cd by Cramer's rule using cross products.
			t = Cross(c - a, cd) / den;
			u = Cross(c - a, ab) / den;
			// eps is a distance, and dividing by each length turns it into a parameter margin, so
			// crossings within eps of any endpoint are rejected; eps 1e-6 on a segment of length 2
			// gives 5e-7.
			double epsT = eps / ab.Length;
			double epsU = eps / cd.Length;
			return t > epsT && t < 1.0 - epsT && u > epsU && u < 1.0 - epsU;
		}

		/// <summary>
		/// 多角形の符号付き面積 (反時計回りで正)
		/// </summary>
		public static double GetPolygonArea(IList<Vector2d> pts) {
			double area = 0;
			for (int i = 0; i < pts.Count; i++) {
				// Shoelace sum over an open ring, with the modulo pairing the last point with the
				// first; the counterclockwise unit square gives 1.
				area += Cross(pts[i], pts[(i + 1) % pts.Count]);
			}
			return area * 0.5;
		}

		public static bool IsPointInPolygon(Vector2d p, IList<Vector2d> pts) {
			bool inside = false;
			for (int i = 0, j = pts.Count - 1; i < pts.Count; j = i++) {
				Vector2d a = pts[i];
				Vector2d b = pts[j];
				// Counts crossings of a ray toward +x, and an odd count means inside; edges with
				// both ends on one side of p.Y fail the first test, so the division never has b.Y
				// equal to a.Y.
				if ((a.Y > p.Y) != (b.Y > p.Y) &&
					p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X) {
					inside = !inside;
				}
			}
			return inside;
		}

		/// <summary>
		/// 点が多角形[0]の中にあり、穴 (多角形[1]～) の中にないか
		/// </summary>
		public static bool IsPointInPolygonWithHoles(Vector2d p, IList<IList<Vector2d>> polygons) {
			if (!IsPointInPolygon(p, polygons[0])) {
				return false;
			}
			for (int i = 1; i < polygons.Count; i++) {
				if (IsPointInPolygon(p, polygons[i])) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 弦v1→v2の円弧の中心。isLeftのとき円弧は左側に膨らみ、中心は反対側の、弦の中点から distRatio×弦の長さ の位置
		/// </summary>
		public static Vector2d GetArcCenter(Vector2d v1, Vector2d v2, bool isLeft, double distRatio) {
			Vector2d t = v2 - v1;
			Vector2d leftNormal = new Vector2d(-t.Y, t.X);
			Vector2d mid = (v1 + v2) * 0.5;
			// leftNormal has the chord's length, so the offset is distRatio chords. Example:
			// (0,0)→(2,0), isLeft, distRatio 0.5 gives center (1,-1).
			return isLeft ? mid - leftNormal * distRatio : mid + leftNormal * distRatio;
		}

		/// <summary>
		/// 円弧の角度の範囲 (isLeftのとき時計回りなので負)
		/// </summary>
		public static double GetArcSweepAngle(bool isLeft, double distRatio) {
			// Half the sweep has tangent 0.5 / distRatio; the negative sign for isLeft makes
			// GetPoint turn clockwise from V1.
			double sweep = 2.0 * Math.Atan2(0.5, distRatio);
			return isLeft ? -sweep : sweep;
		}

		/// <summary>
		/// 弦v1→v2で中心がcenterの円弧の距離比
		/// </summary>
		public static double GetArcDistRatio(Vector2d v1, Vector2d v2, Vector2d center, bool isLeft) {
			Vector2d t = v2 - v1;
			Vector2d leftNormal = new Vector2d(-t.Y, t.X);
			// Inverse of GetArcCenter: the center's offset from the midpoint, projected on the
			// left normal in chord lengths, with the sign flipped for isLeft.
			double dist = Vector2d.Dot(center - (v1 + v2) * 0.5, leftNormal) / t.LengthSquared;
			return isLeft ? -dist : dist;
		}

		/// <summary>
		/// 3点を通る円の中心
		/// </summary>
		public static Vector2d GetCircumCenter(Vector2d a, Vector2d b, Vector2d c) {
			// d is four times the signed area of triangle abc, and (x, y) is the center's offset
			// from a.
			double d = 2.0 * Cross(b - a, c - a);
			Vector2d ab = b - a;
			Vector2d ac = c - a;
			double x = (ac.Y * ab.LengthSquared - ab.Y * ac.LengthSquared) / d;
			double y = (ab.X * ac.LengthSquared - ac.X * ab.LengthSquared) / d;
			return a + new Vector2d(x, y);
		}
	}
}
