using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using System.Collections;
using System.Globalization;
using System.ComponentModel;
using System.Collections.Generic;
using DORLAVIO.Zip;

namespace DORLAVIO.Localization
{
    /// <summary>
    /// This class provides a convenient API for loading localization data (a.k.a. localized text
    /// and properties) and applying it to controls, components and fonts.
    /// </summary>
    public class KL_Localizer
    {
        /// <summary>
        /// Constructs a new localizer and initializes it to use the specified localization data.
        /// </summary>
        /// <param name="rootDirectory">The directory that relative resource paths are combined
        /// with.</param>
        /// <param name="resourcePath">The path of the localization data file, or the name of its
        /// entry in the archive.</param>
        /// <param name="archivePath">The path of the archive holding the localization data, or
        /// null.</param>
        /// <param name="archivePassword">The password of the archive, or null.</param>
        /// <param name="fromArchive">Indicates if the localization data is read from the
        /// archive.</param>
        public KL_Localizer(
            string rootDirectory,
            string resourcePath,
            string archivePath,
            string archivePassword,
            bool fromArchive)
        {
            m_ResourcePath        = resourcePath;
            m_ArchivePath         = archivePath;
            m_ArchivePassword     = archivePassword;
            m_FromArchive         = fromArchive;
            m_RootDirectory       = rootDirectory;
            m_FontMappings = new Dictionary<string, YIN>();
        }

        /// <summary>
        /// Selects the element matching the specified XPath expression. The last match is
        /// remembered, so repeated queries are answered without searching again.
        /// </summary>
        /// <param name="xpath">The XPath expression to evaluate.</param>
        /// <returns>The matching element, or null if there is none.</returns>
        private XmlElement SelectElement(string xpath)
        {
            XmlNamespaceManager namespaceManager;
            XmlNode node;

            // Only the last successful lookup is cached; a query that finds nothing leaves the
            // cache as it was, so a miss is searched again on every call.
            if (SH_XmlStrings.AreEqual(xpath, m_LastXPath)) {
                return m_LastElement;
            }
            if (m_Document == null) {
                return null;
            }

            // The root element's namespace is bound to a fixed prefix so the XPath formats can
            // name elements even when the document declares a default namespace.
            namespaceManager = new XmlNamespaceManager(m_Document.NameTable);
            namespaceManager.AddNamespace(KS_XPathStrings.NamespacePrefix, m_Document.DocumentElement.NamespaceURI);
            node = m_Document.DocumentElement.SelectSingleNode(xpath, namespaceManager);
            // A match that is an attribute or a text node is treated as no match.
            if ((node == null) || (node.NodeType != XmlNodeType.Element)) {
                return null;
            }

            m_LastXPath = xpath;
            m_LastElement = (XmlElement) node;
            return m_LastElement;
        } // SelectElement

        /// <summary>
        /// Chooses the XML element to use for localizing the specified control.
        /// </summary>
        /// <param name="controlID">The control instance that's going to be localized.</param>
        /// <returns>The chosen localization element, or null if no element could be
        /// chosen.</returns>
        public XmlElement ChooseElement(IKO_LocalizedControlInstance controlID)
        {
            return ChooseElement(controlID.GetType().Name, 
                controlID.ControlName);
        }

        /// <summary>
        /// Chooses the XML element to use for localizing the specified control under the
        /// specified name.
        /// </summary>
        /// <param name="controlID">The control instance that's going to be localized.</param>
        /// <param name="resourceID">The name under which the control is localized.</param>
        /// <returns>The chosen localization element, or null if no element could be
        /// chosen.</returns>
        public XmlElement ChooseElement(
            IKO_LocalizedControlInstance controlID, 
            string resourceID)
        {
            return ChooseElement(controlID.GetType().Name, resourceID);
        }

        /// <summary>
        /// Chooses the XML element to use for localizing a control of the specified type with the
        /// specified name.
        /// </summary>
        /// <param name="elementType">The type name of the control that's to be localized.</param>
        /// <param name="resourceID">The name of the control that's to be localized.</param>
        /// <returns>The chosen localization element, or null if no element could be
        /// chosen.</returns>
        private XmlElement ChooseElement(string elementType, string resourceID)
        {
            XmlElement element;

            // A null or empty name would only produce an XPath that cannot match, so the lookup is
            // skipped.
            if (string.IsNullOrEmpty(resourceID)) {
                return null;
            }

            // The first lookup goes by the resource name alone; the element type is not used in
            // it.
            element = SelectElement(
                string.Format(
                    KS_XPathStrings.ChooseNamed,
                    HAS_Strings.LocalizationElement,
                    HAS_Strings.ControlElement,
                    resourceID));
            if (element != null) {
                return element;
            }

            // This typed lookup is used only when the lookup by name alone finds nothing.
            element = SelectElement(
                string.Format(
                    KS_XPathStrings.ChooseControl, 
                    HAS_Strings.LocalizationElement,
                    HAS_Strings.ControlElement, 
                    elementType, 
                    resourceID));
            // The flag is only ever raised, never cleared. After one typed match, GetMemberName
            // reads member names from the field attribute for every later element.
            if (!m_UsesTypedElements) {
                m_UsesTypedElements = element != null;
            }

            return element;
        }

        /// <summary>
        /// Chooses the XML element to use for localizing the specified component of a control,
        /// using the specified component name.
        /// </summary>
        /// <param name="controlID">The control containing the component.</param>
        /// <param name="component">The component to be localized.</param>
        /// <param name="componentName">The name of the component.</param>
        /// <returns>The chosen localization element, or null if no element could be
        /// chosen.</returns>
        public XmlElement ChooseComponentElement(
            IKO_LocalizedControlInstance controlID,
            Component component,
            string componentName)
        {
            string containerType;
            string componentType;

            containerType = controlID.GetType().Name;
            componentType = component.GetType().Name;
            return ChooseComponentElement(containerType, controlID.ControlName, componentType, componentName);
        } // ChooseComponentElement

        /// <summary>
        /// Chooses the XML element to use for localizing the specified component of a control.
        /// The component is identified by its Name property or, failing that, by the name of the
        /// public field of the control that holds it.
        /// </summary>
        /// <param name="controlID">The control containing the component.</param>
        /// <param name="component">The component to be localized.</param>
        /// <returns>The chosen localization element, or null if no element could be
        /// chosen.</returns>
        public XmlElement ChooseComponentElement(IKO_LocalizedControlInstance controlID, Component component)
        {
            string name;
            string fieldName;
            string containerType;
            string componentType;
            PropertyDescriptorCollection properties;
            PropertyDescriptor nameProperty;

            // A component with no Name property, or with an empty or null name, falls back to the
            // name of the field that holds it.
            name = string.Empty;
            properties = TypeDescriptor.GetProperties(component);
            nameProperty = properties[HAS_Strings.NameAttribute];
            if (nameProperty != null) {
                // This cast throws if a component's Name property is of a type other than string.
                name = (string) nameProperty.GetValue(component);
            }

            containerType = controlID.GetType().Name;
            componentType = component.GetType().Name;

            if (!string.IsNullOrEmpty(name)) {
                return ChooseComponentElement(containerType, controlID.ControlName, componentType, name);
            }

            // The field search looks at public fields only, so a component held in a non-public
            // field gets no element.
            fieldName = FindFieldName(controlID, component);
            if (!string.IsNullOrEmpty(fieldName)) {
                return ChooseComponentElement(containerType, controlID.ControlName, componentType, fieldName);
            }
            return null;
        } // ChooseComponentElement

