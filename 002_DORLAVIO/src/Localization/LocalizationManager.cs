using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;

namespace DORLAVIO.Localization
{
    /// <summary>
    /// Class used to manage localization inside an application.
    /// </summary>
    public partial class LocalizationManager
    {
        #region Constants

        /// <summary>
        /// The name of the pack.
        /// </summary>
        public const string LanguageResourceName = "LanguageResource";

        /// <summary>
        /// The name of the Forms element.
        /// </summary>
        public const string NameResourceForms = "Forms";
        /// <summary>
        /// The name of the Strings element.
        /// </summary>
        public const string NameResourceStrings = "Strings";
        /// <summary>
        /// The name of the ToolTips element.
        /// </summary>
        public const string NameResourceToolTips = "ToolTip";

        #endregion // Constants

        /// <summary>
        /// Null until LoadXmlFile succeeds with headerOnly false. Every lookup that runs XPath
        /// against it depends on that.
        /// </summary>
        private XmlDocument _xmlDoc;
        private string _author;
        private string _name;
        private string _cultureName;
        private string _xmlFile;
        /// <summary>
        /// Caches the last XPath query that matched. Together with _xmlCurrentElement it lets
        /// repeated lookups skip the search.
        /// </summary>
        private string _lastQuery;
        private string _externalXmlFile;
        private string _externalPassword;
        private bool _useExternalFile;
        private XmlElement _xmlCurrentElement;
        private int _lcid;
        private int _codePage;
        private SourceFont _baseFont;
        private string _helpFile;
        private string _dir;
        /// <summary>
        /// Set once any form or component element is matched by its Name attribute, and never
        /// cleared. After that, GetControlName reads child member names from the Member attribute.
        /// </summary>
        private bool _hasNamedElements;
        /// <summary>
        /// Reentrancy depth for TryResolveName. While above zero, nested resolve requests return
        /// false without raising the event.
        /// </summary>
        private int _processing;
        /// <summary>
        /// Keyed by source font name. LoadFontBindings clears and refills it, and TranslateFont
        /// reads it.
        /// </summary>
        private Dictionary<string, FontBinding> _fonts;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dir">The directory containing language files</param>
        /// <param name="xmlFile">The full path to the file</param>
        /// <param name="externalXmlFile">The full file path to the external archive, if it exists.</param>
        /// <param name="externalPassword">The password of the external archive.</param>
        /// <param name="useExternalFile">Whether or not the language file is read from the external archive.</param>
        public LocalizationManager(string dir, string xmlFile, string externalXmlFile, string externalPassword, bool useExternalFile)
        {
            _xmlFile = xmlFile;
            _externalXmlFile = externalXmlFile;
            _externalPassword = externalPassword;
            _useExternalFile = useExternalFile;
            _dir = dir;
            _fonts = new Dictionary<string, FontBinding>();
        }

        /// <summary>
        /// Runs an XPath query from the document root, with the prefix "ns" bound to the root's
        /// namespace. Returns null when nothing matches or when the match is not an element.
        /// </summary>
        private XmlElement FindApplicableElement(string query)
        {
            // The last query found is reused.
            if (TranslateUtilities.AreEqual(query, _lastQuery))
            {
                return _xmlCurrentElement;
            }

            // The prefix is needed because XPath names without a prefix never match elements in a
            // default namespace. That is why every query here writes "ns:" before element names.
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(_xmlDoc.NameTable);
            nsMgr.AddNamespace("ns", _xmlDoc.DocumentElement.NamespaceURI);
            XmlNode node = _xmlDoc.DocumentElement.SelectSingleNode(query, nsMgr);

            // A miss leaves the previous cache entry in place.
            if (node == null)
            {
                return null;
            }

            // Load only xml supported type.
            if (node.NodeType != XmlNodeType.Element)
            {
                return null;
            }

            _lastQuery = query;
            _xmlCurrentElement = node as XmlElement;
            return _xmlCurrentElement;
        }

        /// <summary>
        /// Get an element of the language's file for the given form.
        /// </summary>
        /// <param name="form">The form currently translated.</param>
        public XmlElement LoadXmlElement(VisualBase form)
        {
            return LoadXmlElement(form.GetType().Name, form.FormName);
        }

        /// <summary>
        /// Get an element of the language's file for the given form, using another form name.
        /// </summary>
        /// <param name="form">The form currently translated.</param>
        /// <param name="formName">Name of the form that processing is applicable to.</param>
        public XmlElement LoadXmlElement(VisualBase form, string formName)
        {
            return LoadXmlElement(form.GetType().Name, formName);
        }

