using System.Drawing;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The link colours of the application (own copy of internal Windows Forms helpers). They
    /// start as the usual browser colours and the language file can replace them (GML).
    /// </summary>
    internal static partial class LinkUtilities
    {
        private static Color ieLinkColor = Color.FromArgb(0, 0, 255);
        private static Color ieActiveLinkColor = Color.FromArgb(255, 0, 0);
        private static Color ieVisitedLinkColor = Color.FromArgb(128, 0, 128);

        public static Color IELinkColor
        {
            get { return ieLinkColor; }
            set { ieLinkColor = value; }
        }

        public static Color IEActiveLinkColor
        {
            get { return ieActiveLinkColor; }
            set { ieActiveLinkColor = value; }
        }

        public static Color IEVisitedLinkColor
        {
            get { return ieVisitedLinkColor; }
            set { ieVisitedLinkColor = value; }
        }
    }
}
