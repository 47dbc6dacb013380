/*
 * Applies a loaded language file to forms and their components through reflection. TranslateForm
 * and TranslateComponent find the matching element, then let the form rename or claim the target
 * through TryResolveName. After that they hand off to TranslateObject, which writes each attribute
 * into a field or property of the same name, or into a ToolTip extender. It then recurses into
 * child elements for members, collections and components. SetMemberValue and SetPropertyValue turn
 * the text into typed values. While a name-resolution handler runs, the shared _processing counter
 * stops the event from being raised again.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml;

namespace DORLAVIO.Localization
{
    public partial class LocalizationManager
    {
        /// <summary>
        /// Gets the name of the member an element of the language's file applies to.
        /// </summary>
        /// <param name="element">The element of the language's file.</param>
        /// <returns>The member name.</returns>
        public string GetControlName(XmlElement element)
        {
            string name;

            // _hasNamedElements is set once a Name-qualified query in LoadXmlElement or
            // LoadComponentElement has matched. From then on, a Member attribute can point an
            // element at a member whose name differs from the element's tag.
            if (_hasNamedElements)
            {
                name = TranslateUtilities.GetAttribute(element, "Member");
                if (string.IsNullOrEmpty(name))
                {
                    name = element.Name;
                }
            }
            else
            {
                name = element.Name;
            }

            return name;
        }

        private string GetFieldName(object owner, object value)
        {
            Type ownerType = owner.GetType();
            Type valueType = value.GetType();
            // GetFields() with no flags returns public fields only, so non-public fields holding
            // the component are not found.
            FieldInfo[] fields = ownerType.GetFields();

            foreach (FieldInfo field in fields)
            {
                if (field.FieldType != valueType)
                    continue;
                // The values are compared as object references, so a match means the field holds
                // this very instance.
                if (field.GetValue(owner) != value)
                    continue;

                return field.Name;
            }

            // The caller takes an empty result as meaning the component has no usable name.
            return string.Empty;
        }

        private object GetMemberValue(object target, string memberName)
        {
            object value = null;
            // The lookup ignores case and includes static and non-public members, so an element
            // named "okbutton" can reach a private field named OkButton.
            Type type = target.GetType();

            // ... Get member list.
            MemberInfo[] members = type.GetMember(memberName, BindingFlags.IgnoreCase | BindingFlags.Instance |
                                                              BindingFlags.Static | BindingFlags.Public |
                                                              BindingFlags.NonPublic | BindingFlags.GetField |
                                                              BindingFlags.GetProperty);

            // ... If found get the value.
            if (members == null)
                return value;
            if (members.Length <= 0)
                return value;

            // Only the first match is used. Member kinds other than fields and properties leave
            // value null, and the caller then falls back to FindComponent.
            MemberInfo member = members[0];

            switch (member.MemberType)
            {
                case MemberTypes.Field:
                    value = ((FieldInfo)member).GetValue(target);
                    break;
                case MemberTypes.Property:
                    value = ((PropertyInfo)member).GetValue(target, null);
                    break;
            }

            return value;
        }

        /// <summary>
        /// Converts text by the property's TypeCode and reports whether a value was written. Empty
        /// text skips every non-string, non-object type and returns false. Text that doesn't parse
        /// makes the Parse call throw, and the exception reaches the caller. Single, Double,
        /// Decimal and DateTime parse with the current culture, unlike FontBinding, which uses the
        /// invariant culture.
        /// </summary>
        private bool SetPropertyValue(object target, PropertyInfo property, string text)
        {
            bool result = false;

            switch (Type.GetTypeCode(property.PropertyType))
            {
                case TypeCode.Object:
                    if (property.PropertyType == typeof(Color))
                    {
                        property.SetValue(target, TranslateUtilities.GetColorFromName(text, Color.Empty), null);
                    }
                    else
                    {
                        // Any other object-typed property receives the raw string.
                        property.SetValue(target, text, null);
                        result = true;
                    }
                    break;
                case TypeCode.Boolean:
                    if (!string.IsNullOrEmpty(text))
                    {
                        property.SetValue(target, bool.Parse(text), null);
                        result = true;
                    }
                    break;
                case TypeCode.Char:
                    if (!string.IsNullOrEmpty(text))
                    {
                        property.SetValue(target, char.Parse(text), null);
                        result = true;
                    }
                    break;
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                    if (!string.IsNullOrEmpty(text))
                    {
                        // All integer types up to Int32 are parsed as int, then converted to the
                        // property's own integer type before assignment.
                        int intValue = TranslateUtilities.GetIntFromString(text);
                        // Example: "12" for an Int16 property is parsed as the int 12, then
                        // ChangeType makes it a short. "300" for a Byte property makes ChangeType
                        // throw OverflowException.
                        property.SetValue(target, Convert.ChangeType(intValue, Type.GetTypeCode(property.PropertyType)), null);
                        result = true;
                    }
                    break;
                case TypeCode.UInt32:
                    if (!string.IsNullOrEmpty(text))
                    {
                        uint uintValue = TranslateUtilities.GetUIntFromString(text);
                        property.SetValue(target, uintValue, null);
                        result = true;
                    }
                    break;
                case TypeCode.Int64:
                    if (!string.IsNullOrEmpty(text))
                    {
                        long longValue = TranslateUtilities.GetLongFromString(text);
                        property.SetValue(target, longValue, null);
                        result = true;
                    }
                    break;
                case TypeCode.UInt64:
                    if (!string.IsNullOrEmpty(text))
                    {
                        ulong ulongValue = TranslateUtilities.GetULongFromString(text);
                        property.SetValue(target, ulongValue, null);
                        result = true;
                    }
                    break;
                case TypeCode.Single:
                    if (!string.IsNullOrEmpty(text))
                    {
                        property.SetValue(target, float.Parse(text), null);
                        result = true;
                    }
                    break;
                case TypeCode.Double:
                    if (!string.IsNullOrEmpty(text))
                    {
                        property.SetValue(target, double.Parse(text), null);
                        result = true;
                    }
                    break;
                case TypeCode.Decimal:
                    if (!string.IsNullOrEmpty(text))
                    {
                        property.SetValue(target, decimal.Parse(text), null);
                        result = true;
                    }
                    break;
                case TypeCode.DateTime:
                    if (!string.IsNullOrEmpty(text))
                    {
                        property.SetValue(target, DateTime.Parse(text), null);
                        result = true;
                    }
                    break;
                // Strings are written even when empty, so an empty attribute clears the text.
                case TypeCode.String:
                    property.SetValue(target, text, null);
                    result = true;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Sets the value of a field or property of an object.
        /// </summary>
        /// <param name="target">The object.</param>
        /// <param name="memberName">The name of the field or property.</param>
        /// <param name="text">The text to use for the value.</param>
        /// <returns>Whether or not the value was set.</returns>
        private bool SetMemberValue(object target, string memberName, string text)
        {
            // Fields are tried before properties, ignoring case and including non-public and
            // static members.
            Type type = target.GetType();
            FieldInfo field = type.GetField(memberName, BindingFlags.IgnoreCase | BindingFlags.Instance |
                                                        BindingFlags.Static | BindingFlags.Public |
                                                        BindingFlags.NonPublic);
            if (field != null)
            {
                // A field that can hold a string, such as string or object, takes the text
                // directly. Any other type goes through its TypeDescriptor converter; for example,
                // "5" becomes 5 for an Int32 field. A converter that can't read the text throws.
                object fieldValue = field.FieldType.IsAssignableFrom(typeof(string))
                    ? text
                    : TypeDescriptor.GetConverter(field.FieldType).ConvertFromString(text);
                field.SetValue(target, fieldValue);
                return true;
            }

            PropertyInfo property = type.GetProperty(memberName, BindingFlags.IgnoreCase | BindingFlags.Instance |
                                                                 BindingFlags.Static | BindingFlags.Public |
                                                                 BindingFlags.NonPublic);
            if (property == null)
            {
                // A false result lets TranslateObject try the ToolTip extender instead.
                return false;
            }

            return SetPropertyValue(target, property, text);
        }

        private bool SetComponentValue(VisualBase form, Component component, string name, string value)
        {
            return form.SetExtenderValue(name, component, value);
        }

        /// <summary>
        /// Works in two modes. An element with no attributes and non-empty text replaces the whole
        /// list, one trimmed, non-blank line per item. Otherwise the existing items are kept and
        /// translated, each by the child node at the same position. The collection must also
        /// implement IList, or the cast throws InvalidCastException.
        /// </summary>
        private bool TranslateCollection(VisualBase form, ICollection items, XmlElement element, bool includeChildren, bool rightToLeft)
        {
            bool found = false;
            IList list = (IList)items;
            string text = element.InnerText;

            // Lines are trimmed and empty ones skipped, as indented XML text has them.
            if (!element.HasAttributes && !string.IsNullOrEmpty(text))
            {
                // One item per line
                list.Clear();
                StringReader reader = new StringReader(text);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length > 0)
                        list.Add(line);
                }

                return found;
            }

            // The items are copied before Clear, because clearing would drop the items being
            // walked. They are then added back in their original order.
            ArrayList tempValue = new ArrayList(items);
            int index = 0;
            list.Clear();

            foreach (object item in tempValue)
            {
                // Positions count every child node, not only elements. An item matched to a
                // comment or text node, or one beyond the last child, is added back untranslated.
                if (index < element.ChildNodes.Count)
                {
                    XmlNode node = element.ChildNodes[index];
                    if (node.NodeType == XmlNodeType.Element)
                    {
                        string name = node.Name;
                        // If the form handles the item itself, it is not translated here.
                        if (!TryResolveName(form, item, ref name))
                        {
                            found = TranslateObject(form, item, (XmlElement)node, includeChildren, rightToLeft);
                        }
                    }
                }

                list.Add(item);
                index++;
            }

            return found;
        }

        /// <summary>
        /// Lets the form resolve the name of a component.
        /// </summary>
        /// <param name="form">The form holding the component.</param>
        /// <param name="target">The component.</param>
        /// <param name="name">The name to be resolved.</param>
        /// <returns>Whether or not the form handled the component itself.</returns>
        public bool TryResolveName(VisualBase form, object target, ref string name)
        {
            // A call made while a resolve handler is running returns false at once, leaving the
            // name unchanged. This keeps a handler that translates other objects from raising the
            // event again.
            if (_processing > 0)
            {
                return false;
            }

            bool handled = false;
            Interlocked.Increment(ref _processing);
            try
            {
                if (form != null)
                {
                    ComponentNameEventArgs args = new ComponentNameEventArgs(target, name);
                    // The handler may replace Name and set Handled. Both are read back after the
                    // event returns.
                    form.RaiseResolveComponentName(args);
                    handled = args.Handled;
                    name = args.Name;
                }
            }
            finally
            {
                Interlocked.Decrement(ref _processing);
            }

            return handled;
        }

        /// <summary>
        /// Translate an object with the attributes of an element, and its members with the child elements.
        /// </summary>
        public bool TranslateObject(VisualBase form, object target, XmlElement element, bool includeChildren, bool rightToLeft)
        {
            // Returns false when there is no form or element, so callers need no null checks of
            // their own.
            if (form == null)
            {
                return false;
            }

            if (element == null)
            {
                return false;
            }

            bool found = false;

            foreach (XmlAttribute attribute in element.Attributes)
            {
                string name = attribute.Name;
                string value = attribute.Value;

                // The Name attribute only identifies the element and is never written to the
                // target.
                if (TranslateUtilities.AreEqual(name, "Name"))
                    continue;

                found = SetMemberValue(target, name, value);
                if (found)
                    continue;

                if ((target as Component) == null)
                    continue;
                // The length check comes first so that Substring can't throw on a name shorter
                // than "ToolTip".
                if (name.Length < NameResourceToolTips.Length)
                    continue;
                // Example: a ToolTip attribute on a Component that has no ToolTip member matches
                // this case-insensitive prefix test, so the value is handed to the form's
                // extender.
                if (string.Compare(name.Substring(0, NameResourceToolTips.Length), NameResourceToolTips, true) != 0)
                    continue;

                found = SetComponentValue(form, (Component)target, name, value);
            }

            if (!includeChildren)
            {
                return found;
            }

            foreach (XmlNode node in element.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element)
                    continue;

                XmlElement child = (XmlElement)node;
                string memberName = GetControlName(child);
                // The member is read from the target first. If nothing is found, the form's
                // component lookup is tried.
                object member = GetMemberValue(target, memberName);

                if (member == null)
                {
                    member = FindComponent(form, memberName);
                }

                if (member == null)
                    continue;

                // Collections are handled before name resolution, so TryResolveName is never
                // raised for the collection object itself.
                ICollection collection = member as ICollection;
                if (collection != null)
                {
                    found = TranslateCollection(form, collection, child, includeChildren, rightToLeft);
                    continue;
                }

                string resolvedName = memberName;
                if (TryResolveName(form, member, ref resolvedName))
                    continue;

                // When the handler renamed the member, its element is looked up under the current
                // element by the new name. If no such child exists, the member is skipped.
                if (string.Compare(resolvedName, memberName, true) != 0)
                {
                    child = TranslateUtilities.GetChildNode(element, resolvedName) as XmlElement;
                }

                if (child == null)
                    continue;

                // Children are translated recursively with the same flags, so the whole subtree
                // below the form element is applied.
                found = TranslateObject(form, member, child, includeChildren, rightToLeft);
            }

            return found;
        }

        private Component FindComponent(VisualBase form, string name)
        {
            return form.FindComponent(name, true);
        }

        /// <summary>
        /// Translate a form, its font and colors included.
        /// </summary>
        /// <param name="form">The form to be translated.</param>
        /// <returns>Whether or not the form was translated.</returns>
        public bool TranslateForm(VisualBase form)
        {
            // The base font and colour from the language file are applied before any form element
            // is looked up. So they take effect even when the file has no entry for this form.
            Color originalColor = form.TextColor;
            Color color = originalColor;
            Font originalFont = form.TextFont;
            Font font = _baseFont.Validate(originalFont, ref color);

            // Validate returns the same instance when nothing differs, so this reference test
            // avoids reassigning an unchanged font.
            if (font != originalFont)
            {
                form.TextFont = font;
            }

            if (!color.Equals(originalColor))
            {
                form.TextColor = color;
            }

            bool translated = false;
            // The lookup tries the type together with FormName first, then the type alone.
            XmlElement element = LoadXmlElement(form);

            if (element != null)
            {
                string elementName = element.Name;
                string name = elementName;

                // If the form claims itself, nothing is translated and the result is false. The
                // Translated event is still raised.
                if (!TryResolveName(form, form, ref name))
                {
                    if (string.Compare(name, elementName, true) != 0)
                    {
                        // A new name from the handler reloads the element. If that lookup fails,
                        // nothing is applied, but the form still counts as translated.
                        element = LoadXmlElement(form, name);
                    }

                    if (element != null)
                    {
                        TranslateObject(form, form, element, true, true);
                    }

                    translated = true;
                }
            }

            // This event is raised on every call, whether or not a matching element was found.
            form.RaiseTranslated(EventArgs.Empty);

            return translated;
        }

        /// <summary>
        /// Translate a component of a form.
        /// </summary>
        /// <param name="form">The form holding the component.</param>
        /// <param name="component">The component to be translated.</param>
        /// <returns>Whether or not the component was translated.</returns>
        public bool TranslateComponent(VisualBase form, Component component)
        {
            // The element is found through the component's Name property. If that is empty, the
            // name of the public form field holding the component is used.
            XmlElement element = LoadComponentElement(form, component);
            if (element == null)
            {
                return false;
            }

            string name = element.Name;
            if (TryResolveName(form, component, ref name))
            {
                return false;
            }

            // A handler that returns an empty name keeps the element already found.
            if (name != element.Name && !string.IsNullOrEmpty(name))
            {
                element = LoadComponentElement(form, component, name);
            }

            if (element == null)
            {
                return false;
            }

            return TranslateObject(form, component, element, true, true);
        }
    }
}
