/*
 * Paint helpers for skinned Windows Forms controls. HLSColor converts a color to integer hue,
 * luminosity and saturation on a 0..240 scale and derives lighter or darker shades from it. The
 * progress bar, arrow, text and fill routines draw through the GDI wrapper types on a borrowed
 * device context handle, and each releases or restores what it takes in a finally block or a using
 * block. The background routines fake transparency by having the parent, and then the overlapping
 * siblings behind the control, render into the control's device context before its own back color
 * and background image are drawn. The only shared data is the ArrowPts table that DrawArrow reads;
 * every other method works only on its arguments.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Runtime.InteropServices;
using DORLAVIO.Engine;
using DORLAVIO.GDI;
using System.Drawing.Imaging;

namespace DORLAVIO.Forms
{
    /// <summary>
    /// Stateless except for the arrow table, so every method can be called from any paint handler
    /// in any order. The callers pass in and keep ownership of device contexts, graphics objects
    /// and skin states.
    /// </summary>
    public static class SkinControlPaint
    {
        /// <summary>
        /// Integer HLS model in which hue, saturation and luminosity all run from 0 to 240, with
        /// hue 160 for grays. It also records whether the source color was the named
        /// SystemColors.Control, so that Darker and Lighter can return the matching system shades
        /// instead of computed ones. Equality compares all four fields, including that flag.
        /// </summary>
        public struct HLSColor
        {
            /// <summary>
            /// Per-mille luminosity change that Darker passes to NewLuma: -333 keeps two thirds of
            /// the current luminosity.
            /// </summary>
            private const int ShadowAdj = -333;
            /// <summary>
            /// Per-mille change that Lighter passes to NewLuma: 500 moves luminosity halfway toward
            /// the top of the scale.
            /// </summary>
            private const int HilightAdj = 500;
            private const int WatermarkAdj = -50;
            private const int Range = 240;
            private const int HLSMax = 240;
            private const int RGBMax = 255;
            private const int Undefined = 160;
            private int hue;
            private int saturation;
            private int luminosity;
            /// <summary>
            /// True only for a Color that carries the known-color identity of SystemColors.Control.
            /// A color built with FromArgb that has the same RGB reports no known color, so it
            /// stays false.
            /// </summary>
            private bool isSystemColors_Control;
            public HLSColor(Color color)
            {
                // ToKnownColor returns 0 for colors that are not named, and SystemColors.Control
                // always has a nonzero known color. So the test matches only the named system
                // color.
                isSystemColors_Control = (color.ToKnownColor() == SystemColors.Control.ToKnownColor());
                int r = color.R;
                int g = color.G;
                int b = color.B;
                // Luminosity and saturation come from the largest and smallest of the three
                // channels. Their sum and their difference are all the later formulas need.
                int maxChannel = Math.Max(Math.Max(r, g), b);
                int minChannel = Math.Min(Math.Min(r, g), b);
                int channelSum = maxChannel + minChannel;
                // Rounded midpoint of max and min, rescaled from 0..510 to 0..240. Example: white
                // gives (510*240+255)/510 = 240, black gives 255/510 = 0, and (128,128,128) gives
                // 61695/510 = 120.
                luminosity = ((channelSum * 240 + 255) / 510);
                int channelRange = maxChannel - minChannel;
                // Equal channels mean a gray with no hue. Saturation 0 and hue 160 are stored, and
                // the constructor returns early, so the later divisions by channelRange never see
                // zero.
                if (channelRange == 0)
                {
                    saturation = 0;
                    hue = 160;
                    return;
                }
                // Saturation is the spread divided by the sum on the dark half, or by 510 minus
                // the sum on the light half, and the added half divisor rounds the result. Neither
                // divisor can be zero here: sum 0 or sum 510 needs all channels equal, which
                // returned above. Example: pure red has sum 255 and range 255, so
                // (255*240+127)/255 = 240.
                if (luminosity <= 120)
                {
                    saturation = (channelRange * 240 + channelSum / 2) / channelSum;
                }
                else
                {
                    saturation = (channelRange * 240 + (510 - channelSum) / 2) / (510 - channelSum);
                }
                // Each channel's distance below the maximum, scaled so that the full range equals
                // 40, one sixth of the 240 hue circle, with rounding. Example: for pure green
                // (0,255,0) the red and blue distances are both 40 and the green distance is 0.
                int redDistance = ((maxChannel - r) * 40 + channelRange / 2) / channelRange;
                int greenDistance = ((maxChannel - g) * 40 + channelRange / 2) / channelRange;
                int blueDistance = ((maxChannel - b) * 40 + channelRange / 2) / channelRange;
                // The dominant channel picks the sector: red near hue 0, green near 80, blue near
                // 160, and the other two distances push the hue within it. Example: pure green
                // gives 80 + 40 - 40 = 80, and pure blue gives 160 + 40 - 40 = 160.
                if (r == maxChannel)
                {
                    hue = blueDistance - greenDistance;
                }
                else
                {
                    if (g == maxChannel)
                    {
                        hue = 80 + redDistance - blueDistance;
                    }
                    else
                    {
                        hue = 160 + greenDistance - redDistance;
                    }
                }
                // Keeps hue within 0..240. Example: for pure red blueDistance = greenDistance = 40, so hue = 0 and
                // no wrap is needed.
                if (hue < 0)
                {
                    hue += 240;
                }
                if (hue > 240)
                {
                    hue -= 240;
                }
            }
            /// <summary>
            /// Rounded 0..240 lightness from the constructor. IsDarker compares two colors with it.
            /// </summary>
            public int Luminosity
            {
                get
                {
                    return luminosity;
                }
            }
            /// <summary>
            /// For the system control color, 0 returns ControlDark, 1 returns ControlDarkDark, and
            /// values between move each channel linearly from the first toward the second. For any
            /// other color the target luminosity starts at NewLuma(ShadowAdj) for 0 and falls
            /// toward black for 1. Example: luminosity 200 gives a start of 200*667/1000 = 133, and
            /// 0.5 gives 133 - 66 = 67, while hue and saturation are kept.
            /// </summary>
            public Color Darker(float percDarker)
            {
                if (isSystemColors_Control)
                {
                    if (percDarker == 0)
                    {
                        return SystemColors.ControlDark;
                    }
                    else if (percDarker == 1)
                    {
                        return SystemColors.ControlDarkDark;
                    }
                    Color controlDark = SystemColors.ControlDark;
                    Color controlDarkDark = SystemColors.ControlDarkDark;
                    // Channel differences between the two system shades, which the percentage
                    // scales for the in-between case.
                    int R = controlDark.R - controlDarkDark.R;
                    int G = controlDark.G - controlDarkDark.G;
                    int B = controlDark.B - controlDarkDark.B;
                    return Color.FromArgb((byte)(controlDark.R - (byte)(R * percDarker)),
                        (byte)(controlDark.G - (byte)(G * percDarker)), (byte)(controlDark.B - (byte)(B * percDarker)));
                }
                // Luminosity reached at percDarker 1, so a full darkening always ends at black.
                const int lum = 0;
                int newLum = NewLuma(ShadowAdj, true);
                return ColorFromHLS(hue, newLum - (int)((newLum - lum) * percDarker), saturation);
            }

            /// <summary>
            /// Returns false for null and for any other type. Two colors with equal HLS values
            /// still differ if only one of them came from SystemColors.Control.
            /// </summary>
            public override bool Equals(object o)
            {
                if (!(o is HLSColor))
                    return false;
                else
                {
                    HLSColor c = (HLSColor)o;
                    return hue == c.hue && saturation == c.saturation && luminosity == c.luminosity && isSystemColors_Control == c.isSystemColors_Control;
                }
            }

            /// <summary>
            /// Both operators defer to Equals, so the system-color flag takes part in == and != as
            /// well.
            /// </summary>
            public static bool operator ==(HLSColor a, HLSColor b)
            {
                return a.Equals(b);
            }
            public static bool operator !=(HLSColor a, HLSColor b)
            {
                return !a.Equals(b);
            }

            /// <summary>
            /// The shifted fields overlap, so distinct colors can share a hash. Equal colors always
            /// hash the same because the hash uses the same fields as Equals, minus the flag.
            /// </summary>
            public override int GetHashCode()
            {
                return hue << 6 | saturation << 2 | luminosity;
            }
            /// <summary>
            /// For the system control color, 0 returns ControlLight, 1 returns ControlLightLight,
            /// and values between interpolate per channel. For other colors luminosity moves from
            /// its current value toward NewLuma(HilightAdj). Example: luminosity 100 gives a target
            /// of (100*500 + 241*500)/1000 = 170, so 0.5 gives 100 + 35 = 135. With 0 the
            /// luminosity is unchanged, but the color is still rebuilt through ColorFromHLS.
            /// </summary>
            public Color Lighter(float percLighter)
            {
                if (isSystemColors_Control)
                {
                    if (percLighter == 0)
                    {
                        return SystemColors.ControlLight;
                    }
                    else if (percLighter == 1)
                    {
                        return SystemColors.ControlLightLight;
                    }
                    Color controlLight = SystemColors.ControlLight;
                    Color controlLightLight = SystemColors.ControlLightLight;
                    int R = controlLight.R - controlLightLight.R;
                    int G = controlLight.G - controlLightLight.G;
                    int B = controlLight.B - controlLightLight.B;
                    return Color.FromArgb((byte)(controlLight.R - (byte)(R * percLighter)),
                        (byte)(controlLight.G - (byte)(G * percLighter)), (byte)(controlLight.B - (byte)(B * percLighter)));
                }
                int lum = luminosity;
                int newLum = NewLuma(HilightAdj, true);
                return ColorFromHLS(hue, lum + (int)((newLum - lum) * percLighter), saturation);
            }
            /// <summary>
            /// Shortcut that applies a per-mille change to this color's own luminosity.
            /// </summary>
            private int NewLuma(int n, bool scale)
            {
                return NewLuma(luminosity, n, scale);
            }
            /// <summary>
            /// n is a per-mille change and 0 returns the input. With scale set, a positive n blends
            /// toward 241 by n/1000 and a negative n shrinks luminosity by (1000+n)/1000. Without
            /// scale, n*240/1000 is added and the result is clamped to 0..240. Inside this struct
            /// every caller passes scale true.
            /// </summary>
            private int NewLuma(int luminosity, int n, bool scale)
            {
                if (n == 0)
                {
                    return luminosity;
                }
                if (scale)
                {
                    if (n > 0)
                    {
                        // Long arithmetic and a weighted average. Example: luminosity 100 with n
                        // 500 gives (100*500 + 241*500)/1000 = 170.
                        return (int)(((luminosity * (1000 - n)) + (241L * n)) / 1000L);
                    }
                    else
                    {
                        // Proportional shrink. Example: n -333 on luminosity 90 gives 90*667/1000
                        // = 60.
                        return (luminosity * (n + 1000) / 1000);
                    }
                }
                // Additive, clamped path, used only when scale is false. Example: n 500 adds 120,
                // so 200 would clamp at 240.
                int adjustedLuminosity = luminosity;
                adjustedLuminosity += (int)(n * 240L / 1000L);
                if (adjustedLuminosity < 0)
                {
                    adjustedLuminosity = 0;
                }
                if (adjustedLuminosity > 240)
                {
                    adjustedLuminosity = 240;
                }
                return adjustedLuminosity;
            }
            /// <summary>
            /// Turns HLS values on the 0..240 scale back into an opaque RGB color. Grays skip the
            /// hue math and map luminosity straight onto 0..255.
            /// </summary>
            private Color ColorFromHLS(int hue, int luminosity, int saturation)
            {
                byte red;
                byte green;
                byte blue;
                if (saturation == 0)
                {
                    // Gray level rescaled from 240 to 255 with truncation. Example: luminosity 120
                    // gives 127.
                    byte b = (byte)(luminosity * 255 / 240);
                    blue = b;
                    green = b;
                    red = b;
                    if (hue == 160)
                    {
                        return Color.FromArgb(red, green, blue);
                    }
                }
                else
                {
                    int lowLevel, highLevel;
                    // highLevel is the upper channel level and lowLevel the lower. Red and blue are read a
                    // third of the circle (80) either side of green. Example: luminosity 120,
                    // saturation 240, hue 0 gives highLevel 240 and lowLevel 0, so red 255, green 0, blue
                    // 0.
                    if (luminosity <= 120)
                    {
                        // The dark half uses luminosity*(1+saturation/240); the light half adds
                        // saturation and subtracts their product. The +120 rounds the division by
                        // 240.
                        highLevel = (luminosity * (240 + saturation) + 120) / 240;
                    }
                    else
                    {
                        highLevel = luminosity + saturation - ((luminosity * saturation) + 120) / 240;
                    }
                    // lowLevel mirrors highLevel around the luminosity, so their average stays
                    // equal to the luminosity.
                    lowLevel = 2 * luminosity - highLevel;
                    // Each channel level from HueToRGB is on the 0..240 scale and is rounded onto
                    // 0..255. Example: 240 gives (61200+120)/240 = 255.
                    red = (byte)((this.HueToRGB(lowLevel, highLevel, hue + 80) * 255 + 120) / 240);
                    green = (byte)((this.HueToRGB(lowLevel, highLevel, hue) * 255 + 120) / 240);
                    blue = (byte)((this.HueToRGB(lowLevel, highLevel, hue - 80) * 255 + 120) / 240);
                }
                return Color.FromArgb(red, green, blue);
            }
            /// <summary>
            /// Piecewise hue ramp on the 240 circle. From 0 to 40 it rises from n1 to n2, it holds
            /// at n2 up to 120, it falls back to n1 by 160, and it stays at n1 to 240. A single
            /// wrap is enough because callers pass hue plus or minus 80 with hue in 0..240.
            /// </summary>
            private int HueToRGB(int n1, int n2, int hue)
            {
                if (hue < 0)
                {
                    hue += 240;
                }
                if (hue > 240)
                {
                    hue -= 240;
                }
                if (hue < 40)
                {
                    // Rising ramp with rounding. Example: n1 0, n2 240 and hue 20 give
                    // (240*20+20)/40 = 120.
                    return (n1 + ((((n2 - n1) * hue) + 20) / 40));
                }
                if (hue < 120)
                {
                    return n2;
                }
                if (hue < 160)
                {
                    return (n1 + ((((n2 - n1) * (160 - hue)) + 20) / 40));
                }
                return n1;
            }
        }

        /// <summary>
        /// One row per arrow direction in the order DrawArrow uses for its type: left, right, up,
        /// down. Each row holds three x,y pairs in units of the arrow size. Left and right arrows
        /// are one unit wide and two tall, and up and down arrows are two wide and one tall.
        /// </summary>
        private static readonly int[][] ArrowPts = new int[][]
            {
                new int[] { 1, 0, 0, 1, 1, 2 },
                new int[] { 0, 0, 1, 1, 0, 2 },
                new int[] { 0, 1, 1, 0, 2, 1 },
                new int[] { 0, 0, 1, 1, 2, 0 }
            };

        /// <summary>
        /// Threshold a channel for contrast: values above 180 become 0 and the rest become 255.
        /// </summary>
        private static byte CalValue(byte Value)
        {
            if (Value > 180)
            {
                return 0;
            }
            return 255;
        }

        /// <summary>
        /// Returns an opaque black-or-white mix per channel that contrasts with the input, not an
        /// arithmetic inverse. Example: (200,100,50) becomes (0,255,255). The progress bar uses it
        /// for text over the filled part when the back color is fully transparent.
        /// </summary>
        public static Color GetInvertColor(Color Value)
        {
            byte r = Value.R, g = Value.G, b = Value.B;
            return Color.FromArgb(CalValue(r), CalValue(g), CalValue(b));
        }

        /// <summary>
        /// Weighted luminance with weights 77, 150 and 29, which sum to 256, so the division by 256
        /// keeps the range, and the +128 rounds. Alpha is kept. Example: white gives
        /// (255*256+128)/256 = 255.
        /// </summary>
        public static Color GetGrayColor(Color Value)
        {
            byte gray = (byte)((Value.R * 77 + Value.G * 150 + Value.B * 29 + 128) / 256);
            return Color.FromArgb(Value.A, gray, gray, gray);
        }

        /// <summary>
        /// Walks up the parent chain from the control itself and returns the first ContainerControl
        /// that has no parent or whose AutoScaleMode is not Inherit. If no container qualifies it
        /// returns null.
        /// </summary>
        private static ContainerControl FindTopAutoScaleControl(Control control)
        {
            {
                ContainerControl ctr;
                if (control is ContainerControl)
                {
                    ctr = control as ContainerControl;
                    if (ctr.Parent == null || ctr.AutoScaleMode != AutoScaleMode.Inherit)
                    {
                        return ctr;
                    }
                }
            }
            Control parent = control.Parent;
            if (parent != null)
            {
                return FindTopAutoScaleControl(parent);
            }
            return null;
        }
        
        /// <summary>
        /// Ratio of the current to the design-time auto-scale dimensions of the container found
        /// above. Example: AutoScaleDimensions (96,96) with current (144,144) gives (1.5,1.5). If
        /// there is no container, or its mode is None or Inherit, the result is (1,1). An empty
        /// size on either side counts as (1,1).
        /// </summary>
        internal static SizeF GetControlAutoScaleFactor(Control control)
        {
            ContainerControl ctr = FindTopAutoScaleControl(control);
            if (ctr != null && ctr.AutoScaleMode != AutoScaleMode.None && ctr.AutoScaleMode != AutoScaleMode.Inherit)
            {
                SizeF autoScaleDimensions = ctr.AutoScaleDimensions;
                SizeF currentAutoScaleDimensions = ctr.CurrentAutoScaleDimensions;
                if (autoScaleDimensions.IsEmpty)
                {
                    autoScaleDimensions = new SizeF(1f, 1f);
                }
                if (currentAutoScaleDimensions.IsEmpty)
                {
                    currentAutoScaleDimensions = new SizeF(1f, 1f);
                }
                return new SizeF(currentAutoScaleDimensions.Width / autoScaleDimensions.Width,
                    currentAutoScaleDimensions.Height / autoScaleDimensions.Height);
            }
            return new SizeF(1f, 1f);
        }

        /// <summary>
        /// Centers the text in ARect, one pixel right and down, rounding the measured size to whole
        /// pixels. Example: a 100-wide rect at Left 0 and a text width of 23.6 give (100-24)/2 + 1
        /// = 39. It measures with keyboard cues hidden and draws with PreserveGraphicsClipping, so
        /// any clip the caller set on the device context limits the text.
        /// </summary>
        private static void DrawPercentText(IDeviceContext DC,Font font, Color ForeColor, Rectangle ARect, string szPercentText)
        {
            SizeF sizeF = MeasureText(DC, szPercentText, font,false);
            int textLeft = (ARect.Width - (int)(sizeF.Width + 0.5f)) / 2 + ARect.Left + 1;
            int textTop = (ARect.Height - (int)(sizeF.Height + 0.5f)) / 2 + ARect.Top + 1;
            TextFormatFlags Flags = TextFormatFlags.PreserveGraphicsClipping;
            SkinControlPaint.DrawText(DC, szPercentText, font, new Point(textLeft, textTop), ForeColor,Flags);
        }

        /// <summary>
        /// Paints a progress bar in ARect. Without both skin states it draws a framed bar with a
        /// solid fill. With both states, AState2 paints the filled part and AState1 the rest, each
        /// clipped to its side. When asked, the percentage text is drawn twice, once clipped to
        /// each part, so it takes a contrasting color across the boundary.
        /// </summary>
        public static void DrawProgressBar(IDeviceContext DC, Rectangle ARect, 
            SkinItemState AState1, SkinItemState AState2,
            int APosition, int AMin, int AMax, bool ADrawPercentText, Font font,
            Color BackColor,
            Color ForeColor)
        {
            // Clamps the position into [AMin, AMax] before AMax is adjusted, so an empty range
            // always shows 0%.
            APosition = Math.Max(APosition, AMin);
            APosition = Math.Min(APosition, AMax);
            // Keeps the divisions below away from zero when the range is empty.
            if (AMax == AMin)
                AMax = AMin + 1;
            // The raw handle is held for the whole paint and given back in finally, even if a draw
            // throws.
            IntPtr dc = DC.GetHdc();
            try
            {
                using (WindowsGraphics windowsGraphics = WindowsGraphics.FromHdc(dc))
                {
                    int right;
                    Rectangle rect;
                    string szPercentText = "";
                    if (ADrawPercentText)
                    {
                        // Integer percent, truncated. Example: position 33 in 0..200 gives
                        // 3300/200 = 16, shown as "16%".
                        szPercentText = String.Format("{0}%", (APosition - AMin) * 100 / (AMax - AMin));
                    }
                    if (AState1 == null || AState2 == null)
                    {
                        // Filled width inside a one-pixel frame. Example: ARect width 102 and
                        // position 50 in 0..100 give round(100*0.5) = 50.
                        right = (int)Math.Round((double)(ARect.Width - 2) * (double)(APosition - AMin) / (AMax - AMin));
                        rect = ARect;
                        using (WindowsPen pen = new WindowsPen(windowsGraphics.DeviceContext, SystemColors.WindowFrame))
                        {
                            windowsGraphics.DrawRectangle(pen, rect);
                        }
                        rect = ARect;
                        // Widened by 2 and then inset by 1 on every side, so the fill starts
                        // inside the frame and is exactly right pixels wide. At the minimum
                        // position the width becomes 0 and the fill is skipped.
                        rect.Width = right + 2;
                        rect.Inflate(-1, -1);
                        if (rect.Width != 0)
                        {
                            using (WindowsBrush br = new WindowsSolidBrush(windowsGraphics.DeviceContext, ForeColor))
                            {
                                windowsGraphics.FillRectangle(br, rect);
                            }
                            if (ADrawPercentText)
                            {
                                // Text over the fill is clipped to it and drawn in the back color,
                                // so it stands out from the fore-colored fill. A fully transparent
                                // back color is swapped for GetInvertColor of the fore color. The
                                // clip is reset before the empty part.
                                windowsGraphics.DeviceContext.IntersectClip(rect);
                                Color c = BackColor;
                                if (c.A == 0)
                                {
                                    c = GetInvertColor(ForeColor);
                                }
                                DrawPercentText(DC, font, c, ARect, szPercentText);
                                windowsGraphics.DeviceContext.ResetClip();
                            }
                        }

                        // Remainder of the bar, again inset by the frame. Example continued:
                        // offset 50 with width 52 inset gives x 51 and width 50, right after the
                        // fill's last column at x 50.
                        rect = ARect;
                        rect.Offset(right, 0);
                        rect.Width -= right;
                        rect.Inflate(-1, -1);
                        if (rect.Width != 0)
                        {
                            using (WindowsBrush br = new WindowsSolidBrush(windowsGraphics.DeviceContext, BackColor))
                            {
                                windowsGraphics.FillRectangle(br, rect);
                            }
                            if (ADrawPercentText)
                            {
                                windowsGraphics.DeviceContext.IntersectClip(rect);
                                // Over the empty part the text uses the fore color, matching the
                                // fill color so it reads against the back color.
                                DrawPercentText(DC, font, ForeColor, ARect, szPercentText);
                                windowsGraphics.DeviceContext.ResetClip();
                            }
                        }
                        return;
                    }
                    // The skinned fill ends after AState1's left margin plus a share of the width
                    // between that margin and AState2's right margin. Example: width 200 with
                    // margins of 5 and 5 at 50% gives 5 + round(190*0.5) = 100.
                    right = AState1.Spaces.Left + (int)Math.Round((double)(ARect.Width - AState1.Spaces.Left - AState2.Spaces.Right) * (double)(APosition - AMin) / (AMax - AMin));
                    rect = ARect;
                    rect.Width = right;
                    {
                        windowsGraphics.DeviceContext.IntersectClip(rect);
                        // The state paints the whole ARect, but the clip keeps only the part left
                        // of right, so the skin image stays unstretched.
                        AState2.Draw(DC, ARect);
                        Color c = ForeColor;
                        if (ADrawPercentText)
                        {
                            // GetFont may replace the color through the ref argument. The returned
                            // font is disposed right after use.
                            Font filledFont = AState2.GetFont(font, ref c);
                            DrawPercentText(DC, filledFont, c, ARect, szPercentText);
                            filledFont.Dispose();
                        }
                        windowsGraphics.DeviceContext.ResetClip();
                        rect = ARect;
                        // The offset rect keeps its full width and runs past ARect. Only its left
                        // edge matters, because the clip is intersected with what the device
                        // context already allows.
                        rect.Offset(right, 0);
                        windowsGraphics.DeviceContext.IntersectClip(rect);
                        AState1.Draw(DC, ARect);
                        if (ADrawPercentText)
                        {
                            // The color is reset to ForeColor first, because the previous GetFont
                            // call may have changed it.
                            c = ForeColor;
                            Font emptyFont = AState1.GetFont(font, ref c);
                            DrawPercentText(DC, emptyFont, c, ARect, szPercentText);
                            emptyFont.Dispose();
                        }
                    }
                }
            }
            finally
            {
                DC.ReleaseHdc();
            }
        }

        /// <summary>
        /// Returns where an image of width by height lands in rect. It is resized to the rect when
        /// stretch is set, or, with proportional, when it is larger than the rect, so proportional
        /// alone only shrinks and never enlarges. Example: rect 100x50 with an 80x40 image,
        /// proportional, no stretch and centered stays 80x40 at rect.Left+10, rect.Top+5.
        /// </summary>
        public static Rectangle CalcDestRect(Rectangle rect, int width, int height, bool stretch, bool proportional, bool center)
        {
            int w = width;
            int h = height;

            int l_w = rect.Width, l_h = rect.Height;
            // True only when proportional is set and the image exceeds the rect on some axis.
            bool keepRadio = proportional && ((width > l_w) || (height > l_h));
            if (stretch || keepRadio)
            {
                // Fit inside while keeping the aspect ratio: the longer side of the image is
                // matched first, and if the other side then overflows, the fit switches to that
                // side. Example: a 200x100 image in 100x80 gives ratio 2, then w 100 and h 50,
                // which fits. A zero side skips to filling the whole rect.
                if (proportional && (w > 0) && (h > 0))
                {
                    double whRadio = (double)w / (double)h;
                    if (w > h)
                    {
                        w = l_w;
                        h = (int)(l_w / whRadio);
                        if (h > l_h)
                        {
                            h = l_h;
                            w = (int)(l_h * whRadio);
                        }
                    }
                    else
                    {
                        h = l_h;
                        w = (int)(l_h * whRadio);
                        if (w > l_w)
                        {
                            w = l_w;
                            h = (int)(l_w / whRadio);
                        }
                    }
                }
                else
                {
                    w = l_w;
                    h = l_h;
                }
            }

            // Centering uses the rect size minus the result size, so an image larger than the rect
            // on an axis gets a negative offset there.
            if (center)
            {
                int x = rect.Left + (l_w - w) / 2;
                int y = rect.Top + (l_h - h) / 2;
                return new Rectangle(x, y, w, h);
            }
            return new Rectangle(rect.Left, rect.Top, w, h);
        }

        /// <summary>
        /// Computes glyph and caption positions inside a Width by Height area for the four layouts.
        /// For each layout the first switch sets the Y values from the vertical part of Alignment
        /// and the second sets the X values from the horizontal part, adding pressOffset so the
        /// content moves when the button is pressed. A Layout outside these four leaves the ref
        /// values as they were.
        /// </summary>
        public static void CalcButtonTextGlyphPos(TextGlyphRelation Layout, ContentAlignment Alignment, int Width, int Height, int AGlyphWidth, int AGlyphHeight, int ACaptionWidth, int ACaptionHeight, Point pressOffset,
            Padding Padding, int ASpacing, ref int AGlX, ref int AGlY, ref int ACapX, ref int ACapY)
        {
            if (Layout == TextGlyphRelation.GlyphBeforeText)
            {
                switch (Alignment)
                {
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.TopCenter:
                    case ContentAlignment.TopRight:
                        ACapY = Padding.Top + pressOffset.Y;
                        AGlY = Padding.Top + pressOffset.Y;
                        break;
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.MiddleRight:
                        // Side by side, each item is centered vertically on its own, so items of
                        // different heights share a center line.
                        ACapY = (Height - ACaptionHeight) / 2 + pressOffset.Y;
                        AGlY = (Height - AGlyphHeight) / 2 + pressOffset.Y;
                        break;
                    case ContentAlignment.BottomLeft:
                    case ContentAlignment.BottomCenter:
                    case ContentAlignment.BottomRight:
                        ACapY = (Height - ACaptionHeight - Padding.Bottom) + pressOffset.Y;
                        AGlY = (Height - AGlyphHeight - Padding.Bottom) + pressOffset.Y;
                        break;
                }
                switch (Alignment)
                {
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.BottomLeft:
                        // Left alignment puts the glyph at the padding and the caption after it
                        // plus the spacing.
                        ACapX = Padding.Left + pressOffset.X + ASpacing + AGlyphWidth;
                        AGlX = Padding.Left + pressOffset.X;
                        break;
                    case ContentAlignment.TopRight:
                    case ContentAlignment.MiddleRight:
                    case ContentAlignment.BottomRight:
                        // Right alignment sets the caption flush against the right padding and
                        // places the glyph to its left, one spacing away.
                        ACapX = Width - ACaptionWidth + pressOffset.X - Padding.Right;
                        AGlX = Width - ACaptionWidth - AGlyphWidth + pressOffset.X - Padding.Right - ASpacing;
                        break;
                    case ContentAlignment.TopCenter:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.BottomCenter:
                        // Centering treats glyph, spacing and caption as one block. Example: Width
                        // 100, glyph 16, caption 40 and spacing 4 give (100-60)/2 = 20, so the
                        // glyph is at 20 and the caption at 40.
                        ACapX = (Width - ACaptionWidth - AGlyphWidth - ASpacing) / 2 + AGlyphWidth + ASpacing + pressOffset.X;
                        AGlX = (Width - ACaptionWidth - AGlyphWidth - ASpacing) / 2 + pressOffset.X;
                        break;
                }
            }
            else if (Layout == TextGlyphRelation.TextBeforeGlyph)
            {
                switch (Alignment)
                {
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.TopCenter:
                    case ContentAlignment.TopRight:
                        ACapY = Padding.Top + pressOffset.Y;
                        AGlY = Padding.Top + pressOffset.Y;
                        break;
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.MiddleRight:
                        ACapY = (Height - ACaptionHeight) / 2 + pressOffset.Y;
                        AGlY = (Height - AGlyphHeight) / 2 + pressOffset.Y;
                        break;
                    case ContentAlignment.BottomLeft:
                    case ContentAlignment.BottomCenter:
                    case ContentAlignment.BottomRight:
                        ACapY = (Height - ACaptionHeight - Padding.Bottom) + pressOffset.Y;
                        AGlY = (Height - AGlyphHeight - Padding.Bottom) + pressOffset.Y;
                        break;
                }
                switch (Alignment)
                {
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.BottomLeft:
                        ACapX = Padding.Left + pressOffset.X;
                        // Mirror of the layout above, with the caption first and the glyph after
                        // it plus the spacing.
                        AGlX = Padding.Left + ACaptionWidth + pressOffset.X + ASpacing;
                        break;
                    case ContentAlignment.TopRight:
                    case ContentAlignment.MiddleRight:
                    case ContentAlignment.BottomRight:
                        ACapX = Width - ACaptionWidth - AGlyphWidth + pressOffset.X - Padding.Right - ASpacing;
                        AGlX = Width - AGlyphWidth + pressOffset.X - Padding.Right;
                        break;
                    case ContentAlignment.TopCenter:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.BottomCenter:
                        // Same block centering with the order swapped. Example: Width 100, caption
                        // 40, glyph 16 and spacing 4 put the caption at 20 and the glyph at 64.
                        ACapX = (Width - ACaptionWidth - AGlyphWidth - ASpacing) / 2 + pressOffset.X;
                        AGlX = (Width - ACaptionWidth - AGlyphWidth - ASpacing) / 2 + ACaptionWidth + ASpacing + pressOffset.X;
                        break;
                }
            }
            else if (Layout == TextGlyphRelation.GlyphAboveText)
            {
                switch (Alignment)
                {
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.TopCenter:
                    case ContentAlignment.TopRight:
                        AGlY = Padding.Top + pressOffset.Y;
                        ACapY = AGlY + AGlyphHeight + pressOffset.Y + ASpacing;
                        break;
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.MiddleRight:
                        // Stacked layouts center glyph, spacing and caption vertically as one
                        // block. Example: Height 60, glyph 16, caption 12 and spacing 4 give
                        // (60-32)/2 = 14, so the glyph is at 14 and the caption at 34.
                        ACapY = (Height - ACaptionHeight - AGlyphHeight - ASpacing) / 2 + AGlyphHeight + pressOffset.Y + ASpacing;
                        AGlY = (Height - ACaptionHeight - AGlyphHeight - ASpacing) / 2 + pressOffset.Y;
                        break;
                    case ContentAlignment.BottomLeft:
                    case ContentAlignment.BottomCenter:
                    case ContentAlignment.BottomRight:
                        ACapY = Height - ACaptionHeight - Padding.Bottom + pressOffset.Y;
                        // At the bottom the caption sits on the padding and the glyph goes above
                        // it, one spacing higher.
                        AGlY = Height - AGlyphHeight - ACaptionHeight - Padding.Bottom - ASpacing + pressOffset.Y;
                        break;
                }
                switch (Alignment)
                {
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.BottomLeft:
                        ACapX = Padding.Left + pressOffset.X;
                        AGlX = Padding.Left + pressOffset.X;
                        break;
                    case ContentAlignment.TopRight:
                    case ContentAlignment.MiddleRight:
                    case ContentAlignment.BottomRight:
                        ACapX = Width - Padding.Right - ACaptionWidth + pressOffset.X;
                        AGlX = Width - Padding.Right - AGlyphWidth + pressOffset.X;
                        break;
                    case ContentAlignment.TopCenter:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.BottomCenter:
                        // When stacked, each item is aligned horizontally on its own, so a
                        // narrower glyph centers over a wider caption.
                        ACapX = (Width - ACaptionWidth) / 2 + pressOffset.X;
                        AGlX = (Width - AGlyphWidth) / 2 + pressOffset.X;
                        break;
                }
            }
            else if (Layout == TextGlyphRelation.TextAboveGlyph)
            {
                switch (Alignment)
                {
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.TopCenter:
                    case ContentAlignment.TopRight:
                        // Caption at the top padding, with the glyph below it after the spacing.
                        AGlY = Padding.Top + pressOffset.Y + ACaptionHeight + ASpacing;
                        ACapY = Padding.Top + pressOffset.Y;
                        break;
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.MiddleRight:
                        ACapY = (Height - ACaptionHeight - AGlyphHeight - ASpacing) / 2 + pressOffset.Y;
                        AGlY = (Height - ACaptionHeight - AGlyphHeight - ASpacing) / 2 + ACaptionHeight + pressOffset.Y + ASpacing;
                        break;
                    case ContentAlignment.BottomLeft:
                    case ContentAlignment.BottomCenter:
                    case ContentAlignment.BottomRight:
                        // At the bottom the glyph sits on the padding and the caption goes above
                        // it, one spacing higher.
                        ACapY = Height - ACaptionHeight - AGlyphHeight - ASpacing - Padding.Bottom + pressOffset.Y;
                        AGlY = (Height - AGlyphHeight - Padding.Bottom) + pressOffset.Y;
                        break;
                }
                switch (Alignment)
                {
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.BottomLeft:
                        ACapX = Padding.Left + pressOffset.X;
                        AGlX = Padding.Left + pressOffset.X;
                        break;
                    case ContentAlignment.TopRight:
                    case ContentAlignment.MiddleRight:
                    case ContentAlignment.BottomRight:
                        ACapX = Width - Padding.Right - ACaptionWidth + pressOffset.X;
                        AGlX = Width - Padding.Right - AGlyphWidth + pressOffset.X;
                        break;
                    case ContentAlignment.TopCenter:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.BottomCenter:
                        ACapX = (Width - ACaptionWidth) / 2 + pressOffset.X;
                        AGlX = (Width - AGlyphWidth) / 2 + pressOffset.X;
                        break;
                }
            }
        }

        /// <summary>
        /// Draws a filled triangle from the ArrowPts row for the direction, scaled by size and
        /// moved to Location. Directions outside the four draw nothing. Example: Down with size 3
        /// at (10,10) uses the points (10,10), (13,13) and (16,10).
        /// </summary>
        public static void DrawArrow(IDeviceContext DC, ArrowDirection direction, Point Location, int size, Color foreColor)
        {
            int type;
            switch (direction)
            {
                case ArrowDirection.Left:
                    type = 0;
                    break;

                case ArrowDirection.Right:
                    type = 1;
                    break;

                case ArrowDirection.Up:
                    type = 2;
                    break;

                case ArrowDirection.Down:
                    type = 3;
                    break;

                default:
                    return;
            }

            Point[] points = new Point[3];
            for (int i = 0; i < 3; i++)
            {
                points[i].X = ArrowPts[type][i * 2] * size + Location.X;
                points[i].Y = ArrowPts[type][i * 2 + 1] * size + Location.Y;
            }

            // The wrapper keeps the Graphics clip and translation when it hands over to GDI, so
            // the arrow lands where the caller's transforms put it. Pen and brush share the color
            // so that the outline and the fill match.
            using (WindowsGraphicsWrapper wrapper = new WindowsGraphicsWrapper(DC, TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform))
            {
                using (WindowsBrush br = new WindowsSolidBrush(wrapper.WindowsGraphics.DeviceContext, foreColor))
                {
                    using (WindowsPen pen = new WindowsPen(wrapper.WindowsGraphics.DeviceContext, foreColor))
                    {
                        wrapper.WindowsGraphics.DrawAndFillPolygon(pen, br, points);
                    }
                }
            }
        }

        /// <summary>
        /// Outlines a rounded rectangle from four straight edges and four 90-degree arcs.
        /// ellipseSize is the full size of each corner ellipse, so the straight edges are inset by
        /// half of it. Arcs start at 270 for the top right, 0 for the bottom right, 90 for the
        /// bottom left and 180 for the top left. The caller's smoothing mode is restored at the
        /// end.
        /// </summary>
        public static void DrawRoundRectange(Graphics g, Pen pen, Rectangle rect, Size ellipseSize)
        {
            int xx = ellipseSize.Width / 2;
            int yy = ellipseSize.Height / 2;
            SmoothingMode OldSmoothingMode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.HighQuality;

            g.DrawLine(pen, rect.X + xx, rect.Y, rect.Right - xx, rect.Y);
            g.DrawArc(pen, rect.Right - ellipseSize.Width, rect.Y,
                ellipseSize.Width, ellipseSize.Height, 270, 90);

            g.DrawLine(pen, rect.Right, rect.Y + yy, rect.Right, rect.Bottom - yy);
            g.DrawArc(pen, rect.Right - ellipseSize.Width, rect.Bottom - ellipseSize.Height,
                ellipseSize.Width, ellipseSize.Height, 360, 90);

            g.DrawLine(pen, rect.X + xx, rect.Bottom, rect.Right - xx, rect.Bottom);
            g.DrawArc(pen, rect.X, rect.Bottom - ellipseSize.Height,
                ellipseSize.Width, ellipseSize.Height, 90, 90);

            g.DrawLine(pen, rect.X, rect.Y + yy, rect.X, rect.Bottom - yy);
            g.DrawArc(pen, rect.X, rect.Y,
                ellipseSize.Width, ellipseSize.Height, 180, 90);
            g.SmoothingMode = OldSmoothingMode;
        }

        /// <summary>
        /// Fills a rounded rectangle from a full-height center band, a left and a right side band
        /// between the corners, and four quarter pies. The -1 and +2 terms make the bands overlap
        /// their neighbours and the pies by one pixel. The smoothing mode is restored afterwards.
        /// </summary>
        public static void FillRoundRectangle(Graphics g, Brush brush, Rectangle rect, Size ellipseSize)
        {
            SmoothingMode OldSmoothingMode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.HighQuality;
            int xx = ellipseSize.Width / 2;
            int yy = ellipseSize.Height / 2;
            g.FillRectangle(brush, rect.X + xx - 1, rect.Y , rect.Width - ellipseSize.Width + 2, rect.Height);
            g.FillRectangle(brush, rect.X, rect.Y + yy - 1, xx+1, rect.Height - ellipseSize.Height + 2);
            g.FillRectangle(brush, rect.Right - xx - 1, rect.Y + yy - 1, xx+1, rect.Height - ellipseSize.Height + 2);
            g.FillPie(brush, rect.X, rect.Y,  ellipseSize.Width, ellipseSize.Height, 180, 90);
            g.FillPie(brush, rect.Right - ellipseSize.Width, rect.Bottom - ellipseSize.Height, ellipseSize.Width, ellipseSize.Height, 360, 90);
            g.FillPie(brush, rect.Right - ellipseSize.Width, rect.Y, ellipseSize.Width, ellipseSize.Height, 270, 90);
            g.FillPie(brush, rect.X, rect.Bottom - ellipseSize.Height, ellipseSize.Width, ellipseSize.Height, 90,90);
            g.SmoothingMode = OldSmoothingMode;
        }

        /// <summary>
        /// Draws a focus rectangle around the specified bounds.
        /// </summary>
        public static void DrawFocusRectangle(IDeviceContext DC, Rectangle rect)
        {
            // The wrapper keeps the caller's clipping and translation for the GDI focus rectangle.
            using (WindowsGraphicsWrapper wrapper = new WindowsGraphicsWrapper(DC, TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform))
            {
                wrapper.WindowsGraphics.DrawFocusRectangle(rect);
            }
        }

        /// <summary>
        ///  Measures the given text on the given DeviceContext
        /// </summary>
        public static SizeF MeasureText(IDeviceContext DC,string text, Font font, bool showKeyboardCues)
        {
            // we use TextFormatFlags.Default
            TextFormatFlags flags = TextFormatFlags.Default;
            // Without cues the mnemonic underline is hidden. In both cases an ampersand is taken
            // as a prefix, not measured as a literal character, because NoPrefix is never set.
            if (!showKeyboardCues) flags |= TextFormatFlags.HidePrefix;
            // An unbounded proposed size and no WordBreak flag give the natural single-line size
            // of the text.
            return (SizeF)GDITextRenderer.MeasureText(DC, text, font, new Size(Int32.MaxValue, Int32.MaxValue), flags);
        }
        /// <summary>
        /// Same as the overload above, but measured against the caller's proposedSize, so the given
        /// flags and size decide any limits.
        /// </summary>
        public static SizeF MeasureText(IDeviceContext DC, string text, Font font, Size proposedSize, bool showKeyboardCues)
		{
            // we use TextFormatFlags.Default
            TextFormatFlags flags = TextFormatFlags.Default;
            if (!showKeyboardCues) flags |= TextFormatFlags.HidePrefix;
			return (SizeF)GDITextRenderer.MeasureText(DC, text, font, proposedSize, flags);
		}

        /// <summary>
        /// Converts the keyboard-cue switch into HidePrefix and draws from the point with the
        /// default flags.
        /// </summary>
        public static void DrawText(IDeviceContext DC, string text, Font font, Point pt, Color foreColor, bool showKeyboardCues)
        {
            TextFormatFlags flags = TextFormatFlags.Default;
            if (!showKeyboardCues) flags |= TextFormatFlags.HidePrefix;
            DrawText(DC, text, font, pt, foreColor, flags);
        }
        public static void DrawText(IDeviceContext DC, string text, Font font, Point pt, Color foreColor, TextFormatFlags formatFlags)
        {
            // we draw the text bounding:[point, point+(32767,32767)]
            Rectangle rect = new Rectangle(pt.X, pt.Y, 32767, 32767);

            // The caller's flags pass through unchanged, so WordBreak or alignment flags act
            // within the large rectangle anchored at pt.
            GDITextRenderer.DrawText(DC, text, font, rect, foreColor, formatFlags);
        }

        /// <summary>
        ///  Draws the given text on the given graphics using the given bounding rectangle,
        ///  font and color
        /// </summary>
        public static void DrawTextEffect(IDeviceContext DC, string text, Font textFont, Rectangle textRect, TextEffect textEffect, Color foreColor, bool showKeyboardCues, bool autoEllipsis)
        {
            // we use TextFormatFlags.Default
            TextFormatFlags flags = TextFormatFlags.Default;
            if (!showKeyboardCues) flags |= TextFormatFlags.HidePrefix;
            // EndEllipsis cuts overflowing text at the end of the rectangle with an ellipsis.
            if (autoEllipsis) flags |= TextFormatFlags.EndEllipsis;

            DrawTextEffect(DC, text, textFont, textRect, textEffect, foreColor, flags);
        }

        /// <summary>
        /// Draws gray copies of the text first and the colored text last, so the text always ends
        /// on top. Null or empty text draws nothing. Any effect value not handled here falls back
        /// to plain text.
        /// </summary>
        public static void DrawTextEffect(IDeviceContext DC, string text, Font textFont, Rectangle textRect, TextEffect textEffect, Color foreColor, TextFormatFlags flags)
        {
            if (String.IsNullOrEmpty(text)) return;

            switch (textEffect)
            {
                case TextEffect.Shadow:
                    {
                        // draw the shadow
                        Rectangle newRect = textRect;
                        // Shadow: one gray copy offset one pixel right and down.
                        newRect.Offset(1, 1);
                        GDITextRenderer.DrawText(DC, text, textFont, newRect,
                            Color.Gray, flags);

                        // draw the text
                        GDITextRenderer.DrawText(DC, text, textFont, textRect,
                            foreColor, flags);
                        return;
                    }

                case TextEffect.Block:
                    {
                        // draw the shadow
                        Rectangle newRect = textRect;
                        // Block: gray copies from offset 5 down to 0 along the diagonal, farthest
                        // first, which gives a solid slab. The copy at offset 0 is then covered by
                        // the text.
                        for (int i = 5; i >= 0; i--)
                        {
                            newRect.Location = new Point(textRect.X + i, textRect.Y + i);
                            GDITextRenderer.DrawText(DC, text, textFont, newRect,
                                Color.Gray, flags);
                        }
                        // draw the text
                        GDITextRenderer.DrawText(DC, text, textFont, textRect,
                            foreColor, flags);
                        return;
                    }

                case TextEffect.Embossed:
                    {
                        Rectangle newRect = textRect;
                        // Embossed: one gray copy offset one pixel up and left, the opposite of
                        // the shadow.
                        newRect.Offset(-1, -1);

                        GDITextRenderer.DrawText(DC, text, textFont, newRect,
                            Color.Gray, flags);

                        // draw the text
                        GDITextRenderer.DrawText(DC, text, textFont, textRect,
                            foreColor, flags);
                        return;
                    }

                default:
                    GDITextRenderer.DrawText(DC, text, textFont, textRect,
                        foreColor, flags);
                    return;
            }
        }

        /// <summary>
        /// Paint controls behind rectangle, next to control.
        /// For transparent control.
        /// </summary>
        internal static void PaintSiblingControls(Control control, DORLAVIO.GDI.DeviceContext DC, Rectangle rectangle)
        {
            // Without a parent there are no siblings, and nothing is drawn.
            Control parent = control.Parent;
            if (parent != null)
            {
                // The rectangle is given in control coordinates and shifted into the parent's
                // coordinates so it can be tested against sibling bounds.
                Rectangle rect = new Rectangle(rectangle.Left + control.Left, rectangle.Top + control.Top,
                    rectangle.Width, rectangle.Height);
                int controlIndex = parent.Controls.IndexOf(control);
                // In Windows Forms a higher index in Controls is further back in z-order. The loop
                // visits only siblings behind this control, from the back-most forward, so nearer
                // siblings paint over farther ones.
                for (int i = parent.Controls.Count - 1; i > controlIndex; i--)
                {
                    Control c = parent.Controls[i];
                    if (control != c && c.Visible)
                    {
                        Rectangle temp = c.Bounds;
                        if (temp.IntersectsWith(rect))
                        {
                            // The window origin moves by the sibling's offset from this control,
                            // so WM_PRINT output lands where the sibling appears in this control's
                            // coordinates. The finally block undoes the shift even if the send
                            // throws.
                            Point point = new Point(c.Left - control.Left, c.Top - control.Top);
                            DC.OffsetWindowOrg(point.X, point.Y);
                            try
                            {
                                // Reading Handle creates the sibling's window handle if it does
                                // not exist yet.
                                HandleRef dc = new HandleRef(c, c.Handle);
                                Win32NativeMethods.SendMessage(dc, Win32NativeMethods.WM_PRINT, (int)DC.Hdc,
                                    Win32NativeMethods.PRF_CHILDREN | Win32NativeMethods.PRF_CLIENT |
                                    Win32NativeMethods.PRF_ERASEBKGND | Win32NativeMethods.PRF_NONCLIENT);
                            }
                            finally
                            {
                                DC.OffsetWindowOrg(-point.X, -point.Y);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes the parent paint into this control's device context, so the parent's pixels show
        /// through. The origin is moved to the parent's coordinates and the clip is limited to the
        /// control's bounds there. The DC state is saved first and restored in finally, and the
        /// origin shift is undone before RestoreHdc.
        /// </summary>
        internal static void PaintParentControl(Control Control, DORLAVIO.GDI.DeviceContext DC)
        {
            Control parent = Control.Parent;
            if (parent != null)
            {
                HandleRef dc = new HandleRef(DC, DC.Hdc);
                Rectangle rect = Control.Bounds;
                DC.SaveHdc();
                try
                {
                    DC.OffsetWindowOrg(-rect.Left, -rect.Top);
                    DC.IntersectClip(rect);
                    HandleRef parentHandle = new HandleRef(parent, parent.Handle);
                    // Three ways to get the parent's pixels. A parent that implements
                    // IGdiPrintClientable prints itself. A skinned parent gets WM_ERASEBKGND and
                    // then WM_PAINT with the handle. Any other parent gets WM_PRINT with
                    // non-client, background and children flags.
                    if (parent is IGdiPrintClientable)
                    {
                        (parent as IGdiPrintClientable).PrintClient(dc.Handle, rect);
                    }
                    else
                    {
                        if (parent is DORLAVIO.Engine.ISkinControl)
                        {
                            Win32NativeMethods.SendMessage(parentHandle, Win32NativeMethods.WM_ERASEBKGND, dc, (int)dc.Handle);
                            Win32NativeMethods.SendMessage(parentHandle, Win32NativeMethods.WM_PAINT, dc, 0);
                        }
                        else
                        {
                            Win32NativeMethods.SendMessage(parentHandle, Win32NativeMethods.WM_PRINT, dc, Win32NativeMethods.PRF_NONCLIENT | Win32NativeMethods.PRF_ERASEBKGND | Win32NativeMethods.PRF_CHILDREN);
                        }
                    }
                }
                finally
                {
                    DC.OffsetWindowOrg(rect.Left, rect.Top);
                    DC.RestoreHdc();
                }
            }
        }

        /// <summary>
        /// Fills through GDI on a raw handle that the caller owns. The color is snapped to the
        /// nearest color the device can show.
        /// </summary>
        public static void FillRectangle(IntPtr dc, Rectangle rect, Color color)
        {
            using (WindowsGraphics BufferGraphics = WindowsGraphics.FromHdc(dc))
            {
                Color c = BufferGraphics.GetNearestColor(color);
                using (WindowsBrush br = new WindowsSolidBrush(BufferGraphics.DeviceContext, c))
                {
                    BufferGraphics.FillRectangle(br, rect);
                }
            }
        }

        public static void FillRectangle(IDeviceContext dc, Rectangle rect, Color color)
        {
            // The handle borrowed from the IDeviceContext is given back in finally, even if the
            // fill throws.
            IntPtr hdc = dc.GetHdc();
            try
            {
                using (WindowsGraphics BufferGraphics = WindowsGraphics.FromHdc(hdc))
                {
                    Color c = BufferGraphics.GetNearestColor(color);
                    using (WindowsBrush br = new WindowsSolidBrush(BufferGraphics.DeviceContext, c))
                    {
                        BufferGraphics.FillRectangle(br, rect);
                    }
                }
            }
            finally
            {
                dc.ReleaseHdc();
            }
        }

        /// <summary>
        /// Fills rect with the control's back color. A fully opaque color on a real device context
        /// without transparency rendering goes through GDI. Everything else goes through GDI+,
        /// where a partly transparent color blends over pixels already painted, such as the
        /// parent's.
        /// </summary>
        public static void PaintControlBackColor(Control control, SkinPaintEventArgs args, Rectangle rect)
        {
            Color c = control.BackColor;
            if (!args.IsDCFromGraphics && c.A == 255 && !args.DC.RenderTransparency)
            {
                WindowsGraphics graphics = args.WinGraphics;
                c = graphics.GetNearestColor(c);
                using (WindowsBrush brush = new WindowsSolidBrush(args.DC, c))
                {
                    graphics.FillRectangle(brush, rect);
                }
                // GDI fills do not write the alpha channel, so the args are flagged for later
                // alpha handling.
                args.NeedFixAlpha = true;
            }
            else
            {
                using (Brush br = new SolidBrush(c))
                {
                    // The GDI+ path grows the rect one pixel up and left only, because width and
                    // height grow by the same 1 that X and Y lose, so the right and bottom edges
                    // stay put.
                    rect.X -= 1;
                    rect.Y -= 1;
                    rect.Width += 1;
                    rect.Height += 1;
                    args.Graphics.FillRectangle(br, rect);
                }
            }
        }

        /// <summary>
        /// Fills the whole clip rectangle of the paint event.
        /// </summary>
        public static void PaintControlBackColor(Control control, SkinPaintEventArgs args)
        {
            PaintControlBackColor(control, args, args.ClipRectangle);
        }
        internal static bool IsImageTransparent(Image backgroundImage)
        {
            // Bit 2 of Image.Flags is ImageFlags.HasAlpha, so this is true only for a non-null
            // image that has an alpha channel.
            return ((backgroundImage != null) && ((backgroundImage.Flags & 2) > 0));
        }
        /// <summary>
        /// Parent first, then the siblings behind the control, so each later layer covers the
        /// earlier ones.
        /// </summary>
        public static void PaintControlTransparentBackground(Control control, SkinPaintEventArgs args)
        {
            PaintParentControl(control, args.DC);
            SkinControlPaint.PaintSiblingControls(control, args.DC, args.ClipRectangle);
        }

        /// <summary>
        /// Order of layers: the parent and siblings when transparent, then the back color, then the
        /// image. The image step is skipped in high-contrast mode and for a mirrored Form or
        /// MdiClient, and then only the back color is painted. With no image, a partly transparent
        /// back color blends over the layers already painted.
        /// </summary>
        public static void PaintControlBackground(Control control, SkinPaintEventArgs args, bool transparent, Point scrollOffset)
        {
            bool bg = transparent;
            if (bg)
            {
                PaintControlTransparentBackground(control, args);
            }
            bool isMdiClientMirrorImage =
                (control is Form || control is MdiClient) && control.IsMirrored;
            if (control.BackgroundImage != null && !SystemInformation.HighContrast &&
                !isMdiClientMirrorImage)
            {
                bool isControlTransparent = IsImageTransparent(control.BackgroundImage);
                // A tiled image with alpha on a control not marked transparent still gets the
                // parent and siblings behind it, because its tiles cover the clip area without a
                // back-color fill.
                if (!bg && (control.BackgroundImageLayout == ImageLayout.Tile))
                {
                    if (isControlTransparent)
                    {
                        PaintControlTransparentBackground(control, args);
                    }
                }
                if (isControlTransparent)
                {
                    PaintControlBackColor(control, args);
                }
                Point offset = scrollOffset;
                // For a scrollable control a nonzero offset is replaced by AutoScrollPosition, so
                // the passed value only switches scrolling on. Point.Empty always means no shift.
                if (control is ScrollableControl && offset != Point.Empty)
                {
                    offset = (control as ScrollableControl).AutoScrollPosition;
                }
                // control.BackColor is passed, so layouts other than Tile fill the clip area with
                // it again before the image is drawn.
                DrawBackgroundImage(args.Graphics, control.BackgroundImage,
                    control.BackColor, control.BackgroundImageLayout,
                    control.ClientRectangle, args.ClipRectangle, offset,
                    control.RightToLeft);
            }
            else
            {
                PaintControlBackColor(control, args);
            }
        }

        /// <summary>
        /// Draws only the image, under the same skip conditions as above. The Color.Transparent
        /// fill inside DrawBackgroundImage leaves the existing pixels unchanged.
        /// </summary>
        public static void PaintControlBackgroundImage(Control control, SkinPaintEventArgs args, Point scrollOffset)
        {
            bool isMdiClientMirrorImage =
                (control is Form || control is MdiClient) && control.IsMirrored;
            if (control.BackgroundImage != null && !SystemInformation.HighContrast &&
                !isMdiClientMirrorImage)
            {
                Point offset = scrollOffset;
                if (control is ScrollableControl && offset != Point.Empty)
                {
                    offset = (control as ScrollableControl).AutoScrollPosition;
                }
                DrawBackgroundImage(args.Graphics, control.BackgroundImage,
                    Color.Transparent, control.BackgroundImageLayout,
                    control.ClientRectangle, args.ClipRectangle, offset,
                    control.RightToLeft);
            }
        }

        /// <summary>
        ///  Provides the logic that determines the actual rectangle that the
        ///  image should be drawn into based on the image's layout style.
        /// </summary>
        internal static Rectangle CalculateBackgroundImageRectangle(Rectangle bounds, Image backgroundImage, ImageLayout imageLayout)
        {
            Rectangle result = bounds;

            if (backgroundImage != null)
            {
                switch (imageLayout)
                {
                    case ImageLayout.None:
                        // None: the image's own size at the bounds' location.
                        result.Size = backgroundImage.Size;
                        break;

                    case ImageLayout.Tile:
                        break;

                    case ImageLayout.Center:
                        // Center: the image's own size, centered only on the axes where the bounds
                        // are larger. The X and Y values are measured from zero, not from the
                        // bounds' location.
                        result.Size = backgroundImage.Size;
                        Size szb = bounds.Size;
                        if (szb.Width > result.Width)
                        {
                            result.X = (szb.Width - result.Width) / 2;
                        }
                        if (szb.Height > result.Height)
                        {
                            result.Y = (szb.Height - result.Height) / 2;
                        }
                        break;

                    case ImageLayout.Stretch:
                        result.Size = bounds.Size;
                        break;

                    case ImageLayout.Zoom:
                        Size imageSize = backgroundImage.Size;
                        // Zoom keeps the aspect ratio by scaling with the smaller of the two
                        // ratios. Example: bounds 200x100 with a 100x100 image give ratios 2 and
                        // 1, so the result is 100 high and (int)(100*1+0.5) = 100 wide at X
                        // (200-100)/2 = 50. Centering on an axis applies only when the bounds'
                        // coordinate on that axis is not negative.
                        float xRatio = (float)bounds.Width / (float)imageSize.Width;
                        float yRatio = (float)bounds.Height / (float)imageSize.Height;

                        if (xRatio >= yRatio)
                        {
                            result.Height = bounds.Height;
                            result.Width = (int)(imageSize.Width * yRatio + 0.5);
                            if (bounds.X >= 0)
                            {
                                result.X = (bounds.Width - result.Width) / 2;
                            }
                        }
                        else
                        {
                            result.Width = bounds.Width;
                            result.Height = (int)(imageSize.Height * xRatio + 0.5);
                            if (bounds.Y >= 0)
                            {
                                result.Y = (bounds.Height - result.Height) / 2;
                            }
                        }
                        break;
                }
            }
            return result;
        }
        /// <summary>
        ///  Draws the background image.
        /// </summary>
        internal static void DrawBackgroundImage(
                                 Graphics g,
                                 Image backgroundImage,
                                 Color backColor,
                                 ImageLayout backgroundImageLayout,
                                 Rectangle bounds,
                                 Rectangle clipRect,
                                 Point scrollOffset,
                                 RightToLeft rightToLeft)
        {

            if (g == null)
            {
                // A null Graphics fails at once, before any brush or image work.
                throw new ArgumentNullException("g");
            }

            if (backgroundImageLayout == ImageLayout.Tile)
            {
                // Tile fills the clip rectangle with a repeating brush. A nonzero scroll offset
                // moves the pattern so the tiles scroll with the content.
                using (TextureBrush textureBrush = new TextureBrush(backgroundImage, WrapMode.Tile))
                {
                    if (scrollOffset != Point.Empty)
                    {
                        Matrix transform = textureBrush.Transform;
                        transform.Translate(scrollOffset.X, scrollOffset.Y);
                        textureBrush.Transform = transform;
                    }
                    g.FillRectangle(textureBrush, clipRect);
                }
            }
            else
            {
                Rectangle imageRectangle = CalculateBackgroundImageRectangle(bounds, backgroundImage, backgroundImageLayout);
                // Right-to-left with layout None moves the image to the right edge of the clip
                // area.
                if ((rightToLeft == RightToLeft.Yes) && (backgroundImageLayout == ImageLayout.None))
                {
                    imageRectangle.X += clipRect.Width - imageRectangle.Width;
                }

                using (SolidBrush backColorBrush = new SolidBrush(backColor))
                {
                    // The back color is filled under the image first, so any part the image leaves
                    // uncovered shows it.
                    g.FillRectangle(backColorBrush, clipRect);
                }

                // When the image rectangle sticks out of the clip, only the overlap is drawn.
                // Otherwise the whole image goes in at once.
                if (!clipRect.Contains(imageRectangle))
                {
                    if (backgroundImageLayout == ImageLayout.Stretch || backgroundImageLayout == ImageLayout.Zoom)
                    {
                        imageRectangle.Intersect(clipRect);
                        g.DrawImage(backgroundImage, imageRectangle);
                    }
                    else if (backgroundImageLayout == ImageLayout.None)
                    {
                        // Translate Location
                        imageRectangle.Offset(clipRect.Location);

                        Rectangle r = imageRectangle;
                        r.Intersect(clipRect);
                        Rectangle sourceRect = new Rectangle(
                                Point.Empty,
                                r.Size
                                );
                        g.DrawImage(backgroundImage, r, sourceRect.X, sourceRect.Y, sourceRect.Width, sourceRect.Height, GraphicsUnit.Pixel);
                    }
                    else
                    {
                        Rectangle r = imageRectangle;
                        r.Intersect(clipRect);
                        // For Center the source rectangle starts where the overlap starts inside
                        // the image, so the cropped part keeps its position and scale.
                        Rectangle sourceRect = new Rectangle(
                        new Point(r.X - imageRectangle.X, r.Y - imageRectangle.Y),
                        r.Size
                        );
                        g.DrawImage(backgroundImage, r, sourceRect.X, sourceRect.Y, sourceRect.Width, sourceRect.Height, GraphicsUnit.Pixel);
                    }
                }
                else
                {
                    ImageAttributes imageAttr = new ImageAttributes();
                    // TileFlipXY makes samples past the image edge read mirrored image pixels
                    // instead of empty ones, which keeps scaled edges from fading.
                    imageAttr.SetWrapMode(WrapMode.TileFlipXY);
                    g.DrawImage(backgroundImage, imageRectangle, 0, 0, backgroundImage.Width, backgroundImage.Height, GraphicsUnit.Pixel, imageAttr);
                    imageAttr.Dispose();
                }
            }
        }

        /// <summary>
        /// Draws a WindowsBitmap onto a Graphics with an optional extra transform and constant
        /// opacity. The target's settings and transform are saved and restored in finally. Any
        /// exception is caught and only its stack trace is written to the trace log, so the caller
        /// never sees a failure.
        /// </summary>
        public static void DrawWindowsBitmap(Graphics targetGraphics,DORLAVIO.GDI.WindowsBitmap bmp,
            Rectangle targetRect, double opacity, Matrix matrix)
        {
            try
            {
                System.Drawing.Drawing2D.GraphicsState targetGraphicsState = targetGraphics.Save();
                try
                {
                    targetGraphics.PixelOffsetMode = PixelOffsetMode.Half;
                    targetGraphics.CompositingQuality = CompositingQuality.Default;
                    targetGraphics.InterpolationMode = InterpolationMode.Default;

                    // The GDI bitmap is copied into a GDI+ Bitmap that lives only for this draw.
                    using (Bitmap memBmp = bmp.ToBitmap(false))
                    {
                        // A null matrix keeps the current transform. The matrix is in the target's
                        // own coordinates, so it goes before the transform the target already has
                        // (the DC's window origin, where a DC keeps it on its Graphics).
                        if (matrix != null)
                        {
                            targetGraphics.MultiplyTransform(matrix);
                        }
                        // At full opacity a plain DrawImage is enough. Any other value goes
                        // through a color matrix.
                        if (opacity == 1)
                        {
                            targetGraphics.DrawImage(memBmp, targetRect);
                        }
                        else
                        {
                            ImageAttributes imageAttr = new ImageAttributes();
                            // The identity matrix with the alpha-to-alpha entry replaced by
                            // opacity multiplies each pixel's alpha. Example: opacity 0.5 turns
                            // alpha 200 into 100 and leaves the color channels as they are.
                            float[][] Matrix = new float[][]
                                {
                                    new float[]{1f,0f,0f,0f,0     },  
                                    new float[]{0,1f,0f,0f,0      },  
                                    new float[]{0,0f,1f,0f,0      },  
                                    new float[]{0,0f,0f,(float)opacity,0  },  
                                    new float[]{0,0f,0f,0f,1f     }                    
                                };
                            ColorMatrix cm = new ColorMatrix(Matrix);
                            imageAttr.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                            targetGraphics.DrawImage(memBmp, targetRect, 0, 0, memBmp.Width, memBmp.Height, GraphicsUnit.Pixel, imageAttr);
                            imageAttr.Dispose();
                        }
                    }
                }
                finally
                {
                    targetGraphics.Restore(targetGraphicsState);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("SkinUtils:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Same draw as the overload above, at full opacity and with no extra transform. Failures
        /// are likewise only traced.
        /// </summary>
        public static void DrawWindowsBitmap(Graphics targetGraphics, DORLAVIO.GDI.WindowsBitmap bmp,
            Rectangle targetRect)
        {
            try
            {
                System.Drawing.Drawing2D.GraphicsState targetGraphicsState = targetGraphics.Save();
                try
                {
                    targetGraphics.PixelOffsetMode = PixelOffsetMode.Half;
                    targetGraphics.CompositingQuality = CompositingQuality.Default;
                    targetGraphics.InterpolationMode = InterpolationMode.Default;

                    using (Bitmap memBmp = bmp.ToBitmap(false))
                    {
                        targetGraphics.DrawImage(memBmp, targetRect);
                    }
                }
                finally
                {
                    targetGraphics.Restore(targetGraphicsState);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("SkinUtils:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Each ContentAlignment value is a single bit, so OR-ing a column or a row gives a mask
        /// that the tests below check with one AND.
        /// </summary>
        private const ContentAlignment anyRight = ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight;
        private const ContentAlignment anyBottom = ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight;
        private const ContentAlignment anyCenter = ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter;
        private const ContentAlignment anyMiddle = ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight;

        /// <summary>
        ///  Translates a ContentAlignment value into a horizontal StringAlignment value.
        /// </summary>
        private static StringAlignment TranslateAlignment(ContentAlignment align)
        {
            // Right maps to Far, center to Center and anything else to Near. Example: MiddleRight
            // matches anyRight, so the result is Far.
            if ((align & anyRight) != 0) return StringAlignment.Far;
            else if ((align & anyCenter) != 0) return StringAlignment.Center;
            else return StringAlignment.Near;
        }

        private static StringAlignment TranslateLineAlignment(ContentAlignment align)
        {
            // Bottom maps to Far, middle to Center and top to Near.
            if ((align & anyBottom) != 0) return StringAlignment.Far;
            else if ((align & anyMiddle) != 0) return StringAlignment.Center;
            else return StringAlignment.Near;
        }

        /// <summary>
        /// The caller owns the new StringFormat and must dispose it.
        /// </summary>
        public static StringFormat StringFormatForAlignment(ContentAlignment align)
        {
            return new StringFormat()
            {
                Alignment = TranslateAlignment(align),
                LineAlignment = TranslateLineAlignment(align)
            };
        }

        /// <summary>
        /// Builds on the alignment mapping, then adds right-to-left direction from the control.
        /// Ellipsis adds character trimming with LineLimit, so only whole lines are shown.
        /// Mnemonics give hidden, shown or no hotkey prefixes. AutoSize adds MeasureTrailingSpaces
        /// so trailing blanks count toward the width. A null control skips the direction and
        /// AutoSize settings.
        /// </summary>
        public static StringFormat CreateStringFormat(Control ctl, ContentAlignment textAlign, bool showEllipsis, bool useMnemonic, bool showKeyboardCues)
        {
            StringFormat format = StringFormatForAlignment(textAlign);

            if ((ctl != null) && (ctl.RightToLeft == RightToLeft.Yes))
            {
                format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            }
            if (showEllipsis)
            {
                // Setup StringFormat for Ellipsis
                format.Trimming = StringTrimming.EllipsisCharacter;
                format.FormatFlags |= StringFormatFlags.LineLimit;
            }
            if (!useMnemonic)
            {
                format.HotkeyPrefix = HotkeyPrefix.None;
            }
            else if (showKeyboardCues)
            {
                format.HotkeyPrefix = HotkeyPrefix.Show;
            }
            else
            {
                format.HotkeyPrefix = HotkeyPrefix.Hide;
            }

            if ((ctl != null) && ctl.AutoSize)
            {
                // Setup StringFormat for auto size
                format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            }
            return format;
        }

        /// <summary>
        /// Marks a failed paint with a red two-pixel frame, a white inside and a red X across the
        /// whole rect. Example: rect (0,0,20,20) frames at (1,1) with size 18x18 and fills from
        /// (2,2) with size 17x17. The diagonals are drawn last, over the fill.
        /// </summary>
        public static void PaintException(SkinPaintEventArgs e, Rectangle rect)
        {
            int penWidth = 2;
            using (Pen dev_border = new Pen(Color.Red, penWidth))
            {
                Rectangle rc = rect;

                Rectangle border = rc;

                border.X += 1;
                border.Y += 1;
                border.Width -= 1;
                border.Height -= 1;

                e.Graphics.DrawRectangle(dev_border,
                    border.X, border.Y, border.Width - 1, border.Height - 1);

                border.Inflate(-1, -1);

                e.Graphics.FillRectangle(Brushes.White, border);
                e.Graphics.DrawLine(dev_border, rc.Left, rc.Top, rc.Right, rc.Bottom);
                e.Graphics.DrawLine(dev_border, rc.Left, rc.Bottom, rc.Right, rc.Top);
            }
        }

        /// <summary>
        /// Compares only HLS luminosity, so colors of equal lightness count as not darker whatever
        /// their hue. Example: IsDarker(Black, White) is true because 0 &lt; 240.
        /// </summary>
        public static bool IsDarker(Color c1, Color c2)
        {
            SkinControlPaint.HLSColor firstHls = new SkinControlPaint.HLSColor(c1);
            SkinControlPaint.HLSColor secondHls = new SkinControlPaint.HLSColor(c2);
            return firstHls.Luminosity < secondHls.Luminosity;
        }
    }
}
