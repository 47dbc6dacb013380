using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using DORLAVIO.GDI;

namespace DORLAVIO.Forms
{
	/// <summary>
	/// Handles text-rendering operations for non-GDI+ paint operations.
	/// </summary>
	public sealed class GPTextRenderer 
	{
		/// <summary>
		/// The private constructor means no instances can be created outside the class, so only the
		/// static members are used.
		/// </summary>
		private GPTextRenderer()
		{
		}

		/// <summary>
		/// Draws the specified text at the specified location with the specified Graphics object, font, and color.
		/// </summary>
		/// <param name="dc">The Graphics object to draw with.</param>
		/// <param name="text">The text to draw.</param>
		/// <param name="font">The Font to use when drawing.</param>
		/// <param name="pt">The location to draw at.</param>
		/// <param name="foreColor">The foreground text color.</param>
		public static void DrawText(Graphics dc, string text, Font font, Point pt, Color foreColor)
		{
			// Only dc is checked here. Text and font are passed to DrawString as given.
			if (dc == null) 
			{
				throw new ArgumentNullException("dc");
			}

			using (Brush brush = new SolidBrush(foreColor)) 
			{
				dc.DrawString(text, font, brush, (PointF)pt);
			}
		}
		
		/// <summary>
		/// Draws the specified text with the specified background color, at the specified location using the specified Graphics object, with the specified color and font.
		/// </summary>
		/// <param name="dc">The Graphics object to draw with.</param>
		/// <param name="text">The string to draw.</param>
		/// <param name="font">A Font that represents the font of the text.</param>
		/// <param name="pt">A Point that represents the upper-left corner of the text.</param>
		/// <param name="foreColor">A Color that represents the color of the text.</param>
		/// <param name="backColor">A Color that represents the background color that the text will be drawn in.</param>
		public static void DrawText(Graphics dc, string text, Font font, Point pt, Color foreColor, Color backColor)
		{
			if (dc == null) 
			{
				throw new ArgumentNullException("dc");
			}

			// draw the background color
			if (!backColor.IsEmpty) 
			{
				using (Brush brush = new SolidBrush(backColor)) 
				{
					// measure the text sizes
					SizeF textSize = dc.MeasureString(text, font);
					// The fill size comes from MeasureString without flags and is truncated by
					// ToSize, so 40.7 by 15.3 fills 40 by 15.
					dc.FillRectangle(brush, new Rectangle(pt, textSize.ToSize()));
				}
			}

			// The background is painted first so the text is drawn over it.
			DrawText(dc, text, font, pt, foreColor);
		}

		/// <summary>
		/// Draws the specified text with the specified background color, at the specified location using the specified Graphics object, with the specified color and font.
		/// </summary>
		/// <param name="dc">The Graphics object to draw with.</param>
		/// <param name="text">The string to draw.</param>
		/// <param name="font">A Font that represents the font of the text.</param>
		/// <param name="pt">A Point that represents the upper-left corner of the text.</param>
		/// <param name="foreColor">A Color that represents the color of the text.</param>
		/// <param name="flags">A bitwise combination of the TextFormatFlags values.</param>
		public static void DrawText(Graphics dc, string text, Font font, Point pt, Color foreColor, TextFormatFlags flags)
		{
			if (dc == null) 
			{
				throw new ArgumentNullException("dc");
			}
			
			// The flags reach GDI+ only through this StringFormat, so only the flags
			// TextFormatToStringFormat maps have any effect.
			StringFormat strFormat = TextFormatToStringFormat(flags);

			using (Brush brush = new SolidBrush(foreColor)) 
			{
				dc.DrawString(text, font, brush, (PointF)pt, strFormat);
			}
		}

