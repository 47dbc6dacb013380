using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using DORLAVIO.GDI;

namespace DORLAVIO.Forms
{
	/// <summary>
	/// Draws and measures text with GDI (DrawText) on any device context, through WindowsGraphics.
	/// Its GDI+ twin is GPTextRenderer.
	/// </summary>
	public sealed class GDITextRenderer
	{
		private GDITextRenderer()
		{
		}

		/// <summary>
		/// Draws the text centred in bounds.
		/// </summary>
		public static void DrawText(IDeviceContext dc, string text, Font font, Rectangle bounds, Color foreColor)
		{
			DrawText(dc, text, font, bounds, foreColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
		}

		/// <summary>
		/// Draws the text in bounds as the flags say. With a GDI+ Graphics the PreserveGraphics*
		/// flags keep its clip and translation.
		/// </summary>
		public static void DrawText(IDeviceContext dc, string text, Font font, Rectangle bounds, Color foreColor, TextFormatFlags flags)
		{
			if (dc == null)
			{
				throw new ArgumentNullException("dc");
			}

			// The hint is read first: a Graphics cannot be used while the wrapper holds its HDC.
			TextRenderingHint hint = GetTextRenderingHint(dc);
			using (WindowsGraphicsWrapper wgr = new WindowsGraphicsWrapper(dc, flags))
			{
				using (WindowsFont wf = WindowsFont.FromFont(font, hint))
				{
					wgr.WindowsGraphics.DrawText(text, wf, bounds, foreColor, GetIntTextFormatFlags(flags));
				}
			}
		}

		/// <summary>
		/// The size of the text on dc, without a width limit.
		/// </summary>
		public static Size MeasureText(IDeviceContext dc, string text, Font font)
		{
			return MeasureText(dc, text, font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.Default);
		}

		public static Size MeasureText(IDeviceContext dc, string text, Font font, Size proposedSize, TextFormatFlags flags)
		{
			if (dc == null)
			{
				throw new ArgumentNullException("dc");
			}

			if (string.IsNullOrEmpty(text))
			{
				return Size.Empty;
			}

			TextRenderingHint hint = GetTextRenderingHint(dc);
			using (WindowsGraphicsWrapper wgr = new WindowsGraphicsWrapper(dc, flags))
			{
				using (WindowsFont wf = WindowsFont.FromFont(font, hint))
				{
					return wgr.WindowsGraphics.MeasureText(text, wf, proposedSize, GetIntTextFormatFlags(flags));
				}
			}
		}

		/// <summary>
		/// The size of the text on the screen, with the text quality of renderHint.
		/// </summary>
		public static Size MeasureText(string text, Font font, TextRenderingHint renderHint)
		{
			return MeasureText(text, font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.Default, renderHint);
		}

		public static Size MeasureText(string text, Font font, Size proposedSize, TextRenderingHint renderHint)
		{
			return MeasureText(text, font, proposedSize, TextFormatFlags.Default, renderHint);
		}

		public static Size MeasureText(string text, Font font, Size proposedSize, TextFormatFlags flags, TextRenderingHint renderHint)
		{
			if (string.IsNullOrEmpty(text))
			{
				return Size.Empty;
			}

			using (WindowsFont wf = WindowsFont.FromFont(font, renderHint))
			{
				return WindowsGraphicsCacheManager.MeasurementGraphics.MeasureText(text, wf, proposedSize, GetIntTextFormatFlags(flags));
			}
		}

		/// <summary>
		/// The colour of disabled text on backColor: ControlDark, or a darker shade of backColor
		/// when that is darker than Control.
		/// </summary>
		public static Color DisabledTextColor(Color backColor)
		{
			Color foreColor = SystemColors.ControlDark;
			if (backColor.GetBrightness() < SystemColors.Control.GetBrightness())
			{
				foreColor = ControlPaint.Dark(backColor);
			}
			return foreColor;
		}

		/// <summary>
		/// The DrawText flags are the low 24 bits of TextFormatFlags; the bits above them only
		/// steer the wrapper.
		/// </summary>
		private static IntTextFormatFlags GetIntTextFormatFlags(TextFormatFlags flags)
		{
			return (IntTextFormatFlags)((int)flags & 0x00FFFFFF);
		}

		/// <summary>
		/// The text quality the device context asks for.
		/// </summary>
		private static TextRenderingHint GetTextRenderingHint(IDeviceContext dc)
		{
			Graphics g = dc as Graphics;
			if (g != null)
			{
				return g.TextRenderingHint;
			}
			WindowsGraphics wg = dc as WindowsGraphics;
			DeviceContext deviceContext = wg != null ? wg.DeviceContext : dc as DeviceContext;
			return deviceContext != null ? deviceContext.TextRenderingHint : TextRenderingHint.SystemDefault;
		}
	}
}
