// Stand-in for the licence client library (Syromex.CBS.ProductClient), which checks a
// registration with the maker's licence server. This one always refuses: every RegCheck answers
// RegCheckResult.Quit through CheckComplete, on a worker thread. No key, setting or date changes
// that. It is compiled into the app (linked from stubs/licence by Syromex.ScreenRecorder.csproj),
// because RegCheckCallBack and RegCheckResult are the app's own types (src/CBS/RegCallBack.cs).
using System.Threading;

namespace Syromex.CBS
{
    public static class ProductClient
    {
        /// <summary>
        /// Raised once for every RegCheck, with the refusal.
        /// </summary>
        public static event RegCheckCallBack CheckComplete;

        public static bool EnableDataCollect { get; set; }

        /// <summary>
        /// The client is set up (true); the product id and version change nothing here.
        /// </summary>
        public static bool Init(int pid, string version, string extra)
        {
            return true;
        }

        public static void Start()
        {
        }

        /// <summary>
        /// Nothing is stored: the stand-in registers nobody.
        /// </summary>
        public static void LocalRegister(string email, string regCode)
        {
        }

        public static void RegCheck(string email)
        {
            RegCheck(email, "English", RegCheckType.CheckOnStart);
        }

        public static void RegCheck(string email, string language, RegCheckType checkType)
        {
            new Thread(() =>
            {
                RegCheckCallBack handler = CheckComplete;
                if (handler != null)
                {
                    handler(RegCheckResult.Quit, "The licence stand-in refuses every registration.");
                }
            }) { IsBackground = true, Name = "RegCheck" }.Start();
        }
    }
}