        /// <summary>
        /// Chooses the XML element to use for localizing a component. The component is first
        /// looked up by the names of its container and itself, and then by their type names as
        /// well.
        /// </summary>
        /// <param name="containerType">The type name of the container, or null for any.</param>
        /// <param name="containerName">The name of the container.</param>
        /// <param name="componentType">The type name of the component, or null for any.</param>
        /// <param name="componentName">The name of the component.</param>
        /// <returns>The chosen localization element, or null if no element could be
        /// chosen.</returns>
        public XmlElement ChooseComponentElement(
            string containerType,
            string containerName,
            string componentType,
            string componentName)
        {
            XmlElement element;

            // The lookup by names alone comes first; type names are used only when it finds
            // nothing.
            element = SelectElement(
                string.Format(
                    KS_XPathStrings.ChooseComponent,
                    HAS_Strings.LocalizationElement,
                    containerName,
                    componentName));
            if (element != null) {
                return element;
            }

            // A missing type name becomes the wildcard, so the typed lookup then matches elements
            // of any type with the given names.
            if (string.IsNullOrEmpty(containerType)) {
                containerType = KS_XPathStrings.Wildcard;
            }
            if (string.IsNullOrEmpty(componentType)) {
                componentType = KS_XPathStrings.Wildcard;
            }

            element = SelectElement(
                string.Format(
                    KS_XPathStrings.ChooseTypedComponent,
                    HAS_Strings.LocalizationElement,
                    containerType,
                    containerName,
                    componentType,
                    componentName));
            // This follows the same rule as in ChooseElement: the flag is raised by a typed match
            // and stays raised.
            if (!m_UsesTypedElements) {
                m_UsesTypedElements = element != null;
            }

            return element;
        } // ChooseComponentElement

        /// <summary>
        /// Loads the default font settings from the specified element.
        /// </summary>
        /// <param name="fontElement">The element holding the font settings.</param>
        /// <returns>True if the default font names a font family, or false otherwise.</returns>
        private bool LoadDefaultFont(XmlElement fontElement)
        {
            m_DefaultFont = new XIN(fontElement);
            // A default font element that sets only a size, style, colour or character set still
            // counts as loaded, but the method returns false for it.
            return !string.IsNullOrEmpty(m_DefaultFont.Name);
        } // LoadDefaultFont

        /// <summary>
        /// Loads the settings (default font, resource directory and font mappings) from the
        /// specified settings element.
        /// </summary>
        /// <param name="settingsElement">The settings element.</param>
        /// <returns>True if a default font or a resource directory was found, or false
        /// otherwise.</returns>
        private bool LoadSettings(XmlElement settingsElement)
        {
            bool returnValue;
            XmlElement childElement;
            string path;

            if (settingsElement == null) {
                return false;
            }

            // Each settings element resets the resource directory first, so if there are several,
            // the last one wins, even when it has no path.
            m_LocalizedRootDirectory = null;
            returnValue = false;

            // Because returnValue is overwritten, a later default font element without a name can
            // set it back to false after a resources element set it to true.
            foreach (XmlNode node in settingsElement.ChildNodes) {
                if (node.NodeType != XmlNodeType.Element) {
                    continue;
                }

                childElement = (XmlElement) node;
                if (SH_XmlStrings.AreEqual(childElement.Name, HAS_Strings.DefaultFontElement)) {
                    returnValue = LoadDefaultFont(childElement);
                }
                else if (SH_XmlStrings.AreEqual(childElement.Name, HAS_Strings.ResourcesElement)) {
                    returnValue = true;
                    path = SH_XmlStrings.GetAttribute(childElement, HAS_Strings.PathAttribute);
                    if (!string.IsNullOrEmpty(path)) {
                        // Path.Combine returns the path unchanged when it is rooted, so an
                        // absolute path in the data overrides the root directory.
                        m_LocalizedRootDirectory = Path.Combine(m_RootDirectory, path);
                    }
                }
                else if (SH_XmlStrings.AreEqual(childElement.Name, HAS_Strings.FontsElement)) {
                    LoadFontMappings(childElement);
                }
            }

            return returnValue;
        } // LoadSettings

        /// <summary>
        /// Loads the font mappings contained in the specified element.
        /// </summary>
        /// <param name="fontsElement">The element holding the font mappings.</param>
        private void LoadFontMappings(XmlElement fontsElement)
        {
            XmlElement childElement;
            YIN mapping;

            // Mappings from any earlier fonts element are discarded, so only the last fonts
            // element takes effect.
            m_FontMappings.Clear();
            foreach (XmlNode node in fontsElement.ChildNodes) {
                childElement = node as XmlElement;
                if (childElement == null) {
                    continue;
                }
                if (!SH_XmlStrings.AreEqual(childElement.Name, HAS_Strings.FontElement)) {
                    continue;
                }

                mapping = new YIN(childElement);
                // Dictionary.Add throws on a duplicate original name, so two mappings for the same
                // family abort loading the settings.
                m_FontMappings.Add(mapping.OriginalName, mapping);
            }
        } // LoadFontMappings

        /// <summary>
        /// Gets a localized font for the specified font.
        /// </summary>
        /// <param name="baseFont">The base font to be converted.</param>
        /// <returns>A new localized font, or baseFont if there is no localization data for the
        /// specifed font.</returns>
        public Font GetLocalizedFont(Font baseFont)
        {
            YIN mapping;

            // The lookup uses the dictionary's default comparer, so family names must match
            // exactly, including case.
            if (m_FontMappings.TryGetValue(baseFont.Name, out mapping)) {
                return mapping.GetLocalizedFont(baseFont);
            }
            return baseFont;
        } // GetLocalizedFont

        /// <summary>
        /// Gets the name of the culture that corresponds to the specified culture identifier.
        /// </summary>
        /// <param name="culture">A LCID (locale identifier) that corresponds to a 
        /// culture.</param>
        /// <returns>A string containing the name of the culture that corresponds to the specified
        /// Culture ID.</returns>
        private string GetLocalizedInfo(int culture)
        {
            CultureInfo info;

            // The CultureInfo constructor throws for an LCID it does not know; that gives "".
            try {
                info = new CultureInfo(culture);
            }
            catch (ArgumentException) {
                return "";
            }
            if (info != null) {
                return info.Name;
            }
            else {
                return "";
            }
        } // GetLocalizedInfo

        /// <summary>
        /// Loads the resources from the resource path or the archive.
        /// </summary>
        /// <param name="headerOnly">True to read only the names and language IDs of the data and
        /// discard the document afterwards.</param>
        /// <returns>True if the resources were successfully loaded, or false otherwise.</returns>
        public bool LoadResources(bool headerOnly)
        {
            return LoadResources(null, headerOnly);
        } // LoadResources

