/*
 * Draws images, text fields, progress bars and sliders by converting System.Drawing rectangles,
 * fonts and alignments into Cocoa types and handing them to the NSTextFieldDraw, NSDrawText,
 * NSProgressDraw and NSSliderDraw helpers. The text, progress and slider methods each wrap the
 * handle from GetHdc in a new CGContext per call and dispose it when done, so no drawing state is
 * shared between calls. Each renderer's RenderWithVisualStyles returns true, so the asserts hold
 * and the guarded drawing always runs. Images take a separate path through WindowsGraphics instead
 * of a CGContext.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

using System.Windows.Forms;
using DORLAVIO.GDI;

using DORLAVIO.Forms;
using AppKit;
using CoreGraphics;
using System.Windows.Forms.Cocoa;
using Foundation;
using DORLAVIO.IO;
using System.Windows.Forms.Skins;

namespace DORLAVIO.Ctrls
{
    public sealed class ImageRenderer
    {

        public static void DrawImage(IDeviceContext g, Image image, Rectangle drawingRect)
        {
            // Draws only when the context is a WindowsGraphics; any other IDeviceContext, or null,
            // makes the call do nothing.
            WindowsGraphics wg = g as WindowsGraphics;
            if (wg != null)
            {
                wg.DrawImage(image, (RectangleF)drawingRect);
            }
        }
    }

    /// <summary>
    ///     Contains methods to draw various types of text fields.
    /// </summary>
    public sealed class TextFieldRenderer
    {

        /// <summary>
        /// Maps the three WinForms alignments one to one; any other value falls back to left
        /// alignment.
        /// </summary>
        public static NSTextAlignment ConvertToNSTextAlignment(HorizontalAlignment alignment)
        {
            switch (alignment)
            {
                case HorizontalAlignment.Left:
                    return NSTextAlignment.Left;
                case HorizontalAlignment.Center:
                    return NSTextAlignment.Center;
                case HorizontalAlignment.Right:
                    return NSTextAlignment.Right;
                default:
                    return NSTextAlignment.Left;
            }

        }

        /// <summary>
        /// The border is drawn into a fresh CGContext over the device handle, with isEnable passed
        /// through unchanged.
        /// </summary>
        public static void DrawTextFieldBorder(IDeviceContext g, Rectangle bounds, bool isEnable = true)
        {
            Debug.Assert(TextFieldRenderer.RenderWithVisualStyles);

            if (TextFieldRenderer.RenderWithVisualStyles)
            {
                var gcContext = new CGContext(g.GetHdc());
                NSTextFieldDraw.DrawTextFieldBorder(gcContext, bounds.ToCGRect(), isEnable);
                gcContext.Dispose();
            }


        }

        public static void DrawTextFieldText(IDeviceContext g, Rectangle cilpRectangle, Rectangle textRectangle,string Text, List<NSDrawText.DrawSelectRange> setRanges, RangeClass selectRange, Font font, HorizontalAlignment alignment, bool isMultiline, bool isEnable = true)
        {
            Debug.Assert(TextFieldRenderer.RenderWithVisualStyles);

            if (TextFieldRenderer.RenderWithVisualStyles)
            {
                var gcContext = new CGContext(g.GetHdc());

                // The clip is applied between SaveState and RestoreState, so it limits only this
                // text drawing while textRectangle still decides the layout.
                gcContext.SaveState();
                gcContext.ClipToRect(cilpRectangle.ToCGRect());

                DrawTextFieldText(gcContext, textRectangle, Text, selectRange, font, alignment, isMultiline, isEnable);

                gcContext.RestoreState();

                gcContext.Dispose();
            }
        }
        /// <summary>
        /// Same as the clipped overload but without any clip; both public overloads end in the
        /// private CGContext overload below.
        /// </summary>
        public static void DrawTextFieldText(IDeviceContext g, Rectangle textRectangle,string Text, RangeClass selectRange, Font font,  HorizontalAlignment alignment, bool isMultiline, bool isEnable = true)
        {
            Debug.Assert(TextFieldRenderer.RenderWithVisualStyles);

            if (TextFieldRenderer.RenderWithVisualStyles)
            {
                var gcContext = new CGContext(g.GetHdc());

                DrawTextFieldText(gcContext, textRectangle, Text, selectRange, font, alignment, isMultiline, isEnable);
                gcContext.Dispose();
            }
        }

        /// <summary>
        /// Shared worker: picks ControlText or, when disabled, DisabledControlText, converts font
        /// and alignment to Cocoa types, and turns the selection into an NSRange, e.g. Location 3
        /// and Length 2 become NSRange(3, 2).
        /// </summary>
        static void DrawTextFieldText(CGContext gcContext, Rectangle textRectangle, string Text, RangeClass selectRange, Font font,  HorizontalAlignment alignment, bool isMultiline, bool isEnable = true)
        {
            NSColor textColor = NSColor.ControlText;
            if (!isEnable)
            {
                textColor = NSColor.DisabledControlText;
            }

            NSDrawText.DrawText(gcContext, textRectangle.ToCGRect(), Text, 
                ConvertToNSTextAlignment(alignment), 
                textColor, 
                font.ToNsFont(), 
                new NSRange((nint)selectRange.Location, (nint)selectRange.Length), 
                isMultiline);
        }

        public static void DrawTextField(IDeviceContext g, Rectangle bounds,  Rectangle textRectangle, string Text, RangeClass selectRange, Font font,  HorizontalAlignment alignment, bool isMultiline, bool isEnable = true)
        {
            Debug.Assert(TextFieldRenderer.RenderWithVisualStyles);

            if (TextFieldRenderer.RenderWithVisualStyles)
            {
                var gcContext = new CGContext(g.GetHdc());
                CGRect innerRect = bounds.ToCGRect();
                // CGRect is a struct, so inflating rect leaves innerRect equal to bounds; e.g.
                // bounds (0,0,100,20) give an outer rect of (-1,-1,102,22).
                CGRect rect = innerRect;
                rect.Inflate(1, 1);


                NSTextFieldDraw.DrawTextField(gcContext, innerRect, rect, textRectangle.ToCGRect(), Text, ConvertToNSTextAlignment(alignment), font.ToNsFont(), new NSRange((nint)selectRange.Location, (nint)selectRange.Length), true, isEnable, isMultiline);


                gcContext.Dispose();

            }
        }

        /// <summary>
        /// Constant true, so the Debug.Assert calls never fire and the guarded branches always run.
        /// </summary>
        public static bool RenderWithVisualStyles
        {
            get { return true; }
        }
    }

    public sealed class ProgressRenderer
    {
        /// <summary>
        /// Passes curProgress and isbezeled unchanged to NSProgressDraw together with the bounds
        /// and a rect grown by one unit on every side.
        /// </summary>
        public static void DrawProgress(IDeviceContext g, Rectangle bounds, double curProgress, bool isbezeled)
        {
            Debug.Assert(ProgressRenderer.RenderWithVisualStyles);

            if (ProgressRenderer.RenderWithVisualStyles)
            {
                var gcContext = new CGContext(g.GetHdc());
                CGRect innerRect = new CGRect(bounds.X, bounds.Y, bounds.Width, bounds.Height);
                CGRect rect = innerRect;

                rect.Inflate(1, 1);

                NSProgressDraw.DrawProgressIndicator(gcContext, innerRect, rect, curProgress, isbezeled);
                gcContext.Dispose();
            }
        }

        public static bool RenderWithVisualStyles
        {
            get { return true; }
        }

    }

    public sealed class SliderRenderer
    {
        /// <summary>
        /// maxValue and curValue reach NSSliderDraw unchanged; no clamping or scaling happens here,
        /// so any range checks belong to the caller or the helper.
        /// </summary>
        public static void DrawHorizontalSliderBar(IDeviceContext g, Rectangle bounds, int maxValue, int curValue)
        {
            Debug.Assert(SliderRenderer.RenderWithVisualStyles);

            if (SliderRenderer.RenderWithVisualStyles)
            {
                var gcContext = new CGContext(g.GetHdc());
                CGRect innerRect = new CGRect(bounds.X, bounds.Y, bounds.Width, bounds.Height);
                CGRect rect = innerRect;

                rect.Inflate(1, 1);

                NSSliderDraw.DrawSliderBarHorizontal(gcContext, innerRect, rect, maxValue, curValue);
                gcContext.Dispose();
            }
        }
        /// <summary>
        /// Knobs get only the bounds, with no inflated outer rect, unlike the bar methods.
        /// </summary>
        public static void DrawHorizontalSliderKnob(IDeviceContext g, Rectangle bounds)
        {
            Debug.Assert(SliderRenderer.RenderWithVisualStyles);

            if (SliderRenderer.RenderWithVisualStyles)
            {
                var gcContext = new CGContext(g.GetHdc());

                CGRect innerRect = new CGRect(bounds.X, bounds.Y, bounds.Width, bounds.Height);

                NSSliderDraw.DrawSliderKnobHorizontal(gcContext, innerRect);
                gcContext.Dispose();
            }
        }

        /// <summary>
        /// Vertical counterpart of the horizontal bar: same inner and one-unit-larger outer rects,
        /// same unchanged values.
        /// </summary>
        public static void DrawVerticalSliderBar(IDeviceContext g, Rectangle bounds, int maxValue, int curValue)
        {
            Debug.Assert(SliderRenderer.RenderWithVisualStyles);

            if (SliderRenderer.RenderWithVisualStyles)
            {
                var gcContext = new CGContext(g.GetHdc());
                CGRect innerRect = new CGRect(bounds.X, bounds.Y, bounds.Width, bounds.Height);
                CGRect rect = innerRect;

                rect.Inflate(1, 1);

                NSSliderDraw.DrawSliderBarVertical(gcContext, innerRect, rect, maxValue, curValue);

                gcContext.Dispose();
            }
        }

        public static void DrawVerticalSliderKnob(IDeviceContext g, Rectangle bounds)
        {
            Debug.Assert(SliderRenderer.RenderWithVisualStyles);

            if (SliderRenderer.RenderWithVisualStyles)
            {
                var gcContext = new CGContext(g.GetHdc());
                CGRect innerRect = new CGRect(bounds.X, bounds.Y, bounds.Width, bounds.Height);


                NSSliderDraw.DrawSliderKnobVertical(gcContext, innerRect);

                gcContext.Dispose();
            }
        }
        public static bool RenderWithVisualStyles
        {
            get { return true; }
        }
    }
}
