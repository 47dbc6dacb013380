/*
 * Static helpers for the skin layer. They turn skin text into typed values (decimal or hex
 * integers, colors, rectangles, skin enums, font styles) and most of the …ToStr methods write text
 * that the matching reader parses back. They read and write XML attributes and child elements,
 * matching names case-insensitively, and convert pixel values between a 96-dpi base and the
 * screen's DPI. They also build application-relative and relative file paths. The static
 * constructor runs once before any member is used: it detects the OS version and reads the screen
 * DPI into PixelsPerInch, which every scaling method divides or multiplies by. The parsers share
 * prefix rules: "0x" or "$" marks hex, "#" marks an HTML color and "cl" marks a color name.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;

namespace DORLAVIO.Forms
{
	public static class SkinUtils
	{
		/* the image file filters for common dialog */
		public static string ImageFileFilters = "All Image Formats (*.bmp;*.jpg;*.jpeg;*.gif;*.png;*.tif)|*.bmp;*.jpg;*.jpeg;*.gif;*.png;*.tif" +
			"|Bitmaps   (*.bmp)|*.bmp|GIFs   (*.gif)|*.gif|JPEGs   (*.jpg)|*.jpg;*.jpeg|PNGs   (*.png)|*.png|TIFs   (*.tif)|*.tif|All   Files   (*.*)|*.*";

		/// <summary>
		/// Horizontal logical DPI of the screen. It is read once in the static constructor, and the
		/// ScaleVar methods divide or multiply it against 96.
		/// </summary>
		public readonly static int PixelsPerInch;

		/// <summary>
		/// The sixteen basic colors, dark shades first and then their bright counterparts.
		/// </summary>
		public readonly static Color[] StdColors = new[] {
			#region StdColors
			Color.Black, Color.Maroon, Color.Green, Color.Olive, Color.Navy, Color.Purple, Color.Teal, Color.Gray,
			Color.Silver, Color.Red, Color.Lime, Color.Yellow, Color.Blue, Color.Fuchsia, Color.Aqua, Color.White
			#endregion
		};

		/// <summary>
		/// Filled by InitOSVersion; the three flags below are derived from it by ordinal
		/// comparison.
		/// </summary>
		public readonly static FriendlyOSVersion OSVersion;
		public readonly static bool IsWindowsXPOrUp;
		public readonly static bool IsVistaOrUp;
		public readonly static bool IsWin2KOrUp;

		#region Misc helper functions

		const double FuzzFactor = 1000.0;
		const double ExtendedResolution = 1E-16;
		/// <summary>
		/// DoubleResolution and SingleResolution are the base tolerances SameValue falls back to
		/// when its Epsilon argument is 0.
		/// </summary>
		const double DoubleResolution = 1E-12;
		const double SingleResolution = 9.999999999999999E-05;

		/// <summary>
		/// Leaves osVersion unchanged for platforms or minor versions that are not listed, such as
		/// NT 6.3. Major versions above 6 map to WinNewer.
		/// </summary>
		static void InitOSVersion(ref FriendlyOSVersion osVersion)
		{
			// Platform and version reported by the runtime; the nested switches below map its
			// major and minor numbers to enum members.
			var v = Environment.OSVersion;
			switch (v.Platform) {
				// Windows 95, Windows 98, Windows Me
				case PlatformID.Win32Windows:
					// On the Win32Windows platform only the minor number is checked: 0, 10 and 90
					// select 95, 98 and Me.
					switch (v.Version.Minor) {
						case 0: osVersion = FriendlyOSVersion.Win95; break;
						case 10: osVersion = FriendlyOSVersion.Win98; break;
						case 90: osVersion = FriendlyOSVersion.WinME; break;
					}
					break;
				// Windows NT 3.51, NT 4.0, Windows 2000, Windows XP, Windows 2003
				case PlatformID.Win32NT:
					switch (v.Version.Major) {
						case 3: osVersion = FriendlyOSVersion.NT351; break;
						case 4: osVersion = FriendlyOSVersion.NT40; break;
						// NT 5.0 is Win2K and 5.1 is XP, and every other 5.x minor, for example
						// 5.2, becomes Win2003.
						case 5: {
								switch (v.Version.Minor) {
									case 0: osVersion = FriendlyOSVersion.Win2K; break;
									case 1: osVersion = FriendlyOSVersion.XP; break;
									default:
										osVersion = FriendlyOSVersion.Win2003; break;
								}
							}
							break;
						case 6: {
								switch (v.Version.Minor) {
									case 0:
										osVersion = FriendlyOSVersion.Vista;
										break;
									case 1:
										osVersion = FriendlyOSVersion.Win7;
										break;
									case 2:
										osVersion = FriendlyOSVersion.Win8;
										break;
								}
							}
							break;
						default:
							osVersion = FriendlyOSVersion.WinNewer;
							break;
					}
					break;

			}
		}

		static SkinUtils()
		{
			InitOSVersion(ref OSVersion);
			// These flags rely on FriendlyOSVersion members being declared in ascending release
			// order. When InitOSVersion leaves OSVersion unchanged, it keeps the enum's zero
			// value, and the flags follow from where that value sits in the order.
			IsWin2KOrUp = (OSVersion >= FriendlyOSVersion.Win2K);
			IsWindowsXPOrUp = (OSVersion >= FriendlyOSVersion.XP);
			IsVistaOrUp = (OSVersion >= FriendlyOSVersion.Vista);

			// GetDC with an empty window handle gets the device context of the whole screen; the
			// matching ReleaseDC below passes the same empty handle.
			var dc = new System.Runtime.InteropServices.HandleRef(null, Win32NativeMethods.GetDC(new System.Runtime.InteropServices.HandleRef()));
			// LOGPIXELSX gives horizontal pixels per logical inch, for example 96 at 100% scaling
			// and 120 at 125%.
			PixelsPerInch = Win32NativeMethods.GetDeviceCaps(dc, Win32NativeMethods.LOGPIXELSX);
			Win32NativeMethods.ReleaseDC(new System.Runtime.InteropServices.HandleRef(), dc);
		}

		public static Color[] SysColors 
		{
			get {
				Type t = typeof(SystemColors);
				// Public static properties of SystemColors appear here both as properties and as
				// their getter methods. Only entries of member type Method are invoked, so each
				// color is read once through its getter. This relies on every public static method
				// of SystemColors being parameterless and returning a Color.
				System.Reflection.MemberInfo[] ms = t.GetMembers(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);		
				// Sized for all members, properties included, and trimmed to the number of colors
				// actually read once the loop ends.
				Color[] list = new Color[ms.Length];
				int r = 0;
				Color c;

				foreach (System.Reflection.MemberInfo m in ms) {					
					if (m.MemberType == System.Reflection.MemberTypes.Method) {					
						c = (Color)((System.Reflection.MethodInfo)m).Invoke(null, null);
						list[r] = c;
						r++;
					}
				}

				if (r == list.Length) {
					return list;
				} else {
					Array.Resize(ref list, r);
					return list;
				}
			}
		}

		/// <summary>
		/// Epsilon 0 means the tolerance is scaled to the smaller magnitude, for example 1e-12 ×
		/// min(|A|, |B|), and it is never below 1e-12.
		/// </summary>
		public static bool SameValue(double A, double B, double Epsilon)
		{
			if (Epsilon == 0) {
				// Worked case: A = 1000 and B = 1000.0000000005 give a tolerance of 1000 × 1e-12 =
				// 1e-9, and the difference of 5e-10 is within it, so the values count as the same.
				Epsilon = Math.Max(Math.Min(Math.Abs(A), Math.Abs(B)) * DoubleResolution, DoubleResolution);
			}

			// Subtracting the smaller from the larger keeps the difference non-negative, so a
			// single <= test against Epsilon is enough.
			if (A > B) {
				return (A - B) <= Epsilon;
			}

			return (B - A) <= Epsilon;
		}

		public static int CompareValue(double A, double B, double Epsilon)
		{
			// Values inside the tolerance compare as 0; outside it the result is -1 or 1 by plain
			// ordering. If either value is NaN, every comparison is false, so the result is 1.
			if (SameValue(A, B, Epsilon)) return 0;
			
			if (A < B) return -1;

			return 1;
		}

		public static int CompareValue(double A, double B)
		{
			return CompareValue(A, B, 0);
		}

		public static bool SameValue(Single A, Single B)
		{
			return SameValue(A, B, 0.0F);
		}

		public static bool SameValue(Single A, Single B, Single Epsilon)
		{
			if (Epsilon == 0) {
				// Single values use a base tolerance of about 1e-4. For example 1.0f and 1.00005f
				// differ by 5e-5 and compare as the same.
				Epsilon = (Single)Math.Max(Math.Min(Math.Abs(A), Math.Abs(B)) * SingleResolution, SingleResolution);
			}

			if (A > B) {
				return (A - B) <= Epsilon;
			}

			return (B - A) <= Epsilon;
		}

		public static int CompareValue(Single A, Single B, Single Epsilon)
		{
			if (SameValue(A, B, Epsilon)) return 0;

			if (A < B) return -1;

			return 1;
		}

		public static int CompareValue(Single A, Single B)
		{
			return CompareValue(A, B, 0.0F);
		}

		public static bool SameText(string a, string b)
		{
			// Case-insensitive comparison in the current culture; two null strings compare equal.
			return String.Compare(a, b, true) == 0;
		}

		public static int StrToInt(string str)
		{
			// Accepts "0x1F" and "$1F" as hex and anything else as invariant decimal. A null or
			// empty string throws before parsing, and malformed or out-of-range text throws from
			// Parse. A bare "0x" is too short for the hex branch and fails as decimal.
			char c = str[0];
			if (str.Length >= 3 && c == '0') {
				if (str[1] == 'X' || str[1] == 'x') {
					// HexNumber accepts the full 32-bit pattern, so "0xFFFFFFFF" gives -1 rather
					// than an overflow.
					return int.Parse(str.Substring(2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
				}
			}

			if (c == '$') {
				return int.Parse(str.Substring(1), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
			}

			return int.Parse(str, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static UInt32 StrToUInt32(string str)
		{
			// Same prefix rules as StrToInt, parsed as an unsigned 32-bit value.
			char c = str[0];
			if (str.Length >= 3 && c == '0') {
				if (str[1] == 'X' || str[1] == 'x') {
					return UInt32.Parse(str.Substring(2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
				}
			}

			if (c == '$') {
				return UInt32.Parse(str.Substring(1), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
			}

			return UInt32.Parse(str, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static Int64 StrToInt64(string str)
		{
			// Same prefix rules as StrToInt, parsed as a 64-bit value.
			char c = str[0];
			if (str.Length >= 3 && c == '0') {
				if (str[1] == 'X' || str[1] == 'x') {
					return Int64.Parse(str.Substring(2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
				}
			}

			if (c == '$') {
				return Int64.Parse(str.Substring(1), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
			}

			return Int64.Parse(str, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static UInt64 StrToUInt64(string str)
		{
			// Same prefix rules as StrToInt, parsed as an unsigned 64-bit value.
			char c = str[0];
			if (str.Length >= 3 && c == '0') {
				if (str[1] == 'X' || str[1] == 'x') {
					return UInt64.Parse(str.Substring(2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
				}
			}

			if (c == '$') {
				return UInt64.Parse(str.Substring(1), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
			}

			return UInt64.Parse(str, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static int StrToIntDef(string str, int nDefault)
		{
			// Never throws on bad text: null, empty, malformed and out-of-range input all return
			// nDefault. Example: "$FF" gives 255 and "abc" gives nDefault.
			int n = nDefault;
			if (!String.IsNullOrEmpty (str)) {
				char c = str[0];
				// The hex prefix needs at least one digit after "0x"; "0x" alone goes to the
				// decimal branch and fails there.
				if (str.Length >= 3 && c == '0' && (str[1] == 'X' || str[1] == 'x')) {
					if (!int.TryParse(str.Substring(2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out n)) {							
						n = nDefault;
					}
				} else if (c == '$') {
					if (!int.TryParse(str.Substring(1), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out n)) {
						n = nDefault;
					}
				} else if (!int.TryParse(str, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out n)) {
					n = nDefault;
				}
			}

			return n;
		}

		public static Single StrToFloatDef(string str, Single fDefault)
		{
			Single r;
			r = fDefault;
			// Null or empty text returns fDefault without parsing. Parsing uses the invariant
			// culture, so the decimal separator is always '.'.
			if (!String.IsNullOrEmpty(str)) {
				Single.TryParse(str, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out r);
			}

			return r;
		}

		public static bool StrToBoolDef(string str, bool bDefault)
		{
			bool bRet;
			bRet = bDefault;
			// Null or empty text returns bDefault without parsing; otherwise Boolean.TryParse
			// reads "true" or "false" in any case.
			if (!String.IsNullOrEmpty(str)) {
				Boolean.TryParse(str, out bRet);
			}

			return bRet;
		}

		public static Color StringToColor (string str)
		{
			// Tests the prefixes in order: "$", "#", "0x", then "cl", and any other text is taken
			// as a color name.
			if ( String.IsNullOrEmpty(str)) {
				return Color.Empty;
			}
			char c = str[0];
			if (c == '$') {
				// "$" text is hex COLORREF order, low byte red, and the result is opaque. Example:
				// "$FF" is 255, which is pure red.
				return ColorTranslator.FromWin32( StrToIntDef(str, 0));
			}
			if (c == '#') {
				return ColorTranslator.FromHtml(str);
			}
			if (str.Length >= 3 && c == '0') {
				if (str[1] == 'X' || str[1] == 'x') {
					// The top byte of the value becomes alpha. Example: "0x80FF0000" gives alpha
					// 0x80 and blue 0xFF.
					int bgra = StrToIntDef(str, 0);
					return ColorFrombgra(bgra);
				}
			}
			if (String.Compare(str.Substring(0, 2), "cl", true) == 0) {
				// "clRed" and "CLRed" both resolve through the name "Red".
				return Color.FromName(str.Substring(2));
			}
			return Color.FromName(str);
		}

		static Color ColorFrombgra(int bgra)
		{
			// The byte cast keeps only bits 24–31 as alpha, even when the int is negative.
			// FromWin32 supplies red, green and blue from the low three bytes, and FromArgb then
			// replaces its opaque alpha.
			return Color.FromArgb((byte)(bgra >> 24), ColorTranslator.FromWin32(bgra));
		}

		public static Color StrToColorDef(string str, Color cDefault)
		{
			// Same prefixes as StringToColor plus plain decimal numbers. Any exception thrown
			// while parsing, such as a bad "#" value or an overflow, is swallowed and cDefault is
			// returned.
			try {
				if (String.IsNullOrEmpty(str)) {
					return cDefault;
				}
				char c = str[0];
				if (c == '$') {
					return ColorTranslator.FromWin32(StrToIntDef(str, 0));
				}
				if (c == '#') {
					return ColorTranslator.FromHtml(str);
				}
				if (str.Length >= 3 && c == '0') {
					if (str[1] == 'X' || str[1] == 'x') {
						int bgra = Int32.Parse(str.Substring(2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
						// Length decides whether the top byte is alpha. Up to six hex digits, for
						// example "0xFF0000" (length 8), give opaque blue. Seven or eight digits,
						// for example "0x80FF0000" (length 10), take alpha from the top byte, here
						// 128.
						if (str.Length > 8) {
							return ColorFrombgra(bgra);
						} else {
							return ColorTranslator.FromWin32(bgra);
						}
					}
				}
				if (c >= '0' && c <= '9') {
					int rgb = Int32.Parse(str, System.Globalization.CultureInfo.InvariantCulture);
					// A decimal value with a zero top byte is an opaque COLORREF; otherwise its
					// top byte is alpha. Example: "255" is opaque red.
					if ((rgb & 0xff000000) == 0) {
						return ColorTranslator.FromWin32(rgb);
					} else {
						return ColorFrombgra(rgb);
					}
				}
				if (String.Compare(str.Substring(0, 2), "cl", true) == 0) {
					return Color.FromName(str.Substring(2));
				}
				return Color.FromName(str);
			} catch {
			}
			return cDefault;
		}

		public static string ColorToStr(Color Value)
		{
			if (Value.IsEmpty) {
				return "";
			} else {
				// Named, known and system colors are written as "cl" plus the converter's name,
				// for example "clRed", which StrToColorDef reads back through its "cl" branch.
				if (Value.IsKnownColor || Value.IsNamedColor || Value.IsSystemColor) {
					return "cl" + new ColorConverter().ConvertToInvariantString(Value);
				} else {
					// Other colors are written as COLORREF hex with alpha in the top byte.
					// Example: ARGB(128, 0, 0, 255) becomes "0x80ff0000", and its length of 10
					// makes StrToColorDef restore the alpha.
					return String.Format("0x{0:x}", (UInt32)ColorTranslator.ToWin32(Value) | ((UInt32)Value.A << 24));
				}
			}
		}

		public static string ColorToDispStr(Color Value)
		{
			if (Value.IsEmpty) {
				return "";
			} else {
				if (Value.IsKnownColor || Value.IsNamedColor || Value.IsSystemColor) {
					// Same as ColorToStr but without the "cl" and "0x" prefixes. The hex form
					// therefore does not go through StrToColorDef's hex branch.
					return new ColorConverter().ConvertToInvariantString(Value);
				} else {
					return String.Format("{0:x}", (UInt32)ColorTranslator.ToWin32(Value) | ((UInt32)Value.A << 24));
				}
			}
		}

		/* rectangle define format :  (x, y, width height) */
		public static bool StrToRect(string Value, ref Rectangle rect)
		{
			// n is the read position FetchValue advances past each comma. The four fields are
			// filled in order, and the method returns true only when the fourth (height) has been
			// read.
			int n = 0;
			string strVal;
			int intVal;

			for (int i = 0; i < 4; i++) {
				strVal = FetchValue(Value, ref n, ',');
				if (String.IsNullOrEmpty(strVal)) {
					break;
				}
				// -1 is the failure marker, so unparseable text and a literal -1 both stop the
				// loop. Fields already assigned stay in rect when false is returned. Example:
				// "10,20" sets X and Y and returns false, while "10, 20, 30, 40" fills all four
				// because white space is allowed.
				intVal = StrToIntDef(strVal, -1);
				if (intVal == -1) break;					
				switch (i) {
					case 0: ///left
						rect.X = intVal;
						break;
					case 1: ///Top
						rect.Y = intVal;
						break;
					case 2: ///width
						rect.Width = intVal;
						break;
					case 3: ///height
						rect.Height = intVal;
						return true;
				}
			} ///end for

			return false;
		}

		internal static DORLAVIO.Engine.SkinAlignment StrToSkinAlignment (string Value)
		{
			// A non-negative number is cast straight to the enum without a range check; names are
			// tried only when the text is not a number.
			int n = StrToIntDef(Value, -1);
			if (n >= 0) {
				return (DORLAVIO.Engine.SkinAlignment)n;
			}
			if (String.IsNullOrEmpty(Value)) {
				return DORLAVIO.Engine.SkinAlignment.LeftJustify;
			}
			if (SameText(Value, "Left")) {
				return DORLAVIO.Engine.SkinAlignment.LeftJustify;
			}
			if (SameText(Value, "Center")) {
				return DORLAVIO.Engine.SkinAlignment.Center;
			}
			if (SameText(Value, "Right")) {
				return DORLAVIO.Engine.SkinAlignment.RightJustify;
			}
			///return default alignment
			return DORLAVIO.Engine.SkinAlignment.LeftJustify;
		}

		internal static string SkinAlignmentToStr (DORLAVIO.Engine.SkinAlignment Value)
		{
			// Writes the same names StrToSkinAlignment accepts, so the three known values survive
			// a round trip.
			switch (Value) {
				case DORLAVIO.Engine.SkinAlignment.LeftJustify:
					return "Left";
				case DORLAVIO.Engine.SkinAlignment.Center:
					return "Center";
				case DORLAVIO.Engine.SkinAlignment.RightJustify:
					return "Right";
				default:
					return "";
			}
		}

		internal static DORLAVIO.Engine.SkinFillMode StrToSkinFillMode (string Value)
		{
			if (String.IsNullOrEmpty(Value)) {
				return DORLAVIO.Engine.SkinFillMode.Undefine;
			}
			// The boolean words are accepted as well: "False" maps to None and "True" maps to
			// Stretch.
			if ( SameText(Value, "none") || SameText(Value, "False") ) {
				return DORLAVIO.Engine.SkinFillMode.None;
			}
			if ( SameText(Value, "stretch") || SameText(Value, "True")) {
				return DORLAVIO.Engine.SkinFillMode.Stretch;
			}
			if ( SameText(Value, "center") ) {
				return DORLAVIO.Engine.SkinFillMode.Center;
			}
			if ( SameText(Value, "tile") ) {
				return DORLAVIO.Engine.SkinFillMode.Tile;
			}
			if ( SameText(Value, "HCenterTile") ) {
				return DORLAVIO.Engine.SkinFillMode.HCenterTile;
			}
			if ( SameText(Value, "VCenterTile") ) {
				return DORLAVIO.Engine.SkinFillMode.VCenterTile;
			}
			if ( SameText(Value, "HCenter") ) {
				return DORLAVIO.Engine.SkinFillMode.HCenter;
			}
			if ( SameText(Value, "VCenter") ) {
				return DORLAVIO.Engine.SkinFillMode.VCenter;
			}
			if ( SameText(Value, "Left") ) {
				return DORLAVIO.Engine.SkinFillMode.Left;
			}
			if ( SameText(Value, "Top") ) {
				return DORLAVIO.Engine.SkinFillMode.Top;
			}
			if ( SameText(Value, "Right") ) {
				return DORLAVIO.Engine.SkinFillMode.Right;
			}
			if ( SameText(Value, "Bottom") ) {
				return DORLAVIO.Engine.SkinFillMode.Bottom;
			}
			if ( SameText(Value, "LeftCenter") ) {
				return DORLAVIO.Engine.SkinFillMode.LeftCenter;
			}
			if ( SameText(Value, "RightCenter") ) {
				return DORLAVIO.Engine.SkinFillMode.RightCenter;
			}
			if ( SameText(Value, "TopCenter") ) {
				return DORLAVIO.Engine.SkinFillMode.TopCenter;
			}
			if ( SameText(Value, "BottomCenter") ) {
				return DORLAVIO.Engine.SkinFillMode.BottomCenter;
			}
			///return default
			return DORLAVIO.Engine.SkinFillMode.Undefine;
		}

		internal static string SkinFillModeToStr (DORLAVIO.Engine.SkinFillMode Value)
		{
			// Some names are written in lower case; the reader matches case-insensitively, so each
			// value still parses back. Undefine writes "", which the reader also maps to Undefine.
			switch (Value) {
				case DORLAVIO.Engine.SkinFillMode.Undefine:
					return "";
				case DORLAVIO.Engine.SkinFillMode.None:
					return "none";
				case DORLAVIO.Engine.SkinFillMode.Stretch:
					return "stretch";
				case DORLAVIO.Engine.SkinFillMode.Tile:
					return "tile";
				case DORLAVIO.Engine.SkinFillMode.Center:
					return "center";
				case DORLAVIO.Engine.SkinFillMode.HCenterTile:
					return "HCenterTile";
				case DORLAVIO.Engine.SkinFillMode.VCenterTile:
					return "VCenterTile";
				case DORLAVIO.Engine.SkinFillMode.HCenter:
					return "HCenter";
				case DORLAVIO.Engine.SkinFillMode.VCenter:
					return "VCenter";
				case DORLAVIO.Engine.SkinFillMode.Left:
					return "left";
				case DORLAVIO.Engine.SkinFillMode.Top:
					return "top";
				case DORLAVIO.Engine.SkinFillMode.Right:
					return "right";
				case DORLAVIO.Engine.SkinFillMode.Bottom:
					return "bottom";
				case DORLAVIO.Engine.SkinFillMode.LeftCenter:
					return "LeftCenter";
				case DORLAVIO.Engine.SkinFillMode.RightCenter:
					return "RightCenter";
				case DORLAVIO.Engine.SkinFillMode.TopCenter:
					return "TopCenter";
				case DORLAVIO.Engine.SkinFillMode.BottomCenter:
					return "BottomCenter";
				default:
					return "";
			}
		}

		internal static DORLAVIO.Engine.SkinRegionType StrToSkinRegionType (string Value)
		{
			// Empty text and unrecognised names both give Normal.
			if (String.IsNullOrEmpty(Value)) {
				return DORLAVIO.Engine.SkinRegionType.Normal;
			}
			if ( SameText(Value, "Rect")) {
				return DORLAVIO.Engine.SkinRegionType.Rect;
			}
			if ( SameText(Value, "RoundRect")) {
				return DORLAVIO.Engine.SkinRegionType.RoundRect;
			}
			if ( SameText(Value, "Ellipse")) {
				return DORLAVIO.Engine.SkinRegionType.Ellipse;
			}
			if ( SameText(Value, "Auto")) {
				return DORLAVIO.Engine.SkinRegionType.Auto;
			}
			///return default
			return DORLAVIO.Engine.SkinRegionType.Normal;
		}
		
		internal static DORLAVIO.Engine.SkinTransMode StrToTransparentMode ( string Value)
		{
			// Empty text and unrecognised names both give None.
			if (String.IsNullOrEmpty(Value)) {
				return DORLAVIO.Engine.SkinTransMode.None;
			}
			if ( SameText(Value, "Mask")) {
				return DORLAVIO.Engine.SkinTransMode.Mask;
			}
			if ( SameText(Value, "Alpha")) {
				return DORLAVIO.Engine.SkinTransMode.Alpha;
			}
			///return default
			return DORLAVIO.Engine.SkinTransMode.None;
		}
		
		internal static string SkinTransModeToStr(DORLAVIO.Engine.SkinTransMode Value)
		{
			// "None" is not matched by StrToTransparentMode but still reads back as None through
			// its default.
			switch ( Value) {
				case DORLAVIO.Engine.SkinTransMode.None:
					return "None";
				case DORLAVIO.Engine.SkinTransMode.Alpha:
					return "Alpha";
				case DORLAVIO.Engine.SkinTransMode.Mask:
					return "Mask";
				default:
					return "";
			}
		}
		
		internal static DORLAVIO.Engine.SkinKeepingSizeType StrToKeepingSize (string Value)
		{
			// Empty text gives Undefine, but an unrecognised non-empty name gives Client.
			if (String.IsNullOrEmpty(Value)) {
				return DORLAVIO.Engine.SkinKeepingSizeType.Undefine;
			}
			if ( SameText(Value, "Client")) {
				return DORLAVIO.Engine.SkinKeepingSizeType.Client;
			}
			if ( SameText(Value, "Window")) {
				return DORLAVIO.Engine.SkinKeepingSizeType.Window;
			}
			///return default
			return DORLAVIO.Engine.SkinKeepingSizeType.Client;
		}
		
		internal static string SkinKeepingSizeToStr(DORLAVIO.Engine.SkinKeepingSizeType Value)
		{
			switch ( Value) {
				case DORLAVIO.Engine.SkinKeepingSizeType.Undefine:
					return "";
				case DORLAVIO.Engine.SkinKeepingSizeType.Client:
					return "Client";
				case DORLAVIO.Engine.SkinKeepingSizeType.Window:
					return "Window";
				default:
					return "";
			}
		}

		internal static DORLAVIO.Engine.SkinType StrToSkinType (string Value)
		{
			// Empty text or "Image" gives ImageSlice, and every other value gives Graphics.
			// SkinTypeToStr writes "" for ImageSlice so that it round-trips.
			if ( String.IsNullOrEmpty(Value) || SameText(Value, "Image")) {
				return DORLAVIO.Engine.SkinType.ImageSlice;
			}
			///return default;
			return DORLAVIO.Engine.SkinType.Graphics;
		}

		internal static string SkinTypeToStr(DORLAVIO.Engine.SkinType Value)
		{
			switch ( Value) {
				case DORLAVIO.Engine.SkinType.ImageSlice:
					return "";
				case DORLAVIO.Engine.SkinType.Graphics:
					return "Graphics";
				default:
					return "";
			}
		}
			
		internal static DORLAVIO.Engine.SkinPenStyle StrToPenStyle (string Value)
		{
			// Empty text and unrecognised names both give Solid.
			if (String.IsNullOrEmpty(Value) || SameText("solid", Value)) {
				return DORLAVIO.Engine.SkinPenStyle.Solid;
			}
			if (SameText("dot", Value)) {
				return DORLAVIO.Engine.SkinPenStyle.Dot;
			}
			if ( SameText("dash", Value)) {
				return DORLAVIO.Engine.SkinPenStyle.Dash;
			}
			if ( SameText("dashdot", Value)) {
				return DORLAVIO.Engine.SkinPenStyle.DashDot;
			}
			if ( SameText("dashdotdot", Value)) {
				return DORLAVIO.Engine.SkinPenStyle.DashDotDot;
			}
			if ( SameText("clear", Value)) {
				return DORLAVIO.Engine.SkinPenStyle.Clear;
			}
			///return default
			return DORLAVIO.Engine.SkinPenStyle.Solid;
		}
		
		internal static DORLAVIO.Engine.SkinBrushStyle StrToBrushStyle (string Value)
		{
			// Empty text and unrecognised names both give Solid.
			if (String.IsNullOrEmpty(Value) || SameText("solid", Value)) {
				return DORLAVIO.Engine.SkinBrushStyle.Solid;
			}
			if ( SameText("clear", Value)) {
				return DORLAVIO.Engine.SkinBrushStyle.Clear;
			}
			if ( SameText("horizontal", Value)) {
				return DORLAVIO.Engine.SkinBrushStyle.Horizontal;
			}
			if ( SameText("vertical", Value)) {
				return DORLAVIO.Engine.SkinBrushStyle.Vertical;
			}
			if ( SameText("fdiagonal", Value)) {
				return DORLAVIO.Engine.SkinBrushStyle.FDiagonal;
			}
			if ( SameText("bdiagonal", Value)) {
				return DORLAVIO.Engine.SkinBrushStyle.BDiagonal;
			}
			if ( SameText("cross", Value)) {
				return DORLAVIO.Engine.SkinBrushStyle.Cross;
			}
			if ( SameText("diagcross", Value)) {
				return DORLAVIO.Engine.SkinBrushStyle.DiagCross;
			}
			///return default
			return DORLAVIO.Engine.SkinBrushStyle.Solid;
		}
		
		internal static FontStyle StrToFontStyle (string Value)
		{
			if (String.IsNullOrEmpty(Value)) {
				return FontStyle.Regular;
			}
			// Flags are found by substring search, so any separator works: "bold, italic" and
			// "BoldItalic" both give Bold | Italic.
			FontStyle r = FontStyle.Regular;
			if ( Value.IndexOf("bold", StringComparison.CurrentCultureIgnoreCase) >= 0) { 
				r = r | FontStyle.Bold;
			}
			if ( Value.IndexOf("Underline", StringComparison.CurrentCultureIgnoreCase) >= 0) { 
				r = r | FontStyle.Underline;
			}
			if ( Value.IndexOf("Italic", StringComparison.CurrentCultureIgnoreCase) >= 0) { 
				r = r | FontStyle.Italic;
			}
			if ( Value.IndexOf("Strikeout", StringComparison.CurrentCultureIgnoreCase) >= 0) { 
				r = r | FontStyle.Strikeout;
			}
			
			return r;
		}
		
		internal static DORLAVIO.Engine.SkinArrangeDirection StrToSkinArrangeDir(string Value)
		{
			// Empty text or "Horizontal" gives Horizontal, and any other text gives Vertical.
			if (String.IsNullOrEmpty(Value) || SameText(Value, "Horizontal")) {
				return DORLAVIO.Engine.SkinArrangeDirection.Horizontal;
			}
			///default
			return DORLAVIO.Engine.SkinArrangeDirection.Vertical;
		}
		
		internal static DORLAVIO.Engine.SkinGraphicType StrToSkinGraphicType( string Value)
		{
			// "box", "rectangle" and empty text give Rectangle, while an unrecognised name gives
			// RoundRect.
			if (String.IsNullOrEmpty(Value) || SameText(Value, "box") || SameText(Value, "rectangle")) {
				return DORLAVIO.Engine.SkinGraphicType.Rectangle;
			}
			if ( SameText(Value, "roundrect")) {
				return DORLAVIO.Engine.SkinGraphicType.RoundRect;
			}
			if ( SameText(Value, "ellipse")) {
				return DORLAVIO.Engine.SkinGraphicType.Ellipse;
			}
			if ( SameText(Value, "horizontalline")) {
				return DORLAVIO.Engine.SkinGraphicType.HorizontalLine;
			}
			if ( SameText(Value, "verticalline")) {
				return DORLAVIO.Engine.SkinGraphicType.VerticalLine;
			}
			///return default
			return DORLAVIO.Engine.SkinGraphicType.RoundRect;
		}
		
		internal static DORLAVIO.Engine.SkinShadowStyle StrToSkinShadow (string Value)
		{
			// Empty text or "offset" gives Offset, "double" gives Double, and anything else gives
			// Unknown.
			if (String.IsNullOrEmpty(Value) || SameText(Value, "offset")) {
				return DORLAVIO.Engine.SkinShadowStyle.Offset;
			}
			if ( SameText(Value, "double")) {
				return DORLAVIO.Engine.SkinShadowStyle.Double;
			}
			///return default
			return DORLAVIO.Engine.SkinShadowStyle.Unknown;
		}
		
		internal static string SkinShadowToStr ( DORLAVIO.Engine.SkinShadowStyle Value)
		{
			switch ( Value) {
				case DORLAVIO.Engine.SkinShadowStyle.Unknown:
					return "";
				case DORLAVIO.Engine.SkinShadowStyle.Offset:
					return "offset";
				case DORLAVIO.Engine.SkinShadowStyle.Double:
					return "double";
				default:
					return "";
			}
		}
		
		internal static DORLAVIO.Engine.SkinPosType StrToSkinPos(string Value)
		{
			if (String.IsNullOrEmpty(Value)) {
				return DORLAVIO.Engine.SkinPosType.Unknown;
			} else {
				// As with alignment, a non-negative number is cast to the enum directly before any
				// name is tried.
				int n = StrToIntDef(Value, -1);
				if (n >= 0) {
					return (DORLAVIO.Engine.SkinPosType)n;
				}
				if ( SameText(Value, "TopLeft")) {
					return DORLAVIO.Engine.SkinPosType.TopLeft;
				}
				if ( SameText(Value, "TopRight")) {
					return DORLAVIO.Engine.SkinPosType.TopRight;
				}
				if ( SameText(Value, "BottomLeft")) {
					return DORLAVIO.Engine.SkinPosType.BottomLeft;
				}
				if ( SameText(Value, "BottomRight")) {
					return DORLAVIO.Engine.SkinPosType.BottomRight;
				}
				if ( SameText(Value, "Left")) {
					return DORLAVIO.Engine.SkinPosType.Left;
				}
				if ( SameText(Value, "Top")) {
					return DORLAVIO.Engine.SkinPosType.Top;
				}
				if ( SameText(Value, "Right")) {
					return DORLAVIO.Engine.SkinPosType.Right;
				}
				if ( SameText(Value, "Bottom")) {
					return DORLAVIO.Engine.SkinPosType.Bottom;
				}
				if ( SameText(Value, "Center")) {
					return DORLAVIO.Engine.SkinPosType.Center;
				}
				///return default
				return DORLAVIO.Engine.SkinPosType.Unknown;
			}
		}

		internal static string RectToStr (Rectangle rect)
		{
			// Writes "x,y,width,height" with no spaces, the order StrToRect reads.
			return String.Format("{0},{1},{2},{3}", rect.X, rect.Y, rect.Width, rect.Height);
		}

		public static string GetXmlNodeAttribute(XmlElement Node, string AttrName) 
		{
			// Matches the attribute name case-insensitively and returns the first match, or null
			// when there is none.
			foreach (XmlAttribute att in Node.Attributes) {
				if ( SameText(att.Name, AttrName)) {
					return att.Value;
				}
			}
			return null;
		}

		public static string GetXmlNodeAttribute(XmlElement Node, string AttrName1, string AttrName2) 
		{
			// The second name is a fallback, used when the first attribute is missing or has an
			// empty value.
			string Val = GetXmlNodeAttribute(Node, AttrName1);
			if ( String.IsNullOrEmpty(Val)) {
				Val = GetXmlNodeAttribute(Node, AttrName2);
			}

			return Val;
		}

		public static void SetXmlNodeAttribute (XmlElement Node, string AttrName, string value)
		{
			// Unlike the getters, SetAttribute matches the exact name. An existing attribute that
			// differs only in case is left in place, and a second one is added.
			Node.SetAttribute( AttrName, value ) ;
		}

		public static XmlNode FindChildNode (XmlElement ParentNode, string childNodeName)
		{
			// Scans direct children of any node type and returns the first whose name matches
			// case-insensitively.
			foreach (XmlNode ch in ParentNode.ChildNodes) {
				if ( SameText(ch.Name, childNodeName)) {
					return ch;
				}
			}
			
			return null;
		}

		public static XmlElement CheckAddChildElement(XmlElement ParentNode, string childNodeName)
		{
			XmlNode ch = FindChildNode(ParentNode, childNodeName);
			if ( ch == null) {
				// The element is created in the parent's document, as AppendChild requires. A
				// matching node that is not an element makes the method return null.
				ch = ParentNode.OwnerDocument.CreateElement(childNodeName);
				ParentNode.AppendChild(ch);
			}
			return ch as XmlElement ;
		}

		public static XmlElement AddChildElement (XmlElement ParentNode, string childNodeName)
		{
			// Always appends a new element, even when a child with the same name already exists.
			XmlElement CNode = ParentNode.OwnerDocument.CreateElement(childNodeName);
			ParentNode.AppendChild(CNode);
			
			return CNode;
		}

	
		public static string GetChildNodeInnerText (XmlElement ParentNode, string childNodeName)
		{
			foreach (XmlNode ch in ParentNode.ChildNodes) {
				// Only element children count here. A missing child gives an empty string, whereas
				// the attribute getters give null.
				if ( ch.NodeType == XmlNodeType.Element && SameText(ch.Name, childNodeName)) {
					return ch.InnerText;
				}
			}
			
			return string.Empty;
		}
		
		public static void SetChildNodeInnerText(XmlElement ParentNode, string childNodeName, string Value)
		{
			XmlNode ch = CheckAddChildElement(ParentNode, childNodeName);
			// The null check covers the case where CheckAddChildElement found a matching node that
			// is not an element.
			if (ch != null) {
				ch.InnerText = Value;
			}
		}

		internal static void ScaleVarToScreen(ref int Value)
		{
			// Converts from the 96-dpi base to screen pixels. At 120 dpi, 10 becomes 12.5, and
			// Math.Round's round-half-to-even makes that 12.
			Value = (int)Math.Round(Value * (double)PixelsPerInch / 96.0);
		}

		internal static void ScaleVarFromScreen(ref int Value)
		{
			// The inverse of ScaleVarToScreen: at 120 dpi, 12 becomes 9.6 and rounds to 10. At 96
			// dpi every value is unchanged.
			Value = (int)Math.Round(Value * 96.0 / PixelsPerInch);
		}

		public static int ScaleVarFromScreen(int Value)
		{
			return (int)Math.Round(Value * 96.0 / PixelsPerInch);
		}

		public static Size ScaleVarFromScreen(Size Value)
		{
			return new Size((int)Math.Round(Value.Width * 96.0 / PixelsPerInch),
							(int)Math.Round(Value.Height * 96.0 / PixelsPerInch));
		}

		public static int ScaleVarToScreen(int Value)
		{
			return (int)Math.Round(Value * (double)PixelsPerInch / 96.0);
		}

		public static Size ScaleVarToScreen(Size Value)
		{
			return new Size((int)Math.Round(Value.Width * (double)PixelsPerInch / 96.0),
							(int)Math.Round(Value.Height * (double)PixelsPerInch / 96.0));
		}

		internal static string FetchValue(string Value, ref int nPos, char sep)
		{
			if ( String.IsNullOrEmpty(Value)) {
				return null;
			}
			int oldPos = nPos; ///保存数据起始位置
			while ( nPos < Value.Length) {
				String Param;
				if ( Value[nPos] == sep ) {
					Param = Value.Substring(oldPos, nPos-oldPos);
					nPos = nPos + 1;
					return Param;
				}
				
				if ( nPos == Value.Length-1 ) {
					Param = Value.Substring(oldPos, nPos-oldPos +1);
					nPos = nPos + 1;
					return Param;
				}
				
				nPos = nPos +1;
			}

			return null; ///end while
		}

		internal static bool DecodeSkinName(string ASkinName, out string ItemName, out string PartName)
		{
			if ( String.IsNullOrEmpty(ASkinName)) {
				ItemName = "";
				PartName = "";

				return false;
			}

			int p = 0;
			
			///获取界面名称
			ItemName = FetchValue(ASkinName, ref p, '(');
			bool Has = !String.IsNullOrEmpty(ItemName);
			if ( Has ) {
				///获取界面部件ID
				PartName = FetchValue(ASkinName, ref p, ')');	
			} else {
				PartName = "";
			}
			
			return Has;
		}

		internal static bool DecodeSkinName(string ASkinName, out string ItemName, out int nPartId)
		{
			if ( String.IsNullOrEmpty(ASkinName)) {
				ItemName = "";
				nPartId = 0;
				return false;
			}
			String sPartId;
			bool R = DecodeSkinName (ASkinName, out ItemName, out sPartId);
			if ( R && !String.IsNullOrEmpty(sPartId)) {
				// Part text goes through StrToIntDef, so "$A" gives 10, and an unparseable or
				// missing part gives 0.
				nPartId = StrToIntDef(sPartId, 0);
			} else {
				nPartId = 0;
			}
			
			return R;
		}

		internal static string EncodeSkinName (string ASkinName, int nPart)
		{
			if (String.IsNullOrEmpty(ASkinName)) {
				return "";
			}
			// Part 0 is written as the bare name, which DecodeSkinName reads back as part 0.
			// Example: ("Button", 3) becomes "Button(3)".
			if (nPart == 0) {
				return ASkinName;
			}

			return String.Format("{0}({1})", ASkinName, nPart);
		}

		public static string ExpandAppFileName(string FileName)
		{
			// Path.Combine returns FileName unchanged when it is already rooted.
			return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.ExecutablePath), FileName);
		}
		
		public static string ExpandAppDirFileName(string ADir, string FileName)
		{
			return System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.ExecutablePath), ADir), FileName);
		}

		public static string GetRelativePath(string root, string file)
		{
			if (String.IsNullOrEmpty(root)) {
				return file;
			}

			// Paths on different roots, or paths without a root, cannot be made relative, so file
			// is returned as given.
			string r = System.IO.Path.GetPathRoot(root);
			string f = System.IO.Path.GetPathRoot(file);
			if ( String.IsNullOrEmpty(r) || String.IsNullOrEmpty(f) || !SameText(r, f)) {
				return file;
			}

			root = System.IO.Path.GetFullPath(root);
			file = System.IO.Path.GetFullPath(file);

			// The trailing separator makes the last directory of root count as a full component in
			// the scan below.
			if ( root[root.Length-1] != System.IO.Path.DirectorySeparatorChar) {
				root = root + System.IO.Path.DirectorySeparatorChar;
			}

			int i = 0, j;
			// Compares character by character, ignoring case. After the loop, i is the last
			// matching index, or the last index checked when one string ends first.
			for ( j =0; j < root.Length && j < file.Length; j ++) {
				i = j;
				if ( String.Compare(root, j, file, j, 1, true) != 0) {
					i = j -1;
					break;
				}
			}
			
			// When the match ends inside a directory name, the split is moved back to the last
			// separator. Example: "C:\ab\" against "C:\ac\f" gives "..\ac\f".
			if ( root[i] != System.IO.Path.DirectorySeparatorChar) {
				for ( j = i; j >=0; j --) {
					if ( root[j] == System.IO.Path.DirectorySeparatorChar) {
						i = j;
						break;
					}
				}
			}

			string subfile = file.Substring(i+1);
			// When all of root matches, file is inside it. Example: root "C:\a" and file
			// "C:\a\x.txt" give "x.txt".
			if ( root.Length == i + 1 ) {
				return subfile;
			}
			string back = root.Substring(i+1);
			System.Text.StringBuilder s = new System.Text.StringBuilder();
			// Each separator left in root's unmatched tail adds one "..\". Example: root "C:\a\b"
			// and file "C:\a\c\d.txt" give "..\c\d.txt".
			for ( j = 0; j < back.Length; j++) {
				if ( back[j] == System.IO.Path.DirectorySeparatorChar ) {
					s.Append("..");
					s.Append(System.IO.Path.DirectorySeparatorChar);
				}
			}

			s.Append(subfile);

			return s.ToString();
		}

		public static int KeyboardDelay 
		{
			get {
				// The system setting runs from 0 to 3, giving 250, 500, 750 or 1000 milliseconds;
				// the Max keeps the result at 250 or above.
				return Math.Max(250, 250 + SystemInformation.KeyboardDelay * 250);
			}
		}

		public static int KeyboardSpeed
		{
			get {
				// The system setting runs from 0 to 31. 0 gives 400 and 31 gives 400 / 11.88,
				// which is 33; the result never goes below 30.
				return Math.Max(30, (int)(400 / (SystemInformation.KeyboardSpeed / 2.85 + 1)));
			}
		}

		public static bool WmCtlColorControl(ref Message m)
		{
			// LParam carries the window handle of the child control. Only a handle owned by a
			// managed Control is handled here.
			Control child = Control.FromHandle(m.LParam);
			if ( child != null ) {
				// The message is sent to that child with 8192 added to its id. The child's reply
				// goes into m.Result, and a non-zero reply means the child handled it.
				m.Result = Win32NativeMethods.SendMessage(new System.Runtime.InteropServices.HandleRef(child, child.Handle),
						m.Msg + 8192, m.WParam, m.LParam);
				if ( m.Result != IntPtr.Zero )
					return true;
			}
			
			// False leaves default processing to the caller. When no child is found, m.Result is
			// not touched.
			return false;
		}

		/// <summary>
		///  Returns an image of the thumbnail of the specified image
		/// </summary>
		/// <param name="image">the image object</param>
		/// <param name="thumbSize">the size of thumbnail</param>
		/// <returns>an image of the thumbnail of the specified <paramref name="image"/></returns>
		public static Image GetThumbnailImage(Image image, Size thumbSize)
		{
			// Aspect ratios are compared by cross-multiplying, which avoids floating point; the
			// dimension that would distort the image is shrunk.
			Size orig = image.Size;
			int widthTimesThumbHeight = orig.Width * thumbSize.Height;
			int heightTimesThumbWidth = orig.Height * thumbSize.Width;

			/* auto adjust dimensions */
			if (widthTimesThumbHeight != heightTimesThumbWidth && thumbSize.Width > 0 && thumbSize.Height > 0) {
				if (widthTimesThumbHeight < heightTimesThumbWidth) {
					// Integer division truncates. Example: a 400x200 image with a 100x100
					// thumbnail gives 200×100 = 20000 / 400 = 50 for the height, so the result is
					// 100x50.
					thumbSize.Width = widthTimesThumbHeight / orig.Height;
				} else {
					thumbSize.Height = heightTimesThumbWidth / orig.Width;
				}
			}
			// A zero or negative requested size skips the adjustment and is passed as it is; the
			// callback and data arguments are the null values GetThumbnailImage accepts.
			return image.GetThumbnailImage(thumbSize.Width, thumbSize.Height, null, IntPtr.Zero);
		}
		#endregion
	}
}
