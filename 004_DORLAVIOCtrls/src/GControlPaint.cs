/*
 * Static painting helpers for skinned controls, covering fills, lines, native frame controls,
 * focus rectangles, 3D borders, layered text effects, progress bars and insert marks. Most drawing
 * methods pick one of two paths: the GDI path through WindowsGraphics and native calls, or the
 * GDI+ path through Graphics. The GDI path is taken for fully opaque colors when transparency is
 * not being rendered, and those methods then set NeedFixAlpha on the SkinPaintEventArgs they were
 * given. The native wrappers route an IDeviceContext through WindowsGraphicsWrapper, keeping the
 * caller's clipping and translate transform. The progress bar and the text effects build their
 * look from several clipped or offset passes drawn in a fixed order.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using DORLAVIO.Forms;
using DORLAVIO.GDI;
using DORLAVIO.Engine;
using IntNativeMethods = DORLAVIO.GDI.IntNativeMethods;
using Win32NativeMethods = DORLAVIO.Forms.Win32NativeMethods;
namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Holds only static members, so callers use it as a library of painting routines rather than
    /// creating instances.
    /// </summary>
    public sealed class GControlPaint
    {
        /// <summary>
        /// Complements each RGB byte and keeps alpha unchanged; for example R = 200 becomes
        /// (byte)~200 = 55, which is 255 - 200.
        /// </summary>
        public static Color InvertColor(Color color)
        {
            return Color.FromArgb(color.A, (byte)~color.R, (byte)~color.G, (byte)~color.B);
        }

        /// <summary>
        /// Colors with alpha 255 are filled through a GDI brush when the device context is not
        /// rendering transparency, and NeedFixAlpha is then set. Partly transparent colors go
        /// through GDI+ so they blend. Alpha 0 draws nothing at all.
        /// </summary>
        public static void PaintBackColor(SkinPaintEventArgs args, Rectangle rect, Color fillColor)
        {
            if (fillColor.A == 255 && !args.DC.RenderTransparency)
            {
                using (WindowsBrush brush = new WindowsSolidBrush(args.DC, fillColor))
                {
                    args.WinGraphics.FillRectangle(brush, rect);
                }
                // Records that plain GDI output went onto the surface; the flag is left for the
                // event args' owner to act on.
                args.NeedFixAlpha = true;
            }
            else if (fillColor.A > 0)
            {
                FillRectangle(args.Graphics, rect, fillColor);
            }
        }

        /// <summary>
        /// Changes to the Graphics state are made inside a container, so the caller's SmoothingMode
        /// is back in place after EndContainer runs, even when FillRectangle throws.
        /// </summary>
        public static void FillRectangle(Graphics graphics, Rectangle rect, Color fillColor)
        {
            using (Brush brush = new SolidBrush(fillColor))
            {
                GraphicsContainer gc = graphics.BeginContainer();
                try
                {
                    // Turning antialiasing off keeps the fill edges on whole pixels.
                    graphics.SmoothingMode = SmoothingMode.None;
                    // The fill starts one pixel further left and up and grows by one, so the right
                    // and bottom edges do not move. For example (10,10,20,5) becomes (9,9,21,6),
                    // and it still ends at x 30 and y 15.
                    rect.X -= 1;
                    rect.Y -= 1;
                    rect.Width += 1;
                    rect.Height += 1;
                    graphics.FillRectangle(brush, rect);
                }
                finally
                {
                    graphics.EndContainer(gc);
                }
            }
        }

        /// <summary>
        /// When a GDI pen is given it wins and NeedFixAlpha is set. Otherwise the GDI+ pen is used,
        /// and in that case gpen must not be null.
        /// </summary>
        public static void DrawLine(SkinPaintEventArgs e, WindowsPen wpen, System.Drawing.Pen gpen, Point p1, Point p2)
        {
            if (wpen != null)
            {
                e.WinGraphics.DrawLine(wpen, p1, p2);
                e.NeedFixAlpha = true;
            }
            else
            {
                e.Graphics.DrawLine(gpen, p1, p2);
            }
        }

        /// <summary>
        /// Follows the same rule as PaintBackColor. An opaque color without transparency rendering
        /// draws with a temporary GDI pen and sets NeedFixAlpha. A translucent color uses a GDI+
        /// pen of the given width. An alpha of 0 draws nothing.
        /// </summary>
        public static void DrawLine(SkinPaintEventArgs args, int width, Color color, Point p1, Point p2)
        {
            if (color.A == 255 && !args.RenderTransparency)
            {
                WindowsGraphics wg = args.WinGraphics;
                WindowsPen pen = new WindowsPen(wg.DeviceContext, WindowsPenStyle.Solid, width, color);
                wg.DrawLine(pen, p1, p2);
                pen.Dispose();
                args.NeedFixAlpha = true;
            }
            else if (color.A > 0)
            {
                using (System.Drawing.Pen pen = new System.Drawing.Pen(color, width))
                {
                    args.Graphics.DrawLine(pen, p1, p2);
                }
            }
        }

        /// <summary>
        /// Shared by the button, radio and check box helpers below. The native call gets the HDC of
        /// the wrapped WindowsGraphics, and kind and state are passed through unchanged as the
        /// Win32 frame-control type and state bits.
        /// </summary>
        private static void DrawFrameControl(IDeviceContext g, int x, int y, int width, int height, int kind, int state, Color foreColor, Color backColor)
        {
            // The wrapper is disposed when the using block ends, so the HDC it exposes is only
            // valid inside this block.
            using (WindowsGraphicsWrapper wg = new WindowsGraphicsWrapper(g, TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform))
            {
                HandleRef hdc = new HandleRef(wg, wg.WindowsGraphics.DeviceContext.Hdc);
                // Win32 rectangles use right and bottom edges, so the width and height are turned
                // into coordinates here.
                Win32NativeMethods.RECT rect = Win32NativeMethods.RECT.FromXYWH(x, y, width, height);
                Win32NativeMethods.DrawFrameControl(hdc, ref rect, kind, state);
            }
        }

        // ControlPaint.DrawButton
        public static void DrawButton(IDeviceContext g, Rectangle rectangle, ButtonState state)
        {
            // Unpacks the rectangle into the integer overload, which does the drawing.
            DrawButton(g, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, state);
        }

        public static void DrawButton(IDeviceContext g, int x, int y, int width, int height, ButtonState state)
        {
            // The ButtonState value is ORed straight into the push-button style bits, so its
            // numeric flags act as native state bits.
            DrawFrameControl(g, x, y, width, height, IntNativeMethods.DFC_BUTTON, IntNativeMethods.DFCS_BUTTONPUSH | (int)state, Color.Empty, Color.Empty);
        }

        // ControlPaint.DrawRadioButton
        public static void DrawRadioButton(IDeviceContext g, int x, int y, int width, int height, ButtonState state)
        {
            // Same pattern as DrawButton, but with the radio-button style bit.
            DrawFrameControl(g, x, y, width, height, IntNativeMethods.DFC_BUTTON, IntNativeMethods.DFCS_BUTTONRADIO | (int)state, Color.Empty, Color.Empty);
        }

        public static void DrawRadioButton(IDeviceContext g, Rectangle rectangle, ButtonState state)
        {
            // Unpacks the rectangle into the integer overload.
            DrawRadioButton(g, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, state);
        }

        // ControlPaint.DrawCheckBox
        public static void DrawCheckBox(IDeviceContext g, int x, int y, int width, int height, ButtonState state)
        {
            // Same pattern, with the check-box style bit.
            DrawFrameControl(g, x, y, width, height, IntNativeMethods.DFC_BUTTON, IntNativeMethods.DFCS_BUTTONCHECK | (int)state, Color.Empty, Color.Empty);
        }

        public static void DrawCheckBox(IDeviceContext g, Rectangle rectangle, ButtonState state)
        {
            // Unpacks the rectangle into the integer overload.
            DrawCheckBox(g, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, state);
        }

        // ControlPaint.DrawMixedCheckBox
        public static void DrawMixedCheckBox(IDeviceContext g, int x, int y, int width, int height, ButtonState state)
        {
            // Same pattern, with the three-state style bit, so a mixed (indeterminate) box can be
            // shown.
            DrawFrameControl(g, x, y, width, height, IntNativeMethods.DFC_BUTTON, IntNativeMethods.DFCS_BUTTON3STATE | (int)state, Color.Empty, Color.Empty);
        }

        public static void DrawMixedCheckBox(IDeviceContext g, Rectangle rectangle, ButtonState state)
        {
            // Unpacks the rectangle into the integer overload.
            DrawMixedCheckBox(g, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, state);
        }

        // ControlPaint.DrawFocusRectangle
        public static void DrawFocusRectangle(IDeviceContext g, Rectangle rectangle)
        {
            // The native rectangle is built from the managed Rectangle before the HDC is taken.
            Win32NativeMethods.RECT rect = new DORLAVIO.Forms.Win32NativeMethods.RECT(rectangle);
            // GetHdc is paired with ReleaseHdc in the finally block, so the Graphics is usable
            // again even if a native call throws.
            IntPtr hdc = g.GetHdc();
            try
            {
                HandleRef dc = new HandleRef(g, hdc);
                // The focus rectangle's look depends on the DC's background and text colors. It is
                // drawn with white background and black text, and the previous colors are put back
                // afterwards.
                int oldBackColor = Win32NativeMethods.SetBkColor(dc, 0x00FFFFFF);
                int oldTextColor = Win32NativeMethods.SetTextColor(dc, 0x00000000);
                // DrawFocusRect draws with XOR, so a second call with the same rectangle and
                // colors removes the rectangle again.
                Win32NativeMethods.DrawFocusRect(dc, ref rect);
                Win32NativeMethods.SetBkColor(dc, oldBackColor);
                Win32NativeMethods.SetTextColor(dc, oldTextColor);
            }
            finally
            {
                g.ReleaseHdc();
            }
        }

        // ControlPaint.DrawBorder3D
        public static void DrawBorder3D(IDeviceContext g, Rectangle rectangle)
        {
            // Each overload without a style or sides argument defaults to an etched edge on all
            // four sides.
            DrawBorder3D(g, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, Border3DStyle.Etched, Border3DSide.Left | Border3DSide.Top | Border3DSide.Right | Border3DSide.Bottom);
        }

        public static void DrawBorder3D(IDeviceContext g, Rectangle rectangle, Border3DStyle style)
        {
            // Draws the given style on all four sides.
            DrawBorder3D(g, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, style, Border3DSide.Left | Border3DSide.Top | Border3DSide.Right | Border3DSide.Bottom);
        }

        public static void DrawBorder3D(IDeviceContext g, Rectangle rectangle, Border3DStyle style, Border3DSide sides)
        {
            // Unpacks the rectangle into the full integer overload.
            DrawBorder3D(g, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, style, sides);
        }

        public static void DrawBorder3D(IDeviceContext g, int x, int y, int width, int height)
        {
            // Defaults to an etched edge on all four sides.
            DrawBorder3D(g, x, y, width, height, Border3DStyle.Etched, Border3DSide.Left | Border3DSide.Top | Border3DSide.Right | Border3DSide.Bottom);
        }

        public static void DrawBorder3D(IDeviceContext g, int x, int y, int width, int height, Border3DStyle style)
        {
            // Draws the given style on all four sides.
            DrawBorder3D(g, x, y, width, height, style, Border3DSide.Left | Border3DSide.Top | Border3DSide.Right | Border3DSide.Bottom);
        }

        /// <summary>
        /// Does the work for every DrawBorder3D overload. It splits the Border3DStyle value into a
        /// native edge kind and flag bits, may enlarge the rectangle, and then calls DrawEdge on
        /// the wrapped HDC.
        /// </summary>
        public static void DrawBorder3D(IDeviceContext g, int x, int y, int width, int height, Border3DStyle style, Border3DSide sides)
        {
            if (g == null)
            {
                throw new ArgumentNullException("graphics");
            }
            // The low four bits of style give the edge kind. The remaining bits (masked with -16,
            // which is ~15) are merged with the side flags.
            int edgeKind = ((int)style) & 15;
            int edgeFlags = ((int)sides) | (((int)style) & -16);
            Win32NativeMethods.RECT rect = Win32NativeMethods.RECT.FromXYWH(x, y, width, height);
            // When style carries the 0x2000 bit, the rectangle grows outward by the system 3D
            // border size and the bit is cleared before DrawEdge sees it. For example, with a 2x2
            // border size, a rectangle at (10,10) sized 100x20 becomes left 8, top 8, right 112,
            // bottom 32.
            if ((edgeFlags & 0x2000) == 0x2000)
            {
                Size size = SystemInformation.Border3DSize;
                rect.left -= size.Width;
                rect.right += size.Width;
                rect.top -= size.Height;
                rect.bottom += size.Height;
                edgeFlags &= ~0x2000;
            }
            using (WindowsGraphicsWrapper wg = new WindowsGraphicsWrapper(g, TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform))
            {
                Win32NativeMethods.DrawEdge(new HandleRef(wg, wg.WindowsGraphics.DeviceContext.Hdc), ref rect, edgeKind, edgeFlags);
            }
        }

        /// <summary>
        /// Maps the two booleans onto TextFormatFlags: HidePrefix when keyboard cues are off and
        /// EndEllipsis when auto ellipsis is on. The GDI renderer then measures against
        /// proposedSize.
        /// </summary>
        public static Size MeasureText(IDeviceContext DC, string text, Font font, Size proposedSize, bool showKeyboardCues, bool autoEllipsis)
        {
            TextFormatFlags flags = TextFormatFlags.Default;
            if (!showKeyboardCues)
                flags |= TextFormatFlags.HidePrefix;
            if (autoEllipsis)
                flags |= TextFormatFlags.EndEllipsis;
            return GDITextRenderer.MeasureText(DC, text, font, proposedSize, flags);
        }

        /// <summary>
        /// Builds flags the same way as MeasureText and forwards to the GDI text-effect overload.
        /// It uses the default offsets (1,1) for color1 and (-1,-1) for color2.
        /// </summary>
        public static void DrawTextEffect(SkinPaintEventArgs e, string text, Font textFont, Rectangle textRect, TextEffect textEffect, Color foreColor, Color color1, Color color2, bool showKeyboardCues, bool autoEllipsis)
        {
            TextFormatFlags flags = TextFormatFlags.Default;
            if (!showKeyboardCues)
                flags |= TextFormatFlags.HidePrefix;
            if (autoEllipsis)
                flags |= TextFormatFlags.EndEllipsis;
            DrawTextEffect(e, text, textFont, textRect, textEffect, foreColor, color1, color2, new Point(1, 1), new Point(-1, -1), flags);
        }

        /// <summary>
        /// GDI+ version of the text effects: extra copies of the text in color1 and color2 are
        /// drawn first, and the foreground text last, so it stays on top. Null or empty text draws
        /// nothing. Any layer whose color has alpha 0 is skipped.
        /// </summary>
        public static void DrawTextEffect(Graphics graphics, string text, Font textFont, Rectangle textRect, TextEffect textEffect, Color foreColor, Color color1, Color color2, Point offset1, Point offset2, TextFormatFlags flags)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            Rectangle rect;
            switch (textEffect)
            {
                // Embossed draws one color1 copy shifted by offset1 under the foreground text.
                case TextEffect.Embossed:
                    if (color1.A > 0)
                    {
                        rect = textRect;
                        rect.Offset(offset1);
                        GPTextRenderer.DrawText(graphics, text, textFont, rect, color1, flags);
                    }
                    GPTextRenderer.DrawText(graphics, text, textFont, textRect, foreColor, flags);
                    break;

                case TextEffect.Relief:
                    {
                        if (color1.A > 0)
                        {
                            rect = textRect;
                            // Relief draws a stack of color1 copies stepping from the full offset1
                            // back toward the text. With offset1 (3,2) the count is 3, and the
                            // copies sit at (3,2), (2,1) and (1,0) from integer division. If both
                            // offset components are zero or negative, the count is not positive
                            // and the loop draws nothing.
                            int offsetCount = Math.Max(offset1.X, offset1.Y);
                            for (int os = offsetCount; os > 0; os--)
                            {
                                rect.Location = new Point(textRect.X + os * offset1.X / offsetCount, textRect.Y + os * offset1.Y / offsetCount);
                                GPTextRenderer.DrawText(graphics, text, textFont, rect, color1, flags);
                            }
                        }
                        GPTextRenderer.DrawText(graphics, text, textFont, textRect, foreColor, flags);
                    }
                    break;

                // Engraved draws color2 at offset2 first, then color1 at offset1, then the
                // foreground, so later layers cover earlier ones where they overlap.
                case TextEffect.Engraved:
                    if (color2.A > 0)
                    {
                        rect = textRect;
                        rect.Offset(offset2);
                        GPTextRenderer.DrawText(graphics, text, textFont, rect, color2, flags);
                    }
                    if (color1.A > 0)
                    {
                        rect = textRect;
                        rect.Offset(offset1);
                        GPTextRenderer.DrawText(graphics, text, textFont, rect, color1, flags);
                    }
                    GPTextRenderer.DrawText(graphics, text, textFont, textRect, foreColor, flags);
                    break;

                default:
                    // Any other effect value draws only the plain foreground text.
                    GPTextRenderer.DrawText(graphics, text, textFont, textRect, foreColor, flags);
                    break;
            }
        }

        /// <summary>
        /// Convenience overload that uses Gray at (1,1) and LightGray at (-1,-1) as the effect
        /// colors.
        /// </summary>
        public static void DrawTextEffect(SkinPaintEventArgs e, string text, Font textFont, Rectangle textRect, TextEffect textEffect, Color foreColor, TextFormatFlags flags)
        {
            DrawTextEffect(e, text, textFont, textRect, textEffect, foreColor, Color.Gray, Color.LightGray, new Point(1, 1), new Point(-1, -1), flags);
        }

        /// <summary>
        /// GDI version of the text effects, drawing through e.WinGraphics with GDITextRenderer. Its
        /// layering order, offset stepping and alpha checks match the Graphics overload above.
        /// </summary>
        public static void DrawTextEffect(SkinPaintEventArgs e, string text, Font textFont, Rectangle textRect, TextEffect textEffect, Color foreColor, Color color1, Color color2, Point offset1, Point offset2, TextFormatFlags flags)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            IDeviceContext winGraphics = e.WinGraphics;
            Rectangle rect;
            switch (textEffect)
            {
                case TextEffect.Embossed:
                    rect = textRect;
                    rect.Offset(offset1);
                    if (color1.A > 0)
                    {
                        GDITextRenderer.DrawText(winGraphics, text, textFont, rect, color1, flags);
                    }
                    GDITextRenderer.DrawText(winGraphics, text, textFont, textRect, foreColor, flags);
                    break;

                case TextEffect.Relief:
                    {
                        if (color1.A > 0)
                        {
                            rect = textRect;
                            int offsetCount = Math.Max(offset1.X, offset1.Y);
                            for (int os = offsetCount; os > 0; os--)
                            {
                                // Uses the same integer stepping as the GDI+ Relief loop. For
                                // example, offset1 (2,2) gives copies at (2,2) and then (1,1).
                                rect.Location = new Point(textRect.X + os * offset1.X / offsetCount, textRect.Y + os * offset1.Y / offsetCount);
                                GDITextRenderer.DrawText(winGraphics, text, textFont, rect, color1, flags);
                            }
                        }
                        GDITextRenderer.DrawText(winGraphics, text, textFont, textRect, foreColor, flags);
                    }
                    break;

                case TextEffect.Engraved:
                    if (color2.A > 0)
                    {
                        rect = textRect;
                        rect.Offset(offset2);
                        GDITextRenderer.DrawText(winGraphics, text, textFont, rect, color2, flags);
                    }
                    if (color1.A > 0)
                    {
                        rect = textRect;
                        rect.Offset(offset1);
                        GDITextRenderer.DrawText(winGraphics, text, textFont, rect, color1, flags);
                    }
                    GDITextRenderer.DrawText(winGraphics, text, textFont, textRect, foreColor, flags);
                    break;

                default:
                    GDITextRenderer.DrawText(winGraphics, text, textFont, textRect, foreColor, flags);
                    break;
            }
        }

        /// <summary>
        /// Returns how far, at most, the effect's offset copies reach right and down from the text
        /// rectangle, with negative offsets clamped to 0. Engraved with (1,1) and (-1,-1) gives
        /// (1,1). Embossed and Relief look only at offset1, and any other effect gives (0,0).
        /// </summary>
        public static Point GetMaxPlusOffset(TextEffect textEffect, Point offset1, Point offset2)
        {
            int width, height;
            switch (textEffect)
            {
                case TextEffect.Engraved:
                    width = Math.Max(0, Math.Max(offset1.X, offset2.X));
                    height = Math.Max(0, Math.Max(offset1.Y, offset2.Y));
                    return new Point(width, height);

                case TextEffect.Embossed:
                case TextEffect.Relief:
                    width = Math.Max(0, offset1.X);
                    height = Math.Max(0, offset1.Y);
                    return new Point(width, height);

                default:
                    return Point.Empty;
            }
        }

        /// <summary>
        /// Always centers a single line in the rectangle it is given. Callers clip the DC first, so
        /// that one string can show in different colors on each side of the progress edge.
        /// </summary>
        private static void DrawPercentText(IDeviceContext DC, Font font, Color ForeColor, Rectangle ARect, string szPercentText)
        {
            TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
            GDITextRenderer.DrawText(DC, szPercentText, font, ARect, ForeColor, flags);
        }

        /// <summary>
        /// Paints a progress bar either as a plain framed bar, when a skin state is missing, or
        /// from two skin states. AState1 is used for the track and AState2 for the filled part. The
        /// fill width is worked out from the clamped position. Optional percent text is drawn once
        /// per region, each time clipped to that region.
        /// </summary>
        public static void DrawProgressBar(IDeviceContext DC, Rectangle ARect,
            SkinItemState AState1, SkinItemState AState2, int APosition, int AMin, int AMax, bool ADrawPercentText, Font font, Color BackColor, Color ForeColor, bool newStyle)
        {
            // Position is clamped into [AMin, AMax]. Then an empty range is widened by one so the
            // divisions below never divide by zero.
            APosition = Math.Max(APosition, AMin);
            APosition = Math.Min(APosition, AMax);
            if (AMax == AMin)
                AMax = AMin + 1;
            using (WindowsGraphicsWrapper wgw = new WindowsGraphicsWrapper(DC, TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform))
            {
                WindowsGraphics winGraphics = wgw.WindowsGraphics;
                int progressWidth;
                Rectangle rect;
                string szPercentText = "";
                if (ADrawPercentText)
                    szPercentText = string.Format("{0}%", (APosition - AMin) * 100 / (AMax - AMin));
                if (AState1 == null || AState2 == null)
                {
                    // Plain style: the one-pixel frame is left out of the fill span. With
                    // ARect.Width 102 and position 50 in 0..100, progressWidth = round(100 * 50 /
                    // 100) = 50.
                    progressWidth = (int)Math.Round((double)(ARect.Width - 2) * (APosition - AMin) / (AMax - AMin));
                    rect = ARect;
                    using (WindowsPen wpen = new WindowsPen(winGraphics.DeviceContext, SystemColors.WindowFrame))
                    {
                        winGraphics.DrawRectangle(wpen, rect);
                    }
                    rect = ARect;
                    // The filled area is progressWidth + 2 wide and is then shrunk by one pixel on
                    // every side. So it starts at X + 1, exactly progressWidth wide, inside the
                    // frame. At position AMin its width is 0 and it is skipped.
                    rect.Width = progressWidth + 2;
                    rect.Inflate(-1, -1);
                    if (rect.Width != 0)
                    {
                        using (WindowsBrush winBrush = new WindowsSolidBrush(winGraphics.DeviceContext, ForeColor))
                        {
                            winGraphics.FillRectangle(winBrush, rect);
                        }
                        if (ADrawPercentText)
                        {
                            // SaveHdc and RestoreHdc bracket IntersectClip, so the clip is only
                            // narrowed for this text pass and is restored even if drawing throws.
                            winGraphics.DeviceContext.SaveHdc();
                            try
                            {
                                winGraphics.DeviceContext.IntersectClip(rect);
                                // Text over the filled part uses BackColor for contrast. If
                                // BackColor is fully transparent, it uses the inverse of ForeColor
                                // from SkinControlPaint instead.
                                Color invertColor = BackColor;
                                if (invertColor.A == 0)
                                    invertColor = SkinControlPaint.GetInvertColor(ForeColor);
                                DrawPercentText(DC, font, invertColor, ARect, szPercentText);
                            }
                            finally
                            {
                                winGraphics.DeviceContext.RestoreHdc();
                            }
                        }
                    }
                    // The unfilled part starts progressWidth further right and is shrunk by one
                    // pixel. In the 102-wide example it runs from X + 51 for 50 pixels, ending at
                    // the frame's inner right edge.
                    rect = ARect;
                    rect.Offset(progressWidth, 0);
                    rect.Width -= progressWidth;
                    rect.Inflate(-1, -1);
                    if (rect.Width != 0)
                    {
                        using (WindowsBrush winBrush = new WindowsSolidBrush(winGraphics.DeviceContext, BackColor))
                        {
                            winGraphics.FillRectangle(winBrush, rect);
                        }
                        if (ADrawPercentText)
                        {
                            winGraphics.DeviceContext.SaveHdc();
                            try
                            {
                                winGraphics.DeviceContext.IntersectClip(rect);
                                // Text over the unfilled part uses ForeColor, the opposite of the
                                // filled part's choice.
                                DrawPercentText(DC, font, ForeColor, ARect, szPercentText);
                            }
                            finally
                            {
                                winGraphics.DeviceContext.RestoreHdc();
                            }
                        }
                    }
                    return;
                }
                // Skinned style: the fill edge includes AState1's left spacing, and the movable
                // span leaves out AState1's left and AState2's right spacing. With width 200,
                // spacings of 4 and 4, and 25%, the result is 4 + round(192 * 0.25) = 52.
                progressWidth = AState1.Spaces.Left + (int)Math.Round((double)(ARect.Width - AState1.Spaces.Left - AState2.Spaces.Right) * (APosition - AMin) / (AMax - AMin));
                // The new style paints AState1 over the whole bar, then AState2 over the filled
                // width.
                if (newStyle)
                {
                    AState1.Draw(DC, ARect);
                    rect = ARect;
                    rect.Width = progressWidth;
                    // If the filled width is at least AState2's own width, AState2 is drawn into
                    // it directly. Otherwise it is drawn at its own width and clipped to the
                    // filled width, so only part of it shows.
                    if (rect.Width >= AState2.Width)
                    {
                        AState2.Draw(DC, rect);
                    }
                    else
                    {
                        winGraphics.DeviceContext.SaveHdc();
                        try
                        {
                            winGraphics.DeviceContext.IntersectClip(rect);
                            rect.Width = AState2.Width;
                            AState2.Draw(DC, rect);
                        }
                        finally
                        {
                            winGraphics.DeviceContext.RestoreHdc();
                        }
                    }
                    if (ADrawPercentText)
                    {
                        winGraphics.DeviceContext.SaveHdc();
                        try
                        {
                            winGraphics.DeviceContext.IntersectClip(rect);
                            Color textColor = ForeColor;
                            // GetFont may change textColor through ref and returns a Font that is
                            // disposed here after use. Text inside rect uses AState2's font and
                            // color.
                            Font textFont = AState2.GetFont(font, ref textColor);
                            DrawPercentText(DC, textFont, textColor, ARect, szPercentText);
                            textFont.Dispose();
                        }
                        finally
                        {
                            winGraphics.DeviceContext.RestoreHdc();
                        }
                        // The text pass for the rest of the bar is clipped from rect's right edge
                        // to ARect's right edge, and uses AState1's font and color.
                        rect = Rectangle.FromLTRB(rect.Right, rect.Top, ARect.Right, ARect.Bottom);
                        winGraphics.DeviceContext.SaveHdc();
                        try
                        {
                            winGraphics.DeviceContext.IntersectClip(rect);
                            Color textColor = ForeColor;
                            Font textFont = AState1.GetFont(font, ref textColor);
                            DrawPercentText(DC, textFont, textColor, ARect, szPercentText);
                            textFont.Dispose();
                        }
                        finally
                        {
                            winGraphics.DeviceContext.RestoreHdc();
                        }
                    }
                }
                else
                {
                    // The old style draws each state over the whole ARect but shows only part of
                    // it. AState2 is clipped to the first progressWidth pixels and AState1 to what
                    // lies past that, so the split shows where progress ends.
                    rect = ARect;
                    rect.Width = progressWidth;
                    winGraphics.DeviceContext.SaveHdc();
                    try
                    {
                        winGraphics.DeviceContext.IntersectClip(rect);
                        AState2.Draw(DC, ARect);
                        Color textColor = ForeColor;
                        if (ADrawPercentText)
                        {
                            Font textFont = AState2.GetFont(font, ref textColor);
                            DrawPercentText(DC, textFont, textColor, ARect, szPercentText);
                            textFont.Dispose();
                        }
                    }
                    finally
                    {
                        winGraphics.DeviceContext.RestoreHdc();
                    }
                    winGraphics.DeviceContext.SaveHdc();
                    try
                    {
                        rect = ARect;
                        rect.Offset(progressWidth, 0);
                        winGraphics.DeviceContext.IntersectClip(rect);
                        AState1.Draw(DC, ARect);
                        if (ADrawPercentText)
                        {
                            Color textColor = ForeColor;
                            Font textFont = AState1.GetFont(font, ref textColor);
                            DrawPercentText(DC, textFont, textColor, ARect, szPercentText);
                            textFont.Dispose();
                        }
                    }
                    finally
                    {
                        winGraphics.DeviceContext.RestoreHdc();
                    }
                }
            }
        }

        /// <summary>
        /// Starts from SkinControlPaint's StringFormat for the alignment and adds flags from the
        /// arguments and the control. ctl may be null; then the right-to-left, keyboard-cue and
        /// AutoSize checks are skipped, and mnemonics fall back to Hide.
        /// </summary>
        public static StringFormat CreateStringFormat(GControl ctl, ContentAlignment textAlign, bool showEllipsis, bool useMnemonic, bool wordWrap)
        {
            StringFormat format = SkinControlPaint.StringFormatForAlignment(textAlign);
            if (ctl != null && ctl.RightToLeft == RightToLeft.Yes)
            {
                format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            }
            if (!wordWrap)
            {
                format.FormatFlags |= StringFormatFlags.NoWrap;
            }
            if (showEllipsis)
            {
                // Character ellipsis trimming is combined with LineLimit, so only whole lines that
                // fit are laid out and the last visible one gets the ellipsis.
                format.Trimming = StringTrimming.EllipsisCharacter;
                format.FormatFlags |= StringFormatFlags.LineLimit;
            }
            // Mnemonic handling has three outcomes: no prefix handling when useMnemonic is false,
            // underlined prefixes when the control shows keyboard cues, and hidden prefixes
            // otherwise.
            if (!useMnemonic)
            {
                format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            }
            else if (ctl != null && ctl.ShowKeyboardCues)
            {
                format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
            }
            else
            {
                format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
            }
            if (ctl != null && ctl.AutoSize)
            {
                // AutoSize controls measure trailing spaces, so the size they compute includes
                // them.
                format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            }
            return format;
        }

        /// <summary>
        /// ctl must not be null. Its UseCompatibleTextRendering setting chooses GDI+ drawing
        /// through args.Graphics or GDI drawing through args.WinGraphics.
        /// </summary>
        public static void DrawControlText(GControl ctl, SkinPaintEventArgs args, string text, Font font, Rectangle bounds, Color foreColor, TextFormatFlags flags)
        {
            if (ctl.UseCompatibleTextRendering)
            {
                GPTextRenderer.DrawText(args.Graphics, text, font, bounds, foreColor, flags);
            }
            else
            {
                GDITextRenderer.DrawText(args.WinGraphics, text, font, bounds, foreColor, flags);
            }
        }

        /// <summary>
        /// Draws an I-beam shaped insert marker with a one-pixel GDI pen as three four-point
        /// polylines: a cap at one end, a two-pixel-wide bar, and a cap at the other end. The pen
        /// is disposed in the finally block.
        /// </summary>
        public static void DrawInsertMark(SkinPaintEventArgs args, Rectangle prc, bool fHorizMode, Color clr)
        {
            WindowsGraphics winGraphics = args.WinGraphics;
            WindowsPen pen = new WindowsPen(winGraphics.DeviceContext, WindowsPenStyle.Solid, 1, clr);
            try
            {
                // One four-element point array is reused for all three polylines, so each one
                // overwrites every element before it is drawn.
                IntNativeMethods._POINT[] point = new IntNativeMethods._POINT[4];
                if (fHorizMode)
                {
                    // In horizontal mode the bar is vertical, at the horizontal middle of prc; for
                    // example Left 10 and Right 20 give a middle of 15, so the bar covers x 15 and
                    // 16. It runs from Top to Bottom - 1, with caps along Top and Bottom - 1.
                    int middle = (prc.Left + prc.Right) / 2;
                    point[0].x = middle + 1; point[0].y = prc.Top + 2;
                    point[1].x = middle + 3; point[1].y = prc.Top;
                    point[2].x = middle - 2; point[2].y = prc.Top;
                    point[3].x = middle; point[3].y = prc.Top + 2;
                    winGraphics.DrawPolyline(pen, point);

                    point[0].x = middle; point[0].y = prc.Top;
                    point[1].x = middle; point[1].y = prc.Bottom - 1;
                    point[2].x = middle + 1; point[2].y = prc.Bottom - 1;
                    point[3].x = middle + 1; point[3].y = prc.Top;
                    winGraphics.DrawPolyline(pen, point);

                    point[0].x = middle + 1; point[0].y = prc.Bottom - 3;
                    point[1].x = middle + 3; point[1].y = prc.Bottom - 1;
                    point[2].x = middle - 2; point[2].y = prc.Bottom - 1;
                    point[3].x = middle; point[3].y = prc.Bottom - 3;
                    winGraphics.DrawPolyline(pen, point);
                }
                else
                {
                    // Otherwise the bar is horizontal, at the vertical middle of prc. It runs from
                    // Left to Right - 1 across rows middle and middle + 1, with caps at Left and
                    // Right - 1.
                    int middle = (prc.Top + prc.Bottom) / 2;
                    point[0].x = prc.Left + 2; point[0].y = middle;
                    point[1].x = prc.Left; point[1].y = middle - 2;
                    point[2].x = prc.Left; point[2].y = middle + 3;
                    point[3].x = prc.Left + 2; point[3].y = middle + 1;
                    winGraphics.DrawPolyline(pen, point);

                    point[0].x = prc.Left; point[0].y = middle;
                    point[1].x = prc.Right - 1; point[1].y = middle;
                    point[2].x = prc.Right - 1; point[2].y = middle + 1;
                    point[3].x = prc.Left; point[3].y = middle + 1;
                    winGraphics.DrawPolyline(pen, point);

                    point[0].x = prc.Right - 3; point[0].y = middle;
                    point[1].x = prc.Right - 1; point[1].y = middle - 2;
                    point[2].x = prc.Right - 1; point[2].y = middle + 3;
                    point[3].x = prc.Right - 3; point[3].y = middle + 1;
                    winGraphics.DrawPolyline(pen, point);
                }
            }
            finally
            {
                pen.Dispose();
            }
        }
    }
}
