/*
 * Runs an HttpListener on a free loopback port that answers every request with one fixed UTF-8
 * body until disposed. GetFreePort also provides ports that nothing listens on.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace IvyFEMTests {
	/// <summary>
	/// テスト用: 127.0.0.1 で決まった本文を返す HTTP サーバー
	/// </summary>
	public sealed class LocalHttpServer : IDisposable {
		private readonly HttpListener Listener = new HttpListener();
		public string Url { get; }

		public LocalHttpServer(string body) {
			Url = "http://127.0.0.1:" + GetFreePort() + "/";
			Listener.Prefixes.Add(Url);
			Listener.Start();
			// Serves requests one at a time on a background task, sending the same body each time.
			Task.Run(() => {
				try {
					while (true) {
						// Once Listener is closed, this call throws, the catch swallows it, and
						// the loop ends.
						HttpListenerContext context = Listener.GetContext();
						byte[] bytes = Encoding.UTF8.GetBytes(body);
						context.Response.OutputStream.Write(bytes, 0, bytes.Length);
						context.Response.Close();
					}
				} catch (Exception) {
					// 停止した
				}
			});
		}

		/// <summary>
		/// 使われていないポート (閉じたポートとしても使う)
		/// </summary>
		public static int GetFreePort() {
			// Port 0 lets the OS pick a free port, which is read back and released at once.
			TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
			tcp.Start();
			int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
			tcp.Stop();
			return port;
		}

		public void Dispose() {
			Listener.Close();
		}
	}
}