        /// <summary>
        /// Loads the resources from the specified stream.
        /// </summary>
        /// <param name="stream">The stream from which the resource is to be loaded, or null to
        /// load the resource from the archive or from the resource path.</param>
        /// <param name="headerOnly">True to read only the names and language IDs of the data and
        /// discard the document afterwards.</param>
        /// <returns>True if the resources were successfully loaded, or false otherwise.</returns>
        public bool LoadResources(Stream stream, bool headerOnly)
        {
            XmlElement localizationElement;
            string cultureName;
            bool returnValue;

            // Once a full load has succeeded, later calls return at once and ignore the stream and
            // headerOnly arguments. A header-only load sets the document back to null, so the next
            // call parses again.
            if (m_Document != null) {
                return true;
            }

            try {
                m_Document = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the data are not
                // fetched.
                m_Document.XmlResolver = null;

                // We either load the data from the Stream, from the archive, or from the
                //  resource path
                if (stream != null) {
                    m_Document.Load(stream);
                }
                else if (m_FromArchive) {
                    // LoadFromArchive's result is ignored. When the entry is missing, the document
                    // stays empty, and the root check below returns false.
                    LoadFromArchive(m_Document);
                }
                else if (!string.IsNullOrEmpty(m_ResourcePath)) {
                    m_Document.Load(m_ResourcePath);
                }
            }
            catch (Exception e) 
            {
                m_Document = null;
                Trace.WriteLine(
                    string.Format("Error encountered while parsing localization data '{0}'", 
                    Path.GetFileName(m_ResourcePath)), e.ToString());
                // The exception is traced and rethrown, so callers see parse and I/O errors rather
                // than a false result. The document is cleared first so that a later call can try
                // again.
                throw;
            }

            // This check is only a guard: m_Document is always set once the try block completes.
            if (m_Document == null) {
                return false;
            }

            // Here we make sure the data we have loaded is localization data
            localizationElement = m_Document.DocumentElement;
            // An empty XmlDocument, left when no source applied, has no root element and ends
            // here.
            if ((localizationElement == null) ||
                !SH_XmlStrings.AreEqual(localizationElement.Name, HAS_Strings.LocalizationElement)) {
                m_Document = null;
                return false;
            }

            m_LocalName     = SH_XmlStrings.GetAttribute(localizationElement, HAS_Strings.LocalNameAttribute);
            m_EnglishName   = SH_XmlStrings.GetAttribute(localizationElement, HAS_Strings.NameAttribute);
            m_LocalizedName     = SH_XmlStrings.GetAttribute(localizationElement, HAS_Strings.NativeName);
            // The attribute is read as text and then converted with a default of 0, so a missing
            // or unreadable ID stays 0 and skips the culture-name lookup below.
            m_SourceLangID      = SH_XmlStrings.GetAttribute(SH_XmlStrings.GetAttribute(localizationElement, HAS_Strings.SourceLangID), 0);
            m_TargetLangID      = SH_XmlStrings.GetAttribute(SH_XmlStrings.GetAttribute(localizationElement, HAS_Strings.TargetLangID), 0);

            if (m_SourceLangID != 0) {
                cultureName = GetLocalizedInfo(m_SourceLangID);
                // A native name given in the data takes priority over the culture name derived
                // from the source language ID.
                if (!string.IsNullOrEmpty(cultureName) && string.IsNullOrEmpty(m_LocalizedName)) {
                    m_LocalizedName = cultureName;
                }
            }

            // Settings are loaded only on a full load; a header-only load leaves fonts, mappings
            // and the resource directory as they were.
            if (!headerOnly) {
                foreach (XmlNode node in localizationElement.ChildNodes) {
                    if ((node.NodeType == XmlNodeType.Element) &&
                        SH_XmlStrings.AreEqual(node.Name, HAS_Strings.SettingsElement)) {
                        LoadSettings((XmlElement) node);
                    }
                }
            }

            returnValue = true;
            if (headerOnly) {
                // The header-only load drops the document so that the next LoadResources call
                // parses the data in full.
                m_Document = null;
            }
            return returnValue;
        } // LoadResources

        /// <summary>
        /// Loads the localization data from the entry of the archive whose name is the resource
        /// path.
        /// </summary>
        /// <param name="document">The document into which the data is loaded.</param>
        /// <returns>True if the data has been loaded, or false otherwise.</returns>
        internal bool LoadFromArchive(XmlDocument document) 
        {
            ZipInputStream archive;
            ZipEntry entry;

            // A missing archive is reported as false instead of letting File.OpenRead throw.
            if (string.IsNullOrEmpty(m_ArchivePath) || !File.Exists(m_ArchivePath)) {
                return false;
            }

            // The stream is created outside the try block, so it is disposed in the finally block
            // only when the open succeeded.
            archive = new ZipInputStream(File.OpenRead(m_ArchivePath));
            try {
                if (!string.IsNullOrEmpty(m_ArchivePassword)) {
                    archive.Password = m_ArchivePassword;
                }

                while ((entry = archive.GetNextEntry()) != null) {
                    // Entry names are compared exactly and case-sensitively against the resource
                    // path, which here is the entry name inside the archive.
                    if (entry.IsFile && (entry.Name == DocumentPath)) {
                        // The document is read straight from the archive stream positioned at this
                        // entry. The first matching file entry wins.
                        document.Load(archive);
                        return true;
                    }
                }
                return false;
            }
            finally {
                archive.Dispose();
            }
        } // LoadFromArchive

        /// <summary>
        /// Gets the name of the member that the specified element localizes.
        /// </summary>
        /// <param name="element">The localization element.</param>
        /// <returns>The member name.</returns>
        public string GetMemberName(XmlElement element)
        {
            string name;

            // In typed mode an element may name its member in the field attribute, for example an
            // element named after a type whose field attribute gives the member. Without that
            // attribute, the element's own name is used.
            if (m_UsesTypedElements) {
                name = SH_XmlStrings.GetAttribute(element, HAS_Strings.FieldAttribute);
                if (string.IsNullOrEmpty(name)) {
                    name = element.Name;
                }
            }
            else {
                name = element.Name;
            }
            return name;
        } // GetMemberName

        /// <summary>
        /// Finds the name of the public field of the container that holds the specified
        /// component.
        /// </summary>
        /// <param name="container">The object containing the field.</param>
        /// <param name="component">The component held by the field.</param>
        /// <returns>The name of the field, or an empty string if there is none.</returns>
        private string FindFieldName(object container, object component)
        {
            Type containerType;
            Type componentType;
            FieldInfo[] fields;
            int i;

            containerType = container.GetType();
            componentType = component.GetType();
            fields = containerType.GetFields();
            for (i = 0; i < fields.Length; i++) {
                // Only fields whose declared type is exactly the component's type count. A field
                // declared as a base type of the component is skipped.
                if ((fields[i].FieldType == componentType) && (fields[i].GetValue(container) == component)) {
                    return fields[i].Name;
                }
            }
            return string.Empty;
        } // FindFieldName

        /// <summary>
        /// Gets the value of the field or property with the specified name.
        /// </summary>
        /// <param name="instance">The object holding the member.</param>
        /// <param name="memberName">The name of the field or property.</param>
        /// <returns>The value of the member, or null if there is no such member.</returns>
        private object GetMemberValue(object instance, string memberName)
        {
            object value;
            MemberInfo[] members;
            MemberInfo member;