		/// <summary>
		/// Draws the specified text with the specified background color, at the specified location using the specified Graphics object, with the specified color and font.
		/// </summary>
		/// <param name="dc">The Graphics object to draw with.</param>
		/// <param name="text">The string to draw.</param>
		/// <param name="font">A Font that represents the font of the text.</param>
		/// <param name="pt">A Point that represents the upper-left corner of the text.</param>
		/// <param name="foreColor">A Color that represents the color of the text.</param>
		/// <param name="backColor">A Color that represents the background color that the text will be drawn in.</param>
		/// <param name="flags">A bitwise combination of the TextFormatFlags values.</param>
		public static void DrawText(Graphics dc, string text, Font font, Point pt, Color foreColor, Color backColor, TextFormatFlags flags)
		{
			if (dc == null) 
			{
				throw new ArgumentNullException("dc");
			}

			StringFormat strFormat = TextFormatToStringFormat(flags);

			// draw the background color
			if (!backColor.IsEmpty) 
			{
				using (Brush brush = new SolidBrush(backColor)) 
				{	
					// measure the text sizes
					SizeF textSize = dc.MeasureString(text, font);
					// The background is measured without strFormat, so its size can differ from
					// the text drawn with the flags when they trim, wrap or change prefixes.
					dc.FillRectangle(brush, new Rectangle(pt, textSize.ToSize()));
				}
			}

			using (Brush brush = new SolidBrush(foreColor)) 
			{
				dc.DrawString(text, font, brush, (PointF)pt, strFormat);
			}
		}

		/// <summary>
		/// Draws the specified text with the specified background color, at the specified location using the specified Graphics object, with the specified color and font.
		/// </summary>
		/// <param name="dc">The Graphics object to draw with.</param>
		/// <param name="text">The string to draw.</param>
		/// <param name="font">A Font that represents the font of the text.</param>
		/// <param name="bounds">A Rectangle that represents the control's bounds within which to draw in.</param>
		/// <param name="foreColor">A Color that represents the color of the text.</param>
		public static void DrawText(Graphics dc, string text, Font font, Rectangle bounds, Color foreColor)
		{
			if (dc == null) 
			{
				throw new ArgumentNullException("dc");
			}

			using (Brush brush = new SolidBrush(foreColor)) 
			{
				// Without a StringFormat, GDI+ wraps at the width of bounds and clips to the
				// rectangle.
				dc.DrawString(text, font, brush, (RectangleF)bounds);
			}
		}

		/// <summary>
		/// Draws the specified text with the specified background color, at the specified location using the specified Graphics object, with the specified color and font.
		/// </summary>
		/// <param name="dc">The Graphics object to draw with.</param>
		/// <param name="text">The string to draw.</param>
		/// <param name="font">A Font that represents the font of the text.</param>
		/// <param name="bounds">A Rectangle that represents the control's bounds within which to draw in.</param>
		/// <param name="foreColor">A Color that represents the color of the text.</param>
		/// <param name="backColor">A Color that represents the background color that the text will be drawn in.</param>
		public static void DrawText(Graphics dc, string text, Font font, Rectangle bounds, Color foreColor, Color backColor)
		{
			if (dc == null) 
			{
				throw new ArgumentNullException("dc");
			}

			// draw the background color
			if (!backColor.IsEmpty) 
			{
				using (Brush brush = new SolidBrush(backColor)) 
				{
					// With a bounds rectangle the whole rectangle is filled, not just the extent
					// of the text.
					dc.FillRectangle(brush, bounds);
				}
			}

			using (Brush brush = new SolidBrush(foreColor)) 
			{
				dc.DrawString(text, font, brush, (RectangleF)bounds);
			}
		}

		/// <summary>
		/// Draws the specified text with the specified background color, at the specified location using the specified Graphics object, with the specified color and font.
		/// </summary>
		/// <param name="dc">The Graphics object to draw with.</param>
		/// <param name="text">The string to draw.</param>
		/// <param name="font">A Font that represents the font of the text.</param>
		/// <param name="bounds">A Rectangle that represents the control's bounds within which to draw in.</param>
		/// <param name="foreColor">A Color that represents the color of the text.</param>
		/// <param name="flags">A bitwise combination of the TextFormatFlags values.</param>
		public static void DrawText(Graphics dc, string text, Font font, Rectangle bounds, Color foreColor, TextFormatFlags flags)
		{
			if (dc == null) 
			{
				throw new ArgumentNullException("dc");
			}

			using (Brush brush = new SolidBrush(foreColor)) 
			{
				StringFormat strFormat = TextFormatToStringFormat(flags);
				dc.DrawString(text, font, brush, (RectangleF)bounds, strFormat);
			}
		}

