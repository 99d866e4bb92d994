/*
 * Pumps the current thread's dispatcher in a nested frame until a background-priority callback
 * ends that frame.
 */
using System.Windows.Threading;

namespace IvyFEMProtoApp {
	public class WPFUtils {
		/// <summary>
		/// ディスパッチャにたまっている処理を行わせる
		/// </summary>
		public static void DoEvents() {
			DispatcherFrame frame = new DispatcherFrame();
			Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
				new DispatcherOperationCallback(obj => {
					((DispatcherFrame)obj).Continue = false;
					return null;
				}), frame);
			// This blocks until the callback sets Continue to false, and work queued above
			// Background priority runs first.
			Dispatcher.PushFrame(frame);
		}
	}
}