            value = null;
            // Name matching ignores case and covers static and non-public members. If several
            // members match, the first one returned is used.
            members = instance.GetType().GetMember(memberName,
                                                    BindingFlags.IgnoreCase |
                                                    BindingFlags.Instance |
                                                    BindingFlags.Static |
                                                    BindingFlags.Public |
                                                    BindingFlags.NonPublic |
                                                    BindingFlags.GetField |
                                                    BindingFlags.GetProperty);
            if ((members != null) && (members.Length > 0)) {
                member = members[0];
                // Methods, events and other member kinds give null, as does a field or property
                // that holds null.
                if (member.MemberType == MemberTypes.Field) {
                    value = ((FieldInfo) member).GetValue(instance);
                }
                else if (member.MemberType == MemberTypes.Property) {
                    value = ((PropertyInfo) member).GetValue(instance, null);
                }
            }
            return value;
        } // GetMemberValue

        /// <summary>
        /// Sets the specified property of the specified object to the specified value, converting
        /// the value to the type of the property.
        /// </summary>
        /// <param name="controlInstance">The object holding the property.</param>
        /// <param name="instancePropertyOrField">The property to be set.</param>
        /// <param name="newValue">The value to be set.</param>
        /// <returns>True if the property was set, false otherwise.</returns>
        private bool LocalizeProperty(object controlInstance, PropertyInfo instancePropertyOrField, string newValue) {
            switch (Type.GetTypeCode(instancePropertyOrField.PropertyType)) {
            case TypeCode.Object:
                // Color is a struct with TypeCode.Object, so it is recognised by its type and
                // parsed from text. An unparsable value sets Color.Empty. This branch returns
                // false even after setting the value.
                if (instancePropertyOrField.PropertyType == typeof(Color)) {
                    instancePropertyOrField.SetValue(controlInstance, SH_XmlStrings.ToColour(newValue, Color.Empty), null);
                    return false;
                }
                // Any other object-typed property receives the raw string; a property whose type
                // cannot take a string throws here.
                instancePropertyOrField.SetValue(controlInstance, newValue, null);
                return true;
            case TypeCode.DBNull:
                return false;
            case TypeCode.Boolean:
                if (!string.IsNullOrEmpty(newValue)) {
                    // The parse calls below throw FormatException on bad text. An empty value
                    // leaves the property unchanged and reports false.
                    instancePropertyOrField.SetValue(controlInstance, bool.Parse(newValue), null);
                    return true;
                }
                break;
            
            case TypeCode.Char:
                if (!string.IsNullOrEmpty(newValue)) {
                    instancePropertyOrField.SetValue(controlInstance, char.Parse(newValue), null);
                    return true;
                }
                break;
            
            case TypeCode.SByte:
            // Byte, SByte, Int16 and UInt16 are all read as Int32 and then converted to the
            // property's type code before being set.
            case TypeCode.Byte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
                if (!string.IsNullOrEmpty(newValue)) {
                    instancePropertyOrField.SetValue(controlInstance,
                        Convert.ChangeType(SH_XmlStrings.ToInt32(newValue),
                            Type.GetTypeCode(instancePropertyOrField.PropertyType),
                            CultureInfo.InvariantCulture), null);
                    return true;
                }
                break;

            case TypeCode.UInt32:
                if (!string.IsNullOrEmpty(newValue)) {
                    instancePropertyOrField.SetValue(controlInstance, SH_XmlStrings.ToUInt32(newValue), null);
                    return true;
                }
                break;

            case TypeCode.Int64:
                if (!string.IsNullOrEmpty(newValue)) {
                    instancePropertyOrField.SetValue(controlInstance, SH_XmlStrings.ToInt64(newValue), null);
                    return true;
                }
                break;

            case TypeCode.UInt64:
                if (!string.IsNullOrEmpty(newValue)) {
                    instancePropertyOrField.SetValue(controlInstance, SH_XmlStrings.ToUInt64(newValue), null);
                    return true;
                }
                break;

            case TypeCode.Single:
                if (!string.IsNullOrEmpty(newValue)) {
                    // float, double, decimal and DateTime are parsed with the current culture, so
                    // the decimal separator the data uses must match the running culture.
                    instancePropertyOrField.SetValue(controlInstance, float.Parse(newValue), null);
                    return true;
                }
                break;

            case TypeCode.Double:
                if (!string.IsNullOrEmpty(newValue)) {
                    instancePropertyOrField.SetValue(controlInstance, double.Parse(newValue), null);
                    return true;
                }
                break;

            case TypeCode.Decimal:
                if (!string.IsNullOrEmpty(newValue)) {
                    instancePropertyOrField.SetValue(controlInstance, decimal.Parse(newValue), null);
                    return true;
                }
                break;

            case TypeCode.DateTime:
                if (!string.IsNullOrEmpty(newValue)) {
                    instancePropertyOrField.SetValue(controlInstance, DateTime.Parse(newValue), null);
                    return true;
                }
                break;

            case TypeCode.String:
                // String properties are set even when the value is empty, so an empty attribute
                // clears the text.
                instancePropertyOrField.SetValue(controlInstance, newValue, null);
                return true;
            }

            return false;
        } // LocalizeProperty

        /// <summary>
        /// Tries to localize the property or field on the specified object with the specified name
        /// to be the specified value. If no such field or property exists on the specified object,
        /// returns false, and otherwise true.
        /// </summary>
        /// <param name="controlInstance">The object holding the property or field.</param>
        /// <param name="fieldOrPropertyName">The name of the property or field to be set.</param>
        /// <param name="newValue">The value of the property or field to set.</param>
        /// <returns>True if the associated property was set, false otherwise.</returns>
        private bool LocalizeProperty(object controlInstance, string fieldOrPropertyName, string newValue)
        {
            PropertyInfo propertyInfo;
            FieldInfo fieldInfo;
            Type instanceType;

            instanceType = controlInstance.GetType();

            // Fields are tried before properties. A field that is not a string receives the
            // value converted to its type.
            fieldInfo = instanceType.GetField(fieldOrPropertyName, 
                                              BindingFlags.IgnoreCase | 
                                              BindingFlags.Instance | 
                                              BindingFlags.Static | 
                                              BindingFlags.Public | 
                                              BindingFlags.NonPublic);
            if (fieldInfo != null) {
                fieldInfo.SetValue(controlInstance, fieldInfo.FieldType.IsAssignableFrom(typeof(string))
                    ? newValue : TypeDescriptor.GetConverter(fieldInfo.FieldType).ConvertFromString(newValue));
                return true;
            }

            propertyInfo = instanceType.GetProperty(fieldOrPropertyName, 
                                                    BindingFlags.IgnoreCase | 
                                                    BindingFlags.Instance | 
                                                    BindingFlags.Static | 
                                                    BindingFlags.Public | 
                                                    BindingFlags.NonPublic);
            if (propertyInfo != null) {
                return LocalizeProperty(controlInstance, propertyInfo, newValue);
            }

            return false;
        } // LocalizeProperty

        /// <summary>
        /// Lets the control set a property of one of its components.
        /// </summary>
        /// <param name="controlInstance">The control containing the component.</param>
        /// <param name="component">The component to be localized.</param>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="newValue">The value of the property.</param>
        /// <returns>True if the property was set, false otherwise.</returns>
        private bool LocalizeComponentProperty(
            IKO_LocalizedControlInstance controlInstance,
            Component component,
            string propertyName,
            string newValue)
        {
            // The control decides how the component's property is set; the localizer passes the
            // attribute name through unchanged, prefix included.
            return controlInstance.SetComponentProperty(propertyName, component, newValue);
        } // LocalizeComponentProperty

