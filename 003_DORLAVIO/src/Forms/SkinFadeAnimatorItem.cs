using System;
using System.Drawing;
using DORLAVIO.GDI;

namespace DORLAVIO.Forms
{
    /// <summary>
    /// Cross-fade of a control from its old look to its new one when its state (enabled, hot,
    /// pressed, focused) changes. The owner keeps the old look in FromBufferAsNeed when the fade
    /// starts (FirstDraw); while the fade runs, each paint goes into CurrentBuffer
    /// (BeginBufferedPaint) and EndBufferedPaint blends the two onto the target, the new look
    /// growing from transparent to opaque over FadeDuration. FrameChanged asks for the next
    /// paint.
    /// </summary>
    public class SkinFadeAnimatorItem : AnimationItem, IDisposable
    {
        private bool hasState;
        private bool enabled, hot, pressed, focused;
        private bool firstDraw;
        private bool bufferedPaintStarted;
        private int fadeDuration = 200;
        private long fadeElapsed;
        private Rectangle bufferRect;
        private DeviceContext targetDC;
        private BufferedDeviceContext fromBuffer;
        private BufferedDeviceContext currentBuffer;

        /// <summary>
        /// Records the state and, when it differs from the one before, starts a fade. Returns true
        /// when a fade starts; the first call only records.
        /// </summary>
        public bool HandleState(bool enabled, bool hot, bool pressed, bool focused)
        {
            bool changed = hasState && (enabled != this.enabled || hot != this.hot
                || pressed != this.pressed || focused != this.focused);
            hasState = true;
            this.enabled = enabled;
            this.hot = hot;
            this.pressed = pressed;
            this.focused = focused;
            if (changed)
            {
                // A fade already running starts again from the look now on screen.
                Stop();
                fadeElapsed = 0;
                firstDraw = true;
                Start();
                SkinAnimator.Add(this);
            }
            return changed;
        }

        /// <summary>
        /// Starts a paint. While a fade runs, cdc is the buffer to paint the new look into;
        /// otherwise cdc is null and the owner paints straight onto dc.
        /// </summary>
        public bool BeginBufferedPaint(DeviceContext dc, Rectangle rect, out DeviceContext cdc)
        {
            targetDC = dc;
            bufferRect = rect;
            cdc = null;
            bufferedPaintStarted = false;
            if (Animated && !rect.IsEmpty)
            {
                if (currentBuffer == null || currentBuffer.Size != rect.Size)
                {
                    DisposeBuffer(ref currentBuffer);
                    currentBuffer = new BufferedDeviceContext(dc, rect, GDIPixelFormat.Format32bppArgb, true);
                }
                else
                {
                    currentBuffer.ForceSaveAlphaChannel();
                }
                cdc = currentBuffer.DC;
                bufferedPaintStarted = true;
            }
            firstDraw = false;
            return true;
        }

        /// <summary>
        /// Ends a paint: blends the old look and the new one onto the target for the time the
        /// fade has run.
        /// </summary>
        public void EndBufferedPaint(bool update)
        {
            if (bufferedPaintStarted)
            {
                bufferedPaintStarted = false;
                if (update && targetDC != null)
                {
                    int alpha = (int)Math.Min(255, fadeElapsed * 255 / Math.Max(1, fadeDuration));
                    if (fromBuffer != null)
                    {
                        fromBuffer.Render(targetDC.Hdc, bufferRect, 255 - alpha);
                    }
                    currentBuffer.Render(targetDC.Hdc, bufferRect, alpha);
                }
            }
            targetDC = null;
        }

        /// <summary>
        /// Stops the fade; the owner then paints directly again.
        /// </summary>
        public void EndFade()
        {
            Stop();
            SkinAnimator.Remove(this);
            firstDraw = false;
        }

        /// <summary>
        /// Keeps a running fade registered with the animator.
        /// </summary>
        public void RefreshTimer()
        {
            if (Animated)
            {
                SkinAnimator.Add(this);
            }
        }

        protected override void IncFrame(long elapsedmsec)
        {
            fadeElapsed = elapsedmsec;
            if (elapsedmsec >= fadeDuration)
            {
                // The last frame is posted before stopping, so the final look gets painted.
                PostFrameChanged(EventArgs.Empty);
                EndFade();
            }
            else
            {
                frameDirty = true;
                PostFrameChanged(EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            EndFade();
            DisposeBuffer(ref fromBuffer);
            DisposeBuffer(ref currentBuffer);
        }

        private static void DisposeBuffer(ref BufferedDeviceContext buffer)
        {
            if (buffer != null)
            {
                buffer.Dispose();
                buffer = null;
            }
        }

        /// <summary>
        /// True from the state change until the next BeginBufferedPaint: the owner fills
        /// FromBufferAsNeed with the old look then.
        /// </summary>
        public bool FirstDraw
        {
            get { return firstDraw; }
        }

        public bool BufferedPaintStarted
        {
            get { return bufferedPaintStarted; }
        }

        /// <summary>
        /// The buffer holding the look the fade starts from, sized to the last painted rectangle.
        /// </summary>
        public BufferedDeviceContext FromBufferAsNeed
        {
            get
            {
                if (fromBuffer == null || fromBuffer.Size != bufferRect.Size)
                {
                    DisposeBuffer(ref fromBuffer);
                    fromBuffer = new BufferedDeviceContext(IntPtr.Zero, bufferRect, GDIPixelFormat.Format32bppArgb, true);
                }
                return fromBuffer;
            }
        }

        public BufferedDeviceContext CurrentBuffer
        {
            get { return bufferedPaintStarted ? currentBuffer : null; }
        }

        public int FadeDuration
        {
            get { return fadeDuration; }
            set { fadeDuration = value; }
        }
    }
}