		/// <summary>
		/// Draws the specified text with the specified background color, at the specified location using the specified Graphics object, with the specified color and font.
		/// </summary>
		/// <param name="dc">The Graphics object to draw with.</param>
		/// <param name="text">The string to draw.</param>
		/// <param name="font">A Font that represents the font of the text.</param>
		/// <param name="bounds">A Rectangle that represents the control's bounds within which to draw in.</param>
		/// <param name="foreColor">A Color that represents the color of the text.</param>
		/// <param name="backColor">A Color that represents the background color that the text will be drawn in.</param>
		/// <param name="flags">A bitwise combination of the TextFormatFlags values.</param>
		public static void DrawText(Graphics dc, string text, Font font, Rectangle bounds, Color foreColor, Color backColor, TextFormatFlags flags)
		{
			if (dc == null) 
			{
				throw new ArgumentNullException("dc");
			}

			// draw the background color
			if (!backColor.IsEmpty) 
			{
				using (Brush brush = new SolidBrush(backColor)) 
				{
					dc.FillRectangle(brush, bounds);
				}
			}

			using (Brush brush = new SolidBrush(foreColor)) 
			{
				StringFormat strFormat = TextFormatToStringFormat(flags);
				dc.DrawString(text, font, brush, (RectangleF)bounds, strFormat);
			}
		}

		/// <summary>
		/// Converts the TextFormatFlags into the internal text format flags, keeping only the low 24 bits
		/// when any of the higher bits are set.
		/// </summary>
		private static IntTextFormatFlags GetIntTextFormatFlags(TextFormatFlags flags)
		{
			// When the top eight bits are clear, the value is cast across unchanged.
			if (((int)flags & unchecked((int)0xFF000000)) == 0)
			{
				// we don't need to do a translation here.
				return (IntTextFormatFlags) flags;
			}
			
			// Only the low 24 bits survive when any high bit is set, for example 0x01000010 gives
			// 0x00000010.
			IntTextFormatFlags FormatFlagsMask = (IntTextFormatFlags)((int)flags & 0x00FFFFFF);
			return FormatFlagsMask;
		}

		/// <summary>
		/// Determines the size of the area in which the text string will be drawn.
		/// </summary>
		public static Size MeasureText(string text, Font font, TextRenderingHint renderHint)
		{
			// Null or empty text returns Size.Empty without creating a measurement Graphics.
			if (string.IsNullOrEmpty(text)) 
			{
				return Size.Empty;
			}

			using (Graphics dc = CreateMeasurementGraphics())
			{
				// The hint is set before measuring because MeasureString results depend on it.
				dc.TextRenderingHint = renderHint;
				// Ceiling rounds up so the returned size always covers the text, for example 12.2
				// by 15.01 becomes 13 by 16.
				return Size.Ceiling(dc.MeasureString(text, font));
			}
		}
			
		/// <summary>
		/// Determines the size of the area in which the text string will be drawn, within the specified area, using the specified Graphics object.
		/// </summary>
		public static Size MeasureText(string text, Font font, Size proposedSize, TextRenderingHint renderHint)
		{
			if (string.IsNullOrEmpty(text)) 
			{
				return Size.Empty;
			}

			using (Graphics dc = CreateMeasurementGraphics())
			{
				dc.TextRenderingHint = renderHint;
				// proposedSize limits the layout area, so the text wraps to its width.
				return Size.Ceiling(dc.MeasureString(text, font, proposedSize));
			}
		}
		
