using System;
using System.Collections.Generic;
using System.IO;
using OpenTK;

namespace IvyFEM {
	/// <summary>
	/// CAD要素の種類
	/// </summary>
	public enum CadElementType {
		NotSet,
		Vertex,
		Edge,
		Loop
	}

	/// <summary>
	/// 辺の曲線の種類
	/// </summary>
	public enum CurveType {
		Line,
		Arc
	}

	/// <summary>
	/// 2次元CAD
	/// </summary>
	public class CadObject2D {
		private const string NotImplementedMessage = "IvyFEM CAD kernel: CadObject2D, CadObject2DMove, Edge2D, Camera2D";

		public void Clear() {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public void Copy(CadObject2D src) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public IList<uint> AddPolygon(IList<Vector2d> pts) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public bool RemoveElement(CadElementType type, uint id) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public IList<uint> GetVertexIds() {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public IList<uint> GetEdgeIds() {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public IList<uint> GetLoopIds() {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public Vector2d GetVertexCoord(uint id) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public Edge2D GetEdge(uint id) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public IList<IList<Vector2d>> GetLoopPolygons(uint loopId, IDictionary<uint, IList<Vector2d>> edgePolylines = null) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public bool IsPointInLoop(uint loopId, Vector2d pt) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public IList<uint> GetLoopIdsOfEdge(uint edgeId) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public void Write(TextWriter writer) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public void Read(TextReader reader) {
			throw new NotImplementedException(NotImplementedMessage);
		}
	}

	/// <summary>
	/// 2次元CADの辺
	/// </summary>
	public class Edge2D {
		private const string NotImplementedMessage = "IvyFEM CAD kernel: CadObject2D, CadObject2DMove, Edge2D, Camera2D";

		public uint V1 { get; internal set; } = 0;
		public uint V2 { get; internal set; } = 0;
		public CurveType CurveType { get; private set; } = CurveType.Line;

		public void SetCurveLine() {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public void SetCurveArc(bool isLeft, double distRatio) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public void GetCurveArc(out bool isLeft, out double distRatio) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public IList<Vector2d> GetPolyline() {
			throw new NotImplementedException(NotImplementedMessage);
		}
	}

	/// <summary>
	/// 移動のできる2次元CAD
	/// </summary>
	public class CadObject2DMove : CadObject2D {
		private const string NotImplementedMessage = "IvyFEM CAD kernel: CadObject2D, CadObject2DMove, Edge2D, Camera2D";

		public void MoveVertex(uint id, Vector2d pos) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public void MoveEdge(uint id, Vector2d delta) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public void MoveLoop(uint id, Vector2d delta) {
			throw new NotImplementedException(NotImplementedMessage);
		}
	}

	/// <summary>
	/// 2次元のカメラ
	/// </summary>
	public class Camera2D {
		private const string NotImplementedMessage = "IvyFEM CAD kernel: CadObject2D, CadObject2DMove, Edge2D, Camera2D";

		public double Scale { get; set; } = 1.4;
		public Vector2d Center { get; set; } = new Vector2d();
		public int WindowWidth { get; set; } = 1;
		public int WindowHeight { get; set; } = 1;

		public void SetupRegion(double width, double height, double offsetX, double offsetY, double scale) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public void Pan(int x, int y) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public Vector2d ScreenToWorld(int x, int y) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public void SetupProjection() {
			throw new NotImplementedException(NotImplementedMessage);
		}
	}
}
