using System;
using System.IO;
using DORLAVIO.Configuration;

namespace Syromex.ScreenRecorder
{
    /// <summary>
    /// The user's settings. They are read from Configs.ini in the user's application-data folder
    /// (Environment.SpecialFolder.ApplicationData\Syromex ScreenRecorder; under Mono
    /// ~/.config/Syromex ScreenRecorder) the first time Instance is used, and written back by
    /// Save(). A missing file or key gives the default.
    /// </summary>
    public class Configs
    {
        private const string ProductFolder = "Syromex ScreenRecorder";
        private const string Section = "Options";

        private static Configs instance;

        /// <summary>
        /// The ML language id, e.g. "ENU"; null while none is saved (Program.Start then sets the
        /// one it loads).
        /// </summary>
        public string LangId { get; set; }

        /// <summary>
        /// Open the output folder when a recording ends.
        /// </summary>
        public bool OpenFolder { get; set; }

        /// <summary>
        /// The output folder of the recordings.
        /// </summary>
        public string SaveFolder { get; set; }

        public static Configs Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Load();
                }
                return instance;
            }
        }

        public static void Save()
        {
            string fileName = GetFileName();
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            IniConfig ini = new IniConfig(fileName);
            ini.WriteValue(Section, "LangId", Instance.LangId);
            ini.WriteBool(Section, "OpenFolder", Instance.OpenFolder);
            ini.WriteValue(Section, "SaveFolder", Instance.SaveFolder);
        }

        private static Configs Load()
        {
            // The default output folder is in My Videos, or in the documents folder where the
            // system has no videos folder.
            string videos = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
            if (string.IsNullOrEmpty(videos))
            {
                videos = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }

            IniConfig ini = new IniConfig(GetFileName());
            Configs configs = new Configs();
            configs.LangId = ini.ReadValue(Section, "LangId", null);
            configs.OpenFolder = ini.ReadBool(Section, "OpenFolder", true);
            configs.SaveFolder = ini.ReadValue(Section, "SaveFolder", Path.Combine(videos, ProductFolder));
            return configs;
        }

        private static string GetFileName()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            return Path.Combine(Path.Combine(appData, ProductFolder), "Configs.ini");
        }
    }
}
