/*
 * Loads the application's embedded PNG images as bitmaps. Every property read calls GetBitmap
 * anew, so nothing is cached: each read builds a new Bitmap that the caller owns and should
 * dispose, and two reads never give the same object.
 */
using System.Drawing;

namespace Syromex.ScreenRecorder.Properties
{
    /// <summary>
    /// The application's images, embedded from Properties/Images/&lt;name&gt;.png.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// The manifest name is the fixed prefix plus the name plus ".png" and must match exactly;
        /// for a name that is not embedded the stream is null and the Bitmap constructor throws.
        /// </summary>
        private static Bitmap GetBitmap(string name)
        {
            // GDI+ reads the image from the stream while the bitmap lives, so the stream stays open.
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Syromex.ScreenRecorder.Properties.Images." + name + ".png"));
        }

        /// <summary>
        /// Each getter passes its own name as the resource name, so renaming a property does not
        /// rename the image it loads.
        /// </summary>
        internal static Bitmap wslogo_about { get { return GetBitmap("wslogo_about"); } }
        internal static Bitmap WIOS7_1 { get { return GetBitmap("WIOS7_1"); } }
        internal static Bitmap WIOS7_2 { get { return GetBitmap("WIOS7_2"); } }
        internal static Bitmap WIOS7_3_Eng { get { return GetBitmap("WIOS7_3_Eng"); } }
        internal static Bitmap WIOS7_3_DEU { get { return GetBitmap("WIOS7_3_DEU"); } }
        internal static Bitmap WIOS7_3_FRA { get { return GetBitmap("WIOS7_3_FRA"); } }
        internal static Bitmap WIOS7_3_ESP { get { return GetBitmap("WIOS7_3_ESP"); } }
        internal static Bitmap WIOS7_3_ITA { get { return GetBitmap("WIOS7_3_ITA"); } }
        internal static Bitmap WIOS7_3_PTG { get { return GetBitmap("WIOS7_3_PTG"); } }
        internal static Bitmap WIOS7_3_NLD { get { return GetBitmap("WIOS7_3_NLD"); } }
        internal static Bitmap WIOS7_3_JPN { get { return GetBitmap("WIOS7_3_JPN"); } }
        internal static Bitmap WIOS7_3_CHS { get { return GetBitmap("WIOS7_3_CHS"); } }
        internal static Bitmap WIOS7_3_CHT { get { return GetBitmap("WIOS7_3_CHT"); } }
        internal static Bitmap BtnConnect { get { return GetBitmap("BtnConnect"); } }
        internal static Bitmap BtnConnectLong { get { return GetBitmap("BtnConnectLong"); } }
    }
}