        /// <summary>
        /// Localizes the items of the specified collection. If the element has no attributes
        /// but text, the collection is replaced by the lines of the text; otherwise each item is
        /// localized with the child element at its position.
        /// </summary>
        /// <param name="controlInstance">The control owning the collection.</param>
        /// <param name="collection">The collection to be localized.</param>
        /// <param name="collectionElement">The element holding the localized data.</param>
        /// <param name="recurse">True to localize the members of the items as well.</param>
        /// <param name="load">Passed on when localizing the items.</param>
        /// <returns>The result of localizing the last item.</returns>
        private bool LocalizeCollection(
            IKO_LocalizedControlInstance controlInstance,
            ICollection collection,
            XmlElement collectionElement,
            bool recurse,
            bool load)
        {
            bool returnValue;
            IList list;
            string text;
            string line;
            StringReader reader;
            ArrayList items;
            XmlNode childNode;
            string name;
            int index;

            returnValue = false;
            list = (IList) collection;
            text = collectionElement.InnerText;

            // An element with no attributes but with text is a plain list: each line becomes an
            // item. For example, text with the lines "Red", "Green" and "Blue" gives three string
            // items and discards the old items.
            if (!collectionElement.HasAttributes && !string.IsNullOrEmpty(text)) {
                list.Clear();
                reader = new StringReader(text);
                // Lines are trimmed and empty ones skipped, as indented XML text has them.
                while ((line = reader.ReadLine()) != null) {
                    line = line.Trim();
                    if (line.Length > 0)
                        list.Add(line);
                }
                return returnValue;
            }

            // The items are copied before the list is cleared, so they can be added back one by
            // one in their original order.
            items = new ArrayList(collection);
            index = 0;
            list.Clear();
            foreach (object item in items) {
                // Items are matched to child nodes by position, and every node counts, including
                // whitespace and comments. A whitespace node between elements therefore shifts the
                // matching, and the item at that position is added back unchanged.
                if (index < collectionElement.ChildNodes.Count) {
                    childNode = collectionElement.ChildNodes[index];
                    if (childNode.NodeType == XmlNodeType.Element) {
                        name = childNode.Name;
                        // When the control handles the item through ResolveName, the item is not
                        // localized here, and the name the control returns is not used.
                        if (!ResolveName(controlInstance, item, ref name)) {
                            returnValue = LocalizeObject(controlInstance, item, (XmlElement) childNode, recurse, load);
                        }
                    }
                }
                // Every original item is added back, localized or not; extra child elements beyond
                // the item count are ignored.
                list.Add(item);
                index++;
            }

            return returnValue;
        } // LocalizeCollection

        /// <summary>
        /// Asks the control for the name under which the specified object is localized, or
        /// whether it localizes the object itself. Nested requests are not passed on.
        /// </summary>
        /// <param name="controlInstance">The control to be asked.</param>
        /// <param name="target">The object to be localized.</param>
        /// <param name="name">The name of the object; receives the name chosen by the
        /// control.</param>
        /// <returns>True if the control handled the object, false otherwise.</returns>
        public bool ResolveName(IKO_LocalizedControlInstance controlInstance, object target, ref string name)
        {
            bool handled;
            IKO_LocalizedControlInstance handler;
            KL_ResolveNameEventArgs args;

            // The depth counter stops re-entrant calls, for example from the control's own
            // handler, from reaching the handler again. Such calls report the object as not
            // handled.
            if (m_ResolveNameDepth > 0) {
                return false;
            }

            handled = false;
            // Interlocked keeps the counter updates atomic, but the check above is separate from
            // the increment. The counter is also shared by every control that uses this localizer.
            Interlocked.Increment(ref m_ResolveNameDepth);
            try {
                handler = controlInstance;
                if (handler != null) {
                    args = new KL_ResolveNameEventArgs(target, name);
                    handler.OnResolveName(args);
                    handled = args.Handled;
                    // The name is passed back even when the handler did not mark the object
                    // handled, so a handler can rename an element without taking over its
                    // localization.
                    name = args.Name;
                }
            }
            finally {
                Interlocked.Decrement(ref m_ResolveNameDepth);
            }

            return handled;
        } // ResolveName

        /// <summary>
        /// Localizes the specified object with the data of the specified element. Each attribute
        /// sets a field or property; child elements localize the members of the object when
        /// recurse is true.
        /// </summary>
        /// <param name="controlInstance">The control being localized.</param>
        /// <param name="target">The object to be localized.</param>
        /// <param name="targetElement">The element holding the localized data.</param>
        /// <param name="recurse">True to localize the members of the object as well.</param>
        /// <param name="load">Passed on when localizing the members.</param>
        /// <returns>The result of the last localization step.</returns>
        public bool LocalizeObject(
            IKO_LocalizedControlInstance controlInstance,
            object target,
            XmlElement targetElement,
            bool recurse,
            bool load)
        {
            bool returnValue;
            string attributeName;
            string attributeValue;
            XmlElement childElement;
            object member;
            string memberName;
            string name;
            ICollection collection;

            if (controlInstance == null) {
                return false;
            }
            if (targetElement == null) {
                return false;
            }

            returnValue = false;
            foreach (XmlAttribute attribute in targetElement.Attributes) {
                attributeName = attribute.Name;
                attributeValue = attribute.Value;

                // The name attribute identifies the element and is never applied as a property.
                if (SH_XmlStrings.AreEqual(attributeName, HAS_Strings.NameAttribute)) {
                    continue;
                }

                // A property or field is tried first. The component route below is used only when
                // that fails and the attribute name begins with the component prefix, compared
                // without regard to case.
                returnValue = LocalizeProperty(target, attributeName, attributeValue);
                if (returnValue) {
                    continue;
                }
                if ((target as Component) == null) {
                    continue;
                }
                if (attributeName.Length < HAS_Strings.ComponentPrefix.Length) {
                    continue;
                }
                if (string.Compare(attribute.Name.Substring(0, HAS_Strings.ComponentPrefix.Length),
                    HAS_Strings.ComponentPrefix, true) != 0) {
                    continue;
                }

                // The full attribute name, prefix included, is passed to the control.
                returnValue = LocalizeComponentProperty(controlInstance, (Component) target, attributeName, attributeValue);
            }

            if (!recurse) {
                return returnValue;
            }

            foreach (XmlNode node in targetElement.ChildNodes) {
                if (node.NodeType != XmlNodeType.Element) {
                    continue;
                }

                childElement = (XmlElement) node;
                memberName = GetMemberName(childElement);
                // A member not found on the object is looked up as a component of the whole
                // control by the same name.
                member = GetMemberValue(target, memberName);
                if (member == null) {
                    member = FindComponent(controlInstance, memberName);
                }
                if (member == null) {
                    continue;
                }

                // Collections are handled before ResolveName is called on the member itself;
                // ResolveName is called for their items instead.
                collection = member as ICollection;
                if (collection != null) {
                    returnValue = LocalizeCollection(controlInstance, collection, childElement, recurse, load);
                    continue;
                }

                name = memberName;
                if (ResolveName(controlInstance, member, ref name)) {
                    continue;
                }
                // When the control renames the member, the data is read from the sibling child
                // element with the new name. If there is no such element, the member is skipped.
                if (string.Compare(name, memberName, true) != 0) {
                    childElement = SH_XmlStrings.SelectChild(targetElement, name) as XmlElement;
                }
                if (childElement == null) {
                    continue;
                }

                returnValue = LocalizeObject(controlInstance, member, childElement, recurse, load);
            }

            return returnValue;
        } // LocalizeObject

