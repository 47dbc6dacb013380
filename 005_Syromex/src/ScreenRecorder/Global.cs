using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using DORLAVIO.Ctrls;
using DORLAVIO.Forms;
using DORLAVIO.Localization;
using Syromex.CBS.DrFone;

namespace Syromex.ScreenRecorder
{
    /// <summary>
    /// What the whole application shares: the main window, the exe folder, the texts of the
    /// active language, and the font and layout helpers the forms call.
    /// </summary>
    public static class Global
    {
        private const string ChineseFontName = "Microsoft YaHei";
        private const string JapaneseFontName = "Meiryo";

        /// <summary>
        /// The main window, owner of the dialogs and the target of calls from other threads;
        /// null until the start has made it.
        /// </summary>
        public static Form MainForm { get; set; }

        /// <summary>The folder of the executable, which holds the application's data files.</summary>
        public static string AppPath
        {
            get { return Path.GetDirectoryName(typeof(Global).Assembly.Location); }
        }

        /// <summary>Screen pixels per 96-dpi pixel.</summary>
        public static float ScaleX
        {
            get { return SkinUtils.PixelsPerInch / 96f; }
        }

        /// <summary>The text of the active language's string; empty when it has none.</summary>
        public static string GetStrings(string key)
        {
            return ML.GetText(key, string.Empty);
        }

        /// <summary>Gives every control of the collection the Chinese interface font.</summary>
        public static void SetNewFont(GControlCollection controls)
        {
            foreach (GControl control in controls)
            {
                control.Font = new Font(ChineseFontName, control.Font.Size, control.Font.Style);
            }
        }

        /// <summary>Gives the control the Chinese interface font, bold or in its own style.</summary>
        public static void SetControlNewFont(Control control, bool bold)
        {
            control.Font = new Font(ChineseFontName, control.Font.Size, bold ? FontStyle.Bold : control.Font.Style);
        }

        /// <summary>Gives the control the Japanese interface font, bold or in its own style.</summary>
        public static void SetControlNewFontJp(Control control, bool bold)
        {
            control.Font = new Font(JapaneseFontName, control.Font.Size, bold ? FontStyle.Bold : control.Font.Style);
        }

        /// <summary>The width of the button's text in its font, or in its font made bold.</summary>
        public static int GetControlTextWidth(GButton button, bool bold)
        {
            using (Font font = new Font(button.Font, bold ? FontStyle.Bold : button.Font.Style))
            {
                return TextRenderer.MeasureText(button.Text, font).Width;
            }
        }

        /// <summary>
        /// Fits the control's width to its text plus the padding on each side, keeping the edge
        /// (or centre) that the alignment names where it was.
        /// </summary>
        public static void AdjustPositionAndWidth(GControl control, HorizontalAlignment alignment, int padding, bool bold)
        {
            int width;
            using (Font font = new Font(control.Font, bold ? FontStyle.Bold : control.Font.Style))
            {
                width = TextRenderer.MeasureText(control.Text, font).Width + padding * 2;
            }
            switch (alignment)
            {
                case HorizontalAlignment.Right:
                    control.Left = control.Left + control.Width - width;
                    break;
                case HorizontalAlignment.Center:
                    control.Left = control.Left + (control.Width - width) / 2;
                    break;
            }
            control.Width = width;
        }

        /// <summary>Opens the online help page of the product.</summary>
        public static void OpenCustomUrl()
        {
            CustomizeClient.OpenUrl(CustomizeClient.HelpOnlinePage);
        }
    }
}