        /// <summary>
        /// Get an element of the language's file
        /// </summary>
        /// <param name="formType">Type of the form currently translated.</param>
        /// <param name="formName">Name of the form that processing is applicable to.</param>
        /// <returns>Returns the xml node found, if any.</returns>
        private XmlElement LoadXmlElement(string formType, string formName)
        {
            // Without a form name, no lookup is done at all, not even the type-only one.
            if (string.IsNullOrEmpty(formName))
            {
                return null;
            }

            // formName is inserted into the query between single quotes, so a name that itself
            // contains a quote makes the XPath invalid.
            XmlElement elementFound = FindApplicableElement(string.Format("//ns:{0}/ns:{1}/ns:{2}[@Name='{3}']",
                                                 LanguageResourceName, NameResourceForms, formType, formName));
            // Only the named query can set the flag. Matches by type alone leave it as it
            // is.
            if (!_hasNamedElements)
            {
                _hasNamedElements = elementFound != null;
            }

            if (elementFound != null)
            {
                return elementFound;
            }

            // Example: a form of type MainForm is looked up as
            // //ns:LanguageResource/ns:Forms/ns:MainForm.
            return FindApplicableElement(string.Format("//ns:{0}/ns:{1}/ns:{2}",
                                                            LanguageResourceName, NameResourceForms, formType));
        }

        /// <summary>
        /// Get the element of the language's file for a component of a form.
        /// </summary>
        /// <param name="form">The form holding the component.</param>
        /// <param name="component">The component to be translated.</param>
        /// <param name="componentName">The name of the component.</param>
        public XmlElement LoadComponentElement(VisualBase form, Component component, string componentName)
        {
            string formType = form.GetType().Name;
            string componentType = component.GetType().Name;
            return LoadComponentElement(formType, form.FormName, componentType, componentName);
        }

        /// <summary>
        /// Get the element of the language's file for a component of a form.
        /// The component name is taken from its Name property or from the form field holding it.
        /// </summary>
        /// <param name="form">The form holding the component.</param>
        /// <param name="component">The component to be translated.</param>
        public XmlElement LoadComponentElement(VisualBase form, Component component)
        {
            string name = string.Empty;
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(component);
            PropertyDescriptor nameProperty = properties["Name"];
            if (nameProperty != null)
            {
                // The cast assumes the Name property is a string; any other property type throws
                // here.
                name = (string)nameProperty.GetValue(component);
            }

            string formType = form.GetType().Name;
            string componentType = component.GetType().Name;

            if (!string.IsNullOrEmpty(name))
            {
                return LoadComponentElement(formType, form.FormName, componentType, name);
            }

            string fieldName = GetFieldName(form, component);
            if (string.IsNullOrEmpty(fieldName))
            {
                return null;
            }

            return LoadComponentElement(formType, form.FormName, componentType, fieldName);
        }

        /// <summary>
        /// Get the element of the language's file for a component of a form.
        /// </summary>
        /// <param name="formType">Type of the form.</param>
        /// <param name="formName">Name of the form.</param>
        /// <param name="componentType">Type of the component.</param>
        /// <param name="componentName">Name of the component.</param>
        public XmlElement LoadComponentElement(string formType, string formName, string componentType, string componentName)
        {
            XmlElement elementFound = FindApplicableElement(string.Format("//ns:{0}//*[@Name='{1}']//*[@Name='{2}']",
                                                            LanguageResourceName, formName, componentName));
            if (elementFound != null)
            {
                return elementFound;
            }

            // A wildcard keeps the second query valid when no type is known, because "ns:"
            // followed by an empty name would not parse.
            if (string.IsNullOrEmpty(formType))
            {
                formType = "*";
            }

            if (string.IsNullOrEmpty(componentType))
            {
                componentType = "*";
            }

            elementFound = FindApplicableElement(string.Format("//ns:{0}//ns:{1}[@Name='{2}']//ns:{3}[@Name='{4}']",
                                                 LanguageResourceName, formType, formName, componentType, componentName));
            if (!_hasNamedElements)
            {
                _hasNamedElements = elementFound != null;
            }

            return elementFound;
        }

        /// <summary>
        /// Returns true only when the Font element names a font family. A Font element without Name
        /// still replaces _baseFont.
        /// </summary>
        private bool LoadBaseFont(XmlElement element)
        {
            _baseFont = new SourceFont(element);
            return !string.IsNullOrEmpty(_baseFont.Name);
        }

