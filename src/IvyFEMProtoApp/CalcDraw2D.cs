/*
 * Draws a white background rectangle from (0,0) to (width,height), then every MeshDrawer in
 * DrawerArray in list order, through one shared Camera2D. Paint and resize refresh the camera's
 * window size from the control before setting the projection. PanelPaint also lets the caller draw
 * on top before the buffers swap.
 */
using System;
using System.Collections.Generic;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using IvyFEM;

namespace IvyFEMProtoApp {
	/// <summary>
	/// GLControlへの2次元の描画 (背景 [0,幅]×[0,高さ] と描画オブジェクト)
	/// </summary>
	public class CalcDraw2D {
		private GLControl GLControl = null;

		public Camera2D Camera { get; } = new Camera2D();

		/// <summary>
		/// 描画オブジェクト
		/// </summary>
		public IList<MeshDrawer> DrawerArray { get; } = new List<MeshDrawer>();

		public double BackgroundWidth { get; private set; } = 0;
		public double BackgroundHeight { get; private set; } = 0;

		public CalcDraw2D(GLControl glControl, double width, double height) {
			GLControl = glControl;
			SetBackgroundSize(width, height);
		}

		public void SetBackgroundSize(double width, double height) {
			BackgroundWidth = width;
			BackgroundHeight = height;
			// Changing the size recenters the view with zero offsets but keeps the current zoom.
			Camera.SetupRegion(width, height, 0.0, 0.0, Camera.Scale);
			GLControl.Invalidate();
		}

		/// <summary>
		/// 表示する領域を設定する (背景の中心からのずれと倍率)
		/// </summary>
		public void SetupRegionSize(double offsetX, double offsetY, double scale) {
			Camera.SetupRegion(BackgroundWidth, BackgroundHeight, offsetX, offsetY, scale);
		}

		/// <summary>
		/// カメラにコントロールの大きさを設定する
		/// </summary>
		public void UpdateWindowSize() {
			// Clamped to 1 so a collapsed control never gives the camera a zero width or height.
			Camera.WindowWidth = Math.Max(1, GLControl.ClientSize.Width);
			Camera.WindowHeight = Math.Max(1, GLControl.ClientSize.Height);
		}

		public void PanelResize() {
			UpdateWindowSize();
			Camera.SetupProjection();
			GLControl.Invalidate();
		}

		/// <summary>
		/// 描画する
		/// </summary>
		/// <param name="drawOver">描画オブジェクトの上に描く処理</param>
		public void PanelPaint(Action drawOver = null) {
			UpdateWindowSize();
			// With depth testing off, later draws simply cover earlier ones, so call order sets
			// the layering.
			GL.Disable(EnableCap.DepthTest);
			GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
			Camera.SetupProjection();

			GL.Color4(Color4.White);
			GL.Begin(PrimitiveType.Quads);
			GL.Vertex2(0.0, 0.0);
			GL.Vertex2(BackgroundWidth, 0.0);
			GL.Vertex2(BackgroundWidth, BackgroundHeight);
			GL.Vertex2(0.0, BackgroundHeight);
			GL.End();

			foreach (MeshDrawer drawer in DrawerArray) {
				drawer.Draw();
			}
			drawOver?.Invoke();
			GLControl.SwapBuffers();
		}
	}
}