		/// <summary>
		/// Determines the size of the area in which the text string will be drawn, within the specified area, using the specified Graphics object.
		/// </summary>
		public static Size MeasureText(string text, Font font, Size proposedSize, TextFormatFlags flags, TextRenderingHint renderHint)
		{
			if (string.IsNullOrEmpty(text)) 
			{
				return Size.Empty;
			}

			using (Graphics dc = CreateMeasurementGraphics())
			{
				dc.TextRenderingHint = renderHint;

				StringFormat strFormat = TextFormatToStringFormat(flags);
				return Size.Ceiling(dc.MeasureString(text, font, proposedSize, strFormat));
			}
		}

		/// <summary>
		/// Determines the size of the area in which the text string will be drawn using the specified Graphics object.
		/// </summary>
		public static Size MeasureText(Graphics dc, string text, Font font)
		{
			// dc is checked before text, so a null dc throws even when the text is empty.
			if (dc == null) 
			{
				throw new ArgumentNullException("dc");
			}

			if (string.IsNullOrEmpty(text)) 
			{
				return Size.Empty;
			}

			SizeF textSize = dc.MeasureString(text, font);

			return Size.Ceiling(textSize);
		}
		
		/// <summary>
		/// Determines the size of the area in which the text string will be drawn using the specified Graphics object.
		/// </summary>
		public static Size MeasureText(Graphics dc, string text, Font font, Size proposedSize)
		{
			if (dc == null) 
			{
				throw new ArgumentNullException("dc");
			}

			if (string.IsNullOrEmpty(text)) 
			{
				return Size.Empty;
			}

			Size s = Size.Ceiling(dc.MeasureString(text, font, proposedSize));
			return s;
		}
		
		/// <summary>
		/// Determines the size of the area in which the text string will be drawn using the specified Graphics object.
		/// </summary>
		public static Size MeasureText(Graphics dc, string text, Font font, Size proposedSize, TextFormatFlags flags)
		{
			if (dc == null) 
			{
				throw new ArgumentNullException("dc");
			}

			if (string.IsNullOrEmpty(text)) 
			{
				return Size.Empty;
			}

			StringFormat strFormat = TextFormatToStringFormat(flags);

			SizeF s = dc.MeasureString(text, font, proposedSize, strFormat);
			// Ceiling rounds up, so 10.6 by 14.2 gives 11 by 15, as in the other overloads.
			return Size.Ceiling(s);
		}

		/// <summary>
		/// Creates a Graphics object for measuring text with different default settings than the ones
		/// GDI+ uses.
		/// </summary>
		public static Graphics CreateMeasurementGraphics()
		{
			// Every call wraps the same cached measurement device context. Callers dispose the
			// returned Graphics, as the MeasureText overloads do with using. Without a measurement
			// DC (the Windows API stand-in gives none) a Graphics on a small bitmap measures the
			// same way; Mono's FromHdcInternal would make no Graphics and would hand that null DC
			// to GDI+ as its X display.
			IntPtr hdc = WindowsGraphicsCacheManager.MeasurementGraphics.DeviceContext.Hdc;
			return hdc != IntPtr.Zero ? Graphics.FromHdcInternal(hdc) : Graphics.FromImage(MeasurementBitmap);
		}

		[ThreadStatic]
		private static Bitmap measurementBitmap;

		private static Bitmap MeasurementBitmap
		{
			get { return measurementBitmap ?? (measurementBitmap = new Bitmap(1, 1)); }
		}

		/// <summary>
		/// Determines the disabled text color for the specified background color: ControlDark, or a darker
		/// shade of the background color when the background is darker than the Control color.
		/// </summary>
		internal static Color DisabledTextColor(Color backColor)
		{
			// ControlDark is used unless the background is darker than Control. In that case a
			// darker shade of the background itself is returned.
			Color foreColor = SystemColors.ControlDark;
			if (SkinControlPaint.IsDarker(backColor, SystemColors.Control))
				foreColor = ControlPaint.Dark(backColor);
			return foreColor;
		}
		
