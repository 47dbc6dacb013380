/*
 * Loads a language resource XML document from a stream, from a named entry in a zip package, or
 * from a plain file, and applies its translations to forms and their components. Load reads the
 * root attributes and, unless preloading, one Default section that sets the default form font,
 * help file, font mapping and link colours. LoadFormLangRes and LoadFormComponentLangRes find the
 * matching element by XPath through QueryTag and hand it to LoadComponentTag. LoadComponentTag
 * sets members by reflection from attributes, routes unmatched ToolTip attributes to the
 * container, and recurses into child elements and collections. The container's custom-language
 * event can take over or rename any component on the way. The loaded document, a one-entry query
 * cache, the tag-style flag and a re-entry counter are shared across these calls, and the query
 * methods need a document that was fully loaded first.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Diagnostics;
using System.Xml.Xsl;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;

using DORLAVIO.Zip;
using DORLAVIO.Forms;
using static DORLAVIO.Forms.LangUtils;

namespace DORLAVIO.Localization
{
public class LanguageItem
{
    /// <summary>
    /// These names are the fixed element steps of every XPath built below, each written with the
    /// "ml" prefix that QueryTag binds to the root element's namespace URI.
    /// </summary>
    public const string StrLanguageRootNodeName = "LanguageResource";
    public const string StrLanguageFormsNodeName = "Forms";
    public const string StrLanguageStringsNodeName = "Strings";
    /// <summary>
    /// An attribute whose name starts with this prefix, compared case-insensitively, and that
    /// matches no member of the component, is sent to the container's SetToolTip instead.
    /// </summary>
    public const string StrToolTipPrefix = "ToolTip";
    /// <summary>
    /// Null until a full Load succeeds, and set back to null after a preload or when the root is
    /// not LanguageResource; GetText checks for null, while QueryTag dereferences it on a cache
    /// miss.
    /// </summary>
    private XmlDocument xmlDoc;
    private string id;
    private string name;
    private string localeName;
    private string fileName;
    /// <summary>
    /// Together with lastQueryTag this is a one-entry cache for QueryTag; only successful lookups
    /// are stored, so a path that misses is evaluated again on every call.
    /// </summary>
    private string lastQueryPath;
    private string pkgFileName;
    private string pkgPassword;
    private bool fromZipFile;
    private XmlElement lastQueryTag;
    private int langID;
    private int codePage;
    private FormDefaultFont defaultFont;
    private HyperLinkDefaults linkDefaults;
    private string helpFile;
    private string languagePath;
    private bool newTagStyle;
    /// <summary>
    /// Counts SendCustomComponentLanguage calls in progress on this instance; while it is above
    /// zero, further calls skip the event.
    /// </summary>
    private int sendCustomLangLevel;

    /// <summary>
    /// Keyed by FontMapItem.From with the default string comparer, so GetMappingFont matches font
    /// names case-sensitively; a second Item with the same From makes Add throw out of
    /// LoadFontMapping.
    /// </summary>
    private Dictionary<string,FontMapItem> fontMapping;
    /// <summary>
    /// Only the source is recorded here; nothing is read until Load. When fromZipFile is true,
    /// fileName is the entry name searched for inside the package, and dir is the base for the Help
    /// file attribute.
    /// </summary>
    public LanguageItem(string dir, string fileName, string pkgFileName,string pkgPassword,bool fromZipFile)
    {
        this.fileName = fileName;
        this.pkgFileName = pkgFileName;
        this.pkgPassword = pkgPassword;
        this.fromZipFile = fromZipFile;
        this.languagePath = dir;
        fontMapping = new Dictionary<string, FontMapItem>();
    }

    /// <summary>
    /// A path that matches the last successful one by SameText returns the cached element without
    /// touching the document. Otherwise a namespace manager mapping "ml" to the root's namespace is
    /// built, APath is evaluated against the root, and the result is kept only if it is an element.
    /// </summary>
    XmlElement QueryTag(string APath)
    {
        if (SameText(APath,lastQueryPath))
            return lastQueryTag;
        XmlNamespaceManager nm = new XmlNamespaceManager(xmlDoc.NameTable);
        nm.AddNamespace("ml",xmlDoc.DocumentElement.NamespaceURI);
        XmlNode node = xmlDoc.DocumentElement.SelectSingleNode(APath,nm);
        if (node != null && node.NodeType== XmlNodeType.Element)
        {
            lastQueryPath = APath;
            lastQueryTag = node as XmlElement;
            return lastQueryTag;
        }
        return null;
    }

    public XmlElement QueryFormTag(ILocalizationContainer AFormOrFrame)
    {
        return QueryFormTag(AFormOrFrame.GetType().Name,AFormOrFrame.Name);
    }

    /// <summary>
    /// Same lookup with a caller-supplied form name; LoadFormLangRes uses it after the
    /// custom-language event renames the form.
    /// </summary>
    public XmlElement QueryFormTag(ILocalizationContainer AFormOrFrame ,String formName)
    {
        return QueryFormTag(AFormOrFrame.GetType().Name,formName);
    }

    private XmlElement QueryFormTag(String className,String formName)
    {
        if (String.IsNullOrEmpty(formName))
            return null;
        // The @Name form is tried first, so forms of one class get their own elements. The
        // class-named node is the fallback when no element carries the form's name.
        XmlElement tag = QueryTag(String.Format("/ml:{0}/ml:{1}/ml:{2}[@Name='{3}']",StrLanguageRootNodeName,StrLanguageFormsNodeName,
            className,formName));
        // Only a hit on the @Name form switches newTagStyle on; once on, it stays on for this
        // instance.
        if (!newTagStyle)
            newTagStyle = tag != null;
        if (tag == null)
        {
            return QueryTag(String.Format("/ml:{0}/ml:{1}/ml:{2}",StrLanguageRootNodeName,StrLanguageFormsNodeName,className));
        }
        else
        {
            return tag;
        }
    }

    /// <summary>
    /// 直接给窗体和控件进行查询
    /// </summary>
    /// <param name="AFormOrFrame"></param>
    /// <param name="component"></param>
    /// <returns></returns>
    public XmlElement QueryFormComponentTag(ILocalizationContainer AFormOrFrame, Component component ,string compoentName)
    {
        string compClassName = AFormOrFrame.GetType().Name;
        string compName = component.GetType().Name;
        return QueryFormComponentTag(compClassName,AFormOrFrame.Name,compName,compoentName);
    }
    /// <summary>
    /// 直接给窗体和控件进行查询
    /// </summary>
    /// <param name="AFormOrFrame"></param>
    /// <param name="component"></param>
    /// <returns></returns>
    public XmlElement QueryFormComponentTag(ILocalizationContainer AFormOrFrame, Component component)
    {
        string name = String.Empty;
        PropertyDescriptorCollection props = TypeDescriptor.GetProperties(component);
        PropertyDescriptor pd = props["Name"];
        if (pd != null)
            name = pd.GetValue(component) as string;
        string compClassName = AFormOrFrame.GetType().Name;
        string compName = component.GetType().Name;
        if (!String.IsNullOrEmpty(name))
        {
            return QueryFormComponentTag(compClassName,AFormOrFrame.Name,compName,name);
        }
        
        string memberName = GetMemberNameByRef(AFormOrFrame,component);
        if (!String.IsNullOrEmpty(memberName))
        {
            return QueryFormComponentTag(compClassName,AFormOrFrame.Name,compName,memberName);
        }
        return null;
    }

    public XmlElement QueryFormComponentTag(string formClassName, string formName, string compClassName, string compName)
    {
        XmlElement tag = null;
        if (!String.IsNullOrEmpty(formName) && !String.IsNullOrEmpty(compName))
            tag = QueryTag(String.Format("/ml:{0}/ml:Forms/ml:{1}/ml:{2}",StrLanguageRootNodeName,formName,compName));
        if (tag==null)
        {
            if (String.IsNullOrEmpty(formClassName))
                formClassName = "*";
            if (String.IsNullOrEmpty(compClassName))
                compClassName = "*";
            tag = QueryTag(String.Format("/ml:{0}/ml:Forms/ml:{1}[@Name=\"{2}\"]/ml:{3}[@Name=\"{4}\"]",
                StrLanguageRootNodeName,formClassName,formName,compClassName,compName));
            // Only this @Name-based lookup can switch newTagStyle on.
            if (!newTagStyle)
                newTagStyle = tag != null;
        }
        return tag;
    }

    /// <summary>
    /// 解析FormDefault节点里的Font节点
    /// </summary>
    /// <param name="Node"></param>
    /// <returns></returns>
    private bool ParseDefaultFont(XmlElement Node)
    {
        defaultFont = new FormDefaultFont(Node);
    	return !String.IsNullOrEmpty(defaultFont.Name);
    }

    /// <summary>
    /// 解析FormDefault节点下的全部内容
    /// </summary>
    /// <param name="Node"></param>
    private bool ParseDefault(XmlElement Node)
    {
        if (Node == null)
            return false;
        helpFile = null;

        bool res = false;
        foreach (XmlElement subNode in Node.ChildNodes)
        {
            if (subNode.NodeType == XmlNodeType.Element)
            {
                XmlElement tag = subNode;
                if (SameText(tag.Name,"Font"))
                {
                    res = ParseDefaultFont(subNode);
                }
                else
                if (SameText(tag.Name,"Help"))
                {
                    res = true;
                    string helpName = GetXmlNodeAttribute(tag,"file");
                    if (!String.IsNullOrEmpty(helpName))
                    {
                        // The file attribute is relative to the language directory; Path.Combine
                        // returns helpName unchanged when it is already rooted.
                        helpFile = Path.Combine(languagePath,helpName);
                    }
                }
                else
                if (SameText(tag.Name,"FontMapping"))
                {
                    LoadFontMapping(tag);
                }
                else
                if (SameText(tag.Name,"Link"))
                {
                    LoadLinkDefault(tag);
                }
            }
        }
        return res;
    }

    private void LoadLinkDefault(XmlElement node)
    {
        linkDefaults = new HyperLinkDefaults(node);
    }

    /// <summary>
    /// Earlier mappings are cleared, so each FontMapping element replaces the whole table; child
    /// nodes that are not elements named Item are skipped.
    /// </summary>
    private void LoadFontMapping(XmlElement node)
    {
        fontMapping.Clear();
        foreach (XmlNode subNode in node.ChildNodes)
        {
            XmlElement xmlElement = subNode as XmlElement;
            if (xmlElement == null || !SameText(xmlElement.Name, "Item"))
                continue;
            FontMapItem item = new FontMapItem(xmlElement);
            fontMapping.Add(item.From,item);
        }
    }

    /// <summary>
    /// A font whose Name equals no item's From is returned as is; with a match, MapFont may still
    /// hand back the same font.
    /// </summary>
    public Font GetMappingFont(Font font)
    {
        FontMapItem item;
        if (fontMapping.TryGetValue(font.Name,out item))
        {
            return item.MapFont(font);
        }
        return font;
    }

    /// <summary>
    /// new CultureInfo(int) throws for an unknown or unsupported identifier; that is swallowed and
    /// an empty string returned. Example: 1033 gives "en-US".
    /// </summary>
    private string GetLanguageNameFromLcid(int id)
    {
        CultureInfo ci = null;
        try
        {
            ci = new CultureInfo(id);
        }
        catch (Exception)
        {
        }
        if (ci != null)
            return ci.Name;
        return string.Empty;
    }

    /// <summary>
    /// With no stream, Load reads the package entry or the plain file named at construction.
    /// </summary>
    public bool Load(bool preload)
    {
        return Load(null,preload);
    }

    /// <summary>
    /// A document that is already loaded short-circuits to true, so a second Load never re-reads
    /// the source. The stream takes priority over the package, and the package over the plain file.
    /// If none of them gives a language root, the document is dropped and a later Load tries again.
    /// </summary>
    public bool Load(Stream stream,bool preload)
    {
        // res starts true when a document is already held, which skips all reading below.
        bool res = xmlDoc != null;
        if (!res)
        {
            xmlDoc = null;
            try
            {
                xmlDoc = new XmlDocument();
                // A null resolver stops the parser from fetching external DTDs or entities
                // referenced by the document.
                xmlDoc.XmlResolver = null;
                if (stream != null)
                    xmlDoc.Load(stream);
                else
                if (fromZipFile)
                    LoadFromPackageFile(xmlDoc);
                else
                if (!String.IsNullOrEmpty(fileName))
                    xmlDoc.Load(fileName);
            }
            catch (Exception e)
            {
                // The document is cleared before rethrowing, so the next Load starts over; the
                // trace shows fileName even when the data came from a stream.
                xmlDoc = null;
                Trace.WriteLine(String.Format("Load Language File {0} Error: ",Path.GetFileName(fileName)),e.ToString());
                throw;
            }
            if (xmlDoc != null)
            {
                XmlElement root = xmlDoc.DocumentElement;
                if (root != null && SameText(root.Name,StrLanguageRootNodeName))
                {
                    id = GetXmlNodeAttribute(root,"Id");
                    name = GetXmlNodeAttribute(root,"Name");
                    localeName = GetXmlNodeAttribute(root,"LocaleName");
                    // A missing or non-numeric LangID or CodePage becomes 0. A non-zero LangID
                    // only fills localeName when the LocaleName attribute was empty.
                    langID = StrToIntDef(GetXmlNodeAttribute(root,"LangID"),0);
                    codePage = StrToIntDef(GetXmlNodeAttribute(root,"CodePage"),0);
                    if (langID != 0)
                    {
                        string n = GetLanguageNameFromLcid(langID);
                        if (!String.IsNullOrEmpty(n) && String.IsNullOrEmpty(localeName))
                            localeName = n;
                    }

                    // A preload reads just the root attributes, skips the Default section and
                    // drops the document below, so GetText returns defaults and a later
                    // Load(false) parses the source again.
                    if (!preload)
                    {
                        // On Windows the wanted name is plain "Default", so the first branch
                        // matches every Default element and the last one wins. Elsewhere it is
                        // "Default" followed by OSUtils.OSType's text: the last OS-specific
                        // element wins wherever it sits, and a plain Default is taken only while
                        // none has been found.
                        string defaultNodeName = "Default";
                        if (!OSUtils.IsWindows)
                            defaultNodeName += OSUtils.OSType.ToString();
                        XmlElement defaultNode = null;
                        foreach (XmlNode global in root.ChildNodes)
                        {
                            if (global.NodeType == XmlNodeType.Element)
                            {
                                XmlElement subRoot = (XmlElement)global;
                                if (SameText(subRoot.Name, defaultNodeName))
                                    defaultNode = subRoot;
                                else
                                if (defaultNode == null && SameText(subRoot.Name,"Default"))
                                    defaultNode = subRoot;
                            }
                        }
                        if (defaultNode != null)
                            ParseDefault(defaultNode);
                    }

                    res = true;
                    if (preload)
                        xmlDoc = null;
                }
                else
                    xmlDoc = null;
            }
        }
        return res;
    }

    /// <summary>
    /// Entries are scanned in order after the password is set; the first file entry whose name
    /// equals FileName exactly is parsed straight from the zip stream, and the using block disposes
    /// the stream either way. False means no package path, no package file, or no matching entry.
    /// </summary>
    internal bool LoadFromPackageFile(XmlDocument xmlDoc)
    {
        if (!String.IsNullOrEmpty(pkgFileName) && File.Exists(pkgFileName))
        {
            using (ZipInputStream zipFile = new ZipInputStream(File.OpenRead(pkgFileName)))
            {
                if (!String.IsNullOrEmpty(pkgPassword))
                    zipFile.Password = pkgPassword;
                ZipEntry theEntry;
                while ((theEntry = zipFile.GetNextEntry())!= null)
                {
                    if (theEntry.IsFile && theEntry.Name == FileName)
                    {
                        xmlDoc.Load(zipFile);
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// In the new style the lowercase "name" attribute is read; XML attribute names are
    /// case-sensitive, so a "Name" attribute does not count. Without it, and always in the old
    /// style, the element name is used.
    /// </summary>
    public string GetTagComponentName(XmlElement ATag)
    {
        string res;
        if (newTagStyle)
        {
            res = GetXmlNodeAttribute(ATag,"name");
            if (String.IsNullOrEmpty(res))
                res = ATag.Name;
        }
        else
        {
            res = ATag.Name;
        }
        return res;
    }

    /// <summary>
    /// Type.GetFields() returns public fields only; a field is taken when its declared type equals
    /// the member's runtime type exactly and it holds the same reference, so a field declared as a
    /// base type is passed over. The first such field's name is returned, or an empty string.
    /// </summary>
    private string GetMemberNameByRef(Object owner, Object member)
    {
        Type ownerType = owner.GetType();
        Type memberType = member.GetType();
        FieldInfo[] fieldInfos = ownerType.GetFields();
        foreach (FieldInfo fi in fieldInfos)
        {
            if (fi.FieldType == memberType)
            {
                if (fi.GetValue(owner) == member)
                    return fi.Name;
            }
        }
        return String.Empty;
    }

    /// <summary>
    /// The lookup ignores case and visibility and covers static and instance members, but only the
    /// first member returned is examined; if that is a method or event, or nothing matches, the
    /// result is null.
    /// </summary>
    private Object GetObjectProp(Object instance, string propName)
    {
        Object val = null;
        Type t = instance.GetType();
        MemberInfo[] members = t.GetMember(propName,
            BindingFlags.Public | BindingFlags.NonPublic |
            BindingFlags.Static | BindingFlags.Instance |
            BindingFlags.GetField | BindingFlags.GetProperty |
            BindingFlags.IgnoreCase);
        if (members!= null && members.Length > 0)
        {
            MemberInfo member = (MemberInfo)members.GetValue(0);
            if (member.MemberType == MemberTypes.Field)
            {
                val = ((FieldInfo)member).GetValue(instance);
            }
            else
            if (member.MemberType == MemberTypes.Property)
            {
                val = ((PropertyInfo)member).GetValue(instance,null);
            }
        }	    
        return val;
    }

    /// <summary>
    /// The property's TypeCode picks the parser. For every type but String, an empty value leaves
    /// the property untouched and returns false. Parse and conversion errors are not caught here;
    /// SetObjectProp traces them and returns false.
    /// </summary>
    private bool SetPropertyValue(object instance, PropertyInfo propInfo , string propValue)
    {
        bool res = false;
        switch (Type.GetTypeCode(propInfo.PropertyType))
        {
            case TypeCode.String:
                propInfo.SetValue(instance,propValue,null);
                res =  true;
                break;
            case TypeCode.Byte:
            case TypeCode.SByte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
                // These smaller integer types are parsed with StrToInt and then converted to the
                // exact type, so "300" for a Byte property throws OverflowException out to the
                // caller.
                if (!String.IsNullOrEmpty(propValue))
                {
                    int intVal = StrToInt(propValue);
                    propInfo.SetValue(instance,Convert.ChangeType(intVal,Type.GetTypeCode(propInfo.PropertyType)),null);
                    res =  true;
                }
                break;
            case TypeCode.UInt32:
                if (!String.IsNullOrEmpty(propValue))
                {
                    UInt32 uintVal = StrToUInt32(propValue);
                    propInfo.SetValue(instance,uintVal,null);
                    res =  true;
                }
                break;
            case TypeCode.UInt64:
                if (!String.IsNullOrEmpty(propValue))
                {
                    UInt64 uintVal = StrToUInt64(propValue);
                    propInfo.SetValue(instance,uintVal,null);
                    res =  true;
                }
                break;
            case TypeCode.Int64:
                if (!String.IsNullOrEmpty(propValue))
                {
                    Int64 intVal = StrToInt64(propValue);
                    propInfo.SetValue(instance,intVal,null);
                    res =  true;
                }
                break;
            case TypeCode.Boolean:
                if (!String.IsNullOrEmpty(propValue))
                {
                    // Boolean.Parse accepts only "True" or "False" in any case, so "1" throws
                    // FormatException. The Char case below needs exactly one character, and the
                    // Single, Double, DateTime and Decimal cases parse with the current culture.
                    bool boolVal = Boolean.Parse(propValue);
                    propInfo.SetValue(instance,boolVal,null);
                    res =  true;
                }
                break;
            case TypeCode.Char:
                if (!String.IsNullOrEmpty(propValue))
                {
                    char charVal = Char.Parse(propValue);
                    propInfo.SetValue(instance,charVal,null);
                    res =  true;
                }
                break;
            case TypeCode.Single:
                if (!String.IsNullOrEmpty(propValue))
                {
                    float f = Single.Parse(propValue);
                    propInfo.SetValue(instance,f,null);
                    res =  true;
                }
                break;
            case TypeCode.Double:
                if (!String.IsNullOrEmpty(propValue))
                {
                    double d = Double.Parse(propValue);
                    propInfo.SetValue(instance,d,null);
                    res =  true;
                }
                break;
            case TypeCode.DateTime:
                if (!String.IsNullOrEmpty(propValue))
                {
                    DateTime d = DateTime.Parse(propValue);
                    propInfo.SetValue(instance,d,null);
                    res =  true;
                }
                break;
            case TypeCode.Decimal:
                if (!String.IsNullOrEmpty(propValue))
                {
                    decimal d = Decimal.Parse(propValue);
                    propInfo.SetValue(instance,d,null);
                    res =  true;
                }
                break;
            // A Color property is set through StrToColorDef with Color.Empty as fallback; any
            // other object-typed property gets the raw string, and SetValue throws
            // ArgumentException when its type cannot hold a string. TypeCodes not listed fall
            // through with false.
            case TypeCode.Object:
                if (propInfo.PropertyType == typeof(Color))
                    propInfo.SetValue(instance,StrToColorDef(propValue,Color.Empty),null);
                else
                {
                    propInfo.SetValue(instance,propValue,null);
                    res =  true;
                }
                break;
        }
        return res;
    }

    /// <summary>
    /// Names are matched case-sensitively, and properties are checked before fields. A matching
    /// field that is not a string gets the string converted to its type. Any exception is traced
    /// and reported as false.
    /// </summary>
    private bool SetObjectProp(Object instance, string propName, string propValue)
    {
        Type t = instance.GetType();
        try
        {
            PropertyInfo[] propList = t.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (propList != null)	
            {
                foreach (PropertyInfo item in propList)
                {
                    // The first property with the exact name decides the outcome: its
                    // SetPropertyValue result is returned even when false, and fields are then not
                    // searched.
                    if (String.Equals(item.Name,propName))
                    {
                        return SetPropertyValue(instance,item,propValue);
                    }
                }
            }
            FieldInfo[] fieldList = t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (fieldList != null && fieldList.Length > 0)
            {
                foreach (FieldInfo item in fieldList)
                {
                    if (String.Equals(item.Name,propName))
                    {
                        // A field that accepts a string gets the text as is; otherwise the type's
                        // TypeConverter parses it, e.g. "12" into an int field gives 12, and a
                        // converter that cannot convert throws into the catch below.
                        item.SetValue(instance,item.FieldType.IsAssignableFrom(typeof(string))
                            ? propValue : TypeDescriptor.GetConverter(item.FieldType).ConvertFromString(propValue));
                        return true;
                    }
                }
            }
        }
        catch (Exception e)
        {
            Trace.WriteLine(String.Format("Set object {0} property {1} error:",t.FullName,propName), e.Message);
        }
    	return false;
    }

    /// <summary>
    /// The full attribute name, prefix included, is passed on; the container decides whether it
    /// names a tooltip and reports the result.
    /// </summary>
    private bool SetObjectHint(ILocalizationContainer AFormOrFrame,Component instance, string propName, string propValue)
    {
    	return AFormOrFrame.SetToolTip(propName,instance,propValue);
    }

    /// <summary>
    /// An element with no attributes and non-empty text is read as a plain list, one trimmed item
    /// per line, skipping empty lines. Otherwise each existing item is paired by index with
    /// compTag.ChildNodes, and non-element nodes still take up an index. Every original item is
    /// re-added, in order.
    /// </summary>
    private bool LoadCollectionTag(ILocalizationContainer AFormOrFrame ,ICollection collection,XmlElement compTag, bool withChild, bool withCustom)
    {
        bool res = false;
        // The collection must also implement IList; otherwise this cast throws and the exception
        // leaves LoadComponentTag uncaught.
        IList list = (IList)collection;
        string propValue = compTag.InnerText;
        if (!compTag.HasAttributes && !String.IsNullOrEmpty(propValue))
        {
	        list.Clear();
	        // Example: inner text "One", "  Two", "", "Three" on separate lines yields the items
	        // One, Two and Three.
	        StringReader reader = new StringReader(propValue);
	        while (true)
	        {
	            string value = reader.ReadLine();
	            if (value == null)
	                break;
	            value = value.Trim();
	            if (value.Length == 0)
	                continue;
	            list.Add(value);
	        }
        }
        else
        {
	        // The items are copied before Clear, since Clear would leave nothing to pair and
	        // re-add.
	        ArrayList arrUsedCtls = new ArrayList(collection);
	        int index = 0;
	        list.Clear();
	        foreach (object item in arrUsedCtls)
	        {
	            if(index < compTag.ChildNodes.Count)
	            {
	                XmlNode node = compTag.ChildNodes[index];
	                if (node.NodeType == XmlNodeType.Element)
	                {
	                    string ctlTagName = node.Name;
	                    // The custom-language event sees each item under its element's name; a
	                    // handled item is re-added without loading, and res keeps only the last
	                    // loaded item's result.
	                    if (!SendCustomComponentLanguage(AFormOrFrame, item, ref ctlTagName))
	                        res = LoadComponentTag(AFormOrFrame, item, (XmlElement)node, withChild, withCustom);
	                }
	            }
	            list.Add(item);
	            index++;
	        }
        }
        return res;
    }

    /// <summary>
    /// The container's handler can mark the component handled, so the caller skips loading it, and
    /// can change componentName, which is written back through ref even when not handled. While a
    /// handler runs, any further call on this instance returns false without raising the event. A
    /// null container returns false and leaves the name unchanged.
    /// </summary>
    public bool SendCustomComponentLanguage(ILocalizationContainer AFormOrFrame, object component , ref string componentName)
    {
        if (sendCustomLangLevel>0)
            return false;
        bool handled = false;
        Interlocked.Increment(ref sendCustomLangLevel);
        try
        {
            ILocalizationContainer container = AFormOrFrame;
            if (container != null)
            {
                CustomComponentLanguageEventArgs E = new CustomComponentLanguageEventArgs(component,componentName);
                container.OnCustomComponentLanguage(E);
                handled = E.Handled;
                componentName = E.ComponentName;
            }
        }
        finally
        {
            // Decrementing in finally keeps a throwing handler from leaving the counter raised,
            // which would suppress the event for good.
            Interlocked.Decrement(ref sendCustomLangLevel);
        }
        return handled;
    }

    /// <summary>
    /// The Name attribute is skipped because it identifies the element rather than a value to set.
    /// res is overwritten by every attribute and child element, so it reports the last step, not
    /// the whole load.
    /// </summary>
    public bool LoadComponentTag(ILocalizationContainer AFormOrFrame, object component , XmlElement compTag, bool withChild, bool withCustom)
    {
    	if (AFormOrFrame == null)
    		return false;
        if (compTag == null)
            return false;
        bool res = false;
        foreach (XmlAttribute attr in compTag.Attributes)
        {
            string attrName = attr.Name;
            string attrValue = attr.Value;
            if (!SameText(attrName,"Name"))
            {
                res = SetObjectProp(component,attrName,attrValue);
                // Example: a component with no member named ToolTip1 and the attribute
                // ToolTip1="Save" ends up in SetToolTip("ToolTip1", component, "Save").
                if (!res && component is Component)
                {
                	// 这是一个提示语
                    if (attrName.Length >= LanguageItem.StrToolTipPrefix.Length &&
                        String.Compare(attr.Name.Substring(0,LanguageItem.StrToolTipPrefix.Length),LanguageItem.StrToolTipPrefix,true)==0)
                    {
                        res = SetObjectHint(AFormOrFrame,(Component)component,attrName,attrValue);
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
                    XmlElement tag = node as XmlElement;
                    object childObject = null;
                    string ctlTagName = GetTagComponentName(tag);
                    // A child is first looked for as a member of the component by the element's
                    // name, ignoring case, and then by name across the whole container through
                    // FindChildComponent.
                    childObject = GetObjectProp(component,ctlTagName);
                    if (childObject == null)
                    {
                        childObject = FindSubControl(AFormOrFrame,ctlTagName);
                    }
                    if (childObject != null)
                    {
                        // Collection children go through LoadCollectionTag, which pairs their
                        // items with this element's child elements by position.
                        ICollection collection = childObject as ICollection;
                        if (collection != null)
                        {
                            res = LoadCollectionTag(AFormOrFrame,collection,tag,withChild,withCustom);
                        }
                        else
                        {
                            string realCompName = ctlTagName;
                            if (!SendCustomComponentLanguage(AFormOrFrame,childObject,ref realCompName))
                            {
                            	// A rename differs only when it fails a case-insensitive
                            	// comparison; then the element is looked up under compTag by the
                            	// new name, and the child is skipped when FindChildNode finds
                            	// none.
                            	if (String.Compare(realCompName,ctlTagName,true) != 0)
                            		tag = FindChildNode(compTag,realCompName) as XmlElement;
                            	if (tag != null )
                                	res = LoadComponentTag(AFormOrFrame,childObject,tag,withChild,withCustom);
                            }
                        }
                    }
                }
            }
        }
        return res;
    }
    
    private Component FindSubControl(ILocalizationContainer container, Component control,string ctlName)
    {
        return container.FindChildComponent(control,ctlName,true);
    }
    
    private Component FindSubControl(ILocalizationContainer container, string ctlName)
    {
        return container.FindChildComponent(ctlName,true);
    }
    
    /// <summary>
    /// The default font and colour are applied first, even when the document has no element for
    /// this form. If ParseDefault never ran, defaultFont has an empty name, zero size and charset,
    /// Regular style and an empty colour, so the form keeps its font and colour. OnLanguageChanged
    /// is raised on every call; the result is true only when a form element was found and the
    /// custom event did not handle it.
    /// </summary>
    public bool LoadFormLangRes(ILocalizationContainer AFormOrFrame)
    {
        Color cr = AFormOrFrame.ForeColor;
        Color foreColor= cr;
        Font oldFont = AFormOrFrame.Font;
        Font formFont = this.defaultFont.GetDefaultFormFont(oldFont, ref foreColor);
        // GetDefaultFormFont returns the very same Font when nothing differs, so the Font setter
        // runs only when a new Font was built.
        if (!ReferenceEquals(formFont,oldFont))
            AFormOrFrame.Font = formFont;	
        if (!foreColor.Equals(cr))
            AFormOrFrame.ForeColor = foreColor;
        bool res = false;
        XmlElement formNode = this.QueryFormTag(AFormOrFrame);
        if (formNode != null)
        {
            string formNodeName = formNode.Name;
            string componentName = formNodeName;
            if (!SendCustomComponentLanguage(AFormOrFrame,AFormOrFrame,ref componentName))
            {
                // A renamed form is queried again under the same class with the new name; if that
                // finds nothing, loading is skipped but res is still true.
                if (String.Compare(componentName,formNodeName,true) != 0)
                    formNode = QueryFormTag(AFormOrFrame,componentName);
                if (formNode!= null)
                    LoadComponentTag(AFormOrFrame,AFormOrFrame,formNode,true,true);
                res = true;
            }
        }
        ILocalizationContainer contaner = AFormOrFrame;
        if (contaner != null)
            contaner.OnLanguageChanged(EventArgs.Empty);
        return res;
    }
    
    /// <summary>
    /// Unlike LoadFormLangRes, the rename test here is case-sensitive and ignores an empty name.
    /// The result is LoadComponentTag's, and false when no element is found, the event handles the
    /// component, or the lookup after a rename fails.
    /// </summary>
    public bool LoadFormComponentLangRes(ILocalizationContainer AFormOrFrame, Component component)
    {
        XmlElement formNode = this.QueryFormComponentTag(AFormOrFrame,component);
        if (formNode != null)
        {
            string formNodeName = formNode.Name;
            string componentName = formNodeName;
            if (!SendCustomComponentLanguage(AFormOrFrame,component,ref componentName))
            {
                if (componentName != formNode.Name && !String.IsNullOrEmpty(componentName))
                    formNode = QueryFormComponentTag(AFormOrFrame,component,componentName);
                if (formNode!= null)
                    return this.LoadComponentTag(AFormOrFrame,component,formNode,true,true);
            }
        }
        return false;
    }

    /// <summary>
    /// textID is used as an element name under Strings, e.g. GetText("Confirm", "Are you sure?")
    /// returns the text of /ml:LanguageResource/ml:Strings/ml:Confirm. The default comes back when
    /// no document is held (also after a preload) or the element is missing; an empty element
    /// returns an empty string instead.
    /// </summary>
    public string GetText(string textID, string defaultText)
    {
        if (xmlDoc != null)
        {
            XmlElement tag = QueryTag(String.Format("/ml:{0}/ml:{1}/ml:{2}",
                StrLanguageRootNodeName,StrLanguageStringsNodeName,textID));
            if (tag != null)
                return tag.InnerText;
        }
    	return defaultText;
    }

    /// <summary>
    /// Only direct children of the root are found this way; an empty name returns null without a
    /// query.
    /// </summary>
    public XmlElement GetCustomNode(string nodeName)
    {
        if (!String.IsNullOrEmpty(nodeName))
            return QueryTag(String.Format("/ml:{0}/ml:{1}",StrLanguageRootNodeName,nodeName));
        return null;
    }
    
    public XmlDocument XMLDoc
    {
        get
        {
            return xmlDoc;
        }
    }
    
    public string FileName
    {
    	get { return fileName; }
    }
    
    public string Id
    {
        get { return id;}
    }
    
    public string Name
    {
        get { return name;}
    }
    
    /// <summary>
    /// Falls back to Name when neither the LocaleName attribute nor LangID supplied a locale name.
    /// </summary>
    public string LocaleName
    {
    	get { return String.IsNullOrEmpty(localeName) ? name : localeName;}
    }
    
    /// <summary>
    /// Reads and writes attributes of the root element of the loaded document, so it needs a
    /// document held; the getter returns an empty string for a missing attribute, and writes change
    /// only the document in memory.
    /// </summary>
    public string this[string  valueName]
    {
        get {
            XmlElement root = xmlDoc.DocumentElement;
            return root.GetAttribute(valueName);
        }
        set {
            XmlElement root = xmlDoc.DocumentElement;
            root.SetAttribute(valueName,value);
        }
        
    }
    
    public string HelpFile
    {
        get { return helpFile; }
    }
    
    public int LangID
    {
        get { return langID;}
    }
    
    public int CodePage
    {
    	get { return codePage;}
    }

    public FormDefaultFont DefaultFont
    {
    	get { return defaultFont; }
    }

    public HyperLinkDefaults LinkDefaults
    {
    	get { return linkDefaults; }
    }

    public bool HasFontMapping
    {
        get { return fontMapping !=null && fontMapping.Count > 0; }
    }

    public string LanguagePath
    {
        get { return languagePath; }
    }
    
    public bool NewTagStyle
    {
    	get { return newTagStyle; }
    }

    /// <summary>
    /// In GetDefaultFormFont an empty name, zero size, Regular style, zero charset or empty colour
    /// each mean the form keeps its own value.
    /// </summary>
    public struct FormDefaultFont
    {
        public string Name;
        public float Size;
        public FontStyle Style;
        public int Charset;
        public Color color;

        private struct GdiCharsetMap
        {
            public int Value;
            public string Name;

            public GdiCharsetMap(int value, string name)
            {
                Value = value; Name = name;
            }
        }
        /// <summary>
        /// StrToGdiCharset searches these pairs with an exact, case-sensitive name comparison.
        /// </summary>
        private static readonly GdiCharsetMap[] GdiCharsetMaps =
        {
            new GdiCharsetMap(0,"ANSI_CHARSET"),
            new GdiCharsetMap(1,"DEFAULT_CHARSET"),
            new GdiCharsetMap(2,"SYMBOL_CHARSET"),
            new GdiCharsetMap(77,"MAC_CHARSET"),
            new GdiCharsetMap(128,"SHIFTJIS_CHARSET"),
            new GdiCharsetMap(129,"HANGEUL_CHARSET"),
            new GdiCharsetMap(130,"JOHAB_CHARSET"),
            new GdiCharsetMap(134,"GB2312_CHARSET"),
            new GdiCharsetMap(136,"CHINESEBIG5_CHARSET"),
            new GdiCharsetMap(161,"GREEK_CHARSET"),
            new GdiCharsetMap(162,"TURKISH_CHARSET"),
            new GdiCharsetMap(177,"HEBREW_CHARSET"),
            new GdiCharsetMap(178,"ARABIC_CHARSET"),
            new GdiCharsetMap(186,"BALTIC_CHARSET"),
            new GdiCharsetMap(204,"RUSSIAN_CHARSET"),
            new GdiCharsetMap(222,"THAI_CHARSET"),
            new GdiCharsetMap(238,"EASTEUROPE_CHARSET"),
            new GdiCharsetMap(255,"OEM_CHARSET")
        };

        /// <summary>
        /// The Charset attribute may be a number or a name from the table: "2" gives 2,
        /// "SYMBOL_CHARSET" is not numeric and is looked up to 2, and an unknown name or a missing
        /// attribute gives 0. A literal "-1" equals the not-a-number default, so it also goes to
        /// the name lookup and ends as 0.
        /// </summary>
        public FormDefaultFont(XmlElement Node)
        {
            Name = GetXmlNodeAttribute(Node,"Name");
            Size = StrToFloatDef(GetXmlNodeAttribute(Node,"Size"),0);
            Style = StrToFontStyle(GetXmlNodeAttribute(Node,"Style"));

            color = StrToColorDef(GetXmlNodeAttribute(Node, "Color"), Color.Empty);

            Charset = 0;
            string e = GetXmlNodeAttribute(Node,"Charset");
            if (!String.IsNullOrEmpty(e))
            {
                int value = StrToIntDef(e,-1);
                if (value == -1){
                    Charset = StrToGdiCharset(e);
                }
                else
                {
                    Charset = value;
                }
            }
        }
        
        /// <summary>
        /// Each field that is empty, zero or Regular is taken from oldFont, so this section cannot
        /// force Regular style or charset 0 on the form. Example: Size 10 with no name and an old
        /// font of Tahoma 8 Bold gives a new Tahoma 10-point Bold font. If nothing differs, or the
        /// Font constructor throws (traced), oldFont itself is returned. foreColor changes only
        /// when a colour was given.
        /// </summary>
        public Font GetDefaultFormFont(Font oldFont, ref Color foreColor)
        {
            Font resultFont = oldFont;
            string fontName = this.Name;
            if (String.IsNullOrEmpty(fontName))
                fontName = oldFont.Name;
            float fontSize = this.Size;
            if (fontSize == 0)
                fontSize = oldFont.Size;
            FontStyle fontStyle = this.Style;
            if (fontStyle == FontStyle.Regular)
                fontStyle = oldFont.Style;
            byte gdiCharSet = (byte) this.Charset;
            if (gdiCharSet == 0)
                gdiCharSet = oldFont.GdiCharSet;
            if (String.Compare(fontName, oldFont.Name) != 0 || (fontSize != oldFont.Size) || (fontStyle != oldFont.Style) || gdiCharSet != oldFont.GdiCharSet)
            {
                try
                {
                    resultFont = new Font(fontName, fontSize, fontStyle, GraphicsUnit.Point, gdiCharSet);
                }
                catch (Exception ex)
                {
                    Trace.Write(ex.ToString());
                    resultFont = oldFont;
                }
            }
            if (!this.color.IsEmpty)
                foreColor = this.color;
            return resultFont;
        }

        /// <summary>
        /// An unknown name gives 0, which GetDefaultFormFont treats as keeping the old font's
        /// charset.
        /// </summary>
        private static int StrToGdiCharset(string Value)
        {
            foreach (var gdiCharsetMap in GdiCharsetMaps)
            {
                if (String.Compare(gdiCharsetMap.Name, Value) == 0)
                    return gdiCharsetMap.Value;
            }
            return 0;
        }
    }

    /// <summary>
    /// 超级链接颜色设置
    /// </summary>
    public struct HyperLinkDefaults
    {
        public Color Color;
        public Color ActiveColor;
        public Color VisitedColor;
        
        public HyperLinkDefaults(XmlElement node)
        {
            this.Color = StrToColorDef(GetXmlNodeAttribute(node,"Color"),Color.Empty);
            this.ActiveColor = StrToColorDef(GetXmlNodeAttribute(node,"ActiveColor"),Color.Empty);
            this.VisitedColor = StrToColorDef(GetXmlNodeAttribute(node,"VisitedColor"),Color.Empty);
        }
    }

    /// <summary>
    /// One Item of a FontMapping element: the face name to replace, the family to use, an
    /// alternative family when that one is unavailable, and an optional size swap.
    /// </summary>
    public class FontMapItem
    {
        private string from;
        private string to;
        private string failTo;
        private float fromSize;
        private float toSize;
        private FontFamily tofamily;

        public FontMapItem(XmlElement node)
        {
            from = node.GetAttribute("From");
            to = node.GetAttribute("To");
            failTo = node.GetAttribute("FailTo");
            // The sizes parse with the invariant culture, so "10.5" always uses a decimal point; a
            // missing or unreadable size stays 0.
            float.TryParse(node.GetAttribute("FromSize"),NumberStyles.Float,CultureInfo.InvariantCulture,out fromSize);
            float.TryParse(node.GetAttribute("ToSize"),NumberStyles.Float,CultureInfo.InvariantCulture,out toSize);
        }

        /// <summary>
        /// The family is built on first use. The FontFamily constructor throws ArgumentException
        /// for a family that is not installed, and then FailTo is tried; if both fail, tofamily
        /// stays null and the attempt is repeated on the next call.
        /// </summary>
        private void InitFamily()
        {
            if (tofamily==null)
            {
                try
                {
                    tofamily = new FontFamily(to);
                }
                catch (ArgumentException)
                {
                    try
                    {
                        tofamily = new FontFamily(failTo);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// When From equals To, ignoring case, the font is returned untouched even if FailTo is
        /// set. Otherwise style, unit and charset are kept and only the family and possibly the
        /// size change; a failed construction is traced and the original font returned. Example:
        /// FromSize 9 and ToSize 10.5 turn a 9-point font into 10.5 points and leave a 12-point
        /// font at 12.
        /// </summary>
        public Font MapFont(Font font)
        {
            if (String.Compare(from,to,true) != 0)
            {
                InitFamily();
                FontFamily family = tofamily;
                if (family != null)
                {
                    float size = font.Size;
                    // Single.Epsilon is the smallest positive float, so this test passes only when
                    // the sizes are exactly equal.
                    if (Math.Abs(size-fromSize) < Single.Epsilon)
                        size = toSize;
                    try
                    {
                        return new Font(family,size,font.Style,font.Unit,font.GdiCharSet,false);
                    }
                    catch (Exception e)
                    {
                        Trace.Write(e.ToString());
                    }
                }
            }
            return font;
        }

        public string From
        {
            get { return from; }
        }

        public string To
        {
            get { return to; }
        }

        public string FailTo
        {
            get { return failTo; }
        }
    }
}
}
