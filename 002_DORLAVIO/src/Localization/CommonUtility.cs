/*
 * Shared helpers for reading and writing values kept as text, mostly in XML settings. They cover
 * tolerant floating-point comparison, integer parsing that accepts "0x" and "$" hex prefixes,
 * colour and rectangle conversion to and from strings, font style detection, case-insensitive XML
 * attribute and child lookup, and relative path building. The class holds only constants, so calls
 * need no particular order. Parsers without a default throw on bad input, while the overloads that
 * take a default return it instead.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace DORLAVIO.Localization
{
	internal static class CommonUtility
	{
		private const double ThousandFactor = 1000d;

		private const double DoubleEpsilon = 1E-16;

		/// <summary>
		/// Used both as the relative factor and as the floor of the automatic tolerance in the
		/// double AreEqual.
		/// </summary>
		private const double MediumEpsilon = 1E-12;

		/// <summary>
		/// Float counterpart of MediumEpsilon, much looser because a float carries only about seven
		/// significant digits.
		/// </summary>
		private const double FloatEpsilon = 9.999999999999999E-05;

		/// <summary>
		/// A zero tolerance is replaced by a relative one, the smaller magnitude times 1E-12, with
		/// a floor of 1E-12. For example, 1e6 against 1e6 gives a tolerance of about 1e-6. A NaN
		/// operand makes every comparison false, so AreEqual returns false.
		/// </summary>
		public static bool AreEqual(double first, double second, double tolerance)
		{
			if (tolerance == 0.0)
			{
				tolerance = Math.Max(Math.Min(Math.Abs(first), Math.Abs(second)) * MediumEpsilon, MediumEpsilon);
			}
			if (first > second)
			{
				return first - second <= tolerance;
			}
			return second - first <= tolerance;
		}

		/// <summary>
		/// Values within tolerance compare as 0, so the ordering is not transitive: with tolerance
		/// 0.5, 1.0 equals 1.4 and 1.4 equals 1.8, but Compare(1.0, 1.8, 0.5) is -1.
		/// </summary>
		public static int Compare(double first, double second, double tolerance)
		{
			if (AreEqual(first, second, tolerance))
			{
				return 0;
			}
			if (first < second)
			{
				return -1;
			}
			return 1;
		}

		public static int Compare(double first, double second)
		{
			// A zero tolerance makes AreEqual pick the relative tolerance.
			return Compare(first, second, 0.0);
		}

		public static bool AreEqual(float first, float second)
		{
			return AreEqual(first, second, 0f);
		}

		public static bool AreEqual(float first, float second, float tolerance)
		{
			if (tolerance == 0f)
			{
				// Example: 1000f against 1000.05f gives a tolerance of 1000 * 1E-4 = 0.1, and the
				// 0.05 gap is within it, so they are equal.
				tolerance = (float)Math.Max(Math.Min(Math.Abs(first), Math.Abs(second)) * FloatEpsilon, FloatEpsilon);
			}
			if (first > second)
			{
				return first - second <= tolerance;
			}
			return second - first <= tolerance;
		}

		public static int Compare(float first, float second, float tolerance)
		{
			if (AreEqual(first, second, tolerance))
			{
				return 0;
			}
			if (first < second)
			{
				return -1;
			}
			return 1;
		}

		public static int Compare(float first, float second)
		{
			return Compare(first, second, 0f);
		}

		public static bool EqualsIgnoreCase(string first, string second)
		{
			// Uses a current-culture, case-insensitive comparison, so two nulls count as equal.
			return string.Compare(first, second, true) == 0;
		}

		private static bool HasHexPrefix(string text)
		{
			// At least one character must follow the prefix, so a bare "0x" falls through to the
			// decimal parse.
			return text.Length >= 3 && text[0] == '0' && (text[1] == 'X' || text[1] == 'x');
		}

		/// <summary>
		/// "0x1F" and "$1F" both parse as hex 31, and anything else is parsed as invariant decimal.
		/// With HexNumber, eight hex digits may set the sign bit, so "0xFFFFFFFF" gives -1. Empty
		/// text throws at text[0].
		/// </summary>
		public static int ParseInt32(string text)
		{
			if (HasHexPrefix(text))
			{
				return int.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			}
			if (text[0] == '$')
			{
				return int.Parse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			}
			return int.Parse(text, CultureInfo.InvariantCulture);
		}

		public static uint ParseUInt32(string text)
		{
			if (HasHexPrefix(text))
			{
				return uint.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			}
			if (text[0] == '$')
			{
				return uint.Parse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			}
			return uint.Parse(text, CultureInfo.InvariantCulture);
		}

		public static long ParseInt64(string text)
		{
			if (HasHexPrefix(text))
			{
				return long.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			}
			if (text[0] == '$')
			{
				return long.Parse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			}
			return long.Parse(text, CultureInfo.InvariantCulture);
		}

		public static ulong ParseUInt64(string text)
		{
			if (HasHexPrefix(text))
			{
				return ulong.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			}
			if (text[0] == '$')
			{
				return ulong.Parse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			}
			return ulong.Parse(text, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Never throws on malformed text: null, empty, "0x1G" or an out-of-range value all return
		/// defaultValue. The decimal branch uses NumberStyles.Integer, which allows a leading sign
		/// and surrounding white space.
		/// </summary>
		public static int ParseInt32(string text, int defaultValue)
		{
			int result = defaultValue;
			if (string.IsNullOrEmpty(text))
			{
				return result;
			}
			if (HasHexPrefix(text))
			{
				if (!int.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
				{
					result = defaultValue;
				}
				return result;
			}
			if (text[0] == '$')
			{
				if (!int.TryParse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
				{
					result = defaultValue;
				}
				return result;
			}
			if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
			{
				result = defaultValue;
			}
			return result;
		}

		public static float ParseSingle(string text, float defaultValue)
		{
			float result = defaultValue;
			if (string.IsNullOrEmpty(text))
			{
				return result;
			}
			if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
			{
				result = defaultValue;
			}
			return result;
		}

		/// <summary>
		/// bool.TryParse accepts only the words true and false in any case, so "1" or "yes" return
		/// defaultValue.
		/// </summary>
		public static bool ParseBoolean(string text, bool defaultValue)
		{
			bool result = defaultValue;
			if (string.IsNullOrEmpty(text))
			{
				return result;
			}
			if (!bool.TryParse(text, out result))
			{
				result = defaultValue;
			}
			return result;
		}

		/// <summary>
		/// The order of the checks matters, because "$" and "#" must be tested before the "0x"
		/// prefix and the named-colour fallbacks. A "$" value that fails to parse becomes 0, which
		/// is black.
		/// </summary>
		public static Color ParseColor(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return Color.Empty;
			}
			if (text[0] == '$')
			{
				return ColorTranslator.FromWin32(ParseInt32(text, 0));
			}
			if (text[0] == '#')
			{
				return ColorTranslator.FromHtml(text);
			}
			if (HasHexPrefix(text))
			{
				return FromWin32WithAlpha(ParseInt32(text, 0));
			}
			// A two-character prefix matching HCR.I(1), case-insensitively, is stripped before the
			// name lookup, which lets ColorToString output round-trip.
			if (string.Compare(text.Substring(0, 2), HCR.I(1), true) == 0)
			{
				return Color.FromName(text.Substring(2));
			}
			return Color.FromName(text);
		}

		private static Color FromWin32WithAlpha(int value)
		{
			// The top byte becomes alpha, and FromWin32 reads the low three bytes in 0x00BBGGRR
			// order. Example: 0x80FF0000 gives alpha 128 and blue 255.
			return Color.FromArgb((int)((byte)(value >> 24)), ColorTranslator.FromWin32(value));
		}

		/// <summary>
		/// Every branch runs inside the try, so any exception thrown by parsing or colour
		/// conversion yields defaultColor.
		/// </summary>
		public static Color ParseColor(string text, Color defaultColor)
		{
			try
			{
				if (string.IsNullOrEmpty(text))
				{
					return defaultColor;
				}
				if (text[0] == '$')
				{
					return ColorTranslator.FromWin32(ParseInt32(text, 0));
				}
				if (text[0] == '#')
				{
					return ColorTranslator.FromHtml(text);
				}
				if (HasHexPrefix(text))
				{
					int hexValue = int.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
					// A length of at most 8 means "0x" plus six or fewer digits, so there is no
					// alpha byte and the colour is opaque. "0x80FF0000" is longer and so takes its
					// alpha from the top byte.
					if (text.Length <= 8)
					{
						return ColorTranslator.FromWin32(hexValue);
					}
					return FromWin32WithAlpha(hexValue);
				}
				if (text[0] >= '0' && text[0] <= '9')
				{
					int number = int.Parse(text, CultureInfo.InvariantCulture);
					// The int widens to long with sign extension, so any negative number and any
					// value of at least 0x01000000 takes its alpha from the top byte. 16711680
					// (0xFF0000) stays opaque.
					if ((number & 0xFF000000L) != 0)
					{
						return FromWin32WithAlpha(number);
					}
					return ColorTranslator.FromWin32(number);
				}
				if (string.Compare(text.Substring(0, 2), HCR.I(1), true) == 0)
				{
					return Color.FromName(text.Substring(2));
				}
				return Color.FromName(text);
			}
			catch
			{
			}
			return defaultColor;
		}

		/// <summary>
		/// Known, named and system colours are written by invariant name, combined with HCR.I(1)
		/// through CCR.I. Other colours become an unsigned number formatted by HCR.I(6), with alpha
		/// in the top byte. Opaque red, for example, is 0x0000FF | 0xFF000000 = 0xFF0000FF.
		/// </summary>
		public static string ColorToString(Color color)
		{
			if (color.IsEmpty)
			{
				return "";
			}
			if (color.IsKnownColor || color.IsNamedColor || color.IsSystemColor)
			{
				return CCR.I(HCR.I(1), new ColorConverter().ConvertToInvariantString(color));
			}
			return string.Format(HCR.I(6), (uint)ColorTranslator.ToWin32(color) | (uint)color.A << 24);
		}

		/// <summary>
		/// Same as ColorToString, except that names get no prefix and numbers are formatted with
		/// HCR.I(21).
		/// </summary>
		public static string ColorToPlainString(Color color)
		{
			if (color.IsEmpty)
			{
				return "";
			}
			if (color.IsKnownColor || color.IsNamedColor || color.IsSystemColor)
			{
				return new ColorConverter().ConvertToInvariantString(color);
			}
			return string.Format(HCR.I(21), (uint)ColorTranslator.ToWin32(color) | (uint)color.A << 24);
		}

		/// <summary>
		/// Expects four comma-separated integers in X, Y, Width, Height order, such as
		/// "10,20,300,400", and ignores any tokens after the fourth. Because -1 is the failure
		/// sentinel, a literal -1 also fails. Fields parsed before a failure remain written to
		/// rectangle.
		/// </summary>
		public static bool TryParseRectangle(string text, ref Rectangle rectangle)
		{
			int position = 0;
			for (int index = 0; index < 4; index++)
			{
				string token = NextToken(text, ref position, ',');
				if (string.IsNullOrEmpty(token))
				{
					return false;
				}
				int value = ParseInt32(token, -1);
				if (value == -1)
				{
					return false;
				}
				switch (index)
				{
				case 0:
					rectangle.X = value;
					break;
				case 1:
					rectangle.Y = value;
					break;
				case 2:
					rectangle.Width = value;
					break;
				case 3:
					rectangle.Height = value;
					return true;
				}
			}
			return false;
		}

		internal static string RectangleToString(Rectangle rectangle)
		{
			return string.Format(HCR.I(32), new object[]
			{
				rectangle.X,
				rectangle.Y,
				rectangle.Width,
				rectangle.Height
			});
		}

		/// <summary>
		/// Each style is found by a case-insensitive substring search and OR'd into the result, so
		/// one string can combine several. Text matching none of them yields Regular.
		/// </summary>
		internal static FontStyle ParseFontStyle(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return FontStyle.Regular;
			}
			FontStyle result = FontStyle.Regular;
			if (text.IndexOf(HCR.I(63), StringComparison.CurrentCultureIgnoreCase) >= 0)
			{
				result |= FontStyle.Bold;
			}
			if (text.IndexOf(HCR.I(104), StringComparison.CurrentCultureIgnoreCase) >= 0)
			{
				result |= FontStyle.Underline;
			}
			if (text.IndexOf(HCR.I(91), StringComparison.CurrentCultureIgnoreCase) >= 0)
			{
				result |= FontStyle.Italic;
			}
			if (text.IndexOf(HCR.I(72), StringComparison.CurrentCultureIgnoreCase) >= 0)
			{
				result |= FontStyle.Strikeout;
			}
			return result;
		}

		/// <summary>
		/// Returns the value of the first attribute whose name matches case-insensitively, or null
		/// if none matches.
		/// </summary>
		public static string GetAttribute(XmlElement element, string name)
		{
			foreach (XmlAttribute attr in element.Attributes)
			{
				if (EqualsIgnoreCase(attr.Name, name))
				{
					return attr.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// The alternate name is tried when the first lookup gives either null or an empty value.
		/// </summary>
		public static string GetAttribute(XmlElement element, string name, string alternateName)
		{
			string result = GetAttribute(element, name);
			if (string.IsNullOrEmpty(result))
			{
				result = GetAttribute(element, alternateName);
			}
			return result;
		}

		public static void SetAttribute(XmlElement element, string name, string value)
		{
			element.SetAttribute(name, value);
		}

		/// <summary>
		/// Matches nodes of any type by name, unlike GetChildText, which only considers elements.
		/// </summary>
		public static XmlNode FindChild(XmlElement element, string name)
		{
			foreach (XmlNode xmlNode in element.ChildNodes)
			{
				if (EqualsIgnoreCase(xmlNode.Name, name))
				{
					return xmlNode;
				}
			}
			return null;
		}

		public static XmlElement GetOrCreateChild(XmlElement element, string name)
		{
			XmlNode xmlNode = FindChild(element, name);
			if (xmlNode == null)
			{
				xmlNode = element.OwnerDocument.CreateElement(name);
				element.AppendChild(xmlNode);
			}
			// If the matching node is not an element, the cast yields null, and SetChildText then
			// writes nothing.
			return xmlNode as XmlElement;
		}

		/// <summary>
		/// Always appends a new element, even when a child with the same name already exists.
		/// </summary>
		public static XmlElement AddChild(XmlElement element, string name)
		{
			XmlElement xmlElement = element.OwnerDocument.CreateElement(name);
			element.AppendChild(xmlElement);
			return xmlElement;
		}

		public static string GetChildText(XmlElement element, string name)
		{
			foreach (XmlNode xmlNode in element.ChildNodes)
			{
				if (xmlNode.NodeType == XmlNodeType.Element)
				{
					if (EqualsIgnoreCase(xmlNode.Name, name))
					{
						return xmlNode.InnerText;
					}
				}
			}
			// A missing child gives an empty string rather than null.
			return string.Empty;
		}

		public static void SetChildText(XmlElement element, string name, string value)
		{
			XmlNode xmlNode = GetOrCreateChild(element, name);
			if (xmlNode != null)
			{
				xmlNode.InnerText = value;
			}
		}

		/// <summary>
		/// Returns the text from position up to the next separator and moves position past it. The
		/// last token runs to the end of the text. For "10,20", the calls return "10" (position 3),
		/// then "20" (position 5), then null. Adjacent separators yield "".
		/// </summary>
		internal static string NextToken(string text, ref int position, char separator)
		{
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			int start = position;
			while (position < text.Length)
			{
				if (text[position] == separator)
				{
					string token = text.Substring(start, position - start);
					position++;
					return token;
				}
				if (position == text.Length - 1)
				{
					string token = text.Substring(start, position - start + 1);
					position++;
					return token;
				}
				position++;
			}
			return null;
		}

		/// <summary>
		/// The target is returned unchanged when base is empty or the two paths have different
		/// roots. Otherwise both paths are made full, and base gets a trailing separator so that it
		/// counts as a directory.
		/// </summary>
		public static string GetRelativePath(string basePath, string targetPath)
		{
			if (string.IsNullOrEmpty(basePath))
			{
				return targetPath;
			}
			string baseRoot = Path.GetPathRoot(basePath);
			string targetRoot = Path.GetPathRoot(targetPath);
			if (string.IsNullOrEmpty(baseRoot) || string.IsNullOrEmpty(targetRoot) || !EqualsIgnoreCase(baseRoot, targetRoot))
			{
				return targetPath;
			}
			basePath = Path.GetFullPath(basePath);
			targetPath = Path.GetFullPath(targetPath);
			if (basePath[basePath.Length - 1] != Path.DirectorySeparatorChar)
			{
				basePath += Path.DirectorySeparatorChar;
			}
			int common = 0;
			int index = 0;
			// Finds the last index at which the two paths still match, compared one character at a
			// time and ignoring case.
			while (index < basePath.Length && index < targetPath.Length)
			{
				common = index;
				if (string.Compare(basePath, index, targetPath, index, 1, true) != 0)
				{
					common = index - 1;
					break;
				}
				index++;
			}
			// Steps back to the last separator so a partial name is never split. For "ab" against
			// "abc", the match restarts at the parent directory.
			if (basePath[common] != Path.DirectorySeparatorChar)
			{
				int separator = common;
				while (separator >= 0 && basePath[separator] != Path.DirectorySeparatorChar)
				{
					separator--;
				}
				if (separator >= 0)
				{
					common = separator;
				}
			}
			// Example on Windows: with base C:\a\b\ and target C:\a\c\f.txt, common is 4 and
			// remainder is "c\f.txt".
			string remainder = targetPath.Substring(common + 1);
			if (basePath.Length == common + 1)
			{
				return remainder;
			}
			string baseRest = basePath.Substring(common + 1);
			StringBuilder stringBuilder = new StringBuilder();
			// For each directory level left in base, HCR.I(123) and a separator are added. The
			// rest "b\" gives one such level before "c\f.txt".
			for (int i = 0; i < baseRest.Length; i++)
			{
				if (baseRest[i] == Path.DirectorySeparatorChar)
				{
					stringBuilder.Append(HCR.I(123));
					stringBuilder.Append(Path.DirectorySeparatorChar);
				}
			}
			stringBuilder.Append(remainder);
			return stringBuilder.ToString();
		}
	}
}