        /// <summary>
        /// Finds the component with the specified name inside the specified parent component.
        /// </summary>
        private Component FindComponent(IKO_LocalizedControlInstance controlInstance, Component parent, string name)
        {
            return controlInstance.FindComponent(parent, name, true);
        } // FindComponent

        /// <summary>
        /// Finds the component of the control with the specified name.
        /// </summary>
        private Component FindComponent(IKO_LocalizedControlInstance controlInstance, string name)
        {
            return controlInstance.FindComponent(name, true);
        } // FindComponent

        /// <summary>
        /// Localizes the specified control: applies the default font and colour, then the
        /// control's localization data, and finally notifies the control.
        /// </summary>
        /// <param name="controlInstance">The control to be localized.</param>
        /// <returns>True if the control's localization data was applied, false
        /// otherwise.</returns>
        public bool LocalizeControl(IKO_LocalizedControlInstance controlInstance)
        {
            Color baseColor;
            Color color;
            Font baseFont;
            Font font;
            XmlElement controlElement;
            string elementName;
            string name;
            bool returnValue;

            baseColor = controlInstance.ForeColor;
            color = baseColor;
            baseFont = controlInstance.Font;
            // The default font is applied before the control's own data, so font and colour
            // attributes in that data override it.
            font = m_DefaultFont.ToFont(baseFont, ref color);
            // Fonts are compared by reference; ToFont returns the same instance when nothing
            // changes, so the control is left untouched in that case.
            if (font != baseFont) {
                controlInstance.Font = font;
            }
            if (!color.Equals(baseColor)) {
                controlInstance.ForeColor = color;
            }

            returnValue = false;
            controlElement = ChooseElement(controlInstance);
            if (controlElement != null) {
                elementName = controlElement.Name;
                name = elementName;
                // When the control handles itself in ResolveName, its data is not applied and the
                // method returns false. OnLocalized is still raised below.
                if (!ResolveName(controlInstance, controlInstance, ref name)) {
                    if (string.Compare(name, elementName, true) != 0) {
                        // When the control picks a different name, the element is looked up again.
                        // If the lookup fails, nothing is applied, but true is still returned.
                        controlElement = ChooseElement(controlInstance, name);
                    }
                    if (controlElement != null) {
                        LocalizeObject(controlInstance, controlInstance, controlElement, true, true);
                    }
                    returnValue = true;
                }
            }

            // This check comes too late to guard anything: a null control has already thrown at
            // the ForeColor read above.
            if (controlInstance != null) {
                controlInstance.OnLocalized(EventArgs.Empty);
            }
            return returnValue;
        } // LocalizeControl

        /// <summary>
        /// Localizes the specified component of the specified control.
        /// </summary>
        /// <param name="controlInstance">The control containing the component.</param>
        /// <param name="component">The component to be localized.</param>
        /// <returns>True if the component was localized, false otherwise.</returns>
        public bool LocalizeComponent(IKO_LocalizedControlInstance controlInstance, Component component)
        {
            XmlElement componentElement;
            string name;

            componentElement = ChooseComponentElement(controlInstance, component);
            if (componentElement == null) {
                return false;
            }

            name = componentElement.Name;
            // When the control handles the component itself, false is returned, as it is when
            // nothing was localized.
            if (ResolveName(controlInstance, component, ref name)) {
                return false;
            }
            if ((name != componentElement.Name) && !string.IsNullOrEmpty(name)) {
                componentElement = ChooseComponentElement(controlInstance, component, name);
            }
            if (componentElement == null) {
                return false;
            }

            return LocalizeObject(controlInstance, component, componentElement, true, true);
        } // LocalizeComponent

        /// <summary>
        /// Translates the specified string using this localizer and returns the translated
        /// results. If the specified string is not defined in the localizer, the default value is
        /// returned.
        /// </summary>
        /// <param name="resourceID">The string to be localized.</param>
        /// <param name="defaultName">The string to be used if resourceID is not defined for the
        /// localizer.</param>
        /// <returns>The localized string, or defaultName if there is no localized string for
        /// resourceID.</returns>
        public string GetLocalizedString(string resourceID, string defaultName) {
            XmlElement stringElement;

            // GetLocalizedString checks that a document is loaded, so it returns the default after
            // a header-only load or before any load.
            if (m_Document != null) {
                stringElement = SelectElement(
                    string.Format(KS_XPathStrings.ChooseNamed,
                        HAS_Strings.LocalizationElement,
                        HAS_Strings.StringElement,
                        resourceID));

                if (stringElement != null) {
                    // InnerText joins all descendant text, so markup inside a string element is
                    // flattened.
                    return stringElement.InnerText;
                }
            }
            return defaultName;
        } // GetLocalizedString

        /// <summary>
        /// Gets the localization element of the control with the specified name.
        /// </summary>
        /// <param name="controlName">The name of the control.</param>
        /// <returns>The element for the control, or null if there is none.</returns>
        public XmlElement GetLocalizableControlElement(string controlName) 
        {
            if (!string.IsNullOrEmpty(controlName)) {
                return SelectElement(
                    string.Format(KS_XPathStrings.ChooseControlFormat, HAS_Strings.LocalizationElement, controlName));
            }
            else {
                return null;
            }
        } // GetLocalizableControlElement

        /// <summary>
        /// Describes the default font and colour applied to localized controls.
        /// </summary>
        public struct XIN
        {
            /// <summary>
            /// The font family name, or empty to keep the control's.
            /// </summary>
            public string Name;

            /// <summary>
            /// The font size, or zero to keep the control's.
            /// </summary>
            public float Size;

            /// <summary>
            /// The font style, or Regular to keep the control's.
            /// </summary>
            public FontStyle Style;

            /// <summary>
            /// The GDI character set, or zero to keep the control's.
            /// </summary>
            public int CharSet;

            /// <summary>
            /// The fore colour, or Color.Empty to keep the control's.
            /// </summary>
            public Color FontColor;

            private static readonly XIN.WIN[] SupportedCharSets;

            /// <summary>
            /// Reads the font settings from the specified element.
            /// </summary>
            /// <param name="child">The element holding the font settings.</param>
            public XIN(XmlElement child) 
            {
                Name = SH_XmlStrings.GetAttribute(child, HAS_Strings.NameAttribute);
                Size = SH_XmlStrings.GetAttribute(SH_XmlStrings.GetAttribute(child, HAS_Strings.SizeAttribute), 0);
                // A style attribute that gives Regular cannot be told apart from no style
                // attribute, since ToFont treats Regular as "keep the control's".
                Style = SH_XmlStrings.ToFontStyle(SH_XmlStrings.GetAttribute(child, HAS_Strings.StyleElement));
                FontColor = SH_XmlStrings.ToColour(SH_XmlStrings.GetAttribute(child, HAS_Strings.ForeColorElement), Color.Empty);
                CharSet = 0;
                string attribute = SH_XmlStrings.GetAttribute(child, HAS_Strings.CharSetElement);
                if (!string.IsNullOrEmpty(attribute)) 
                {
                    // The character set may be given as a number or as a name. A value that does
                    // not read as a number is looked up by name; an unknown name gives 0, which
                    // keeps the control's character set. The value -1 given as a number is also
                    // treated as a name and ends up as 0.
                    int n = SH_XmlStrings.GetAttribute(attribute, -1);
                    if (n == -1) 
                    {
                        CharSet = LookupCharSet(attribute);
                    }
                    else
                    {
                        CharSet = n;
                    }
                }
            } // XIN

