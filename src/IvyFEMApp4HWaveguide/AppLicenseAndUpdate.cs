/*
 * Reads and writes a license key as the first line of a text file, asks a server over HTTP whether
 * a key is accepted, and asks a server whether a newer application version exists. Both network
 * checks send their request through IvyFEMProtoApp.Utils.DoHttpRequest and return false when the
 * response is null or empty. The update check compares four-part version strings by turning each
 * one into a single number with GetVersionDoubleNo.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace IvyFEMApp4HWaveguide {
	class AppLicenseAndUpdate {
		/// <summary>
		/// Returns an empty string when the file is missing or empty; otherwise it returns only the
		/// first line, and any further lines are ignored.
		/// </summary>
		public static string LoadLicenseKeyFromFile(string filename) {
			string licenseKey = "";
			bool exist = File.Exists(filename);
			if (!exist) {
				return licenseKey;
			}
			using (StreamReader sr = new StreamReader(filename)) {
				licenseKey = sr.ReadLine();
				if (licenseKey == null) licenseKey = "";
			}

			return licenseKey;
		}

		/// <summary>
		/// Overwrites the whole file; the line terminator that WriteLine adds is stripped again by
		/// ReadLine in LoadLicenseKeyFromFile.
		/// </summary>
		public static void SaveLicenseKeyToFile(string filename, string licenseKey) {
			using (StreamWriter sw = new StreamWriter(filename)) {
				sw.WriteLine(licenseKey);
			}
		}

		/// <summary>
		/// ライセンスをチェックする。
		/// </summary>
		/// <param name="checkLicenseUrl"></param>
		/// <param name="licenseKeyToCheck"></param>
		/// <returns>チェック結果（true: OK, false: NG）。</returns>
		public static bool CheckLicenseKey2(string checkLicenseUrl, string licenseKeyToCheck) {
			bool checkOK = false;

			// A null or empty key returns false without any network request.
			if (licenseKeyToCheck == null || licenseKeyToCheck.Length == 0) {
				return checkOK;
			}

			// The key is URL-escaped and appended with "&key=", so checkLicenseUrl is expected to
			// already carry a query string.
			string url = checkLicenseUrl + "&key=" + Uri.EscapeDataString(licenseKeyToCheck);
			IList<string> additionalComments = new List<string>();

			string response = IvyFEMProtoApp.Utils.DoHttpRequest(url);
			if (response == null || response.Length == 0) {
				return checkOK;
			}

			// svrHTTPレスポンス取得
			// LicenseIsOK[1]
			MatchCollection resMC = Regex.Matches(response, @"LicenseIsOK\[(.)\]");
			// Only a single marker counts; zero or several matches leave the result false, and the
			// one bracketed character must be "1", e.g. "LicenseIsOK[1]" gives true and
			// "LicenseIsOK[0]" gives false.
			if (resMC.Count == 1) {
				Match resM = resMC[0];
				Debug.Assert(resM.Groups.Count == 2);
				string svrRes = resM.Groups[1].Value;
				if (svrRes == "1") {
					checkOK = true;
				} else {
					checkOK = false;
				}
			}
			return checkOK;
		}

		/// <summary>
		/// アプリケーションの更新対象バージョンのチェック
		/// </summary>
		/// <param name="checkUrl"></param>
		/// <param name="updateVer"></param>
		/// <param name="installerUrl"></param>
		/// <returns>true: 更新対象あり。false: 更新対象なし。</returns>
		public static bool CheckAppUpdate(string checkUrl, out string updateVer, out string installerUrl) {
			bool result = false;

			updateVer = "";
			installerUrl = "";

			string response = IvyFEMProtoApp.Utils.DoHttpRequest(checkUrl);
			if (response == null || response.Length == 0) {
				return result;
			}

			// 応答
			string[] lines = response.Split(new string[] { "\r\n" }, StringSplitOptions.None);
			// The version is expected on the first CRLF-separated line and the installer URL on
			// the second; a reply split only by LF yields one line and returns false.
			if (lines.Length < 2) {
				return result;
			}

			string updateVer1st = lines[0];
			Match ver1st = Regex.Match(updateVer1st, @"^\d*\.\d*\.\d+\.\d+$");
			if (ver1st.Success) {
				updateVer = updateVer1st;
			}

			string installerUrl2nd = lines[1];
			// Only the http or https prefix is checked; the rest of the line is taken as it is.
			Match url2nd = Regex.Match(installerUrl2nd, @"^http(s)?://");
			if (url2nd.Success) {
				installerUrl = installerUrl2nd;
			}

			string fileVerStr = IvyFEMProtoApp.Utils.GetFileVersion();
			double curVer = GetVersionDoubleNo(fileVerStr);
			double updVer = GetVersionDoubleNo(updateVer);
			// If the current version cannot be parsed, curVer is -1, and any parsable update
			// version then counts as newer.
			if (updVer != -1 && updVer > curVer) {
				result = true;
			}

			return result;
		}

		private static double GetVersionDoubleNo(string version) {
			double verNo = -1;
			if (version == "") return verNo;

			Match m = Regex.Match(version, @"(\d+)\.(\d+)\.(\d+)\.(\d+)");
			if (!m.Success) return verNo;

			GroupCollection gc = m.Groups;
			// Group 0 is the whole match, so four captured parts give five groups.
			if (gc.Count != (4 + 1)) return verNo;

			verNo = 0;
			for (int i = 0; i < 4; i++) {
				string s = gc[i + 1].Value;
				int n = int.Parse(s);
				verNo += Math.Pow(100, 3 - i) * n;
			}

			return verNo;
		}
	}
}
