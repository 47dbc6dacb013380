/*
 * Animates a SkinForm between window states by cross-fading a picture of the old window into a
 * picture of the new one while moving and resizing it. AnimateWindow records both states; it runs
 * the base animation only when neither state is Minimized, and otherwise sets WindowState
 * directly. Init shows the old picture in a scene window, hides the real window at alpha 0,
 * applies the new state without animation, captures the new window and sizes the scene buffer.
 * Each frame CustomAnimateWindow interpolates bounds and blends both pictures;
 * RestoreLayeredWindow paints the final picture into the window, and CleanUp frees the new-state
 * buffer and the scene form.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using DORLAVIO.Flyover;
using DORLAVIO.GDI;
using DORLAVIO.Engine;

namespace DORLAVIO.Forms
{
    /// <summary>
    /// 窗口显示状态更改动画的动画类型（仅自定义动画和无动画）。
    /// </summary>
    public enum WindowStateChangeAnimateType
    {
        /// <summary>
        /// 自定义的动画。此时可调用与动画相关的函数和属性。
        /// </summary>
        Custom,
        /// <summary>
        /// 无动画。直接更改。
        /// </summary>
        None
    }

    /// <summary>
    /// 窗口显示状态更改动画。
    /// </summary>
    public class WindowStateChangeAnimator : SkinFormAnimator
    {
        /// <summary>
        /// Captured at the start of each AnimateWindow call; Init and every frame read newState.
        /// </summary>
        private FormWindowState oldState, newState;
        private WindowStateChangeAnimateType type;

        private BufferedDeviceContext newStateBuffer;          //将要更改的显示状态的窗口图像
        /// <summary>
        /// Screen rectangle the frames move toward: the form's bounds after the state change, or
        /// the minimized position and size.
        /// </summary>
        private Rectangle newStateBounds;

        /// <summary>
        /// 使用指定的动画类型和持续时间执行一次窗口显示状态更改动画。
        /// </summary>
        /// <param name="newState">目标显示状态。</param>
        /// <param name="type">显示状态更改类型。</param>
        /// <param name="duration">动画持有时间，单位：毫秒。</param>
        public void AnimateWindow(FormWindowState newState, WindowStateChangeAnimateType type, int duration)
        {
            oldState = form.WindowState;
            this.newState = newState;
            this.type = type;

            // Equal states do nothing.
            if (newState != oldState)
            {
                if (newState != FormWindowState.Minimized && oldState != FormWindowState.Minimized)
                {
                    AnimateWindow(WindowAnimateAction.State, duration, WindowAnimateType.Custom, WindowAnimateDirection.None);
                }
                else
                {
                    form.WindowState = newState;
                }
            }
        }

        /// <summary>
        /// 初始化窗口显示状态改变动画类的新实例。
        /// </summary>
        /// <param name="form">皮肤窗体。</param>
        public WindowStateChangeAnimator(SkinForm form)
            : base(form)
        {
            speedAcc = double.NaN;
        }

        #region 重写

        protected override void InitFormBuffer(WindowAnimateType type)
        {
            base.InitFormBuffer(type);
            // The scene form is created after the base buffer is ready and freed in CleanUp.
            InitSceneForm();
        }

        protected override void Init(WindowAnimateAction action, WindowAnimateType type)
        {
            base.Init(action, type);

            // The captured old picture is shown in the scene form at the old bounds, keeping the
            // old appearance on screen while the real window changes.
            formBuffer.RenderLayeredWindow(sceneForm.Handle, formBounds, formAlpha);

            // The real window is drawn at alpha 0 so it is invisible during the state change.
            Win32NativeMethods.BLENDFUNCTION blend = Win32NativeMethods.BLENDFUNCTION.GetBlend(0);
            if (form.AllowTransparency)
            {
                Win32NativeMethods.UpdateLayeredWindow(form.Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 0, ref blend, Win32NativeMethods.ULW_ALPHA);
            }
            else
            {
                // A form without transparency is first given the WS_EX_LAYERED extended style
                // (0x00080000), and the change is recorded in changedLayeredWindow.
                changedLayeredWindow = true;
                HandleRef hWnd = new HandleRef(form, form.Handle);
                int styleEx = (int)Win32NativeMethods.GetWindowLong(hWnd, Win32NativeMethods.GWL_EXSTYLE);
                Win32NativeMethods.SetWindowLong(hWnd, Win32NativeMethods.GWL_EXSTYLE, new HandleRef(null, (IntPtr)(styleEx | 0x00080000)));
                formBuffer.RenderLayeredWindow(hWnd.Handle, formBounds, 0);
            }
            // Must come before the bounds are read and the window is printed, so both reflect the
            // new state.
            form.SetWindowStateNoAnimate(this.newState);

            //get new state bounds
            if (this.newState == FormWindowState.Minimized)
            {
                newStateBounds = GetMinimizedBounds();
            }
            else
            {
                newStateBounds = form.Bounds;
            }

            // The buffer has the target size with origin 0,0; for non-transparent forms
            // transparency rendering is turned off and the system default text hint is used.
            newStateBuffer = new BufferedDeviceContext(IntPtr.Zero, new Rectangle(0, 0, newStateBounds.Width, newStateBounds.Height), GDIPixelFormat.Format32bppArgb, false);
            if (!form.AllowTransparency)
            {
                newStateBuffer.DC.RenderTransparency = false;
                newStateBuffer.DC.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
            }
            PrintWindowToBuffer(newStateBuffer);

            SaveWindowRegion();

            //init main buffer
            Size sceneSize;
            // The scene buffer must hold the largest frame: the screen size normally, the new
            // bounds if they exceed the screen in either dimension, otherwise the old bounds if
            // they do; a 1920x1080 screen and 2000x1100 new bounds give 2000x1100.
            if (newStateBounds.Width > screenBounds.Width || newStateBounds.Height > screenBounds.Height)
            {
                sceneSize = newStateBounds.Size;
            }
            else if (formBounds.Width > screenBounds.Width || formBounds.Height > screenBounds.Height)
            {
                sceneSize = formBounds.Size;
            }
            else
            {
                sceneSize = screenBounds.Size;
            }
            InitSceneBuffer(sceneSize);
        }

        private Rectangle GetMinimizedBounds()
        {
            Win32NativeMethods.WINDOWPLACEMENT windowPlacement = new Win32NativeMethods.WINDOWPLACEMENT();
            // GetWindowPlacement requires length to be set to the structure size before the call.
            windowPlacement.length = Marshal.SizeOf(typeof(Win32NativeMethods.WINDOWPLACEMENT));
            Win32NativeMethods.GetWindowPlacement(new HandleRef(form, form.Handle), ref windowPlacement);
            return new Rectangle(new Point(windowPlacement.ptMinPosition_x, windowPlacement.ptMinPosition_y), SystemInformation.MinimizedWindowSize);
        }

        protected override void RestoreLayeredWindow()
        {
            base.RestoreLayeredWindow();

            //prepare for restore
            HandleRef hWnd = new HandleRef(form, form.Handle);
            // GetWindowDC covers the whole window including the non-client area; the final picture
            // is painted at the form's size and the DC is released immediately.
            IntPtr desktopDC = Win32NativeMethods.GetWindowDC(hWnd);
            newStateBuffer.Render(desktopDC, new Rectangle(0, 0, form.Width, form.Height), formAlpha);
            Win32NativeMethods.ReleaseDC(hWnd, new HandleRef(null, desktopDC));
        }

        protected override void CleanUp(WindowAnimateAction action, WindowAnimateType type)
        {
            base.CleanUp(action, type);

            // The null check makes a repeated CleanUp harmless.
            if (newStateBuffer != null)
            {
                newStateBuffer.Dispose();
                newStateBuffer = null;
            }

            FreeSceneForm();
        }

        protected override void CustomAnimateWindow(WindowAnimateAction action, WindowAnimateDirection dir, double processPercent)
        {
            // Linear interpolation per edge: X from 100 to 0 at 0.5 gives 50, and width from 800
            // to 1920 at 0.25 gives 800 + 1120 × 0.25 = 1080.
            Rectangle currBounds = new Rectangle(
                (int)(formBounds.X + (newStateBounds.X - formBounds.X) * processPercent),
                (int)(formBounds.Y + (newStateBounds.Y - formBounds.Y) * processPercent),
                (int)(formBounds.Width + (newStateBounds.Width - formBounds.Width) * processPercent),
                (int)(formBounds.Height + (newStateBounds.Height - formBounds.Height) * processPercent));
            // Alpha of the new picture rises from 0 to 255 with progress; 0.5 gives 127, since the
            // cast truncates 127.5.
            byte newStateAlpha = (byte)(255 * processPercent);


            Rectangle headerRect = new Rectangle(0, 0, currBounds.Width, currBounds.Height);
            //force clear content of the buffer.
            sceneBuffer.Bitmap.FillColor(headerRect, Color.FromArgb(0, Color.Black));

            // The old picture is stretched into the frame fully opaque, then the new picture is
            // stretched over it at newStateAlpha, producing the cross-fade.
            sceneBuffer.DC.AlphaBlend(
                headerRect, new HandleRef(formBuffer, formBuffer.Handle), new Rectangle(0, 0, formBounds.Width, formBounds.Height), 0, 255, 0
            );
            sceneBuffer.DC.AlphaBlend(
                headerRect, new HandleRef(newStateBuffer, newStateBuffer.Handle), new Rectangle(0, 0, newStateBuffer.Width, newStateBuffer.Height), 0, newStateAlpha, 0
            );

            // Frames toward Minimized always go through the scene form; other frames go to
            // targetFormHandle.
            if (newState == FormWindowState.Minimized)
            {
                //using scene form
                sceneBuffer.RenderLayeredWindow(sceneForm.Handle, currBounds, formAlpha);
            }
            else
            {
                sceneBuffer.RenderLayeredWindow(targetFormHandle, currBounds, formAlpha);

                // For transparent forms, after this frame the output switches to the real window
                // and the scene form is released, so later frames draw directly into the form.
                if (form.AllowTransparency)
                {
                    targetFormHandle = form.Handle;
                    FreeSceneForm();
                }
            }
        }

        #endregion
    }
}
