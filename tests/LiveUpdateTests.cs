using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Syromex.LiveUpdate;
using Xunit;

namespace Syromex.Tests
{
    /// <summary>
    /// LiveUpdateMgr against the update-server stand-in (stubs/liveupdate), started on a free
    /// port of 127.0.0.1 with a versions file offering 1.0 and 1.1.
    /// </summary>
    public class LiveUpdateTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string installer = "Setup-" + Path.GetRandomFileName() + ".exe";
        readonly Process server;
        readonly string baseUrl;

        public LiveUpdateTests()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, installer), new byte[200000]);
            File.WriteAllText(Path.Combine(dir, "versions.txt"), "1.0 old.exe First\n1.1 " + installer + " Faster & smaller\n");
            string script = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(script, "stubs/liveupdate/update_server.py")))
                script = Path.GetDirectoryName(script);
            var start = new ProcessStartInfo("python3", "\"" + Path.Combine(script, "stubs/liveupdate/update_server.py") + "\" 0 \"" + Path.Combine(dir, "versions.txt") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            server = Process.Start(start);
            baseUrl = server.StandardOutput.ReadLine().Replace("listening on ", "").TrimEnd('/');
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
            Directory.Delete(dir, true);
        }

        static bool Check(LiveUpdateMgr mgr, string url)
        {
            bool failed = true;
            var done = new ManualResetEvent(false);
            mgr.CheckUpdate(url, (sender, busy, response) => { failed = busy; done.Set(); });
            Assert.True(done.WaitOne(10000));
            return failed;
        }

        [Fact]
        public void NewerVersionGivesFullAnswerAndDownloadsInstaller()
        {
            var mgr = new LiveUpdateMgr();
            Assert.False(Check(mgr, baseUrl + "/update?pid=5118&ver=1.0&email=a@b.c"));

            UpdateResponse response = mgr.UpdateResponse;
            Assert.Equal(baseUrl + "/download/" + installer, response.ExeUrl);
            Assert.Equal("1.1", response.NewestVersion);
            Assert.Equal("", response.BuyUrl);
            Assert.Contains("Faster &amp; smaller", response.WhatsNewHtml);
            Assert.Single(response.VersionList);
            Assert.Equal("1.1", response.VersionList[0].Version);
            Assert.Equal("Faster & smaller", response.VersionList[0].Text);

            AsyncCompletedEventArgs completed = null;
            var done = new ManualResetEvent(false);
            mgr.DownloadUpdateFile((s, e) => { }, (s, e) => { completed = e; done.Set(); });
            Assert.True(done.WaitOne(10000));
            Assert.Null(completed.Error);
            Assert.Equal(Path.Combine(Path.GetTempPath(), installer), mgr.FileName);
            Assert.Equal(200000, new FileInfo(mgr.FileName).Length);
            File.Delete(mgr.FileName);
        }

        [Fact]
        public void SameVersionGivesLatestAnswerWithNothingToDownload()
        {
            var mgr = new LiveUpdateMgr();
            Assert.False(Check(mgr, baseUrl + "/update?pid=5118&ver=1.1&email="));

            Assert.Equal("", mgr.UpdateResponse.ExeUrl);
            Assert.Equal("", mgr.UpdateResponse.WhatsNewHtml);
            Assert.Empty(mgr.UpdateResponse.VersionList);
            Assert.Equal("1.1", mgr.UpdateResponse.NewestVersion);
        }

        [Fact]
        public void StoppedServerIsReportedAsFailure()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var mgr = new LiveUpdateMgr();
            Assert.True(Check(mgr, "http://127.0.0.1:" + port + "/update?pid=5118&ver=1.0&email="));
            Assert.Equal("", mgr.UpdateResponse.ExeUrl);
        }
    }
}
