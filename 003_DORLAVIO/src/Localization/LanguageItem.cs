/*
 * Loads one XML language resource file and applies its translations to WinForms forms and
 * components through reflection. Load reads the root's metadata and the Default font and help
 * settings, and can drop the document afterwards for a cheap preload. LoadFormLangRes and the
 * component variants find an element under Forms with XPath, either by class and Name attribute or
 * by instance names. The owning ILocalizationContainer then gets OnCustomComponentLanguage to
 * claim or rename the target, and LoadComponentTag sets fields and properties from attributes and
 * recurses into child elements, lists and tooltips. After a form is translated, a window message
 * carrying the language id goes to every control, and OnLanguageChanged is raised. All lookups
 * share a one-entry node cache and a latch that records whether Name-attribute matching has been
 * seen.
 */
namespace DORLAVIO.Localization
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Collections;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Xml;
    using DORLAVIO.Forms;

    /// <summary>
    /// Each instance stands for one language file; its parsed document, node cache and re-entry
    /// counters are instance fields, so two items do not share lookup state.
    /// </summary>
    public class LanguageItem
    {
        /// <summary>
        /// The root, Forms and Strings names are built into every XPath below, each step prefixed
        /// with the ml alias that GetFormNode binds.
        /// </summary>
        public const string StrLanguageRootNodeName = "LanguageResource";
        public const string StrLanguageFormsNodeName = "Forms";
        public const string StrLanguageStringsNodeName = "Strings";
        /// <summary>
        /// An attribute whose name starts with this text, ignoring case, and that matches no field
        /// or property is used as tooltip text; FindToolTipComponent uses the prefix length to
        /// split off the tooltip field name.
        /// </summary>
        public const string StrToolTipPrefix = "ToolTip";

        /// <summary>
        /// Sent by setControlLanguage to each control after a form is translated, with LangID as
        /// wParam and zero as lParam.
        /// </summary>
        private const int WM_SETLANGUAGE = 0x464;

        /// <summary>
        /// Null until Load succeeds and again after a preload; while it is null, GetText returns
        /// its default, the node lookups return null and the indexer cannot be used.
        /// </summary>
        private XmlDocument XmlDoc = null;
        private string m_Id;
        private string m_Name;
        private string m_LocaleName;
        private string m_strFileName;
        /// <summary>
        /// One-entry cache of the last XPath string that matched an element, together with that
        /// element; repeating the same query, as GetText does for the same id, skips the XPath
        /// evaluation.
        /// </summary>
        private string currentNodePath;
        private XmlElement currentNode;
        private int m_langId;
        private int m_CodePage;
        /// <summary>
        /// Filled from the Default/Font element; zero or empty members mean the form's own value is
        /// kept when SetFormFont applies it.
        /// </summary>
        private FormDefaultFont m_DefaultFont = new FormDefaultFont();
        private string m_HelpFile = null;
        /// <summary>
        /// Directory of the constructor's file name, used to resolve a relative help file; it is
        /// not updated when Load is later given another path.
        /// </summary>
        private string file_path;
        /// <summary>
        /// Set the first time a lookup by Name attribute finds an element and never reset; from
        /// then on GetTagComponentName prefers a tag's name attribute over its element name.
        /// </summary>
        private bool bXMLComponentAttribute = false;
        /// <summary>
        /// Re-entry counter for setControlLanguage: a call made while a broadcast is running
        /// returns at once.
        /// </summary>
        private int langBusyRef;
        /// <summary>
        /// Re-entry counter for SendCustomComponentLanguage, so a handler that starts another
        /// translation is not notified again from inside itself.
        /// </summary>
        private int setLocaleBusyRef;

        /// <summary>
        /// Pairs a charset name with its numeric value for the lookup table below.
        /// </summary>
        private struct CodePageItem
        {
            public int Value;
            public string Name;

            public CodePageItem(int value, string name)
            {
                Value = value;
                Name = name;
            }
        }
        /// <summary>
        /// Used by GetCodePageValue when the Default font's Charset attribute is a name rather than
        /// a number; names must match exactly, including case.
        /// </summary>
        private static readonly CodePageItem[] CodePageArray = {
            new CodePageItem(0, "ANSI_CHARSET"),
            new CodePageItem(1, "DEFAULT_CHARSET"),
            new CodePageItem(2, "SYMBOL_CHARSET"),
            new CodePageItem(77, "MAC_CHARSET"),
            new CodePageItem(128, "SHIFTJIS_CHARSET"),
            new CodePageItem(129, "HANGEUL_CHARSET"),
            new CodePageItem(130, "JOHAB_CHARSET"),
            new CodePageItem(134, "GB2312_CHARSET"),
            new CodePageItem(136, "CHINESEBIG5_CHARSET"),
            new CodePageItem(161, "GREEK_CHARSET"),
            new CodePageItem(162, "TURKISH_CHARSET"),
            new CodePageItem(177, "HEBREW_CHARSET"),
            new CodePageItem(178, "ARABIC_CHARSET"),
            new CodePageItem(186, "BALTIC_CHARSET"),
            new CodePageItem(204, "RUSSIAN_CHARSET"),
            new CodePageItem(222, "THAI_CHARSET"),
            new CodePageItem(238, "EASTEUROPE_CHARSET"),
            new CodePageItem(255, "OEM_CHARSET")
        };

        /// <summary>
        /// Font overrides from the file's Default section; LoadFontNode fills it and
        /// LoadFormLangRes applies it to a form before its texts are loaded.
        /// </summary>
        public struct FormDefaultFont
        {
            public string Name;
            public float Size;
            public FontStyle Style;
            public int Charset;

            /// <summary>
            /// Builds the target font member by member and takes the form's current value wherever
            /// the override is unset. It replaces form.Font only when the result differs. Example:
            /// Name "Tahoma" with Size 0 on a form using a 9pt font gives Tahoma at 9pt, and
            /// applying the same settings again leaves the font untouched.
            /// </summary>
            public void SetFormFont(ContainerControl form)
            {
                Font font = form.Font;
                string name = Name;
                if (string.IsNullOrEmpty(name))
                {
                    name = font.Name;
                }

                float size = Size;
                if (size == 0)
                {
                    size = font.Size;
                }

                FontStyle style = Style;
                // FontStyle.Regular is zero, so a Regular style in the file cannot make a bold
                // form font plain; the form's style is kept instead.
                if (style == 0)
                {
                    style = font.Style;
                }

                // The charset is narrowed to a byte. Zero, which is also what an unknown charset
                // name maps to, keeps the form's GdiCharSet.
                byte charset = (byte)Charset;
                if (charset == 0)
                {
                    charset = font.GdiCharSet;
                }

                // Skipping an assignment that would change nothing avoids replacing the form's
                // Font object and the font-changed handling that assignment triggers.
                if ((string.Compare(name, font.Name) != 0) || (size != font.Size) || (style != font.Style) || (charset != font.GdiCharSet))
                {
                    form.Font = new Font(name, size, style, GraphicsUnit.Point, charset);
                }
            }
        }

        /// <summary>
        /// Only records the path; nothing is read until Load is called.
        /// </summary>
        public LanguageItem(string fileName)
        {
            m_strFileName = fileName;
            file_path = Path.GetDirectoryName(fileName);
        }

        /// <summary>
        /// Evaluates an absolute XPath against the loaded document and returns the first match. It
        /// returns null when no document is loaded, nothing matches or the match is not an element.
        /// Only hits are stored in the one-entry cache.
        /// </summary>
        private XmlElement GetFormNode(string name)
        {
            XmlElement node;
            if (XmlDoc != null)
            {
                // A repeat of the last successful query returns the cached element without
                // searching.
                if (SkinUtils.SameText(name, currentNodePath))
                {
                    return currentNode;
                }

                XmlNamespaceManager nsmgr = new XmlNamespaceManager(XmlDoc.NameTable);
                // Binds the ml prefix to the root's namespace URI so that the ml: steps match the
                // document's elements; XPath 1.0 has no default namespace, so unprefixed steps
                // would not match elements in a namespace.
                nsmgr.AddNamespace("ml", XmlDoc.DocumentElement.NamespaceURI);
                XmlNode tmpNode = (XmlNode)XmlDoc.DocumentElement.SelectSingleNode(name, nsmgr);

                // Matches that are not elements, such as attributes or text, count as misses and
                // are not cached.
                if (tmpNode != null)
                    if (tmpNode.NodeType == XmlNodeType.Element)
                    {
                        currentNodePath = name;
                        node = tmpNode as XmlElement;
                        currentNode = node;
                        return currentNode;
                    }
            }
            return null;

        }

        /// <summary>
        /// Looks under Forms for an element of the control's type with a matching Name attribute,
        /// then for one named after the type.
        /// </summary>
        private XmlElement FindFormNode(Control AControl)
        {
            // A control without a name gets no lookup at all, not even the type-only fallback.
            if (string.IsNullOrEmpty(AControl.Name))
                return null;

            // Example: a form of class MainForm named "mainForm" first queries
            // /ml:LanguageResource/ml:Forms/ml:MainForm[@Name='mainForm'], then
            // /ml:LanguageResource/ml:Forms/ml:MainForm.
            XmlElement ret = GetFormNode(string.Format("/ml:{0}/ml:{1}/ml:{2}[@Name='{3}']", StrLanguageRootNodeName, StrLanguageFormsNodeName, AControl.GetType().Name, AControl.Name));
            // Only a hit by Name attribute sets the latch; the type-only fallback leaves it
            // unchanged.
            if (!bXMLComponentAttribute)
                bXMLComponentAttribute = ret != null;
            if (ret == null)
            {
                return GetFormNode(string.Format("/ml:{0}/ml:{1}/ml:{2}", StrLanguageRootNodeName, StrLanguageFormsNodeName, AControl.GetType().Name));
            }
            return ret;
        }

        /// <summary>
        /// Looks first for an element under Forms named after the component, and only then for an
        /// element named after the owner's class whose Name attribute equals the component name.
        /// LoadFormLangRes reaches this overload after a rename, because its ContainerControl
        /// argument binds to object.
        /// </summary>
        private XmlElement FindComponentNode(object AOwner, string AComponentName)
        {
            if (string.IsNullOrEmpty(AComponentName)) return null;
            XmlElement ret = GetFormNode(string.Format("/ml:{0}/ml:{1}/ml:{2}", StrLanguageRootNodeName, StrLanguageFormsNodeName, AComponentName));
            if (ret == null)
            {
                ret = GetFormNode(string.Format("/ml:{0}/ml:{1}/ml:{2}[@Name='{3}']", StrLanguageRootNodeName, StrLanguageFormsNodeName, AOwner.GetType().Name, AComponentName));
                if (!bXMLComponentAttribute)
                    bXMLComponentAttribute = ret != null;
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// Uses the name the caller supplies instead of deriving it, which is needed after a
        /// handler has renamed the component.
        /// </summary>
        private XmlElement FindComponentNode(ContainerControl AFormOrFrame, Component AComponent,
            string AComponentName)
        {
            string ownClass = AFormOrFrame.GetType().Name;
            string compClass = AComponent.GetType().Name;
            return FindComponentNode(ownClass, AFormOrFrame.Name, compClass, AComponentName);
        }

        /// <summary>
        /// Takes the name from Control.Name when the component is a control, otherwise from the
        /// form field that holds it; a component named in neither way yields null.
        /// </summary>
        private XmlElement FindComponentNode(ContainerControl AFormOrFrame, Component AComponent)
        {
            var ctrl = AComponent as Control;
            string ownClass = AFormOrFrame.GetType().Name;
            string compClass = AComponent.GetType().Name;
            if (ctrl != null)
                return FindComponentNode(ownClass, AFormOrFrame.Name, compClass, ctrl.Name);
            // A component that is not a control has no Name of its own here, so the name of the
            // owning form's field is used.
            string compName = GetComponentName(AFormOrFrame, AComponent);
            if (!string.IsNullOrEmpty(compName))
                return FindComponentNode(ownClass, AFormOrFrame.Name, compClass, compName);
            return null;
        }

        private XmlElement FindComponentNode(string ownClass, string ownName, string compClass,
            string compName)
        {
            XmlElement ret = null;
            // The instance-name shape is only tried when both names are present, since an empty
            // name would leave an empty step in the path.
            if (!string.IsNullOrEmpty(ownName) && !string.IsNullOrEmpty(compName))
                ret = GetFormNode(string.Format("/ml:{0}/ml:Forms/ml:{1}/ml:{2}", StrLanguageRootNodeName, ownName, compName));
            if (ret == null)
            {
                // An empty class name becomes ml:*, which matches any element of the namespace at
                // that level.
                if (string.IsNullOrEmpty(ownClass))
                    ownClass = "*";
                if (string.IsNullOrEmpty(compClass))
                    compClass = "*";
                // A hit here also sets the Name-attribute latch.
                ret = GetFormNode(string.Format("/ml:{0}/ml:Forms/ml:{1}[@Name=\"{2}\"]/ml:{3}[@Name=\"{4}\"]",
                    StrLanguageRootNodeName, ownClass, ownName, compClass, compName));
                if (!bXMLComponentAttribute)
                    bXMLComponentAttribute = ret != null;
            }
            return ret;
        }

        /// <summary>
        /// Returns the table value for an exact name match, or 0 for an unknown name. For example,
        /// "RUSSIAN_CHARSET" gives 204 and "russian_charset" gives 0.
        /// </summary>
        private int GetCodePageValue(string name)
        {
            foreach (CodePageItem item in CodePageArray)
            {
                if (String.Compare(item.Name, name) == 0)
                {
                    return item.Value;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads the Font element's attributes into m_DefaultFont. Size is read with a default of
        /// 0, so the form's size is kept unless a size is given. It returns true in every case.
        /// </summary>
        private bool LoadFontNode(XmlElement fontNode)
        {
            m_DefaultFont.Name = SkinUtils.GetXmlNodeAttribute(fontNode, "Name");
            m_DefaultFont.Size = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(fontNode, "Size"), 0);
            m_DefaultFont.Style = SkinUtils.ParseFontStyle(SkinUtils.GetXmlNodeAttribute(fontNode, "Style"));
            string charset = SkinUtils.GetXmlNodeAttribute(fontNode, "Charset");
            if (!string.IsNullOrEmpty(charset))
            {
                // A numeric Charset is used as given; otherwise the -1 default sends the text to
                // the name table. For example, "204" gives 204 and "GREEK_CHARSET" gives 161.
                int intValue = SkinUtils.StrToIntDef(charset, -1);
                if (intValue == -1)
                {
                    intValue = GetCodePageValue(charset);
                }
                m_DefaultFont.Charset = intValue;
            }
            else
            {
                // Without a Charset attribute the charset is reset to 0, which keeps the form's
                // charset.
                m_DefaultFont.Charset = 0;
            }
            return true;
        }

        /// <summary>
        /// Applies every Font and Help child of the Default element and ignores other children. The
        /// result is true when at least one Font or Help child exists, since LoadFontNode returns
        /// true and the Help branch sets true directly.
        /// </summary>
        private bool LoadDefaultNode(XmlElement loaclElement)
        {
            if (loaclElement == null)
                return false;


            // Cleared first so that a Default element without Help does not keep an earlier help
            // path.
            m_HelpFile = null;
            bool result = false;
            foreach (XmlNode node in loaclElement.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement element = (XmlElement)node;
                    if (SkinUtils.SameText(element.Name, "Font"))
                    {
                        result = LoadFontNode(element);
                    }
                    else if (SkinUtils.SameText(element.Name, "Help"))
                    {
                        // A Help element counts as loaded even without a file attribute; HelpFile
                        // then stays null.
                        result = true;
                        string helpFile = SkinUtils.GetXmlNodeAttribute(element, "file");
                        if (!string.IsNullOrEmpty(helpFile))
                        {
                            // Resolves the help file relative to the language file's directory.
                            // For a language file in folder Lang and file="help.chm" the result is
                            // Lang\help.chm; an absolute file value is kept unchanged by
                            // Path.Combine.
                            m_HelpFile = Path.Combine(file_path, helpFile);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Maps a numeric language id to a culture name, for example 1033 to "en-US". An id the
        /// runtime cannot resolve throws ArgumentException (CultureNotFoundException derives from
        /// it) and yields an empty string.
        /// </summary>
        private string Lang_CurLanguageName(int langId)
        {
            try
            {
                CultureInfo Cinfo = new CultureInfo(langId);
                return Cinfo == null ? "" : Cinfo.Name;
            }
            catch (ArgumentException)
            {
                return "";
            }
        }

        /// <summary>
        /// Parses the file once per item: when a document is already held, it returns true without
        /// reading again. On success it records the root's Id, Name, LocaleName, LangID and
        /// CodePage and applies each Default child. With preload the document is dropped afterwards
        /// and only this metadata is kept, so a later call without preload is needed before
        /// translations can be applied.
        /// </summary>
        public bool Load(string fileName, bool preload)
        {
            bool result = XmlDoc != null;
            if (!result)
            {
                XmlDoc = null;
                try
                {
                    XmlDoc = new XmlDocument();
                    // With no resolver, external resources that the file references, such as a
                    // DTD, are not fetched during parsing.
                    XmlDoc.XmlResolver = null;
                    XmlDoc.Load(fileName);
                }
                catch (Exception ex)
                {
                    XmlDoc = null;
                    // A parse failure is shown in a message box with the file name and exception
                    // text, and the method then returns false.
                    MessageBox.Show(Path.GetFileName(fileName) + ex.ToString());
                }

                if (XmlDoc != null)
                {
                    XmlElement element = XmlDoc.DocumentElement;
                    // Only a root named LanguageResource is read; any other root leaves the
                    // metadata unread and the result false.
                    if (SkinUtils.SameText(element.Name, StrLanguageRootNodeName))
                    {
                        m_Id = SkinUtils.GetXmlNodeAttribute(element, "Id");
                        m_Name = SkinUtils.GetXmlNodeAttribute(element, "Name");
                        m_LocaleName = SkinUtils.GetXmlNodeAttribute(element, "LocaleName");
                        m_langId = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(element, "LangID"), 0);
                        m_CodePage = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(element, "CodePage"), 0);
                        // A LangID supplies the culture name only when LocaleName is absent. For
                        // LangID 1033 with no LocaleName, m_LocaleName becomes "en-US"; an
                        // explicit LocaleName is kept.
                        if (m_langId != 0)
                        {
                            string localName = Lang_CurLanguageName(m_langId);
                            if (!string.IsNullOrEmpty(localName) && string.IsNullOrEmpty(m_LocaleName))
                            {
                                m_LocaleName = localName;
                            }
                        }

                        // Default children are processed in document order, so a later Default
                        // overwrites the font values an earlier one set and resets the help file.
                        foreach (XmlNode nd in element.ChildNodes)
                        {
                            if (nd.NodeType == XmlNodeType.Element && SkinUtils.SameText(nd.Name, "Default"))
                            {
                                LoadDefaultNode((XmlElement)nd);
                            }
                        }
                        m_strFileName = fileName;
                        result = true;
                        // Preload keeps the metadata but drops the document; the next Load call
                        // parses the file again because XmlDoc is null.
                        if (preload)
                            XmlDoc = null;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Loads the file given to the constructor, or the file recorded by the last successful
        /// Load.
        /// </summary>
        public bool Load(bool preload)
        {
            return Load(m_strFileName, preload);
        }

        /// <summary>
        /// Before any Name-attribute lookup has matched, the tag's element name is the component
        /// name. After that, its name attribute is used, with the element name as the fallback when
        /// that attribute is absent or empty.
        /// </summary>
        public string GetTagComponentName(XmlElement ATag)
        {
            string ret;
            if (bXMLComponentAttribute)
            {
                ret = SkinUtils.GetXmlNodeAttribute(ATag, "name");
                if (string.IsNullOrEmpty(ret))
                {
                    ret = ATag.Name;
                }
            }
            else
            {
                ret = ATag.Name;
            }
            return ret;
        }

        /// <summary>
        /// Returns the name of the owner's field whose declared type is exactly the component's
        /// type and whose value is that same instance, or an empty string. A field declared with a
        /// base type, for example Component holding a Timer, does not match.
        /// </summary>
        private string GetComponentName(object AOwner, object AComponent)
        {
            Type ownClassType = AOwner.GetType();
            Type compClassType = AComponent.GetType();
            // GetFields() without flags lists public fields only, so components held in private
            // fields are not found here.
            FieldInfo[] infos = ownClassType.GetFields();
            foreach (var item in infos)
            {
                if (item.FieldType == compClassType)
                {
                    // Compares references, so another instance of the same type does not match.
                    if (item.GetValue(AOwner) == AComponent)
                    {
                        return item.Name;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Looks up a field or property of the owner by name, ignoring case and visibility, and
        /// returns its current value. It returns null when no member exists or the first member
        /// found is neither a field nor a property.
        /// </summary>
        private object GetChildComponentObj(object AOwner, string ComponentName)
        {
            object ret = null;
            Type ownClassType = AOwner.GetType();
            MemberInfo[] infos = ownClassType.GetMember(ComponentName,
                BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.GetProperty);
            if (infos != null && infos.Length > 0)
            {
                MemberInfo member = (MemberInfo)infos.GetValue(0);
                // Only the first member returned is considered; if a method with that name comes
                // first, the result is null.
                switch (member.MemberType)
                {
                    case MemberTypes.Property:
                        ret = ((PropertyInfo)member).GetValue(AOwner, null);
                        break;
                    case MemberTypes.Field:
                        ret = ((FieldInfo)member).GetValue(AOwner);
                        break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Searches the whole control tree below AOwner depth-first, ignoring case. Each control is
        /// tested before its children, and an earlier sibling's children are searched before a
        /// later sibling, so a nested match can win over a later direct child with the same name.
        /// </summary>
        private Control GetChildControl(Control AOwner, string ChildName)
        {
            for (int i = 0; i < AOwner.Controls.Count; i++)
            {
                Control ctrl = AOwner.Controls[i];
                #region обрабатываем вн дочерние
                if (string.Compare(ctrl.Name, ChildName, true) == 0)
                {
                    return ctrl;
                }
                Control ctrl2 = GetChildControl(ctrl, ChildName);
                if (ctrl2 != null)
                {
                    return ctrl2;
                }
                #endregion
            }
            return null;
        }

        /// <summary>
        /// Converts the attribute text to the property's type and assigns it. Typed properties are
        /// left alone when the text is empty, and the result is true when a branch that reports
        /// success has assigned the value. Parse errors from the conversion calls reach the caller.
        /// </summary>
        private bool SetPropertyValue(object AComponent, PropertyInfo pi, string propertyValue)
        {
            bool retValue = false;
            switch (Type.GetTypeCode(pi.PropertyType))
            {
                case TypeCode.Object:
                    // Color text goes through StrToColorDef with Color.Empty as the fallback; any
                    // other object-typed property receives the raw string.
                    if (pi.PropertyType == typeof(Color))
                    {
                        pi.SetValue(AComponent, SkinUtils.StrToColorDef(propertyValue, Color.Empty), null);
                    }
                    else
                    {
                        pi.SetValue(AComponent, propertyValue, null);
                        retValue = true;
                    }
                    break;
                case TypeCode.Boolean:
                    if (!string.IsNullOrEmpty(propertyValue))
                    {
                        // bool.Parse accepts "True" or "False" in any case, with surrounding
                        // spaces allowed; any other text throws FormatException.
                        pi.SetValue(AComponent, bool.Parse(propertyValue), null);
                        retValue = true;
                    }
                    break;
                case TypeCode.Char:
                    if (!string.IsNullOrEmpty(propertyValue))
                    {
                        pi.SetValue(AComponent, char.Parse(propertyValue), null);
                        retValue = true;
                    }
                    break;
                case TypeCode.SByte:
                    if (!string.IsNullOrEmpty(propertyValue))
                    {
                        sbyte v = (sbyte)SkinUtils.StrToInt(propertyValue);
                        pi.SetValue(AComponent, v, null);
                        retValue = true;
                    }
                    break;
                case TypeCode.Byte:
                    if (!string.IsNullOrEmpty(propertyValue))
                    {
                        byte v = (byte)SkinUtils.StrToInt(propertyValue);
                        pi.SetValue(AComponent, v, null);
                        retValue = true;
                    }
                    break;
                case TypeCode.Int16:
                    if (!string.IsNullOrEmpty(propertyValue))
                    {
                        short v = (short)SkinUtils.StrToInt(propertyValue);
                        pi.SetValue(AComponent, v, null);
                        retValue = true;
                    }
                    break;
                case TypeCode.UInt16:
                    if (!string.IsNullOrEmpty(propertyValue))
                    {
                        ushort v = (ushort)SkinUtils.StrToInt(propertyValue);
                        pi.SetValue(AComponent, v, null);
                        retValue = true;
                    }
                    break;
                case TypeCode.Int32:
                    if (!string.IsNullOrEmpty(propertyValue))
                    {
                        int v = (int)SkinUtils.StrToInt(propertyValue);
                        pi.SetValue(AComponent, v, null);
                        retValue = true;
                    }
                    break;
                case TypeCode.UInt32:
                    if (!string.IsNullOrEmpty(propertyValue))
                    {
                        uint v = (uint)SkinUtils.StrToUInt32(propertyValue);
                        pi.SetValue(AComponent, v, null);
                        retValue = true;
                    }
                    break;
                case TypeCode.Int64:
                    if (!string.IsNullOrEmpty(propertyValue))
                    {
                        long v = (long)SkinUtils.StrToInt64(propertyValue);
                        pi.SetValue(AComponent, v, null);
                        retValue = true;
                    }
                    break;
                case TypeCode.UInt64:
                    if (!string.IsNullOrEmpty(propertyValue))
                    {
                        ulong v = (ulong)SkinUtils.StrToUInt64(propertyValue);
                        pi.SetValue(AComponent, v, null);
                        retValue = true;
                    }
                    break;
                case TypeCode.Single:
                    if (!string.IsNullOrEmpty(propertyValue))
                    {
                        // float, double, decimal and DateTime text is parsed with the current
                        // thread culture, so the decimal separator and date format in the file
                        // must match that culture.
                        float v = float.Parse(propertyValue);
                        pi.SetValue(AComponent, v, null);
                        retValue = true;
                    }
                    break;
                case TypeCode.Double:
                    if (!string.IsNullOrEmpty(propertyValue))
                    {
                        double v = double.Parse(propertyValue);
                        pi.SetValue(AComponent, v, null);
                        retValue = true;
                    }
                    break;
                case TypeCode.Decimal:
                    if (!string.IsNullOrEmpty(propertyValue))
                    {
                        decimal v = decimal.Parse(propertyValue);
                        pi.SetValue(AComponent, v, null);
                        retValue = true;
                    }
                    break;
                case TypeCode.DateTime:
                    if (!string.IsNullOrEmpty(propertyValue))
                    {
                        DateTime v = DateTime.Parse(propertyValue);
                        pi.SetValue(AComponent, v, null);
                        retValue = true;
                    }
                    break;
                // String properties receive the text as is, including an empty value.
                case TypeCode.String:
                    pi.SetValue(AComponent, propertyValue, null);
                    retValue = true;
                    break;
                default:
                    break;
            }
            return retValue;
        }


        /// <summary>
        /// A field that is not a string is set with the value converted to its type; properties go
        /// through the type conversion above.
        /// </summary>
        private bool SetFieldOrPropValue(object AComponent, string AFieldOrPropName, string Value)
        {
            Type objType = AComponent.GetType();
            // A field whose name matches, ignoring case and visibility, is preferred over a
            // property with the same name.
            FieldInfo fi = objType.GetField(AFieldOrPropName, BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (fi != null)
            {
                // Example: an int field given "42" receives 42 through the type's converter; text
                // the converter cannot read throws.
                fi.SetValue(AComponent, fi.FieldType.IsAssignableFrom(typeof(string))
                    ? Value : TypeDescriptor.GetConverter(fi.FieldType).ConvertFromString(Value));
                return true;
            }
            else
            {
                PropertyInfo pi = objType.GetProperty(AFieldOrPropName, BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

                // When there is neither a field nor a property the result is false, which lets
                // LoadComponentTag try the tooltip route.
                return pi == null ? false : SetPropertyValue(AComponent, pi, Value);
            }
        }

        /// <summary>
        /// Returns the ToolTip held in a form field. For the bare name "ToolTip" it takes the first
        /// field of type exactly ToolTip that reflection returns. For a longer name it takes the
        /// field named by the text that follows the prefix and two more characters; for example,
        /// "ToolTip__toolTip1" selects the field toolTip1.
        /// </summary>
        private ToolTip FindToolTipComponent(ContainerControl AFormOrFrame, string childName)
        {
            Type formOwnType = AFormOrFrame.GetType();
            int my_preifix_length = StrToolTipPrefix.Length;
            // Only the length is checked here, because the single caller has already checked the
            // prefix.
            if (childName.Length == my_preifix_length)
            {
                FieldInfo[] fields = formOwnType.GetFields(
                    BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
                foreach (FieldInfo field in fields)
                {
                    if (field.FieldType == typeof(ToolTip))
                    {
                        return field.GetValue(AFormOrFrame) as ToolTip;
                    }
                }
            }
            else
            {
                string toolTipName = childName.Substring(my_preifix_length + 2);
                FieldInfo field = formOwnType.GetField(toolTipName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
                if (field != null)
                {
                    return field.GetValue(AFormOrFrame) as ToolTip;
                }
            }
            return null;
        }

        /// <summary>
        /// Sets ACtrl's tooltip text on the ToolTip chosen by the attribute name; it returns false
        /// when no such field exists or the field holds null.
        /// </summary>
        private bool SetToolTipTextByComponentName(ContainerControl AFormOrFrame, Control ACtrl, string name, string Value)
        {
            ToolTip tooltip = FindToolTipComponent(AFormOrFrame, name);
            if (tooltip != null)
            {
                tooltip.SetToolTip(ACtrl, Value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Translates a list-like component. Plain text without attributes replaces the list with
        /// its trimmed lines, skipping empty lines. Otherwise items are matched to child nodes
        /// by position, and every original item is re-added in order.
        /// </summary>
        private bool LoadTagChildCompLang(ContainerControl AFormOrFrame, object AComponent, XmlElement componentLanguageNode, bool withChild, bool withCustom)
        {
            bool ret = false;
            // The component must implement IList; for a collection that is only an ICollection the
            // cast throws.
            ICollection AColl = (ICollection)AComponent;
            IList AList = (IList)AColl;
            string str = componentLanguageNode.InnerText;
            // Example: a ListBox's Items tag with no attributes and the lines "One", "  Two", an
            // empty line and "Three" leaves the list holding One, Two and Three.
            if (!componentLanguageNode.HasAttributes && !string.IsNullOrEmpty(str))
            {
                AList.Clear();
                StringReader StrReader = new StringReader(str);
                while (true)
                {
                    string line = StrReader.ReadLine();
                    if (line == null) break;
                    line = line.Trim();
                    if (line.Length == 0) continue;
                    AList.Add(line);
                }
                return ret;
            }
            // The original items are copied before Clear so that each one can be translated and
            // added back in its old position.
            ArrayList aCopy = new ArrayList(AColl);

            int xmlCount = 0;
            AList.Clear();
            foreach (object item in aCopy)
            {
                // Positions count every child node, not only elements: a comment node takes a
                // position, and the item at that position keeps its text. Items past the last
                // child node are re-added unchanged.
                if (xmlCount < componentLanguageNode.ChildNodes.Count)
                {
                    XmlNode node = componentLanguageNode.ChildNodes[xmlCount];
                    if (node.NodeType == XmlNodeType.Element)
                    {
                        string listComponentName = node.Name;
                        if (!SendCustomComponentLanguage(AFormOrFrame, item, ref listComponentName))
                            ret = LoadComponentTag(AFormOrFrame, item, node as XmlElement, withChild, withCustom);
                    }
                }
                AList.Add(item);
                xmlCount++;
            }
            return ret;
        }

        /// <summary>
        /// Lets the owning ILocalizationContainer translate a component itself or point it at
        /// another tag name. It returns the handler's Handled flag and updates componentName from
        /// the event. When the owner is not a container, or a call is already in progress on this
        /// item, it returns false and leaves the name unchanged.
        /// </summary>
        public bool SendCustomComponentLanguage(ContainerControl AFormOrFrame, object component, ref string componentName)
        {
            // A nested call made from inside the handler returns false, so that nested translation
            // goes ahead without the custom hook.
            if (setLocaleBusyRef > 0)
                return false;

            bool result = false;
            Interlocked.Increment(ref setLocaleBusyRef);
            try
            {
                var localization = AFormOrFrame as ILocalizationContainer;

                if (localization != null)
                {
                    var e = new CustomComponentLanguageEventArgs(component, componentName);
                    localization.OnCustomComponentLanguage(e);
                    result = e.Handled;
                    // The handler may change ComponentName; callers compare the returned name with
                    // the original and look up a different tag when the two differ.
                    componentName = e.ComponentName;
                }
            }
            finally
            {
                Interlocked.Decrement(ref setLocaleBusyRef);
            }
            return result;
        }

        /// <summary>
        /// Applies one tag to one object. Attributes other than Name set fields or properties, with
        /// tooltips as the fallback; then, if withChild is set, each child element is matched to a
        /// member or to a named control and handled recursively. It returns false for a null form
        /// or tag; otherwise it returns the value left by the latest step that assigned the result.
        /// </summary>
        public bool LoadComponentTag(ContainerControl AFormOrFrame, object component, XmlElement compTag, bool withChild, bool withCustom)
        {
            if (AFormOrFrame == null) return false;
            if (compTag == null) return false;
            bool ret = false;
            string NodeName;

            //эта часть отвечает за перевод 
            //атрибутов (зарегистрированных языковым модулем) компонентов
            foreach (XmlAttribute attr in compTag.Attributes)
            {
                // Example: <Button Name="btnOk" Text="OK" ToolTip="Press OK"/> sets btnOk.Text to
                // "OK". When the button type has no ToolTip field or property, "Press OK" goes to
                // the form's first ToolTip field as btnOk's tooltip.
                string propertyName = attr.Name;
                string propertyValue = attr.Value;
                if (!SkinUtils.SameText(propertyName, "Name"))
                {
                    // Field and property conversion comes first; the tooltip route is considered
                    // only when neither accepts the attribute.
                    if (!(ret = SetFieldOrPropValue(component, propertyName, propertyValue)))
                    {
                        // The prefix test ignores case and requires the target to be a Control,
                        // since ToolTip.SetToolTip takes one.
                        if (component is Control && propertyName.Length >= StrToolTipPrefix.Length &&
                            string.Compare(attr.Name.Substring(0, StrToolTipPrefix.Length), StrToolTipPrefix, true) == 0)
                        {
                            ret = SetToolTipTextByComponentName(AFormOrFrame, component as Control, propertyName, propertyValue);
                        }
                    }
                }
            }
            if (withChild)
            {
                foreach (XmlNode node in compTag.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Element)
                    {
                        var componentLanguageNode = node as XmlElement;
                        object childComponent = null;
                        // A child tag's name is resolved first to a field or property of the
                        // current object, then to any control of that name under the form; a tag
                        // that matches neither is skipped.
                        NodeName = GetTagComponentName(componentLanguageNode);
                        childComponent = GetChildComponentObj(component, NodeName);
                        if (childComponent == null)
                        {
                            childComponent = GetChildControl(AFormOrFrame, NodeName);
                        }
                        if (childComponent != null)
                        {
                            // Collections such as a ListBox's Items are translated item by item
                            // rather than as one object.
                            if (childComponent is ICollection)
                            {
                                ret = LoadTagChildCompLang(AFormOrFrame, childComponent, componentLanguageNode, withChild, withCustom);
                            }
                            else
                            {
                                string currentNodeName = NodeName;

                                // If the handler claims the child, the child is left alone.
                                // Otherwise a renamed child is looked up as a child tag of the
                                // current tag under the new name, and it is skipped when no such
                                // tag exists.
                                if (!SendCustomComponentLanguage(AFormOrFrame, childComponent, ref currentNodeName))
                                {
                                    if (string.Compare(currentNodeName, NodeName, true) != 0)
                                        componentLanguageNode = SkinUtils.FindChildNode(compTag, currentNodeName) as XmlElement;

                                    if (componentLanguageNode != null)
                                        ret = LoadComponentTag(AFormOrFrame, childComponent, componentLanguageNode, withChild, withCustom);
                                }
                            }
                        }

                    }
                }
            }

            return ret;
        }


        public int LangID { get { return m_langId; } }
        /// <summary>
        /// Null after a preload or a failed load.
        /// </summary>
        public XmlDocument XMLDoc { get { return XmlDoc; } }
        public string FileName { get { return m_strFileName; } }
        public string Id { get { return m_Id; } }
        public string Name { get { return m_Name; } }
        /// <summary>
        /// Falls back to Name when no locale name was given in the file or derived from LangID.
        /// </summary>
        public string LocaleName { get { return string.IsNullOrEmpty(m_LocaleName) ? m_Name : m_LocaleName; } }
        /// <summary>
        /// Reads or writes an attribute of the in-memory root element. A missing attribute reads as
        /// an empty string, writes are not saved to the file, and the document must be loaded
        /// rather than preloaded.
        /// </summary>
        public string this[string valueName]
        {
            get
            {
                XmlElement element = XmlDoc.DocumentElement;
                return element.GetAttribute(valueName);
            }
            set
            {
                XmlElement element = XmlDoc.DocumentElement;
                element.SetAttribute(valueName, value);
            }
        }

        public int CodePage { get { return m_CodePage; } }
        /// <summary>
        /// Returns a copy, because FormDefaultFont is a struct; changing the copy's members does
        /// not affect this item.
        /// </summary>
        public FormDefaultFont DefaultFont { get { return m_DefaultFont; } }
        public string HelpFile { get { return m_HelpFile; } }
        public string LanguagePath { get { return file_path; } }

        /// <summary>
        /// Passes the message to Win32NativeMethods.SendMessage for the control's window and stores
        /// the returned value in m.Result; reading Handle creates the window if it does not exist
        /// yet.
        /// </summary>
        private void YuuMessageHandle(Control ctrl, ref Message m)
        {
            m.Result = Win32NativeMethods.SendMessage(new HandleRef(ctrl, ctrl.Handle), m.Msg, m.WParam, m.LParam);
        }

        /// <summary>
        /// Sends the same message to the control and then to each descendant, depth-first; m.Result
        /// ends up holding the reply of the last control visited.
        /// </summary>
        private void IterationMessage(Control ctrl, ref Message m)
        {
            YuuMessageHandle(ctrl, ref m);
            foreach (Control child in ctrl.Controls)
            {
                IterationMessage(child, ref m);
            }
        }

        /// <summary>
        /// Broadcasts the language message with the current LangID to the control and all its
        /// descendants. A call made while a broadcast is running, for example from a control's
        /// message handler, returns without sending.
        /// </summary>
        private void setControlLanguage(Control ctrl)
        {
            if (langBusyRef > 0)
                return;

            Interlocked.Increment(ref langBusyRef);
            try
            {
                // The zero window handle in the message is not used, because each send targets a
                // control's own handle.
                Message m = Message.Create(IntPtr.Zero, WM_SETLANGUAGE, (IntPtr)m_langId, IntPtr.Zero);
                IterationMessage(ctrl, ref m);
            }
            finally
            {
                Interlocked.Decrement(ref langBusyRef);
            }
        }

        /// <summary>
        /// Translates a whole form or frame: find its node, apply the default font, let the
        /// container claim or rename it, load the tag with children, then broadcast the language
        /// message. The container's OnLanguageChanged is raised even when no node was found. It
        /// returns true when a node was found and the handler did not claim the form.
        /// </summary>
        public bool LoadFormLangRes(ContainerControl AFormOrFrame)
        {
            bool result = false;
            XmlElement formLanguageNode = FindFormNode(AFormOrFrame);
            if (formLanguageNode != null)
            {
                // The font is applied as soon as a node exists, even when a handler then claims
                // the form.
                m_DefaultFont.SetFormFont(AFormOrFrame);
                string formComponentName = formLanguageNode.Name;
                string currentComponentName = formComponentName;
                if (!SendCustomComponentLanguage(AFormOrFrame, AFormOrFrame, ref currentComponentName))
                {
                    if (string.Compare(currentComponentName, formComponentName, true) != 0)
                        formLanguageNode = FindComponentNode(AFormOrFrame, currentComponentName);

                    if (formLanguageNode != null)
                    {
                        LoadComponentTag(AFormOrFrame, AFormOrFrame, formLanguageNode, true, true);
                        setControlLanguage(AFormOrFrame);
                    }
                    result = true;
                }
            }
            var localization = AFormOrFrame as ILocalizationContainer;
            if (localization != null)
            {
                localization.OnLanguageChanged(EventArgs.Empty);
            }
            return result;
        }

        /// <summary>
        /// Translates each open form and continues past failures. It returns false if any form had
        /// no matching node or was claimed by a handler, and true when no form is open.
        /// </summary>
        public bool LoadFormsLangRes()
        {
            bool result = true;
            foreach (Form form in Application.OpenForms)
            {
                if (!LoadFormLangRes(form))
                    result = false;
            }
            return result;
        }

        #region Component changed Language
        /// <summary>
        /// Walks up from the control, the control itself included, and returns the first one that
        /// is both a ContainerControl and an ILocalizationContainer, or null.
        /// </summary>
        private ContainerControl findFormOwner(Control control)
        {
            Control active_form = control;
            while (active_form != null)
            {
                if (active_form is ILocalizationContainer && active_form is ContainerControl)
                    break;
                active_form = active_form.Parent;
            }
            return active_form as ContainerControl;
        }

        /// <summary>
        /// Translates one control through its nearest localizing container. The tag is found by
        /// owner and control names, the container may claim or rename it, and the tag is loaded
        /// with children. It returns false when there is no container, no tag, or the container
        /// claims the control.
        /// </summary>
        public bool LoadComponentLangRes(Control component)
        {
            if (component != null)
            {
                var AFormOrFrame = findFormOwner(component);
                if (AFormOrFrame != null)
                {
                    string componentName;
                    XmlElement formLanguageNode = FindComponentNode(AFormOrFrame, component);
                    if (formLanguageNode != null)
                    {
                        string formComponentName = formLanguageNode.Name;
                        componentName = formComponentName;
                        if (!SendCustomComponentLanguage(AFormOrFrame, component, ref componentName))
                        {
                            if (string.Compare(componentName, formComponentName, true) != 0)
                                formLanguageNode = FindComponentNode(AFormOrFrame, component, componentName);

                            if (formLanguageNode != null)
                                return LoadComponentTag(AFormOrFrame, component, formLanguageNode, true, true);
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the overload above, the caller supplies the tag name and the container is not
        /// asked first; the recursive load passes withCustom as false.
        /// </summary>
        public bool LoadComponentLangRes(Control component, string componentName)
        {
            if (component != null)
            {
                var AFormOrFrame = findFormOwner(component);
                if (AFormOrFrame != null)
                {
                    XmlElement compLanguageNode = FindComponentNode(AFormOrFrame.GetType().Name, AFormOrFrame.Name, component.GetType().Name, componentName);
                    if (compLanguageNode != null)
                    {
                        return LoadComponentTag(AFormOrFrame, component, compLanguageNode, true, false);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Serves components that need not be controls, such as ones held only in a form field; the
        /// tag name comes from the control name or from the field's name.
        /// </summary>
        public bool LoadFormComponentLangRes(ContainerControl AFormOrFrame, Component component)
        {
            XmlElement compLanguageNode = FindComponentNode(AFormOrFrame, component);
            if (compLanguageNode != null)
            {
                string formComponentName = compLanguageNode.Name;
                if (!SendCustomComponentLanguage(AFormOrFrame, component, ref formComponentName))
                {
                    // Here the rename is compared case-sensitively, and an empty name from the
                    // handler keeps the original tag.
                    if (formComponentName != compLanguageNode.Name && !string.IsNullOrEmpty(formComponentName))
                    {
                        compLanguageNode = FindComponentNode(AFormOrFrame, component, formComponentName);
                    }

                    if (compLanguageNode != null)
                    {
                        return LoadComponentTag(AFormOrFrame, component, compLanguageNode, true, true);
                    }
                }
            }
            return false;
        }
        #endregion
        /// <summary>
        /// Returns the inner text of the element named textID under Strings, or defaultText when no
        /// document is loaded or the id has no element. Example: GetText("Save", "Save") on a file
        /// containing &lt;Strings&gt;&lt;Save&gt;Sichern&lt;/Save&gt;&lt;/Strings&gt; returns
        /// "Sichern".
        /// </summary>
        public string GetText(string textID, string defaultText)
        {
            if (XmlDoc != null)
            {
                // textID becomes an XPath step, so it must be a valid XML element name; other text
                // makes SelectSingleNode throw an XPathException.
                XmlElement textIDNode = GetFormNode(string.Format("/ml:{0}/ml:{1}/ml:{2}", StrLanguageRootNodeName, StrLanguageStringsNodeName, textID));
                if (textIDNode != null)
                {
                    return textIDNode.InnerText;
                }
            }
            return defaultText;
        }
        /// <summary>
        /// Returns a direct child of the root element with the given name; the result is null for
        /// an empty name, an unloaded document or no match.
        /// </summary>
        public XmlElement GetCustomNode(string nodeName)
        {
            if (!string.IsNullOrEmpty(nodeName))
            {
                return GetFormNode(string.Format("/ml:{0}/ml:{1}", StrLanguageRootNodeName, nodeName));
            }
            return null;
        }
    }
}
