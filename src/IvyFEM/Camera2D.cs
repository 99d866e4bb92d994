/*
 * Maps between window pixels and world coordinates for an orthographic 2D view. One pixel length,
 * taken from the region's longer side, Scale and the window's shorter side, serves both axes, so
 * shapes keep their aspect. SetupRegion fixes the initial center, Pan offsets from it, and
 * SetupProjection loads the matching OpenGL matrices. WindowWidth and WindowHeight must hold the
 * current size before these calls.
 */
using System;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace IvyFEM {
	/// <summary>
	/// 2次元のカメラ。倍率Scaleのとき、ウインドウの短い辺に 領域の長い辺×2/Scale が入る (1.4で余白つきで全体が見える)。
	/// </summary>
	public class Camera2D {
		public double RegionWidth { get; private set; } = 1;
		public double RegionHeight { get; private set; } = 1;
		public Vector2d InitialCenter { get; private set; } = new Vector2d();
		public Vector2d Center { get; set; } = new Vector2d();
		public double Scale { get; set; } = 1.4;
		public int WindowWidth { get; set; } = 1;
		public int WindowHeight { get; set; } = 1;

		/// <summary>
		/// 領域 [0,width]×[0,height] の中心からoffsetずらした点を中心にする
		/// </summary>
		public void SetupRegion(double width, double height, double offsetX, double offsetY, double scale) {
			RegionWidth = width;
			RegionHeight = height;
			InitialCenter = new Vector2d(width * 0.5 + offsetX, height * 0.5 + offsetY);
			Center = InitialCenter;
			Scale = scale;
		}

		/// <summary>
		/// 1ピクセルの長さ
		/// </summary>
		public double GetPixelLength() {
			// Example: region 10×5, Scale 1.4, window 800×600 gives 2·10/1.4/600 ≈ 0.0238 per
			// pixel, so the 600-pixel side spans about 14.3 units; Max(1, …) keeps a zero-size
			// window from dividing by zero.
			return 2.0 * Math.Max(RegionWidth, RegionHeight) / Scale / Math.Max(1, Math.Min(WindowWidth, WindowHeight));
		}

		/// <summary>
		/// 初めの中心から絵をピクセル(x, y)だけずらす
		/// </summary>
		public void Pan(int x, int y) {
			double pixelLength = GetPixelLength();
			// The offset is from InitialCenter, not added to the current center; y is negated
			// because screen y grows downward.
			Center = InitialCenter + new Vector2d(-x * pixelLength, y * pixelLength);
		}

		/// <summary>
		/// スクリーンの点の座標
		/// </summary>
		public Vector2d ScreenToWorld(int x, int y) {
			double pixelLength = GetPixelLength();
			return new Vector2d(Center.X + (x - WindowWidth * 0.5) * pixelLength, Center.Y - (y - WindowHeight * 0.5) * pixelLength);
		}

		/// <summary>
		/// OpenGLの投影を設定する
		/// </summary>
		public void SetupProjection() {
			double halfWidth = WindowWidth * 0.5 * GetPixelLength();
			double halfHeight = WindowHeight * 0.5 * GetPixelLength();
			GL.Viewport(0, 0, WindowWidth, WindowHeight);
			GL.MatrixMode(MatrixMode.Projection);
			GL.LoadIdentity();
			GL.Ortho(Center.X - halfWidth, Center.X + halfWidth, Center.Y - halfHeight, Center.Y + halfHeight, -1.0, 1.0);
			GL.MatrixMode(MatrixMode.Modelview);
			GL.LoadIdentity();
		}
	}
}
