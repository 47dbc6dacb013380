/*
 * Static helpers that turn configuration text into numbers, colors, rectangles and font styles and
 * back, compare floating-point values within a tolerance, read and write XML attributes and child
 * elements by case-insensitive name, and build relative file paths. The integer parsers share one
 * prefix rule: "0x" or "$" means hexadecimal, and anything else is decimal in the invariant
 * culture. The color readers build on StrToIntDef and ColorFrombgra, and ColorToStr writes forms
 * that StrToColorDef reads back. StrToRect walks a comma-separated string through FetchValue with
 * a shared position, and the XML lookups match names through SameText.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Globalization;

namespace DORLAVIO.Forms
{
	internal static class LangUtils
	{
		const double FuzzFactor = 1000;
		const double ExtendedResolution = 1E-16;
		const double DoubleResolution = 1E-12;
		const double SingleResolution = 9.999999999999999E-05;
		
		/// <summary>
		/// An Epsilon of 0 means "pick one": the larger of the absolute tolerance 1E-12 and that
		/// value scaled by the smaller magnitude, e.g. A=1E6, B=1E6+1E-7 gives epsilon 1E-6 and
		/// counts as equal.
		/// </summary>
		public static bool SameValue(double A, double B, double Epsilon) {
			if (Epsilon == 0)
				Epsilon = Math.Max(Math.Min(Math.Abs(A), Math.Abs(B)) * DoubleResolution, DoubleResolution);

			// Subtracting the smaller value from the larger keeps the difference non-negative, so
			// one <= test covers both orders; if either value is NaN both comparisons fail and the
			// result is false.
			if (A > B)
				return ((A - B) <= Epsilon);
			else
				return ((B - A) <= Epsilon);
		}
		
		/// <summary>
		/// Values within the tolerance return 0, otherwise the sign follows A &lt; B, so a NaN
		/// operand, failing both tests, yields 1.
		/// </summary>
		public static int CompareValue(double A, double B, double Epsilon) {
			if (SameValue(A, B, Epsilon))
				return 0;
			else if (A < B)
				return -1;
			else
				return 1;
		}
		
		/// <summary>
		/// Passing 0 lets SameValue pick the magnitude-scaled tolerance: 5.0 against 5.0+1E-13 gets
		/// epsilon 5E-12 and compares as 0.
		/// </summary>
		public static int CompareValue(double A, double B)
		{
			return CompareValue(A, B, 0);
		}

		/// <summary>
		/// The literal 0 binds to the float overload, which uses the coarser SingleResolution
		/// tolerance of about 1E-4.
		/// </summary>
		public static bool SameValue(float A, float B)
		{
			return SameValue(A, B, 0);
		}

		public static bool SameValue(float A, float B, float Epsilon)
		{
			// Same scheme as the double version, scaled by about 1E-4 and never below it: A=100,
			// B=100.005 gives epsilon 0.01 and counts as equal.
			if (Epsilon == 0)
                Epsilon = (float)Math.Max(Math.Min(Math.Abs(A), Math.Abs(B)) * SingleResolution, SingleResolution);

			if (A > B)
				return ((A - B) <= Epsilon); else
				return ((B - A) <= Epsilon);
		}

		/// <summary>
		/// Float twin of the double CompareValue; an Epsilon of 0 selects the automatic tolerance.
		/// </summary>
		public static int CompareValue(float A, float B, float Epsilon)
		{
			if (SameValue(A, B, Epsilon))
				return 0;
			else if (A < B)
				return -1;
			else
				return 1;
		}

		public static int CompareValue(float A, float B)
		{
			return CompareValue(A, B, 0);
		}

		/// <summary>
		/// Case-insensitive comparison in the current culture; two nulls are equal, null against
		/// any text is not.
		/// </summary>
		public static bool SameText(string a, string b)
		{
			return String.Compare(a, b, true) == 0;
		}

		/// <summary>
		/// "0x1F" and "$1F" parse as hexadecimal and "31" as invariant decimal, all giving 31. The
		/// length check sends a bare "0x" to the decimal parse, where it fails. Unlike StrToIntDef
		/// this throws: an empty string fails at str[0], and bad text raises FormatException or
		/// OverflowException. Hex "FFFFFFFF" gives -1 because HexNumber reads the bits as two's
		/// complement.
		/// </summary>
		public static int StrToInt(string str)
		{
			char firstChar = str[0];
			if (str.Length >= 3 && firstChar == '0')
			{
				if (str[1] == 'X' || str[1] == 'x') 
					return int.Parse(str.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			}
			
			if (firstChar == '$')
				return int.Parse(str.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);

            return int.Parse(str, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Same prefix rules as StrToInt for an unsigned 32-bit result; negative decimal text
		/// throws.
		/// </summary>
		public static uint StrToUInt32(string str)
		{
			char firstChar = str[0];
			if (str.Length >= 3 && firstChar == '0')
			{
				if (str[1] == 'X' || str[1] == 'x') 
					return UInt32.Parse(str.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			}
			
			if (firstChar == '$')
				return UInt32.Parse(str.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);

            return UInt32.Parse(str, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Same prefix rules for a 64-bit result; "0xFFFFFFFFFFFFFFFF" gives -1.
		/// </summary>
		public static long StrToInt64(string str)
		{
			char firstChar = str[0];
			if (str.Length >= 3 && firstChar == '0')
			{
				if (str[1] == 'X' || str[1] == 'x') 
					return long.Parse(str.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			}
			
			if (firstChar == '$')
				return long.Parse(str.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);

            return long.Parse(str, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Same prefix rules for an unsigned 64-bit result.
		/// </summary>
		public static ulong StrToUInt64(string str)
		{
			char firstChar = str[0];
			if (str.Length >= 3 && firstChar == '0')
			{
				if (str[1] == 'X' || str[1] == 'x') 
					return ulong.Parse(str.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			}
			
			if (firstChar == '$')
				return ulong.Parse(str.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);

            return ulong.Parse(str, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Returns nDefault for null or empty text and reads hex after "0x" or "$" with TryParse.
		/// Decimal text uses NumberStyles.Integer, which allows surrounding whitespace and a sign,
		/// and any failure restores nDefault: with nDefault 9, " -7" gives -7 and "7.5" gives 9.
		/// </summary>
		public static int StrToIntDef(string str, int nDefault)
		{
			int result = nDefault;
			if (!string.IsNullOrEmpty(str))
			{
				char firstChar = str[0];
				if (str.Length >= 3 && firstChar == '0')
				{
					if (str[1] == 'X' || str[1] == 'x')
					{
						Int32.TryParse(str.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result);
						return result;
					}
				}
				if (firstChar == '$')
					Int32.TryParse(str.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result);
				else
				{
					if (!Int32.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
						result = nDefault;
				}
			}
			return result;
		}

		/// <summary>
		/// Invariant culture with NumberStyles.Float, so "1.5" and "2e3" parse, but "1,5" and
		/// "1,000" fall back to fDefault, as do null and empty text.
		/// </summary>
		public static float StrToFloatDef(string str, float fDefault)
		{
			float result = fDefault;
			if (!string.IsNullOrEmpty(str))
			{
				if (!Single.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
					result = fDefault;
			}
			return result;
		}

		/// <summary>
		/// Boolean.TryParse accepts only "true" or "false" in any case, with optional surrounding
		/// whitespace; "1", "yes" and empty text return bDefault.
		/// </summary>
		public static bool StrToBoolDef(string str, bool bDefault)
		{
			bool result = bDefault;
			if (!string.IsNullOrEmpty(str))
			{

                if (!Boolean.TryParse(str, out result))
					result = bDefault;
			}
			return result;
		}

        /// <summary>
        /// The first characters choose the reading. "$" hex is a COLORREF with red in the low byte,
        /// so "$FF" is red, and "#" uses HTML notation. "0x" hex always goes through ColorFrombgra,
        /// so "0xFF0000" here is blue with alpha 0, while StrToColorDef reads the same text as
        /// opaque blue. A "cl" prefix is stripped before the name lookup. Null or empty gives
        /// Color.Empty, and exceptions are not caught.
        /// </summary>
        public static Color StringToColor(string str)
        {
            if (string.IsNullOrEmpty(str))
                return Color.Empty;

            if (str[0] == '$')
            {
                return ColorTranslator.FromWin32(StrToIntDef(str, 0));
            }
            else if (str[0] == '#')
            {
                return ColorTranslator.FromHtml(str);
            }
            else if (str.Length >= 3 && str[0] == '0' && (str[1] == 'X' || str[1] == 'x'))
            {
                    return ColorFrombgra(StrToIntDef(str, 0));
            }
            else if (String.Compare(str.Substring(0, 2), "cl", true) == 0)
            {
                return Color.FromName(str.Substring(2));
            }
            return Color.FromName(str);
        }

        /// <summary>
        /// Reads alpha from bits 24-31 and the color from the low 24 bits as a COLORREF: 0x40FF0000
        /// gives alpha 0x40 with red 0, green 0, blue 0xFF.
        /// </summary>
        private static Color ColorFrombgra(int bgra)
        {
            int a = (byte)(bgra >> 24);
            Color c = ColorTranslator.FromWin32(bgra);
            return Color.FromArgb(a, c);
        }

		/// <summary>
		/// Returns cDefault for null, empty or any text that throws while parsing. Besides the
		/// StringToColor forms it accepts comma lists and plain decimal numbers, and it decides
		/// alpha for "0x" text by length.
		/// </summary>
		public static Color StrToColorDef(string str, Color cDefault)
		{
            try
            {

                if (string.IsNullOrEmpty(str))
                    return cDefault;

                if (str[0] == '$')
                {
                    return ColorTranslator.FromWin32(StrToIntDef(str, 0));
                }
                else if (str[0] == '#')
                {
                    return ColorTranslator.FromHtml(str);
                }
                else if (str.Length >= 3 && str[0] == '0' && (str[1] == 'X' || str[1] == 'x'))
                {
                    int v = Int32.Parse(str.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    Color c;
                    // More than eight characters means more than six hex digits, so the top byte
                    // is alpha: "0x40FF0000" is blue with alpha 0x40, and "0xFF0000" is opaque
                    // blue.
                    if (str.Length > 8)
                        c = ColorFrombgra(v);
                    else
                        c = ColorTranslator.FromWin32(v);
                    return c;
                }
                else if (str.Contains(","))
                {
                    // ColorConverter reads lists such as "255,0,0" for opaque red or "128,255,0,0"
                    // with alpha first.
                    ColorConverter cvt = new ColorConverter();
                    Color c = (Color)cvt.ConvertFromInvariantString(str);
                    return c;
                }
                else if (str[0] >= '0' && str[0] <= '9')
                {
                    int v = Int32.Parse(str, CultureInfo.InvariantCulture);
                    // A decimal value with an empty top byte is an opaque COLORREF, so "255" is
                    // red; larger values carry alpha in the top byte as in ColorFrombgra.
                    if ((uint)v  >> 24 == 0)
                        return ColorTranslator.FromWin32(v);

                    return ColorFrombgra(v);
                }
                else if (String.Compare(str.Substring(0, 2), "cl", true) == 0)
                {
                    return Color.FromName(str.Substring(2));
                }
                return Color.FromName(str);
            }
            catch { }
            return cDefault;
		}


		/// <summary>
		/// Empty gives "". A known, named or system color gives "cl" plus its name, so Color.Red
		/// becomes "clRed". Anything else gives lowercase hex of the COLORREF with alpha in the top
		/// byte: Color.FromArgb(128, 255, 0, 0) becomes "0x800000ff", which StrToColorDef reads
		/// back as red with alpha 128.
		/// </summary>
		public static string ColorToStr(Color Value)
		{
			if (Value.IsEmpty)
				return string.Empty;
            else if (Value.IsKnownColor || Value.IsNamedColor || Value.IsSystemColor)
				return "cl" + new ColorConverter().ConvertToInvariantString(Value);
			else
			{
                return String.Format("0x{0:x}", (uint)ColorTranslator.ToWin32(Value) | ((uint)(Value.A) << 24));
			}
		}

        /// <summary>
        /// Same as ColorToStr without the "cl" and "0x" prefixes, so Color.Red shows as "Red" and
        /// FromArgb(128, 255, 0, 0) as "800000ff".
        /// </summary>
        public static string ColorToDispStr(Color Value)
        {
            if (Value.IsEmpty)
                return string.Empty;
            else if (Value.IsKnownColor || Value.IsNamedColor || Value.IsSystemColor)
                return new ColorConverter().ConvertToInvariantString(Value);
            else
            {
                return String.Format("{0:x}", (uint)ColorTranslator.ToWin32(Value) | ((uint)(Value.A)<<24));
            }
        }
	
		/// <summary>
		/// Fills X, Y, Width and Height in that order from up to four comma-separated integers and
		/// returns true only after the fourth is stored. A missing token, or one that parses to -1
		/// (the fallback given to StrToIntDef, so a real -1 also stops), ends the loop and returns
		/// false. Fields assigned before that stay changed: "5,6" sets X and Y and returns false,
		/// and "10,20,300,40" returns true.
		/// </summary>
		public static bool StrToRect(string Value, ref Rectangle rect)
		{
			int nPos = 0;
			for (int i = 0; i < 4; i++)
			{
				string xpos = FetchValue(Value, ref nPos, ',');
				if (!string.IsNullOrEmpty(xpos))
				{
					int xv = StrToIntDef(xpos, -1);
					if (xv == -1)
						break;
					switch (i)
					{
						case 0:
							rect.X = xv;
							break;
						case 1:
							rect.Y = xv;
							break;
						case 2:
							rect.Width = xv;
							break;
						case 3:
							rect.Height = xv;
							return true;
					}
				}
				else
					break;
			}
			return false;
		}

		/// <summary>
		/// Writes the "X,Y,Width,Height" text that StrToRect parses.
		/// </summary>
		internal static string RectToStr(Rectangle rect)
		{
			return String.Format("{0},{1},{2},{3}", rect.X, rect.Y, rect.Width, rect.Height);
		}

		
		/// <summary>
		/// Each style word is a case-insensitive substring test, so "Bold, Italic" and "BoldItalic"
		/// both give Bold | Italic; text with none of the words gives Regular.
		/// </summary>
		internal static FontStyle StrToFontStyle(string Value)
		{
			if (string.IsNullOrEmpty(Value))
				return FontStyle.Regular;
			FontStyle result = FontStyle.Regular;
			if (Value.IndexOf("bold", StringComparison.CurrentCultureIgnoreCase) >= 0)
            {
                result |= FontStyle.Bold;
            }
            if (Value.IndexOf("Underline", StringComparison.CurrentCultureIgnoreCase) >= 0)
                result |= FontStyle.Underline;
            if (Value.IndexOf("Italic", StringComparison.CurrentCultureIgnoreCase) >= 0)
                result |= FontStyle.Italic;
            if (Value.IndexOf("Strikeout", StringComparison.CurrentCultureIgnoreCase) >= 0)
                result |= FontStyle.Strikeout;
			return result;
        }

		/// <summary>
		/// Returns the value of the first attribute whose name matches case-insensitively, or null
		/// when none does.
		/// </summary>
		public static string GetXmlNodeAttribute(XmlElement Node, string AttrName)
		{
			foreach (XmlAttribute attr in Node.Attributes)
			{
				if (SameText(attr.Name, AttrName))
				{
					return attr.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// Falls back to the second name when the first attribute is missing or has an empty value.
		/// </summary>
		public static string GetXmlNodeAttribute(XmlElement Node, string AttrName1, string AttrName2)
		{
			string result = GetXmlNodeAttribute(Node, AttrName1);
			if (string.IsNullOrEmpty(result))
				result = GetXmlNodeAttribute(Node, AttrName2);
			return result;
		}

		public static void SetXmlNodeAttribute(XmlElement Node, string AttrName, string value)
		{
			Node.SetAttribute(AttrName, value);
		}

		/// <summary>
		/// Matches child nodes of any type, not only elements, by case-insensitive name; the first
		/// match wins and null means none.
		/// </summary>
		public static XmlNode FindChildNode(XmlElement ParentNode, string childNodeName)
		{
			foreach (XmlNode childNode in ParentNode.ChildNodes)
			{
				if (SameText(childNode.Name, childNodeName))
				{
					return childNode;
				}
			}
			return null;
		}

		/// <summary>
		/// Reuses a matching child or appends a new empty element. If the match is not an element,
		/// the as cast returns null, which SetChildNodeInnerText checks for.
		/// </summary>
		public static XmlElement CheckAddChildElement(XmlElement ParentNode, string childNodeName)
		{
			XmlNode childNode = FindChildNode(ParentNode, childNodeName);
			if (childNode == null)
			{
				childNode = ParentNode.OwnerDocument.CreateElement(childNodeName);
				ParentNode.AppendChild(childNode);
			}
			return childNode as XmlElement;
		}

		/// <summary>
		/// Appends a new element even if a child of that name already exists, unlike
		/// CheckAddChildElement.
		/// </summary>
		public static XmlElement AddChildElement(XmlElement ParentNode, string childNodeName)
		{
			XmlElement childNode = ParentNode.OwnerDocument.CreateElement(childNodeName);
			ParentNode.AppendChild(childNode);
			return childNode;
		}

		/// <summary>
		/// Only element children count, and a missing child gives an empty string rather than null.
		/// </summary>
		public static string GetChildNodeInnerText(XmlElement ParentNode, string childNodeName)
		{
			foreach (XmlNode childNode in ParentNode.ChildNodes)
			{
				if (childNode.NodeType == XmlNodeType.Element && SameText(childNode.Name, childNodeName))
				{
					return childNode.InnerText;
				}
			}
			return string.Empty;
		}

		public static void SetChildNodeInnerText(XmlElement ParentNode, string childNodeName, string Value)
		{
			XmlNode childNode = CheckAddChildElement(ParentNode, childNodeName);
			if (childNode != null)
				childNode.InnerText = Value;
		}

		/// <summary>
		/// Returns the text from nPos up to the next sep and moves nPos past that separator; the
		/// final token needs no trailing sep. For "10,20", successive calls give "10" (nPos 3),
		/// then "20" (nPos 5), then null. Null also comes back for null or empty Value, and ",5"
		/// yields an empty first token.
		/// </summary>
		internal static string FetchValue(string Value, ref int nPos, char sep)
		{
			if (string.IsNullOrEmpty(Value))
				return null;
			int startPos = nPos;
			while (nPos < Value.Length)
			{
				if (Value[nPos] == sep)
				{
					string result = Value.Substring(startPos, nPos-startPos);
					nPos++;
					return result;
				}
				// Reaching the last character without a separator ends the token there, including
				// that character.
				if (nPos == Value.Length - 1)
				{
					string result = Value.Substring(startPos, nPos - startPos + 1);
					nPos++;
					return result;
				}
				nPos++;
			}
			return null;
		}

		/// <summary>
		/// Builds a path from root to file with ".." steps. It returns file unchanged when root is
		/// empty or the two paths have missing or different roots. Example: root C:\a\b and file
		/// C:\a\c\f.txt give ..\c\f.txt.
		/// </summary>
		public static string GetRelativePath(string root, string file)
		{
			if (string.IsNullOrEmpty(root))
				return file;

			// To relativate paths with GetRelativePath, the locations must share
			// a common root (i.e. drive letter or protocol name)
			string rootPath = Path.GetPathRoot(root);
			string filePath = Path.GetPathRoot(file);
			if (string.IsNullOrEmpty(rootPath) || string.IsNullOrEmpty(filePath) || !LangUtils.SameText(rootPath, filePath))
				return file;

			// make sure we have a full paths
			root = Path.GetFullPath(root);
			file = Path.GetFullPath(file);
		
			// Add separator to end of directories
			if (root[root.Length-1] != Path.DirectorySeparatorChar)
				root = root + Path.DirectorySeparatorChar;

            int i;
			int lastEqualPos = 0;
			// Walks the longest case-insensitive common prefix; lastEqualPos ends on the last
			// matching index.
			for (i = 0; i < root.Length && i < file.Length; i++)
			{
				lastEqualPos = i;
				if (String.Compare(root, i, file, i, 1, true) != 0)
				{
					lastEqualPos = i - 1;
					break;
				}      
			}
			// Backs up to the last separator in the common prefix, so names that only share a
			// start, such as \ab and \ac, do not count as a common folder.
			if (root[lastEqualPos] != Path.DirectorySeparatorChar)
			{
				for (i = lastEqualPos; i >= 0; i--)
				{
					if (root[i] == Path.DirectorySeparatorChar)
					{
						lastEqualPos = i;
						break;
					}
				}
			}
			// First make file path relative
			string filePart = file.Substring(lastEqualPos+1);
			// File lies inside root and needs no ".." steps: root C:\a\ and file C:\a\b.txt give
			// b.txt.
			if (root.Length == lastEqualPos + 1)
				return filePart;
			string upperParts = root.Substring(lastEqualPos+1);
			StringBuilder b = new StringBuilder();
			// Each separator left in the unmatched part of root is one folder to climb; the
			// trailing separator added above makes the last folder count.
			for (int j = 0; j < upperParts.Length; j++)
			{
				if (upperParts[j] == Path.DirectorySeparatorChar)
				{
					b.Append("..");
					b.Append(Path.DirectorySeparatorChar);
				}
			}
			b.Append(filePart);
			return b.ToString();
		}
	}
}
