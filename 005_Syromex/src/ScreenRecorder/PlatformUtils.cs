/*
 * Static support for a tool started by another program. ParseInputArgs reads the switches -T, -L,
 * -V, -S and -P into static properties that ToolWindowStateChanged and OptionForm read, so it must
 * run first. InitEnvironmentPath calls it in tool mode. Other helpers find a shared resource
 * directory with a registry fallback, put directories in front of the process PATH, start a
 * downloaded installer into a target directory, and minimize or restore the owner process's window
 * together with the tool.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Syromex.CBS.DrFone;
using Syromex.CBS;
using Microsoft.Win32;
using System.Windows.Forms;
using DORLAVIO.Forms;

namespace Syromex.ScreenRecorder
{
    /// <summary>
    /// Wraps a raw window handle as IWin32Window, so a handle from the command line can serve as an
    /// owner. Only the constructor sets Handle.
    /// </summary>
    internal class Win32Window : IWin32Window
    {
        public Win32Window(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }
    }

    /// <summary>
    /// Common methods for PlatformUtils
    /// </summary>
    public static class PlatformUtils
    {
        /// <summary>
        /// Simply parameter: 
        ///    MobileGoCommon Directory:
        ///    1: This application is from installing folder.  Not use default value (..\\MobileGoCommon), use it from installering folder
        ///    2: This application not from installing folder.  use it from default value, but under Global.AppPath (exe path)
        ///    3: Above two way is not find, maybe this application alone copy.  We have not check on 3 way, because we need a default value.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static bool InitEnvironmentPath(String[] args, Boolean thisIsTool = true, String defaultCommonResRelativePath = "..\\MobileGoCommon")
        {
            string commonResScanPath = string.Empty;

            // In tool mode the relative path resolves against the current working directory.
            // Otherwise it resolves against the executable's folder.
            if (thisIsTool)
            {
                // When parsing succeeds, the default path is used without checking that it exists.
                if (ParseInputArgs(args))
                {
                    commonResScanPath = Path.GetFullPath(defaultCommonResRelativePath);
                }
                else
                {
                    commonResScanPath = Path.GetFullPath(defaultCommonResRelativePath);
                    if (!Directory.Exists(commonResScanPath))
                    {
                        // If the directory is missing, it retries relative to the registry install
                        // path. If that read is empty, the missing path is kept.
                        String instpath = ReadMGInstallPathFromReg();
                        if (!string.IsNullOrEmpty(instpath))
                            commonResScanPath = Path.GetFullPath(Path.Combine(instpath, defaultCommonResRelativePath));
                    }
                }
            }
            else
            {
                String exepath = Path.GetDirectoryName(Application.ExecutablePath);
                commonResScanPath = Path.GetFullPath(Path.Combine(exepath, defaultCommonResRelativePath));
                if (!Directory.Exists(commonResScanPath))
                {
                    String instpath = ReadMGInstallPathFromReg();
                    if (!string.IsNullOrEmpty(instpath))
                        commonResScanPath = Path.GetFullPath(Path.Combine(instpath, defaultCommonResRelativePath));
                }
            }

            // Returns true whenever a path string was built. The directory may not exist.
            return !string.IsNullOrEmpty(commonResScanPath);
        }

        #region Input Command Parameters
        public static bool ParseInputArgs(String[] args)
        {
            // Each call resets InputLanguage to "ENG" and the owner window to null. ShowApp,
            // MainFormVersion and ProductID keep their earlier values.
            InitValuse();
            if (args == null) { return false; }

            CommandArgs commandArgs = CommandLine.Parse(args);
            // Returns false only when no pair was parsed. Missing switches below are only traced,
            // and the method still returns true.
            if (commandArgs == null || commandArgs.ArgPairs == null || commandArgs.ArgPairs.Count <= 0) { return false; }

            if (!commandArgs.ArgPairs.ContainsKey("T"))
            {
                Trace.WriteLine("Missing Command Args: Owner Process Main Window Handler!");
            }
            else
            {
                string handlerString = commandArgs.ArgPairs["T"];
                int ownerHandler = 0;
                // The handle must be a nonzero decimal Int32. "-T 66290" gives IntPtr(66290),
                // while "0x1A" or a value above int.MaxValue leaves the owner null.
                bool ownerHandlerValide = int.TryParse(handlerString, out ownerHandler);
                if (!ownerHandlerValide || ownerHandler == 0)
                {
                    Trace.WriteLine("Command Args: Owner Process Main Window Handler Invalid!");
                }
                else
                {
                    OwnerProcessWND = new Win32Window(new IntPtr(ownerHandler));
                }
            }

            if (!commandArgs.ArgPairs.ContainsKey("L"))
            {
                Trace.WriteLine("Missing Command Args: Language");
            }
            else
                InputLanguage = commandArgs.ArgPairs["L"];

            if (!commandArgs.ArgPairs.ContainsKey("V"))
            {
                Trace.WriteLine("Missing Command Args: Version");
            }
            else
            {
                MainFormVersion = commandArgs.ArgPairs["V"];
            }

            if (!commandArgs.ArgPairs.ContainsKey("S"))
            {
                Trace.WriteLine("Missing Command Args: ShowApp");
            }
            else
            {
                // Only the exact value "false" hides the app. "False", "0" or a bare -S before
                // another switch (value "true") all give true.
                ShowApp = true;
                if (commandArgs.ArgPairs["S"] == "false")
                    ShowApp = false;
            }

            if (!commandArgs.ArgPairs.ContainsKey("P"))
            {
                Trace.WriteLine("Missing Command Args: ProductID");
            }
            else
            {
                ProductID = commandArgs.ArgPairs["P"]; 
            }
            return true;
        }

        /// <summary>
        /// Only for ProPackTool, because some tools maybe install both or either Andriod & IOS
        /// </summary>
        /// <param name="packName"></param>
        /// <param name="serialNumber"></param>
        /// <param name="udid"></param>
        /// <returns></returns>
        public static String BuildStartToolProcessParams(String packName, String serialNumber = "", String udid = "")
        {
            return string.Empty;
        } 

        public static bool TestkInstallTool(String downloadPath, String packName, String destPath)
        {
            if (string.IsNullOrEmpty(downloadPath) || string.IsNullOrEmpty(packName))
            {
                Trace.WriteLine("CheckInstallTool Args Error!");
                return false;
            }

            if (string.IsNullOrEmpty(destPath) || !Directory.Exists(destPath))
            {
                Trace.WriteLine("CheckInstallTool destPath param error,  Maybe not exist!");
                return false;
            }

            // The extension is replaced with .exe, so "C:\dl" and "Tool.zip" give
            // "C:\dl\Tool.exe". The local named Path hides the class, so System.IO.Path is written
            // out in full.
            String Path = System.IO.Path.ChangeExtension(System.IO.Path.Combine(downloadPath, packName), ".exe");
            if (!File.Exists(Path))
            {
                Trace.WriteLine("CheckInstallTool Installing Exe file not exist!");
                return false;
            }

            FileInfo fileInfo = new FileInfo(Path);

            try
            {
                // Does not wait for the installer. A launch failure is only traced, and true is
                // still returned.
                Process.Start(Path, string.Format("/LOG /VERYSILENT /DIR=\"{0}\"", destPath));
            }
            catch (Exception e)
            {
                Trace.WriteLine("Run DrFoneAndroid Error:" + e.Message);
            }
            return true;
        }

        public static String TestToolInstallPath(String packName, String defaultValue = "")
        {
            if (string.IsNullOrEmpty(packName)) { return defaultValue; } 

            return defaultValue;
        }
        #endregion

        #region Append Environment PATH variable value
        public static void AppendEnvironmentPath(String path)
        {
            AppendEnvironmentPath(new String[] { path });
        }

        public static void AppendEnvironmentPath(String[] paths)
        {
            if (paths.Length > 0)
            {
                // The new directories go in front: {"C:\a","C:\b"} with PATH "C:\Windows" gives
                // "C:\a;C:\b;C:\Windows". An empty PATH gets no separator, and a leading one is
                // not doubled. Only this process's environment changes.
                var str = String.Join(System.IO.Path.PathSeparator.ToString(), paths);
                StringBuilder enhancedPATH = new StringBuilder(Environment.GetEnvironmentVariable("Path", EnvironmentVariableTarget.Process));

                if (enhancedPATH.Length > 0 && enhancedPATH[0] != System.IO.Path.PathSeparator)
                {
                    enhancedPATH.Insert(0, System.IO.Path.PathSeparator);
                }

                enhancedPATH.Insert(0, str);
                Environment.SetEnvironmentVariable("Path", enhancedPATH.ToString(), EnvironmentVariableTarget.Process);
            }
        }
        #endregion System Path


        /// <summary>
        /// These are set only by ParseInputArgs and InitValuse, and stay null or false until it
        /// runs.
        /// </summary>
        public static IWin32Window OwnerProcessWND { get; private set; }
        public static String InputLanguage { get; private set; }
        public static Boolean ShowApp { get; private set; }
        public static String MainFormVersion { get; private set; }
        public static String ProductID { get; private set; }

        private static void InitValuse()
        {
            InputLanguage = "ENG";
            OwnerProcessWND = null;
        }

        /// <summary>
        /// Read MobileGo for Android Install Path from registry
        /// </summary>
        /// <returns>Install Path</returns>
        private static string ReadMGInstallPathFromReg()
        {
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Syromex\MobileGo for Android"))
                {
                    // A missing key, a missing InstallPath value (Convert.ToString(null) is "") or
                    // any exception gives an empty string.
                    return regKey != null ? Convert.ToString(regKey.GetValue("InstallPath")) : string.Empty;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        #region Common logic for showing MainForm
        /// <summary>
        /// When The MainForm exit or something else, Setting Main Window will be minimize, something Else....
        /// </summary>
        public static void ToolWindowStateChanged(object sender, WindowStateChangedEventArgs e)
        {
            // Does nothing unless -T gave an owner handle.
            if (sender == null || e == null || OwnerProcessWND == null) { return; }
            SkinForm mainForm = sender as SkinForm;

            if (e.NewState == FormWindowState.Minimized)
            {
                // Minimizing the tool also minimizes the owner window, and the tool is made
                // visible again.
                Win32NativeMethods.ShowWindow(new HandleRef(null, OwnerProcessWND.Handle), Win32NativeMethods.SW_SHOWMINIMIZED);
                mainForm.Visible = true;

                //避免App跳转或切换时跑到了其它窗口后面
                Win32NativeMethods.SetWindowPos(
                    new HandleRef(mainForm, mainForm.Handle),
                    new HandleRef(mainForm, IntPtr.Zero),
                    0, 0,
                    0, 0,
                    0x213u);
            }
            else if (e.OldState == FormWindowState.Minimized)
            {
                // Turning TopMost on and then off raises the form once without leaving it always
                // on top.
                mainForm.TopMost = true;
                mainForm.TopMost = false;
                mainForm.Focus();

                //避免跳转或切换时跑到了其它窗口后面
                Timer timer = new Timer();
                // Calls SetForegroundWindow every 100 ms. The captured counter stops the timer on
                // the 20th tick, about 2 seconds later, and the ticks run on the UI thread.
                timer.Interval = 100;
                int index = 0;
                timer.Tick += new EventHandler((s1, e1) =>
                {
                    index++;
                    Win32NativeMethods.SetForegroundWindow(new HandleRef(null, mainForm.Handle));
                    if (index == 20)
                    {
                        timer.Stop();
                    }
                });
                timer.Start();
            }
        }
        #endregion
        private static bool blockAllMGNotify = false;
    }
}
