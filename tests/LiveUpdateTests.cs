/*
 * Runs LiveUpdateMgr and UpdateMainForm against a local Python HTTP server. The server is started
 * in the constructor and killed in Dispose, so each test gets its own server and temporary
 * directory. The constructor writes a 200000-byte installer and a versions file, starts the script
 * found by walking up from the test base directory, and reads the server's URL from its first
 * output line. It then points a temporary copy of LiveUpdate.ini at that URL. The tests replace
 * the static iniConfig and the thread's SynchronizationContext, and Dispose puts both back.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DORLAVIO.Configuration;
using DORLAVIO.Ctrls;
using Syromex.LiveUpdate;
using Syromex.ScreenRecorder;
using Xunit;
using static Syromex.Tests.TestForms;

namespace Syromex.Tests
{
    /// <summary>
    /// LiveUpdateMgr against the update-server stand-in (stubs/liveupdate), started on a free
    /// port of 127.0.0.1 with a versions file offering 1.0 and 1.1; UpdateMainForm reads a temp
    /// copy of LiveUpdate.ini naming that server.
    /// </summary>
    public class LiveUpdateTests : IDisposable
    {
        /// <summary>
        /// A fresh random directory per test instance keeps each test's files apart.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// A random installer name keeps the copy downloaded into the temp path from clashing
        /// between tests.
        /// </summary>
        readonly string installer = "Setup-" + Path.GetRandomFileName() + ".exe";
        readonly Process server;
        readonly string baseUrl;
        /// <summary>
        /// Captured before the constructor changes them, so Dispose can restore both.
        /// </summary>
        readonly IniConfig savedIni = LiveUpdate.LiveUpdate.iniConfig;
        readonly SynchronizationContext savedContext = SynchronizationContext.Current;

        public LiveUpdateTests()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, installer), new byte[200000]);
            // Each line reads version, file, text. Only "1.1" points at the real installer, and
            // its text contains "&" to check HTML escaping.
            File.WriteAllText(Path.Combine(dir, "versions.txt"), "1.0 old.exe First\n1.1 " + installer + " Faster & smaller\n");
            string script = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs parent directories from the test output until the server script is found.
            while (!File.Exists(Path.Combine(script, "stubs/liveupdate/update_server.py")))
                script = Path.GetDirectoryName(script);
            var start = new ProcessStartInfo("python3", "\"" + Path.Combine(script, "stubs/liveupdate/update_server.py") + "\" 0 \"" + Path.Combine(dir, "versions.txt") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            server = Process.Start(start);
            baseUrl = server.StandardOutput.ReadLine().Replace("listening on ", "").TrimEnd('/');
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LiveUpdate.ini"), Path.Combine(dir, "LiveUpdate.ini"));
            LiveUpdate.LiveUpdate.iniConfig = new IniConfig(Path.Combine(dir, "LiveUpdate.ini"));
            // The placeholders {0}, {1} and {2} take pid, version and email, matching the query
            // the tests build by hand.
            LiveUpdate.LiveUpdate.iniConfig.WriteValue("System", "UpdateUrl", baseUrl + "/update?pid={0}&ver={1}&email={2}");
        }

        public void Dispose()
        {
            LiveUpdate.LiveUpdate.iniConfig = savedIni;
            SynchronizationContext.SetSynchronizationContext(savedContext);
            // The process is waited on after Kill so it has ended before its directory is deleted.
            server.Kill();
            server.WaitForExit();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Starts a check and waits up to 10 s for the callback, which may run on another thread.
        /// It returns the callback's busy flag, which the tests treat as failure. Failed starts as
        /// true, so a callback that never sets it still reads as failed.
        /// </summary>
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
            // The newer answer has no buy link. VersionList holds only versions above 1.0, so one
            // entry. WhatsNewHtml escapes "&" as "&amp;", while the item text keeps it raw.
            Assert.Equal("", response.BuyUrl);
            Assert.Contains("Faster &amp; smaller", response.WhatsNewHtml);
            Assert.Single(response.VersionList);
            Assert.Equal("1.1", response.VersionList[0].Version);
            Assert.Equal("Faster & smaller", response.VersionList[0].Text);

            AsyncCompletedEventArgs completed = null;
            var done = new ManualResetEvent(false);
            // The first handler ignores progress. The second records completion and releases the
            // wait.
            mgr.DownloadUpdateFile((s, e) => { }, (s, e) => { completed = e; done.Set(); });
            Assert.True(done.WaitOne(10000));
            Assert.Null(completed.Error);
            // The installer is saved under its served name in the temp path, with all 200000
            // bytes.
            Assert.Equal(Path.Combine(Path.GetTempPath(), installer), mgr.FileName);
            Assert.Equal(200000, new FileInfo(mgr.FileName).Length);
            File.Delete(mgr.FileName);
        }

        [Fact]
        public void SameVersionGivesLatestAnswerWithNothingToDownload()
        {
            var mgr = new LiveUpdateMgr();
            // Asking as 1.1, the newest version, gets no installer, notes or versions, only
            // NewestVersion.
            Assert.False(Check(mgr, baseUrl + "/update?pid=5118&ver=1.1&email="));

            Assert.Equal("", mgr.UpdateResponse.ExeUrl);
            Assert.Equal("", mgr.UpdateResponse.WhatsNewHtml);
            Assert.Empty(mgr.UpdateResponse.VersionList);
            Assert.Equal("1.1", mgr.UpdateResponse.NewestVersion);
        }

        [Fact]
        public void StoppedServerIsReportedAsFailure()
        {
            // Binds port 0 to get a free port, then stops listening, so the check below finds
            // nothing on that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var mgr = new LiveUpdateMgr();
            Assert.True(Check(mgr, "http://127.0.0.1:" + port + "/update?pid=5118&ver=1.0&email="));
            Assert.Equal("", mgr.UpdateResponse.ExeUrl);
        }

        /// <summary>
        /// Pumps the message loop every 10 ms for up to 10 s, so callbacks posted to this thread
        /// run. It then asserts that the condition was met.
        /// </summary>
        static void PumpUntil(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        /// <summary>
        /// The form, with the web client's answers posted to its thread as in the app (Mono's
        /// WindowsFormsSynchronizationContext posts to the first thread that made one, which
        /// need not be this test's).
        /// </summary>
        static UpdateMainForm NewForm()
        {
            var form = new UpdateMainForm();
            // Reading Handle creates the window, which BeginInvoke in FormContext needs.
            IntPtr handle = form.Handle;
            SynchronizationContext.SetSynchronizationContext(new FormContext(form));
            return form;
        }

        sealed class FormContext : SynchronizationContext
        {
            readonly Control control;

            public FormContext(Control control) { this.control = control; }

            /// <summary>
            /// Only Post is overridden. Each posted callback is queued to the control's thread and
            /// runs when PumpUntil pumps messages.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) { control.BeginInvoke(d, new[] { state }); }
        }

        static string ActivePage(UpdateMainForm form)
        {
            // Reads the form's private page control through the shared reflection helper and names
            // its active page.
            return Field<GPageControl>(form, "pageControl").ActivePage.Name;
        }

        [Theory]
        [InlineData("1.0", "whatsNewPage")]
        [InlineData("1.1", "InforPage")]
        [InlineData("1.2", "InforPage")]
        public void FormOffersTheUpdateOnlyToAnOlderVersion(string version, string page)
        {
            using (var form = NewForm())
            {
                form.CheckUpdate(CheckUpdateMethod.cumManual, "5118", version, "");
                PumpUntil(() => form.Visible);
                Assert.Equal(page, ActivePage(form));
            }
        }

        [Fact]
        public void UpdateNowDownloadsTheNewerInstallerAndWritesTheIniKeys()
        {
            // An installer downloaded before for 1.9 is older than the running 1.10 (as versions,
            // not as strings), so 1.11 is downloaded rather than the old file offered.
            File.WriteAllText(Path.Combine(dir, "versions.txt"), "1.11 " + installer + " New\n");
            // An empty file stands for the earlier download named in the ini, with its version
            // 1.9.
            File.WriteAllText(Path.Combine(dir, "old.exe"), "");
            LiveUpdate.LiveUpdate.iniConfig.WriteValue("DownloadedUpdate", "Version", "1.9");
            LiveUpdate.LiveUpdate.iniConfig.WriteValue("DownloadedUpdate", "SetupFile", Path.Combine(dir, "old.exe"));
            var form = NewForm();
            form.CheckUpdate(CheckUpdateMethod.cumManual, "5118", "1.10", "a@b.c");
            PumpUntil(() => form.Visible);

            // Registers an action for the next message box, which clicks its btn2. Then the setup
            // button starts the download, and the test pumps until the form closes itself.
            WhenShown<MsgBox>(box => Field<GButton>(box, "btn2").PerformClick());
            Field<GButton>(form, "btnSetUp").PerformClick();
            PumpUntil(() => form.IsDisposed);

            string setupFile = Path.Combine(Path.GetTempPath(), installer);
            // The ini now names the newly downloaded file, its version and the email passed to
            // CheckUpdate.
            Assert.Equal(setupFile, LiveUpdate.LiveUpdate.iniConfig.ReadValue("DownloadedUpdate", "SetupFile", ""));
            Assert.Equal("1.11", LiveUpdate.LiveUpdate.iniConfig.ReadValue("DownloadedUpdate", "Version", ""));
            Assert.Equal("a@b.c", LiveUpdate.LiveUpdate.iniConfig.ReadValue("DownloadedUpdate", "Email", ""));
            Assert.Equal(200000, new FileInfo(setupFile).Length);
            File.Delete(setupFile);
        }

        [Fact]
        public void AFailedCheckAnsweredOnAnotherThreadIsShownFromTheFormsThread()
        {
            using (var form = NewForm())
            {
                GLabel message = Field<GLabel>(form, "lblProgressMsg");
                int textThread = 0;
                // Records the thread on which the label text last changed.
                message.TextChanged += (s, e) => textThread = Thread.CurrentThread.ManagedThreadId;
                // A failed answer, busy true, is delivered from a separate thread. Through
                // FormContext it reaches the label only when this thread pumps, so the recorded
                // thread must be the test's own.
                var answer = new Thread(() => form.OnGetUpdate(null, true, new UpdateResponse()));
                answer.Start();
                PumpUntil(() => !answer.IsAlive);

                Assert.Equal(Thread.CurrentThread.ManagedThreadId, textThread);
            }
        }

        [Fact]
        public void AutomaticCheckShowsTheBuyAnswer()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<UpdateResponse><BuyUrl>http://127.0.0.1/buy</BuyUrl><NewestVersion>1.1</NewestVersion>"
                + "<VersionList><UpdateVersionItem><Version>1.1</Version></UpdateVersionItem></VersionList></UpdateResponse>");
            var response = new UpdateResponse();
            // The parsed answer carries a buy link and newest version 1.1 with one listed version.
            response.Parse(doc.DocumentElement);
            // A form not asked by CheckUpdate reads as automatic (cumAuto is 0): hidden until an answer.
            using (var form = new UpdateMainForm())
            {
                form.OnGetUpdate(null, false, response);
                Assert.True(form.Visible);
                Assert.Equal("whatsNewPage", ActivePage(form));
            }
        }
    }
}