        /// <summary>
        /// Reads one Resource element: a base Font, a Help file and FontBindings. The result
        /// reflects only the last Font or Help child seen, and FontBindings never changes it.
        /// </summary>
        private bool LoadResource(XmlElement element)
        {
            if (element == null)
            {
                return false;
            }

            // Reset for each Resource, so with several Resource elements only the last one's Help
            // setting survives.
            _helpFile = null;
            bool found = false;

            foreach (XmlNode nodeController in element.ChildNodes)
            {
                XmlElement node = nodeController as XmlElement;
                if (node == null)
                    continue;

                if (TranslateUtilities.AreEqual(node.Name, "Font"))
                {
                    found = LoadBaseFont(node);
                    continue;
                }

                if (TranslateUtilities.AreEqual(node.Name, "Help"))
                {
                    found = true;
                    string file = TranslateUtilities.GetAttribute(node, "File");
                    if (!string.IsNullOrEmpty(file))
                    {
                        // The help path is made relative to the language directory. An absolute
                        // File value replaces the directory, as Path.Combine does.
                        _helpFile = Path.Combine(_dir, file);
                    }
                    continue;
                }

                if (TranslateUtilities.AreEqual(node.Name, "FontBindings"))
                {
                    LoadFontBindings(node);
                }
            }

            return found;
        }

        /// <summary>
        /// Replaces every binding loaded before.
        /// </summary>
        private void LoadFontBindings(XmlElement element)
        {
            _fonts.Clear();

            foreach (XmlNode node in element.ChildNodes)
            {
                XmlElement binding = node as XmlElement;
                if (binding == null)
                    continue;
                if (!TranslateUtilities.AreEqual(binding.Name, "FontBinding"))
                    continue;

                FontBinding fontBinding = new FontBinding(binding);
                // Dictionary.Add throws on a second FontBinding with the same Source. An exception
                // thrown here propagates out of LoadXmlFile.
                _fonts.Add(fontBinding.Name, fontBinding);
            }
        }

        /// <summary>
        /// Replaces a font according to the font bindings of the language file.
        /// </summary>
        /// <param name="font">The font to be replaced.</param>
        /// <returns>The replacement font, or the given font.</returns>
        public Font TranslateFont(Font font)
        {
            FontBinding binding;
            // The lookup is by exact family name, with the default case-sensitive dictionary
            // comparer.
            if (_fonts.TryGetValue(font.Name, out binding))
            {
                return binding.Validate(font);
            }

            return font;
        }

        private string GetCultureName(int lcid)
        {
            // The CultureInfo constructor throws for an unknown LCID rather than returning null.
            try
            {
                CultureInfo cu = new CultureInfo(lcid);
                return cu == null ? "" : cu.Name;
            }
            catch (ArgumentException)
            {
                return "";
            }
        }

        /// <summary>
        /// Loads the language file.
        /// </summary>
        /// <param name="headerOnly">Whether or not only the header is read and the document released afterwards.</param>
        /// <returns>Success</returns>
        public bool LoadXmlFile(bool headerOnly)
        {
            return LoadXmlFile(null, headerOnly);
        }

        /// <summary>
        /// Loads the language file from the given stream, from the external archive or from the file.
        /// </summary>
        /// <param name="stream">The stream to read, if any.</param>
        /// <param name="headerOnly">Whether or not only the header is read and the document released afterwards.</param>
        /// <returns>Whether or not the language file was loaded</returns>
        public bool LoadXmlFile(Stream stream, bool headerOnly)
        {
            // Already loaded
            if (_xmlDoc != null)
            {
                return true;
            }

            _xmlDoc = null;

            try
            {
                // If no source applies, the document stays empty and DocumentElement is null, so
                // the method returns false below.
                _xmlDoc = new XmlDocument();

                if (stream != null)
                {
                    _xmlDoc.Load(stream);
                }
                else if (_useExternalFile)
                {
                    // A false result from the archive, such as a missing archive or no matching
                    // entry, also leaves the document empty.
                    LoadExternalXmlFile(_xmlDoc);
                }
                else if (!string.IsNullOrEmpty(_xmlFile))
                {
                    _xmlDoc.Load(_xmlFile);
                }
            }
            catch (Exception ex)
            {
                // Null the document
                _xmlDoc = null;

                // Report
                Trace.WriteLine(String.Format("CANNOT READ LANGUAGE FILE [{0}]", Path.GetFileName(_xmlFile)), ex.ToString());

                throw;
            }

            XmlElement root = _xmlDoc.DocumentElement;
            if (root == null || !TranslateUtilities.AreEqual(root.Name, LanguageResourceName))
            {
                _xmlDoc = null;
                return false;
            }

            _author = TranslateUtilities.GetAttribute(root, "Author");
            _name = TranslateUtilities.GetAttribute(root, "Name");
            _cultureName = TranslateUtilities.GetAttribute(root, "Culture");
            // Missing or unparseable LCID and CodePage values become 0. A zero LCID skips the
            // culture lookup below.
            _lcid = TranslateUtilities.GetIntFromString(TranslateUtilities.GetAttribute(root, "LCID"), 0);
            _codePage = TranslateUtilities.GetIntFromString(TranslateUtilities.GetAttribute(root, "CodePage"), 0);

            if (_lcid != 0)
            {
                string cultureName = GetCultureName(_lcid);
                // An explicit Culture attribute always wins over the name derived from the LCID.
                if (!string.IsNullOrEmpty(cultureName) && string.IsNullOrEmpty(_cultureName))
                {
                    _cultureName = cultureName;
                }
            }

            if (!headerOnly)
            {
                // Several Resource elements are all applied in document order. Font bindings and
                // help from later ones overwrite earlier ones.
                foreach (XmlNode nodeController in root.ChildNodes)
                {
                    if (nodeController.NodeType != XmlNodeType.Element)
                        continue;
                    if (!TranslateUtilities.AreEqual(nodeController.Name, "Resource"))
                        continue;

                    LoadResource((XmlElement)nodeController);
                }
            }

            // With headerOnly, only the header properties stay set. The document is released, so
            // string and element lookups see no document afterwards.
            if (headerOnly)
            {
                _xmlDoc = null;
            }

            return true;
        }

