using DORLAVIO.Configuration;

namespace Syromex.LiveUpdate {
    /// <summary>
    /// The live-update settings: LiveUpdate.ini beside the exe. The start sets iniConfig; while it
    /// is unset, or names no file, UpdateMainForm checks nothing.
    /// </summary>
    public static class LiveUpdate {

        public static IniConfig iniConfig;
    }
}
