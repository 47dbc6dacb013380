using System.Xml;

namespace DORLAVIO.Localization
{
    public partial class LocalizationManager
    {
        /// <summary>
        /// Retrieves a text string from the specified element within the manager.
        /// </summary>
        /// <param name="elementName">The name of the element to be retrieved.</param>
        /// <param name="defaultValue">The default value to return if the retrieval fails.</param>
        /// <returns>The text value for the element, or the default value specified.</returns>
        public string GetString(string elementName, string defaultValue)
        {
            if (_xmlDoc == null)
            {
                return defaultValue;
            }

            // elementName becomes part of the XPath unescaped; it must be a valid XML name or the
            // query throws.
            XmlElement element = FindApplicableElement(string.Format("//ns:{0}/ns:{1}/ns:{2}",
                                                       LanguageResourceName, NameResourceStrings, elementName));
            // An element that is present but empty returns an empty string, not the default.
            return element != null ? element.InnerText : defaultValue;
        }

        /// <summary>
        /// Gets a named element from the loaded XML file.
        /// </summary>
        /// <param name="name">The name of the element.</param>
        /// <returns>The element instance, or null.</returns>
        public XmlElement GetElement(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            // Only direct children of the root are searched, for example "Forms" or "Strings".
            return FindApplicableElement(string.Format("//ns:{0}/ns:{1}", LanguageResourceName, name));
        }

        /// <summary>
        /// Gets or sets an attribute of the root element of the loaded XML file.
        /// </summary>
        /// <param name="attributeName">The name of the attribute.</param>
        public string this[string attributeName]
        {
            get
            {
                XmlElement root = _xmlDoc.DocumentElement;
                return root.GetAttribute(attributeName);
            }
            set
            {
                XmlElement root = _xmlDoc.DocumentElement;
                root.SetAttribute(attributeName, value);
            }
        }
    }
}
