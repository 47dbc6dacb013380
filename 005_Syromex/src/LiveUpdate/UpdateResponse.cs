/*
 * Turns the update server's XML answer into read-only values. Parse first empties everything
 * through Reset, then walks the direct children of the given root and stores the text of each
 * element it knows. Each child element of VersionList becomes one UpdateVersionItem in the list.
 * Because of the reset, properties read after Parse show only what that one answer held.
 */
using System.Xml;


namespace Syromex.LiveUpdate {
    /// <summary>
    /// The update server's answer: an element a value under the root, e.g.
    /// &lt;UpdateResponse&gt;&lt;NewestVersion&gt;1.1&lt;/NewestVersion&gt;&lt;ExeUrl&gt;…&lt;/ExeUrl&gt;
    /// &lt;VersionList&gt;&lt;UpdateVersionItem&gt;&lt;Version/&gt;&lt;Text/&gt;&lt;/UpdateVersionItem&gt;&lt;/VersionList&gt;&lt;/UpdateResponse&gt;.
    /// A value the answer leaves out is empty. An ExeUrl or ExeTrialUrl means a newer version.
    /// </summary>
    public class UpdateResponse {

        private string exeUrl;
        private string exeTrialUrl;
        private string buyUrl;
        private string whatsNewHtml;
        private string newestVersion;
        private string regKeyCode;
        private string confirm;
        /// <summary>
        /// Made once and never replaced: Reset clears it in place, so a list taken from VersionList
        /// is the same object after a later Parse and sees that answer's items.
        /// </summary>
        private UpdateVersionList versionList = new UpdateVersionList();

        public UpdateResponse() {

            // Sets every string to empty, so the properties give an empty string rather than null
            // before any Parse.
            Reset();
        }

        public string ExeUrl {
            get { return exeUrl; }
        }

        public string ExeTrialUrl {
            get { return exeTrialUrl; }
        }

        public string BuyUrl {
            get { return buyUrl; }
        }

        public string WhatsNewHtml {
            get { return whatsNewHtml; }
        }

        public string NewestVersion {
            get { return newestVersion; }
        }

        public string RegKeyCode {
            get { return regKeyCode; }
        }

        public string Confirm {
            get { return confirm; }
        }

        public UpdateVersionList VersionList {
            get { return versionList; }
        }

        public void Reset() {

            exeUrl = string.Empty;
            exeTrialUrl = string.Empty;
            buyUrl = string.Empty;
            whatsNewHtml = string.Empty;
            newestVersion = string.Empty;
            regKeyCode = string.Empty;
            confirm = string.Empty;
            versionList.Clear();
        }

        /// <summary>
        /// Reads the root element of the answer; what an earlier answer held is dropped first.
        /// </summary>
        public void Parse( XmlNode xmlNode ) {

            Reset();
            // Names are matched exactly, case included; an unknown name, a text node or a comment
            // falls through the switch. When a string element repeats, the last one's text wins,
            // but the items of two VersionList elements are added together.
            foreach ( XmlNode node in xmlNode.ChildNodes ) {
                switch ( node.Name ) {
                    case "ExeUrl":
                        exeUrl = node.InnerText;
                        break;
                    case "ExeTrialUrl":
                        exeTrialUrl = node.InnerText;
                        break;
                    case "BuyUrl":
                        buyUrl = node.InnerText;
                        break;
                    case "WhatsNewHtml":
                        whatsNewHtml = node.InnerText;
                        break;
                    case "NewestVersion":
                        newestVersion = node.InnerText;
                        break;
                    case "RegKeyCode":
                        regKeyCode = node.InnerText;
                        break;
                    case "Confirm":
                        confirm = node.InnerText;
                        break;
                    case "VersionList":
                        foreach ( XmlNode itemNode in node.ChildNodes ) {
                            // Skips whitespace and comments between items; any child element is
                            // read as a version item, whatever its name.
                            if ( itemNode.NodeType == XmlNodeType.Element ) {
                                UpdateVersionItem item = new UpdateVersionItem();
                                item.Parse( itemNode );
                                versionList.Add( item );
                            }
                        }
                        break;
                }
            }
        }
    }
}
