using System;
using System.IO;
using System.Windows.Forms;

using DORLAVIO.Configuration;
using DORLAVIO.Ctrls;
using DORLAVIO.Engine;
using DORLAVIO.Localization;
using Syromex.CBS.DrFone;

namespace Syromex.ScreenRecorder
{
    public static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            MainForm mainForm = Start(args);
            // The automatic update check (silent unless there is an update, skipped by [System]SkipCheck).
            if (CustomizeClient.EnableUpdate)
            {
                new Syromex.LiveUpdate.UpdateMainForm().CheckUpdate(Syromex.LiveUpdate.CheckUpdateMethod.cumAuto, CustomizeClient.PID, Application.ProductVersion, DrFone.Reg.DrFoneProductReg.Email);
            }
            // With "-S false" the window stays hidden (the host that started the tool shows it);
            // without -S the program shows itself.
            if (PlatformUtils.ShowApp || !CommandLine.Parse(args).ArgPairs.ContainsKey("S"))
            {
                mainForm.ShowTrailHint();
                Application.Run(mainForm);
            }
            else
            {
                Application.Run();
            }
        }

        /// <summary>
        /// Everything up to the main window: arguments, settings, customization, language, skin
        /// and the live-update settings; returns the main window, already set as Global.MainForm.
        /// </summary>
        public static MainForm Start(string[] args)
        {
            Application.EnableVisualStyles();
            PlatformUtils.ParseInputArgs(args);
            Configs configs = Configs.Instance;

            ML.LoadLanguages(Path.Combine(Global.AppPath, ML.DefaultLanguagesFolder), "*.xml");
            // The language saved in the settings, else the one the host asked for (its ids are
            // lower-cased so that "ENG" also finds the ENU file), else English; the settings then
            // name the language loaded.
            if (!ML.LoadLangResById(configs.LangId) && !ML.LoadLangResById(PlatformUtils.InputLanguage.ToLowerInvariant()))
            {
                ML.LoadLangResById("ENU");
            }
            configs.LangId = ML.ActiveLanguageId;
            CustomizeClient.Init(Path.Combine(Global.AppPath, "Customization.xml"), CustomizeClient.StringToLanguageCode(configs.LangId));
            SkinEngine.ChangeSkin(Path.Combine(Path.Combine(Global.AppPath, "Skin"), "Default"));
            GControl.UseCompatibleTextRenderingDefault = true;
            Syromex.LiveUpdate.LiveUpdate.iniConfig = new IniConfig(Path.Combine(Global.AppPath, "LiveUpdate.ini"));

            MainForm mainForm = new MainForm();
            Global.MainForm = mainForm;
            CBSManager.InitCBSProduct();
            return mainForm;
        }
    }
}