        /// <summary>
        /// Loads the language file out of the external archive.
        /// </summary>
        /// <param name="document">The document the external language file will be loaded into.</param>
        internal bool LoadExternalXmlFile(XmlDocument document)
        {
            if (string.IsNullOrEmpty(_externalXmlFile))
            {
                return false;
            }

            if (!File.Exists(_externalXmlFile))
            {
                return false;
            }

            using (ZipInputStream zipStream = new ZipInputStream(File.OpenRead(_externalXmlFile)))
            {
                // An empty password is not assigned, so unencrypted archives are read as they are.
                if (!string.IsNullOrEmpty(_externalPassword))
                {
                    zipStream.Password = _externalPassword;
                }

                ZipEntry entry;
                while ((entry = zipStream.GetNextEntry()) != null)
                {
                    if (!entry.IsFile)
                        continue;
                    if (entry.Name != XmlFileName)
                        continue;

                    // The return happens inside the using block, so the archive stream is closed
                    // after the load.
                    document.Load(zipStream);
                    return true;
                }
            }

            return false;
        }

        #region Properties

        /// <summary>
        /// Gets the loaded language document.
        /// </summary>
        public XmlDocument Document
        {
            get { return _xmlDoc; }
        }

        /// <summary>
        /// Gets the file path of the XML file for the current language.
        /// </summary>
        public string XmlFileName
        {
            get { return _xmlFile; }
        }

        /// <summary>
        /// Gets the author of the language file.
        /// </summary>
        public string Author
        {
            get { return _author; }
        }

        /// <summary>
        /// Gets the name of the language.
        /// </summary>
        public string LanguageName
        {
            get { return _name; }
        }

        /// <summary>
        /// Gets the culture name of the language, or its name if no culture is given.
        /// </summary>
        public string CultureName
        {
            get
            {
                if (string.IsNullOrEmpty(_cultureName))
                {
                    return _name;
                }
                return _cultureName;
            }
        }

        /// <summary>
        /// Gets the path of the help file of the language.
        /// </summary>
        public string HelpFile
        {
            get { return _helpFile; }
        }

        /// <summary>
        /// Gets the culture identifier of the language.
        /// </summary>
        public int Lcid
        {
            get { return _lcid; }
        }

        /// <summary>
        /// Gets the code page of the language.
        /// </summary>
        public int CodePage
        {
            get { return _codePage; }
        }

        /// <summary>
        /// Gets the base font of the language.
        /// </summary>
        public SourceFont BaseFont
        {
            get { return _baseFont; }
        }

        /// <summary>
        /// Gets a value indicating whether the language defines font bindings.
        /// </summary>
        public bool HasFontBindings
        {
            get
            {
                if (_fonts != null)
                {
                    return _fonts.Count > 0;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the directory containing language files.
        /// </summary>
        public string LanguageDirectory
        {
            get { return _dir; }
        }

        /// <summary>
        /// Gets a value indicating whether forms were found by their names.
        /// </summary>
        public bool HasNamedElements
        {
            get { return _hasNamedElements; }
        }

        #endregion //Properties
    }
}
