/*
 * Tests the license check, the update check and the plain HTTP helper against local servers that
 * return fixed bodies or against a port where nothing listens. Each refusal case has to come back
 * as false or empty rather than as an exception.
 */
using IvyFEMApp4HWaveguide;
using IvyFEMProtoApp;
using Xunit;

namespace IvyFEMTests {
	public class AppLicenseAndUpdateTests {
		/// <summary>
		/// The port is free when chosen and is then left unused, so connecting to it fails. This
		/// covers the case where the server cannot be reached.
		/// </summary>
		private static string ClosedUrl() {
			return "http://127.0.0.1:" + LocalHttpServer.GetFreePort() + "/check_license.php";
		}

		[Fact]
		public void LicenseCheckRefuses() {
			// キーが空
			Assert.False(AppLicenseAndUpdate.CheckLicenseKey2(ClosedUrl() + Utils.MakeTimeParameterForUrl(), ""));
			// サーバーにつながらない
			Assert.False(AppLicenseAndUpdate.CheckLicenseKey2(ClosedUrl() + Utils.MakeTimeParameterForUrl(), "KEY"));
			// サーバーがNGを返す
			using (var server = new LocalHttpServer("LicenseIsOK[0]")) {
				// The server answers, but with this body the check must still return false.
				Assert.False(AppLicenseAndUpdate.CheckLicenseKey2(server.Url + Utils.MakeTimeParameterForUrl(), "KEY"));
			}
		}

		[Fact]
		public void CheckAppUpdateComparesVersions() {
			string version, url;
			using (var server = new LocalHttpServer("99.0.0.0\r\nhttps://apps.example/setup.msi\r\n")) {
				Assert.True(AppLicenseAndUpdate.CheckAppUpdate(server.Url + Utils.MakeTimeParameterForUrl(), out version, out url));
				Assert.Equal("99.0.0.0", version);
				Assert.Equal("https://apps.example/setup.msi", url);
			}
			using (var server = new LocalHttpServer("0.0.0.1\r\nhttps://apps.example/setup.msi\r\n")) {
				// An older version yields false.
				Assert.False(AppLicenseAndUpdate.CheckAppUpdate(server.Url, out version, out url));
			}
			using (var server = new LocalHttpServer("<html>not found</html>")) {
				// A body that does not parse as a version also yields false.
				Assert.False(AppLicenseAndUpdate.CheckAppUpdate(server.Url, out version, out url));
			}
		}

		[Fact]
		public void HttpRequestAndTimeParameter() {
			Assert.StartsWith("?", Utils.MakeTimeParameterForUrl());
			using (var server = new LocalHttpServer("body text")) {
				Assert.Equal("body text", Utils.DoHttpRequest(server.Url + Utils.MakeTimeParameterForUrl()));
			}
			// A refused connection gives null or an empty string, not an exception.
			Assert.True(string.IsNullOrEmpty(Utils.DoHttpRequest(ClosedUrl())));
		}
	}
}
