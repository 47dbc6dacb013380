/*
 * Sets up the licensing client, runs a registration check on a pool thread and handles the result
 * on the UI thread. InitCBSProduct and StartRegister each start ProductClient and queue
 * DoCBSRegCheckCallBack. StartRegister initialises the client again only if InitCBSProduct's Init
 * did not return true. The shared CheckTypeOnStart flag tells the queued callback which RegCheck
 * form to call. CBSRegCheckCallBack moves onto Global.MainForm's thread. It warns on Warning, and
 * on Quit it clears the registration and raises UnRegistered.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.ServiceProcess;

using Syromex;
using Syromex.CBS;
using DrFone.Reg;


namespace Syromex.ScreenRecorder
{
    class CBSManager
    {
        /// <summary>
        /// Raised with a null sender and null args after a Quit result has cleared the
        /// registration.
        /// </summary>
        public static event EventHandler UnRegistered;

        /// <summary>
        /// Holds Init's result from InitCBSProduct, which StartRegister reads to decide whether to
        /// initialise.
        /// </summary>
        private static bool bProductClientInit = false;
        /// <summary>
        /// True selects the start-up RegCheck overload; false selects CheckOnRegister.
        /// </summary>
        private static bool CheckTypeOnStart = false;

        public static void InitCBSProduct()
        {
            try
            {
                string strPID = Syromex.CBS.DrFone.CustomizeClient.PID;
                // A non-numeric PID makes Convert.ToInt32 throw, and the empty catch then leaves
                // no check queued.
                int PID = Convert.ToInt32(strPID);
                bProductClientInit = Syromex.CBS.ProductClient.Init(PID, Application.ProductVersion, "");
                Syromex.CBS.ProductClient.Start();
                Syromex.CBS.ProductClient.EnableDataCollect = true;

                CheckTypeOnStart = true;
                ThreadPool.QueueUserWorkItem(new WaitCallback(DoCBSRegCheckCallBack));
            }
            catch
            {
            }
        }

        public static void StartRegister()
        {
            try
            {
                if (!bProductClientInit)
                {
                    string strPID = Syromex.CBS.DrFone.CustomizeClient.PID;
                    int PID = Convert.ToInt32(strPID);
                    Syromex.CBS.ProductClient.Init(PID, Application.ProductVersion, "");
                    Syromex.CBS.ProductClient.Start();
                }

                CheckTypeOnStart = false;

                // Stores the entered email and code locally before the queued check runs against
                // them.
                Syromex.CBS.ProductClient.LocalRegister(DrFoneProductReg.Email, DrFoneProductReg.RegCode);

                ThreadPool.QueueUserWorkItem(new WaitCallback(DoCBSRegCheckCallBack));
            }
            catch
            {
            }
        }

        private static void DoCBSRegCheckCallBack(object o)
        {
            // Runs on a pool thread and does nothing while the product is not registered.
            if (DrFoneProductReg.Registered)
            {
                // Removing the handler before adding it keeps one subscription however many checks
                // are queued.
                Syromex.CBS.ProductClient.CheckComplete -= 
                    new RegCheckCallBack(CBSRegCheckCallBack);
                ProductClient.CheckComplete += 
                    new RegCheckCallBack(CBSRegCheckCallBack);

                if (CheckTypeOnStart)
                {
                    Syromex.CBS.ProductClient.RegCheck(DrFoneProductReg.Email);
                }
                else
                {
                    Syromex.CBS.ProductClient.RegCheck(DrFoneProductReg.Email, 
                        "English", RegCheckType.CheckOnRegister);
                }
            }
        }

        public static void CBSRegCheckCallBack(
            RegCheckResult CheckResult, [MarshalAs(UnmanagedType.LPWStr)] string Message)
        {
            try
            {
                // The result arrives off the UI thread, so the call is re-run synchronously on the
                // main form and returns here.
                if (Global.MainForm.InvokeRequired)
                {
                    Global.MainForm.Invoke(new RegCheckCallBack(CBSRegCheckCallBack), 
                        new object[] { CheckResult, Message });
                    return;
                }

                if (CheckResult == RegCheckResult.Warning)
                {
                    MsgBox.ShowWarn(DORLAVIO.Localization.ML.GetText("INF_CheckWarnMessage"));
                }
                else if (CheckResult == RegCheckResult.Quit)
                {
                    // Registration is cleared before the warning appears and before subscribers
                    // are notified.
                    DrFoneProductReg.DoUnregistered();
                    MsgBox.ShowWarn(DORLAVIO.Localization.ML.GetText("INF_CheckQuitMessage"));
                    if (UnRegistered != null)
                    {
                        UnRegistered(null, null);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