		/// <summary>
		/// Converts a set of TextFormatFlags into a StringFormat object to ready it for use in GDI+ painting.
		/// </summary>
		public static StringFormat TextFormatToStringFormat(TextFormatFlags flags)
		{
			ContentAlignment align;
			
			// Right is tested before HorizontalCenter and Bottom before VerticalCenter, so Right
			// and Bottom win when both are set. Left and Top are zero in TextFormatFlags and
			// cannot be tested, so they are the fall-through cases and no alignment flags gives
			// TopLeft.
			bool rightAlign = (flags & TextFormatFlags.Right) == TextFormatFlags.Right;
			bool centerAlign = (flags & TextFormatFlags.HorizontalCenter) == TextFormatFlags.HorizontalCenter;
			bool vCenter = (flags & TextFormatFlags.VerticalCenter) == TextFormatFlags.VerticalCenter;

			bool bottom = (flags & TextFormatFlags.Bottom) == TextFormatFlags.Bottom;
			
			if (rightAlign) 
			{
				if (bottom)	
				{
					align = ContentAlignment.BottomRight;
				}
				else if (vCenter)	
				{
					align = ContentAlignment.MiddleRight;
				}
				else	
				{
					align = ContentAlignment.TopRight;
				}
			}
			else if (centerAlign)
			{
				if (bottom)	
				{
					align = ContentAlignment.BottomCenter;
				}
				else if (vCenter)	
				{
					align = ContentAlignment.MiddleCenter;
				}
				else	
				{
					align = ContentAlignment.TopCenter;
				}
			}
			else 
			{
				if (bottom) 
				{
					align = ContentAlignment.BottomLeft;
				}
				else 
				if (vCenter) 
				{
					align = ContentAlignment.MiddleLeft;
				}
				else
				{
					align = ContentAlignment.TopLeft;
				}
			}

			// EndEllipsis turns on character ellipsis trimming. LineLimit lays out only whole
			// lines, so the ellipsis ends the last fully visible line instead of a clipped one.
			bool rtlHack = (flags & TextFormatFlags.EndEllipsis) == TextFormatFlags.EndEllipsis;
			// The flags below are OR'd onto FormatFlags, so any flags the alignment format already
			// carries are kept.
			StringFormat strFormat = SkinControlPaint.StringFormatForAlignment(align);

			// The right-to-left direction is added on top of the alignment chosen above.
			if ((flags & TextFormatFlags.RightToLeft) == TextFormatFlags.RightToLeft) 
			{
				strFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
			}
			
			if (rtlHack)
			{
				strFormat.Trimming = StringTrimming.EllipsisCharacter;
				strFormat.FormatFlags |= StringFormatFlags.LineLimit;
			}
			//  process mnemonic
			if ((flags & TextFormatFlags.NoPrefix) == TextFormatFlags.NoPrefix)
			{
				strFormat.HotkeyPrefix = HotkeyPrefix.None;
			}
			else if ((flags & TextFormatFlags.HidePrefix) == TextFormatFlags.HidePrefix)
			{
				strFormat.HotkeyPrefix = HotkeyPrefix.Hide;
			}
			else
			{
				strFormat.HotkeyPrefix = HotkeyPrefix.Show;
			}

			// Without WordBreak, NoWrap keeps each line unwrapped, so text breaks only at explicit
			// line breaks.
			if ((flags & TextFormatFlags.WordBreak) != TextFormatFlags.WordBreak) 
			{
				strFormat.FormatFlags |= StringFormatFlags.NoWrap;
			}

			// NoClip lets glyphs draw outside the layout rectangle instead of being cut at its
			// edge.
			if ((flags & TextFormatFlags.NoClipping) == TextFormatFlags.NoClipping) 
			{
				strFormat.FormatFlags |= StringFormatFlags.NoClip;
			}

			return strFormat;
		}
	}
}
