/*
 * Holds one version entry read from an XML node, plus a plain list type for collecting such
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Xml;


namespace Syromex.LiveUpdate {
    public class UpdateVersionItem {

        private string version;
        private string text;

        public UpdateVersionItem() {
        }

        public string Version {
            get { return version; }
        }

        public string Text {

            get { return text; }
        }

        public void Parse( XmlNode xmlNode ) {

            // Only child elements named exactly "Version" and "Text" are read and others are
            // ignored. A repeated name keeps its last value, and a missing one leaves the field
            // null.
            foreach ( XmlNode node in xmlNode.ChildNodes ) {
                switch ( node.Name ) {
                    case "Version":
                        version = node.InnerText;
                        break;
                    case "Text":
                        text = node.InnerText;
                        break;
                }
            }
        }
    }

    public class UpdateVersionList : List<UpdateVersionItem> {
        public UpdateVersionList() { }
    }
}
