/*
 * Describes one CAD edge as a straight line or circular arc between two vertex IDs, reading
 * coordinates from its owning CadObject2D on every call, so moving a vertex reshapes every edge on
 * it. An arc is stored as a side and a center distance ratio. GeometryUtils turns these into the
 * center and signed sweep used by GetPoint, GetPolyline, GetNearestPoint and GetLength. Public
 * curve changes rebuild the owner's loops, while SetCurveArcNoUpdate leaves that to the caller.
 */
using System;
using System.Collections.Generic;
using OpenTK;
using IvyFEM.MathExLib;

namespace IvyFEM {
	/// <summary>
	/// 辺の曲線の種類
	/// </summary>
	public enum CurveType {
		Line,
		Arc
	}

	/// <summary>
	/// 2次元CADの辺 (変更はCADに反映される)
	/// </summary>
	public class Edge2D {
		private CadObject2D Owner = null;
		private bool IsLeft = false;
		private double DistRatio = 0;

		public uint V1 { get; internal set; } = 0;
		public uint V2 { get; internal set; } = 0;
		public CurveType CurveType { get; private set; } = CurveType.Line;

		internal Edge2D(CadObject2D owner, uint v1, uint v2) {
			Owner = owner;
			V1 = v1;
			V2 = v2;
		}

		internal Edge2D Clone(CadObject2D owner) {
			Edge2D edge = new Edge2D(owner, V1, V2);
			edge.CurveType = CurveType;
			edge.IsLeft = IsLeft;
			edge.DistRatio = DistRatio;
			return edge;
		}

		/// <summary>
		/// Only the type changes; the stored side and ratio are kept.
		/// </summary>
		public void SetCurveLine() {
			CurveType = CurveType.Line;
			Owner.UpdateLoops();
		}

		/// <summary>
		/// 円弧にする
		/// </summary>
		/// <param name="isLeft">V1→V2の左側に膨らむか</param>
		/// <param name="distRatio">弦の中点から(膨らみと反対側の)中心までの距離 / 弦の長さ</param>
		public void SetCurveArc(bool isLeft, double distRatio) {
			CurveType = CurveType.Arc;
			IsLeft = isLeft;
			DistRatio = distRatio;
			Owner.UpdateLoops();
		}

		public void GetCurveArc(out bool isLeft, out double distRatio) {
			isLeft = IsLeft;
			distRatio = DistRatio;
		}

		internal void SetCurveArcNoUpdate(bool isLeft, double distRatio) {
			CurveType = CurveType.Arc;
			IsLeft = isLeft;
			DistRatio = distRatio;
		}

		private Vector2d GetCenter() {
			return GeometryUtils.GetArcCenter(Owner.GetVertexCoord(V1), Owner.GetVertexCoord(V2), IsLeft, DistRatio);
		}

		public double GetLength() {
			Vector2d p1 = Owner.GetVertexCoord(V1);
			Vector2d p2 = Owner.GetVertexCoord(V2);
			if (CurveType == CurveType.Line) {
				return (p2 - p1).Length;
			}
			// Arc length is radius times sweep; for example, distRatio 0 gives sweep π, a half
			// circle whose radius is half the chord.
			return (p1 - GetCenter()).Length * Math.Abs(GeometryUtils.GetArcSweepAngle(IsLeft, DistRatio));
		}

		/// <summary>
		/// 曲線上の点 (t: V1で0、V2で1、長さに比例)
		/// </summary>
		public Vector2d GetPoint(double t) {
			Vector2d p1 = Owner.GetVertexCoord(V1);
			Vector2d p2 = Owner.GetVertexCoord(V2);
			if (t <= 0) {
				return p1;
			}
			if (t >= 1) {
				return p2;
			}
			if (CurveType == CurveType.Line) {
				return p1 + t * (p2 - p1);
			}
			Vector2d c = GetCenter();
			Vector2d r = p1 - c;
			// Rotating V1 about the center by t times the signed sweep makes t proportional to arc
			// length.
			double theta = Math.Atan2(r.Y, r.X) + t * GeometryUtils.GetArcSweepAngle(IsLeft, DistRatio);
			return c + r.Length * new Vector2d(Math.Cos(theta), Math.Sin(theta));
		}

		/// <summary>
		/// 折れ線 (V1からV2まで、円弧は分割する)
		/// </summary>
		public IList<Vector2d> GetPolyline() {
			int div = CurveType == CurveType.Line ? 1 :
				Math.Max(4, (int)Math.Ceiling(Math.Abs(GeometryUtils.GetArcSweepAngle(IsLeft, DistRatio)) / (Math.PI / 32)));
			IList<Vector2d> pts = new List<Vector2d>();
			for (int i = 0; i <= div; i++) {
				pts.Add(GetPoint(i / (double)div));
			}
			return pts;
		}

		/// <summary>
		/// 曲線上でpに最も近い点
		/// </summary>
		/// <param name="t">その点のパラメータ</param>
		public Vector2d GetNearestPoint(Vector2d p, out double t) {
			Vector2d p1 = Owner.GetVertexCoord(V1);
			Vector2d p2 = Owner.GetVertexCoord(V2);
			if (CurveType == CurveType.Line) {
				return GeometryUtils.NearestPointOnSegment(p, p1, p2, out t);
			}
			Vector2d c = GetCenter();
			double sweep = GeometryUtils.GetArcSweepAngle(IsLeft, DistRatio);
			double angle = Math.Atan2(p.Y - c.Y, p.X - c.X) - Math.Atan2(p1.Y - c.Y, p1.X - c.X);
			if (sweep < 0) {
				angle = -angle;
			}
			// The angle from V1, measured in the sweep's direction, is wrapped into [0, 2π); t
			// above 1 means p lies outside the arc's span, and the nearer endpoint is taken.
			angle = angle - 2.0 * Math.PI * Math.Floor(angle / (2.0 * Math.PI));
			t = angle / Math.Abs(sweep);
			if (t > 1) {
				// 円弧の外: 近い方の端点
				t = (p - p1).Length < (p - p2).Length ? 0 : 1;
			}
			return GetPoint(t);
		}
	}
}