            static XIN() 
            {
                // This table maps names to GDI character set values. The array size must match the
                // number of entries set below.
                XIN.WIN[] supportedCharSets = new XIN.WIN[18];

                supportedCharSets[0] = new XIN.WIN(0, HAS_Strings.ANSI);
                supportedCharSets[1] = new XIN.WIN(1, HAS_Strings.DEFAULT);
                supportedCharSets[2] = new XIN.WIN(2, HAS_Strings.Symbol);
                supportedCharSets[3] = new XIN.WIN(77, HAS_Strings.MACOSROMAN);
                supportedCharSets[4] = new XIN.WIN(128, HAS_Strings.SHIFTJIS);
                supportedCharSets[5] = new XIN.WIN(129, HAS_Strings.HANGEUL);
                supportedCharSets[6] = new XIN.WIN(130, HAS_Strings.JOHAB);
                supportedCharSets[7] = new XIN.WIN(134, HAS_Strings.GB2312);
                supportedCharSets[8] = new XIN.WIN(136, HAS_Strings.CHINESEBIG5);
                supportedCharSets[9] = new XIN.WIN(161, HAS_Strings.GREEK);
                supportedCharSets[10] = new XIN.WIN(162, HAS_Strings.TURKISH);
                supportedCharSets[11] = new XIN.WIN(177, HAS_Strings.HEBREW);
                supportedCharSets[12] = new XIN.WIN(178, HAS_Strings.ARABIC);
                supportedCharSets[13] = new XIN.WIN(186, HAS_Strings.BALTIC);
                supportedCharSets[14] = new XIN.WIN(204, HAS_Strings.RUSSIAN);
                supportedCharSets[15] = new XIN.WIN(222, HAS_Strings.THAI);
                supportedCharSets[16] = new XIN.WIN(238, HAS_Strings.EE);
                supportedCharSets[17] = new XIN.WIN(255, HAS_Strings.OEM);

                SupportedCharSets = supportedCharSets;
            } // static XIN

            /// <summary>
            /// Builds the font to use in place of the specified font and passes back the colour to
            /// use.
            /// </summary>
            /// <param name="textLabel">The current font.</param>
            /// <param name="labelColor">The current colour; receives the configured colour if
            /// one is set.</param>
            /// <returns>The new font, or textLabel if nothing changes.</returns>
            public Font ToFont(Font textLabel, ref Color labelColor)
            {
                string name;
                float size;
                FontStyle style;
                byte charSet;
                Font returnFont;

                returnFont = textLabel;

                name = Name;
                if (string.IsNullOrEmpty(name)) {
                    name = textLabel.Name;
                }
                size = Size;
                // Each zero or empty setting is replaced by the control's own value. Only the
                // settings that differ cause a new font to be built.
                if (size == 0f) {
                    size = textLabel.Size;
                }
                style = Style;
                if (style == FontStyle.Regular) {
                    style = textLabel.Style;
                }
                // The cast keeps only the low byte, so a numeric value above 255 wraps. For
                // example, 300 becomes 44.
                charSet = (byte) CharSet;
                // Character set 0 in the settings means "keep the control's", so an explicit 0
                // (the first entry in the table) cannot force that set.
                if (charSet == 0) {
                    charSet = textLabel.GdiCharSet;
                }

                // Font names are compared with case sensitivity, so a name that differs only in
                // case still builds a new font.
                if ((string.Compare(name, textLabel.Name) != 0) ||
                    (size != textLabel.Size) ||
                    (style != textLabel.Style) ||
                    (charSet != textLabel.GdiCharSet)) {
                    try 
                    {
                        // The size is always taken as points, even when the control's font uses
                        // another unit.
                        returnFont = new Font(name, 
                                              size, 
                                              style,
                                              GraphicsUnit.Point, 
                                              charSet);
                    }
                    catch (Exception e) 
                    {
                        Trace.Write(e.ToString());
                        // If the font cannot be created, the control's font is kept, but the
                        // colour below is still applied.
                        returnFont = textLabel;
                    }
                }

                if (!FontColor.IsEmpty) {
                    labelColor = FontColor;
                }

                return returnFont;
            } // ToFont

            /// <summary>
            /// Gets the value of the character set with the specified name.
            /// </summary>
            /// <param name="charSetName">The name of the character set.</param>
            /// <returns>The character set value, or zero if the name is unknown.</returns>
            private static int LookupCharSet(string charSetName) 
            {
                XIN.WIN str;
                int i;

                for (i = 0; i < SupportedCharSets.Length; i++) {
                    str = SupportedCharSets[i];
                    // Character set names are matched exactly, with case sensitivity, against the
                    // table.
                    if (string.Compare(str.CharSetName, charSetName) == 0) {
                        return str.CharSetValue;
                    }
                }
                return 0;
            } // LookupCharSet

            /// <summary>
            /// A character set value and its name.
            /// </summary>
            private struct WIN
            {
                public int CharSetValue;

                public string CharSetName;

                public WIN(int character, string name) 
                {
                    CharSetValue = character;
                    CharSetName = name;
                } // WIN
            } // WIN
        } // XIN

        /// <summary>
        /// Maps an original font family to a localized one, optionally changing one size.
        /// </summary>
        public class YIN
        {
            private string m_OriginalName;

            private string m_LocalizedGenericFamily;

            private string m_LocalizedCustomFamily;

            private float m_ReferenceSize;

            private float m_Size;

            private FontFamily m_FontFamily;

            /// <summary>
            /// Reads the font mapping from the specified element.
            /// </summary>
            /// <param name="child">The element holding the font mapping.</param>
            public YIN(XmlElement child) 
            {
                m_OriginalName           = child.GetAttribute(HAS_Strings.OriginalNameAttribute);
                m_LocalizedGenericFamily = child.GetAttribute(HAS_Strings.GenericFontAttribute);
                m_LocalizedCustomFamily  = child.GetAttribute(HAS_Strings.CustomFontAttribute);
                // TryParse reads the invariant culture. A missing or unreadable size gives 0 and its
                // result is ignored. With a reference size of 0, only a base font of size 0 would
                // have its size replaced.
                bool ret2  = float.TryParse(child.GetAttribute(HAS_Strings.OriginalSizeAttribute), NumberStyles.Float, CultureInfo.InvariantCulture, out m_ReferenceSize);
                bool ret = float.TryParse(child.GetAttribute(HAS_Strings.NewSizeAttribute), NumberStyles.Float, CultureInfo.InvariantCulture, out m_Size);
            } // YIN

