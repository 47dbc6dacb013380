namespace Syromex.LiveUpdate {
    /// <summary>
    /// Section and key names of LiveUpdate.ini.
    /// </summary>
    public static class UpdateConsts {

        // [nHttp]UpdateUrl comes before [System]UpdateUrl; both take {0} product id, {1} version, {2} e-mail.
        public const string SHttpSec = "nHttp";
        public const string SSystemSec = "System";
        public const string SUpdateUrl = "UpdateUrl";
        public const string SProductId = "ProductId";
        public const string SSkipCheck = "SkipCheck";

        // The update that was downloaded last and waits to be installed.
        public const string SDownloadedUpdateSec = "DownloadedUpdate";
        public const string SEmail = "Email";
        public const string SRegkeyCode = "RegKeyCode";
        public const string SRegConfirmUrl = "RegConfirmUrl";
        public const string SVersion = "Version";
        public const string SSetupFile = "SetupFile";
        public const string SAutoInstall = "AutoInstall";
    }
}
