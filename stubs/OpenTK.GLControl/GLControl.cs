// OpenTK.GLControl の代用品。
// OpenTK 2.0.0 用の GLControl パッケージはここでは入手できないので、
// アプリが呼ぶメンバーだけを OpenTK 2.0.0 の上に書いたもの。
// ウインドウハンドルができたときにその上に OpenGL コンテキストを作る (Windows 用)。
// コントロールを作るだけならコンテキストは要らない。
using System;
using System.Windows.Forms;
using OpenTK.Graphics;
using OpenTK.Platform;

namespace OpenTK {
	public class GLControl : UserControl {
		private IWindowInfo WindowInfo = null;
		private GraphicsContext Context = null;

		public GLControl() {
			SetStyle(ControlStyles.Opaque | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
			DoubleBuffered = false;
		}

		protected override void OnHandleCreated(EventArgs e) {
			// Only a Windows window info is built here, whereas the library's GLControl picks the
			// implementation for the running platform.
			WindowInfo = Utilities.CreateWindowsWindowInfo(Handle);
			Context = new GraphicsContext(GraphicsMode.Default, WindowInfo);
			Context.MakeCurrent(WindowInfo);
			Context.LoadAll();
			base.OnHandleCreated(e);
		}

		protected override void OnHandleDestroyed(EventArgs e) {
			if (Context != null) {
				Context.Dispose();
				Context = null;
			}
			if (WindowInfo != null) {
				WindowInfo.Dispose();
				WindowInfo = null;
			}
			base.OnHandleDestroyed(e);
		}

		/// <summary>
		/// このコントロールのコンテキストを現在のコンテキストにする
		/// </summary>
		public void MakeCurrent() {
			if (!IsHandleCreated) {
				CreateHandle();
			}
			Context.MakeCurrent(WindowInfo);
		}

		public void SwapBuffers() {
			if (Context != null) {
				Context.SwapBuffers();
			}
		}
	}
}
