// Stand-in for the registration store of the licence library, which keeps the product's
// registration. This one always refuses: Registered stays false and DoRegistration returns
// false, whatever key, setting or date it is given; Email and RegCode keep what was last
// entered. Compiled into the app from stubs/licence.
namespace DrFone.Reg
{
    public static class DrFoneProductReg
    {
        private static string email = string.Empty;
        private static string regCode = string.Empty;

        public static bool Registered
        {
            get { return false; }
        }

        public static string Email
        {
            get { return email; }
        }

        public static string RegCode
        {
            get { return regCode; }
        }

        /// <summary>
        /// Keeps the e-mail and code entered, and refuses them (false).
        /// </summary>
        public static bool DoRegistration(string regEmail, string userName, string code)
        {
            email = regEmail ?? string.Empty;
            regCode = code ?? string.Empty;
            return false;
        }

        public static void DoUnregistered()
        {
        }
    }
}
