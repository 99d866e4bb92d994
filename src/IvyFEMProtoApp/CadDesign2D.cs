/*
 * Turns mouse and key events from a GLControl into edits of the inherited 2D CAD model and draws
 * the result through a CalcDraw2D. Each click is handled according to CadMode. A successful edit
 * ends in FinishStep, which syncs loop materials and ports with the CAD, records an undo snapshot,
 * rebuilds the loop fills and raises Change. Undo and Redo copy back stored snapshots of the base
 * state. Without InitUndoRedo, the first snapshot is taken only after the first edit, which then
 * cannot be undone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using IvyFEM;
using IvyFEM.MathExLib;

namespace IvyFEMProtoApp {
	/// <summary>
	/// 2次元の設計: GLControlのマウス・キーの操作でCADを編集し、描画する
	/// </summary>
	public class CadDesign2D : CadDesign2DBase {
		public class ChangeEventArgs : EventArgs {
			public CadModeType PrevCadMode { get; set; } = CadModeType.None;
		}

		public class ShowPropertyEventArgs : EventArgs {
			public CadElementType CadElemType { get; set; } = CadElementType.NotSet;
			public uint CadId { get; set; } = 0;
		}

		/// <summary>
		/// 設計が変更されたとき
		/// </summary>
		public event EventHandler<ChangeEventArgs> Change;

		/// <summary>
		/// 要素のプロパティを表示するとき
		/// </summary>
		public event EventHandler<ShowPropertyEventArgs> ShowProperty;

		/// <summary>
		/// 選択できる距離 (ピクセル)
		/// </summary>
		private const int PickPixels = 5;

		private GLControl GLControl = null;
		private CalcDraw2D Draw = null;
		/// <summary>
		/// One fill drawer per loop id, rebuilt by RefreshDrawerAry and colored from each loop's
		/// material.
		/// </summary>
		private Dictionary<uint, MeshDrawer> LoopDrawers = new Dictionary<uint, MeshDrawer>();
		/// <summary>
		/// Snapshots of the base state; UndoIndex points at the one matching the current design,
		/// and entries after it are redo steps.
		/// </summary>
		private List<CadDesign2DBase> UndoSnapshots = new List<CadDesign2DBase>();
		private int UndoIndex = -1;
		/// <summary>
		/// Together with IsDragged, tells a click from a drag: a drag in None mode pans, and the
		/// click that ends it opens no property popup.
		/// </summary>
		private bool IsMouseDown = false;
		private bool IsDragged = false;
		private System.Drawing.Point PrevMousePoint;
		/// <summary>
		/// Element grabbed on mouse down in Move mode; NotSet means nothing is being dragged.
		/// </summary>
		private (CadElementType Type, uint Id) MoveElem = (CadElementType.NotSet, 0);
		/// <summary>
		/// World position at the previous move step; edges and loops move by the difference to it.
		/// </summary>
		private Vector2d PrevMoveCoord;
		/// <summary>
		/// Counts clicks in PortNumbering mode; it restarts at 0 whenever CadMode is assigned.
		/// </summary>
		private int PortNumberingCount = 0;

		public bool IsDirty { get; set; } = false;

		public Camera2D Camera {
			get { return Draw.Camera; }
		}

		public double BackgroundWidth {
			get { return Draw.BackgroundWidth; }
		}

		public double BackgroundHeight {
			get { return Draw.BackgroundHeight; }
		}

		public CadModeType CadMode {
			get { return _CadMode; }
			// The shape being built is dropped only on a real mode change, but the numbering count
			// restarts even when the same mode is set again.
			set {
				if (value != _CadMode) {
					EditPts.Clear();
				}
				PortNumberingCount = 0;
				_CadMode = value;
				GLControl.Invalidate();
			}
		}

		public CadDesign2D(GLControl glControl, double width, double height) {
			GLControl = glControl;
			Draw = new CalcDraw2D(glControl, width, height);
		}

		public void SetBackgroundSize(double width, double height) {
			Draw.SetBackgroundSize(width, height);
		}

		public void SetupRegionSize(double offsetX, double offsetY, double scale) {
			Draw.SetupRegionSize(offsetX, offsetY, scale);
		}

		public void ApplyZoom(double scale) {
			Camera.Scale = scale;
			GLControl.Invalidate();
		}

		/// <summary>
		/// 初めの中心からピクセルptだけ絵をずらす
		/// </summary>
		public void ApplyPan(System.Drawing.Point pt) {
			Draw.UpdateWindowSize();
			Camera.Pan(pt.X, pt.Y);
			GLControl.Invalidate();
		}

		public Vector2d ScreenPointToCoord(System.Drawing.Point pt) {
			// Screen y grows downward, so the camera gets the current control size before
			// converting pixels to CAD coordinates.
			Draw.UpdateWindowSize();
			return Camera.ScreenToWorld(pt.X, pt.Y);
		}

		public void CadPanelResize() {
			Draw.PanelResize();
		}

		public void CadPanelPaint() {
			Draw.PanelPaint(DrawCad);
		}

		/// <summary>
		/// 辺 (ポートと入射ポートは色を変える)、頂点、作成中の図形を描く
		/// </summary>
		private void DrawCad() {
			GL.LineWidth(2.0f);
			foreach (uint edgeId in Cad2D.GetEdgeIds()) {
				int portIndex = GetPortIndex(edgeId);
				// Plain edges are black, the incident port is red and other ports are blue;
				// IncidentPortNo is 1-based, so index 0 matches number 1.
				GL.Color4(portIndex == -1 ? Color4.Black : (portIndex + 1 == IncidentPortNo ? Color4.Red : Color4.Blue));
				GL.Begin(PrimitiveType.LineStrip);
				foreach (Vector2d p in Cad2D.GetEdge(edgeId).GetPolyline()) {
					GL.Vertex2(p.X, p.Y);
				}
				GL.End();
			}
			GL.PointSize(5.0f);
			GL.Color4(Color4.Black);
			GL.Begin(PrimitiveType.Points);
			foreach (uint vId in Cad2D.GetVertexIds()) {
				GL.Vertex2(Cad2D.GetVertexCoord(vId).X, Cad2D.GetVertexCoord(vId).Y);
			}
			GL.End();
			GL.Color4(Color4.Magenta);
			// The shape being built is drawn as a line and as points, so a lone first point is
			// still visible.
			foreach (PrimitiveType type in new[] { PrimitiveType.LineStrip, PrimitiveType.Points }) {
				GL.Begin(type);
				foreach (Vector2d p in EditPts) {
					GL.Vertex2(p.X, p.Y);
				}
				GL.End();
			}
		}

		public void CadPanelMouseClick(MouseEventArgs e) {
			if (e.Button != MouseButtons.Left) {
				return;
			}
			Vector2d pt = ScreenPointToCoord(e.Location);
			var picked = Pick(pt);
			// edgeId is 0 unless an edge was hit; GetPortIndex gives -1 for an edge in no port.
			uint edgeId = picked.Type == CadElementType.Edge ? picked.Id : 0;
			int portIndex = GetPortIndex(edgeId);
			switch (CadMode) {
			case CadModeType.None:
				if (!IsDragged && picked.Type != CadElementType.NotSet) {
					ShowProperty?.Invoke(this, new ShowPropertyEventArgs { CadElemType = picked.Type, CadId = picked.Id });
				}
				break;
			case CadModeType.Polygon:
				// A click within pick distance of the first point, once three or more points
				// exist, closes the polygon; any other click appends a snapped point.
				if (EditPts.Count >= 3 && (pt - EditPts[0]).Length < GetPickLength()) {
					Cad2D.AddPolygon(EditPts.ToList());
					EditPts.Clear();
					FinishStep();
				} else {
					EditPts.Add(SnapPoint(pt, picked));
					GLControl.Invalidate();
				}
				break;
			case CadModeType.Circle:
				AddCirclePoint(SnapPoint(pt, picked));
				break;
			case CadModeType.Arc:
				// ToggleArc returns false for a click on the chord, and then no step is recorded.
				if (edgeId != 0 && ToggleArc(Cad2D.GetEdge(edgeId), pt)) {
					FinishStep();
				}
				break;
			case CadModeType.FillMaterial:
				uint loopId = Cad2D.GetLoopIds().FirstOrDefault(id => Cad2D.IsPointInLoop(id, pt));
				if (loopId != 0) {
					GetLoopInfo(loopId).MaterialIndex = SelectedMaterialIndex;
					FinishStep();
				}
				break;
			case CadModeType.Port:
				// Only an edge that borders exactly one loop can join a port.
				if (edgeId != 0 && Cad2D.GetLoopIdsOfEdge(edgeId).Count == 1) {
					SetPortEdge(edgeId, portIndex);
					FinishStep();
				}
				break;
			case CadModeType.PortNumbering:
				if (portIndex != -1) {
					// Clicked ports are swapped into slots 0, 1, 2 in click order. Example: with
					// three ports, clicking the port at index 2 first swaps it with index 0, and
					// the next click fills index 1.
					int no = PortNumberingCount++ % PortEdgeCollectionList.Count;
					EdgeCollection port = PortEdgeCollectionList[no];
					PortEdgeCollectionList[no] = PortEdgeCollectionList[portIndex];
					PortEdgeCollectionList[portIndex] = port;
					FinishStep();
				}
				break;
			case CadModeType.IncidentPort:
				if (portIndex != -1) {
					IncidentPortNo = portIndex + 1;
					FinishStep();
				}
				break;
			case CadModeType.Erase:
				if (picked.Type != CadElementType.NotSet) {
					Cad2D.RemoveElement(picked.Type, picked.Id);
					FinishStep();
				}
				break;
			}
		}

		public void CadPanelMouseDown(MouseEventArgs e) {
			IsMouseDown = true;
			IsDragged = false;
			PrevMousePoint = e.Location;
			if (CadMode == CadModeType.Move) {
				PrevMoveCoord = ScreenPointToCoord(e.Location);
				// The target is picked at press time, so a drag that starts on a vertex keeps
				// moving that vertex even if the pointer outruns it.
				MoveElem = Pick(PrevMoveCoord);
			}
		}

		public void CadPanelMouseMove(MouseEventArgs e) {
			if (!IsMouseDown) {
				return;
			}
			IsDragged = true;
			if (CadMode == CadModeType.None) {
				// パン
				double pixelLength = Camera.GetPixelLength();
				// Moving the center against the pointer delta makes the picture follow the mouse;
				// y is negated because screen y points down and world y up.
				Camera.Center -= new Vector2d((e.X - PrevMousePoint.X) * pixelLength, -(e.Y - PrevMousePoint.Y) * pixelLength);
			} else if (CadMode == CadModeType.Move && MoveElem.Type != CadElementType.NotSet) {
				Vector2d pt = ScreenPointToCoord(e.Location);
				// A vertex jumps to the pointer, while edges and loops move by the step since the
				// last event, so PrevMoveCoord must be updated every time.
				if (MoveElem.Type == CadElementType.Vertex) {
					Cad2D.MoveVertex(MoveElem.Id, pt);
				} else if (MoveElem.Type == CadElementType.Edge) {
					Cad2D.MoveEdge(MoveElem.Id, pt - PrevMoveCoord);
				} else {
					Cad2D.MoveLoop(MoveElem.Id, pt - PrevMoveCoord);
				}
				PrevMoveCoord = pt;
				RefreshDrawerAry();
			}
			PrevMousePoint = e.Location;
			GLControl.Invalidate();
		}

		public void CadPanelMouseUp(MouseEventArgs e) {
			IsMouseDown = false;
			// A whole drag becomes one undo step; a press and release without motion records
			// nothing.
			if (CadMode == CadModeType.Move && MoveElem.Type != CadElementType.NotSet && IsDragged) {
				FinishStep();
			}
			MoveElem = (CadElementType.NotSet, 0);
		}

		public void CadPanelMouseWheel(MouseEventArgs e) {
			// One wheel notch of 120 scales by 1.1: +120 gives ×1.1 and -240 gives ÷1.21.
			ApplyZoom(Camera.Scale * Math.Pow(1.1, e.Delta / 120.0));
		}

		public void CadPanelKeyDown(KeyEventArgs e) {
			if (e.KeyCode == Keys.Escape) {
				// 作成中の図形を取り消す
				EditPts.Clear();
				GLControl.Invalidate();
			}
		}

		public void CadPanelKeyPress(System.Windows.Forms.KeyPressEventArgs e) {
			// 文字の入力で行う操作はない
		}

		public void CadPanelKeyUp(KeyEventArgs e) {
			// キーを離したときに行う操作はない
		}

		private double GetPickLength() {
			Draw.UpdateWindowSize();
			// At 0.01 world units per pixel this gives 0.05, so picking reach stays five pixels at
			// any zoom.
			return PickPixels * Camera.GetPixelLength();
		}

		/// <summary>
		/// 点の近くの頂点、辺、点を含むループの順に探す
		/// </summary>
		private (CadElementType Type, uint Id) Pick(Vector2d pt) {
			// Vertices come before edges and edges before loops, so a click near a corner selects
			// the vertex. Among edges within reach, the nearest wins, and an id of 0 means nothing
			// was found.
			double pickLength = GetPickLength();
			uint vId = Cad2D.GetVertexIds().FirstOrDefault(id => (Cad2D.GetVertexCoord(id) - pt).Length < pickLength);
			if (vId != 0) {
				return (CadElementType.Vertex, vId);
			}
			double t;
			uint edgeId = Cad2D.GetEdgeIds().Where(id => (Cad2D.GetEdge(id).GetNearestPoint(pt, out t) - pt).Length < pickLength)
				.OrderBy(id => (Cad2D.GetEdge(id).GetNearestPoint(pt, out t) - pt).Length).FirstOrDefault();
			if (edgeId != 0) {
				return (CadElementType.Edge, edgeId);
			}
			uint loopId = Cad2D.GetLoopIds().FirstOrDefault(id => Cad2D.IsPointInLoop(id, pt));
			return loopId != 0 ? (CadElementType.Loop, loopId) : (CadElementType.NotSet, 0u);
		}

		/// <summary>
		/// 点を近くの頂点、辺の上に合わせる
		/// </summary>
		private Vector2d SnapPoint(Vector2d pt, (CadElementType Type, uint Id) picked) {
			double t;
			if (picked.Type == CadElementType.Vertex) {
				return Cad2D.GetVertexCoord(picked.Id);
			}
			return picked.Type == CadElementType.Edge ? Cad2D.GetEdge(picked.Id).GetNearestPoint(pt, out t) : pt;
		}

		/// <summary>
		/// 円: 1点目が中心、2点目が円周上の点。反時計回りの4点を外側に膨らむ1/4円弧で結ぶ。
		/// </summary>
		private void AddCirclePoint(Vector2d pt) {
			if (EditPts.Count == 0) {
				EditPts.Add(pt);
				GLControl.Invalidate();
				return;
			}
			Vector2d c = EditPts[0];
			Vector2d r = pt - c;
			// A second point too close to the center is ignored and the center is kept, so the
			// user can click again.
			if (r.Length < GetPickLength()) {
				return;
			}
			// Example: center (0,0) and point (1,0) give vertices (1,0), (0,1), (-1,0) and (0,-1).
			IList<uint> edgeIds = Cad2D.AddPolygon(new[] { c + r, c + r.PerpendicularLeft, c - r, c + r.PerpendicularRight });
			// Edges become arcs only when AddPolygon returned all four edges.
			if (edgeIds.Count == 4) {
				foreach (uint edgeId in edgeIds) {
					Cad2D.GetEdge(edgeId).SetCurveArc(false, 0.5);
				}
			}
			EditPts.Clear();
			FinishStep();
		}

		/// <summary>
		/// 直線の辺を点ptを通る円弧に、円弧の辺を直線にする
		/// </summary>
		private bool ToggleArc(Edge2D edge, Vector2d pt) {
			if (edge.CurveType == CurveType.Arc) {
				edge.SetCurveLine();
				return true;
			}
			Vector2d p1 = Cad2D.GetVertexCoord(edge.V1);
			Vector2d p2 = Cad2D.GetVertexCoord(edge.V2);
			// The sign of the cross product gives the side of the chord p1→p2 the click lies on,
			// and it becomes the arc direction. The collinear threshold scales with the squared
			// chord length, so the test does not depend on units.
			double cross = GeometryUtils.Cross(p2 - p1, pt - p1);
			if (Math.Abs(cross) < 1.0e-12 * (p2 - p1).LengthSquared) {
				// 弦の上の点を通る円弧はない
				return false;
			}
			Vector2d center = GeometryUtils.GetCircumCenter(p1, p2, pt);
			edge.SetCurveArc(cross > 0, GeometryUtils.GetArcDistRatio(p1, p2, center, cross > 0));
			return true;
		}

		/// <summary>
		/// ポートの辺: ポートの辺なら外し、最後のポートの辺に接していればそのポートに加え、それ以外は新しいポートにする
		/// </summary>
		private void SetPortEdge(uint edgeId, int portIndex) {
			// An edge already in a port is removed from it; FinishStep drops the port once it is
			// empty.
			if (portIndex != -1) {
				PortEdgeCollectionList[portIndex].EdgeIds.Remove(edgeId);
				return;
			}
			Edge2D edge = Cad2D.GetEdge(edgeId);
			EdgeCollection lastPort = PortEdgeCollectionList.LastOrDefault();
			// An edge that shares a vertex with any edge of the last port continues that port, so
			// adjacent edges clicked in sequence form one port.
			if (lastPort != null && lastPort.EdgeIds.Select(id => Cad2D.GetEdge(id))
					.Any(x => x.V1 == edge.V1 || x.V1 == edge.V2 || x.V2 == edge.V1 || x.V2 == edge.V2)) {
				lastPort.EdgeIds.Add(edgeId);
				return;
			}
			EdgeCollection port = new EdgeCollection();
			port.EdgeIds.Add(edgeId);
			PortEdgeCollectionList.Add(port);
		}

		private int GetPortIndex(uint edgeId) {
			for (int i = 0; i < PortEdgeCollectionList.Count; i++) {
				if (PortEdgeCollectionList[i].EdgeIds.Contains(edgeId)) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// 操作を終える: ループ情報とポートをCADに合わせ、Undoの段階を記録し、Changeを起こす
		/// </summary>
		private void FinishStep() {
			// Loop infos and ports are matched to the CAD first, because an edit can delete or
			// create loops and edges; new loops get the selected material.
			IList<uint> loopIds = Cad2D.GetLoopIds();
			foreach (LoopInfo loopInfo in LoopInfos.Where(x => !loopIds.Contains(x.LoopId)).ToList()) {
				LoopInfos.Remove(loopInfo);
			}
			foreach (uint loopId in loopIds.Where(id => GetLoopInfo(id) == null).ToList()) {
				LoopInfos.Add(new LoopInfo(loopId, SelectedMaterialIndex));
			}
			IList<uint> edgeIds = Cad2D.GetEdgeIds();
			// A copy is iterated because empty ports are removed from the list inside the loop.
			foreach (EdgeCollection port in PortEdgeCollectionList.ToList()) {
				foreach (uint edgeId in port.EdgeIds.Where(id => !edgeIds.Contains(id)).ToList()) {
					port.EdgeIds.Remove(edgeId);
				}
				if (port.EdgeIds.Count == 0) {
					// 入射ポートより前のポートがなくなれば入射ポートの番号も詰める
					if (IncidentPortNo > PortEdgeCollectionList.IndexOf(port) + 1) {
						IncidentPortNo--;
					}
					PortEdgeCollectionList.Remove(port);
				}
			}

			IsDirty = true;
			// The snapshot is taken after syncing, so undo restores loop infos and ports that
			// agree with the CAD.
			InvokeCadOperation();
			RefreshDrawerAry();
			Change?.Invoke(this, new ChangeEventArgs { PrevCadMode = CadMode });
			GLControl.Invalidate();
		}

		/// <summary>
		/// Undo/Redoの記録を今の状態だけにする
		/// </summary>
		public void InitUndoRedo() {
			UndoSnapshots.Clear();
			UndoIndex = -1;
			InvokeCadOperation();
		}

		/// <summary>
		/// 今の状態をUndoの段階として記録する
		/// </summary>
		public void InvokeCadOperation() {
			// Redo entries after the current index are discarded. Example: with 3 snapshots and
			// UndoIndex 0, indices 1 and 2 are removed, the new snapshot is appended and UndoIndex
			// becomes 1.
			UndoSnapshots.RemoveRange(UndoIndex + 1, UndoSnapshots.Count - UndoIndex - 1);
			CadDesign2DBase snapshot = new CadDesign2DBase();
			snapshot.Copy(this);
			UndoSnapshots.Add(snapshot);
			UndoIndex = UndoSnapshots.Count - 1;
		}

		public bool CanUndo() {
			// Index 0 is the baseline from InitUndoRedo and cannot be undone past.
			return UndoIndex > 0;
		}

		public bool CanRedo() {
			return UndoIndex + 1 < UndoSnapshots.Count;
		}

		public void Undo() {
			if (CanUndo()) {
				RestoreSnapshot(UndoIndex - 1);
			}
		}

		public void Redo() {
			if (CanRedo()) {
				RestoreSnapshot(UndoIndex + 1);
			}
		}

		private void RestoreSnapshot(int index) {
			// The mode is read before Copy runs, so Change reports the mode that was in force
			// before the restore.
			CadModeType prevCadMode = CadMode;
			UndoIndex = index;
			// Restoring records no new snapshot, so the history and the redo entries survive.
			Copy(UndoSnapshots[index]);
			IsDirty = true;
			RefreshDrawerAry();
			Change?.Invoke(this, new ChangeEventArgs { PrevCadMode = prevCadMode });
			GLControl.Invalidate();
		}

		/// <summary>
		/// 描画オブジェクトを作り直す (ループを粗いメッシュで塗る)
		/// </summary>
		public void RefreshDrawerAry() {
			Draw.DrawerArray.Clear();
			LoopDrawers.Clear();
			if (Cad2D.GetLoopIds().Count > 0) {
				// One coarse mesh covers all loops. Its element length is a twentieth of the
				// larger background side, e.g. 0.05 for a 1.0 × 0.5 background.
				Mesher2D mesh = new Mesher2D(Cad2D, Math.Max(BackgroundWidth, BackgroundHeight) / 20.0);
				foreach (uint loopId in Cad2D.GetLoopIds()) {
					// TriangleLoopIds runs in parallel with Triangles, so the filter keeps only
					// this loop's triangles.
					MeshDrawer drawer = new MeshDrawer(mesh.Vertices, mesh.Triangles.Where((tri, i) => mesh.TriangleLoopIds[i] == loopId).ToList());
					LoopDrawers.Add(loopId, drawer);
					Draw.DrawerArray.Add(drawer);
				}
			}
			SetupColorsOfAllCadObjects();
		}

		public LoopInfo GetLoopInfo(uint loopId) {
			return LoopInfos.FirstOrDefault(x => x.LoopId == loopId);
		}

		/// <summary>
		/// ループの色を材料の色にする
		/// </summary>
		public void SetupColorsOfAllCadObjects() {
			foreach (var pair in LoopDrawers) {
				LoopInfo loopInfo = GetLoopInfo(pair.Key);
				// A loop with no info, or with a material index out of range, is drawn gray.
				System.Drawing.Color c = (loopInfo != null && loopInfo.MaterialIndex >= 0 && loopInfo.MaterialIndex < Materials.Count) ?
					Materials[loopInfo.MaterialIndex].BackColor : System.Drawing.Color.Gray;
				pair.Value.Color = new Color4(c.R, c.G, c.B, c.A);
			}
			GLControl.Invalidate();
		}
	}
}
