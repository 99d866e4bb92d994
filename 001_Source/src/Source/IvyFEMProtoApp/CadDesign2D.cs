using System;
using System.Collections.Generic;
using System.Windows.Forms;
using OpenTK;
using IvyFEM;

namespace IvyFEMProtoApp {
	/// <summary>
	/// 2次元の設計
	/// </summary>
	public class CadDesign2D : CadDesign2DBase {
		private const string NotImplementedMessage = "Design tab: CadDesign2D, CalcDraw2D, drawing, and the vertex, material and mesh windows";

		public class ChangeEventArgs : EventArgs {
			public CadModeType PrevCadMode { get; set; } = CadModeType.None;
		}

		public class ShowPropertyEventArgs : EventArgs {
			public CadElementType CadElemType { get; set; } = CadElementType.NotSet;
			public uint CadId { get; set; } = 0;
		}

		public event EventHandler<ChangeEventArgs> Change;
		public event EventHandler<ShowPropertyEventArgs> ShowProperty;

		public CadModeType CadMode { get; set; }
		public bool IsDirty { get; set; } = false;
		public double BackgroundWidth { get; private set; } = 0;
		public double BackgroundHeight { get; private set; } = 0;
		public Camera2D Camera { get; } = new Camera2D();

		public CadDesign2D(GLControl glControl, double width, double height) {
			throw new NotImplementedException(NotImplementedMessage);
		}

		public void SetBackgroundSize(double width, double height) { throw new NotImplementedException(NotImplementedMessage); }
		public void SetupRegionSize(double offsetX, double offsetY, double scale) { throw new NotImplementedException(NotImplementedMessage); }
		public void ApplyZoom(double scale) { throw new NotImplementedException(NotImplementedMessage); }
		public void ApplyPan(System.Drawing.Point pt) { throw new NotImplementedException(NotImplementedMessage); }
		public Vector2d ScreenPointToCoord(System.Drawing.Point pt) { throw new NotImplementedException(NotImplementedMessage); }
		public void CadPanelResize() { throw new NotImplementedException(NotImplementedMessage); }
		public void CadPanelPaint() { throw new NotImplementedException(NotImplementedMessage); }
		public void CadPanelMouseClick(MouseEventArgs e) { throw new NotImplementedException(NotImplementedMessage); }
		public void CadPanelMouseDown(MouseEventArgs e) { throw new NotImplementedException(NotImplementedMessage); }
		public void CadPanelMouseMove(MouseEventArgs e) { throw new NotImplementedException(NotImplementedMessage); }
		public void CadPanelMouseUp(MouseEventArgs e) { throw new NotImplementedException(NotImplementedMessage); }
		public void CadPanelMouseWheel(MouseEventArgs e) { throw new NotImplementedException(NotImplementedMessage); }
		public void CadPanelKeyDown(KeyEventArgs e) { throw new NotImplementedException(NotImplementedMessage); }
		public void CadPanelKeyPress(System.Windows.Forms.KeyPressEventArgs e) { throw new NotImplementedException(NotImplementedMessage); }
		public void CadPanelKeyUp(KeyEventArgs e) { throw new NotImplementedException(NotImplementedMessage); }
		public void InitUndoRedo() { throw new NotImplementedException(NotImplementedMessage); }
		public bool CanUndo() { throw new NotImplementedException(NotImplementedMessage); }
		public bool CanRedo() { throw new NotImplementedException(NotImplementedMessage); }
		public void Undo() { throw new NotImplementedException(NotImplementedMessage); }
		public void Redo() { throw new NotImplementedException(NotImplementedMessage); }
		public void InvokeCadOperation() { throw new NotImplementedException(NotImplementedMessage); }
		public void RefreshDrawerAry() { throw new NotImplementedException(NotImplementedMessage); }
		public LoopInfo GetLoopInfo(uint loopId) { throw new NotImplementedException(NotImplementedMessage); }
		public void SetupColorsOfAllCadObjects() { throw new NotImplementedException(NotImplementedMessage); }
	}
}
