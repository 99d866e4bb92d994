/*
 * Static helpers for folder paths, HTTP fetches and the file version string.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;

namespace IvyFEMProtoApp {
	public class Utils {
		/// <summary>
		/// ローカルのアプリケーションデータのディレクトリ
		/// </summary>
		public static string GetLocalApplicationDataDirectioy() {
			return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
		}

		/// <summary>
		/// アプリケーションのディレクトリ
		/// </summary>
		public static string GetApplicationDirectory() {
			// Trailing separators are trimmed, so callers can append one of their own.
			return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
		}

		/// <summary>
		/// キャッシュされないようにURLに付ける時刻のパラメータ (?で始まる)
		/// </summary>
		public static string MakeTimeParameterForUrl() {
			// Millisecond timestamp, so requests made at different times get different query
			// strings.
			return "?t=" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
		}

		/// <summary>
		/// HTTPリクエストを行い、応答の本文を返す
		/// </summary>
		/// <returns>応答の本文。失敗したときはnull</returns>
		public static string DoHttpRequest(string url) {
			// Any failure, including a timeout after 10000 ms, is written to debug output and
			// turns into null.
			try {
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				request.Timeout = 10000;
				using (WebResponse response = request.GetResponse())
				using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8)) {
					return sr.ReadToEnd();
				}
			} catch (Exception ex) {
				Debug.WriteLine(ex.Message);
				return null;
			}
		}

		/// <summary>
		/// アプリケーションのファイルバージョン
		/// </summary>
		public static string GetFileVersion() {
			// GetEntryAssembly can return null, so the executing assembly is the fallback; a
			// missing version becomes an empty string.
			Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
			return FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion ?? "";
		}
	}
}