            /// <summary>
            /// Creates the localized font family, trying the generic family first and the custom
            /// family second.
            /// </summary>
            private void LoadFontFamily() 
            {
                // The family is created once and cached. When both names fail, it stays null, and
                // creation is tried again on each call.
                if (m_FontFamily == null) 
                {
                    try 
                    {
                        // The FontFamily constructor throws ArgumentException when the family is
                        // not installed; the custom family is then tried.
                        m_FontFamily = new FontFamily(m_LocalizedGenericFamily);
                    }
                    catch (ArgumentException) 
                    {
                        try 
                        {
                            m_FontFamily = new FontFamily(m_LocalizedCustomFamily);
                        }
                        catch (ArgumentException) 
                        {
                        }
                    }
                }
            } // LoadFontFamily

            /// <summary>
            /// Gets the localized version of the specified font.
            /// </summary>
            /// <param name="baseFont">The font to be localized.</param>
            /// <returns>The localized font, or baseFont if it cannot be localized.</returns>
            public Font GetLocalizedFont(Font baseFont) 
            {
                FontFamily familySettings;
                float size;
                Font returnFont;

                // When the generic family is the original family, the font is returned unchanged,
                // without building a new one.
                if (string.Compare(m_OriginalName, m_LocalizedGenericFamily, true) == 0) 
                {
                    return baseFont;
                }

                LoadFontFamily();
                familySettings = m_FontFamily;
                if (familySettings == null) 
                {
                    return baseFont;
                }

                size = baseFont.Size;
                // The size is replaced only when the base font's size equals the reference size.
                // For example, with a reference size of 8 and a new size of 9, an 8-point font
                // becomes 9 points and a 10-point font keeps its size.
                if (Math.Abs(size - m_ReferenceSize) < float.Epsilon) 
                {
                    size = m_Size;
                }

                try 
                {
                    // The caller gets a new Font that it owns, while the unit, style, character
                    // set and vertical flag are copied from the base font.
                    returnFont = new Font(familySettings, 
                                          size, 
                                          baseFont.Style, 
                                          baseFont.Unit, 
                                          baseFont.GdiCharSet, 
                                          baseFont.GdiVerticalFont);
                }
                catch (Exception e) 
                {
                    Trace.Write(e.ToString());
                    return baseFont;
                }

                return returnFont;
            } // GetLocalizedFont

            /// <summary>
            /// Gets the name of the original font family.
            /// </summary>
            public string OriginalName 
            {
                get 
                {
                    return m_OriginalName;
                } // get
            } // OriginalName

            /// <summary>
            /// Gets the name of the localized generic font family.
            /// </summary>
            public string LocalizedGeneric 
            {
                get
                {
                    return m_LocalizedGenericFamily;
                } // get
            } // LocalizedGeneric

            /// <summary>
            /// Gets the name of the localized custom font family.
            /// </summary>
            public string LocalizedCustom 
            {
                get 
                {
                    return m_LocalizedCustomFamily;
                } // get
            } // LocalizedCustom
        } // YIN

        public const string LanguageResource = "LanguageResource";

        public const string InstanceForms = "Forms";

        public const string InstanceStrings = "Strings";

        public const string InstanceToolTip = "ToolTip";

        private XmlDocument m_Document;

        private string m_LocalName;

        private string m_EnglishName;

        private string m_LocalizedName; 

        private string m_ResourcePath;

        private string m_LastXPath;

        private string m_ArchivePath;

        private string m_ArchivePassword;

        private bool m_FromArchive;

        private XmlElement m_LastElement;

        private int m_SourceLangID;

        private int m_TargetLangID;

        private XIN m_DefaultFont;

        private string m_LocalizedRootDirectory;

        private string m_RootDirectory;

        private bool m_UsesTypedElements;

        private int m_ResolveNameDepth;

        private Dictionary<string, YIN> m_FontMappings;

        /// <summary>
        /// Gets the localization data for this localizer.
        /// </summary>
        public XmlDocument Document
        {
            get
            {
                return m_Document;
            } // get
        } // Document

        /// <summary>
        /// Gets the path of the localization document for this localizer.
        /// </summary>
        public string DocumentPath
        {
            get
            {
                return m_ResourcePath;
            } // get
        } // DocumentPath

        /// <summary>
        /// Gets the local name of the localization package.
        /// </summary>
        public string LocalName
        {
            get
            {
                return m_LocalName;
            } // get
        } // LocalName

        /// <summary>
        /// Gets the English name of the localization package for this culture.
        /// </summary>
        public string EnglishName
        {
            get
            {
                return m_EnglishName;
            } // get
        } // EnglishName

        /// <summary>
        /// Gets the name of the localization data for this culture in its native language, or
        /// the English name if there is none.
        /// </summary>
        public string LocalizedName
        {
            get
            {
                if (string.IsNullOrEmpty(m_LocalizedName))
                {
                    return m_EnglishName;
                }
                else
                {
                    return m_LocalizedName;
                } // else
            } // get
        } // LocalizedName

        /// <summary>
        /// Gets the localized resource directory for this localizer.
        /// </summary>
        public string LocalizedRootDirectory
        {
            get
            {
                return m_LocalizedRootDirectory;
            } // get
        } // LocalizedRootDirectory

        /// <summary>
        /// Gets the source language ID for this localizer.
        /// </summary>
        public int SourceLanguageID
        {
            get
            {
                return m_SourceLangID;
            } // get
        } // SourceLanguageID

        /// <summary>
        /// Gets the target language ID for this localizer.
        /// </summary>
        public int TargetLanguageID
        {
            get
            {
                return m_TargetLangID;
            } // get
        } // TargetLanguageID

        /// <summary>
        /// Gets the default font settings.
        /// </summary>
        public XIN DefaultFont
        {
            get
            {
                return m_DefaultFont;
            } // get
        } // DefaultFont

        /// <summary>
        /// Gets whether font mappings are defined.
        /// </summary>
        public bool HasLocalizedFonts
        {
            get {
                if (m_FontMappings != null) {
                    return m_FontMappings.Count > 0;
                }
                else {
                    return false;
                }
            } // get
        } // HasLocalizedFonts

        /// <summary>
        /// Gets the root directory the resource directory is relative to.
        /// </summary>
        public string RootDirectory
        {
            get
            {
                return m_RootDirectory;
            } // get
        } // RootDirectory

        /// <summary>
        /// Gets whether elements were found by their type names.
        /// </summary>
        public bool UsesTypedElements
        {
            get 
            {
                return m_UsesTypedElements;
            } // get
        } // UsesTypedElements

        /// <summary>
        /// Gets or sets an attribute of the root element of the localization data.
        /// </summary>
        /// <param name="index">The name of the attribute.</param>
        [System.Runtime.CompilerServices.IndexerName("Value")]
        public string this[string index] 
        {
            get 
            {
                // The indexer needs a loaded document. After a header-only load, or before any
                // load, m_Document is null and both accessors throw NullReferenceException.
                XmlElement element = m_Document.DocumentElement;
                return element.GetAttribute(index);
            } // get
            set 
            {
                XmlElement element = m_Document.DocumentElement;
                // Setting a value changes only the document in memory; the name properties read at
                // load time are not updated.
                element.SetAttribute(index, value);
            } // set
        } // [index]
    } // Localizer
} // DORLAVIO.Localization
