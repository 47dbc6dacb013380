/*
 * Defines two flag sets of a control: state bits that change while it runs, and style bits that
 * switch its behaviour. Every member of both is a distinct single bit, so any combination fits in
 * one int and is tested by masking. The state set uses bits 0 through 30, so in this int-based
 * enum only the sign bit is left.
 */
using System;

namespace DORLAVIO.Ctrls
{
    public partial class GControl
    {
        /// <summary>
        /// Run-time state bits of a control. The four RequiredScaling bits come first because
        /// they take the values of BoundsSpecified X, Y, Width and Height (1, 2, 4, 8); see
        /// InitScaling and RequiredScaling.
        /// </summary>
        [Flags]
        internal enum GControlStates
        {
            RequiredScalingX = 0x00000001,
            RequiredScalingY = 0x00000002,
            RequiredScalingWidth = 0x00000004,
            RequiredScalingHeight = 0x00000008,
            /// <summary>
            /// Sits just past the four axis bits, so masking a state value with 0x0F yields only
            /// the bits that match BoundsSpecified.
            /// </summary>
            RequiredScalingEnabled = 0x00000010,
            Created = 0x00000020,
            Disposing = 0x00000040,
            Disposed = 0x00000080,
            HaveBounds = 0x00000100,
            HaveLeft = 0x00000200,
            HaveTop = 0x00000400,
            HaveWidth = 0x00000800,
            HaveHeight = 0x00001000,
            HaveMinimumSize = 0x00002000,
            HaveMaximumSize = 0x00004000,
            HaveBackColor = 0x00008000,
            HaveForeColor = 0x00010000,
            HaveFont = 0x00020000,
            Hot = 0x00040000,
            Pressed = 0x00080000,
            MousePressed = 0x00100000,
            PressLeaving = 0x00200000,
            DoubleClicked = 0x00400000,
            LeaveNotifing = 0x00800000,
            LocationChanging = 0x01000000,
            SizeChanging = 0x02000000,
            LayoutSuspending = 0x04000000,
            LockingUpdate = 0x08000000,
            AnchorMove = 0x10000000,
            UpdateCacheRequired = 0x20000000,
            ExceptionWhilePainting = 0x40000000,
        }

        /// <summary>
        /// Behaviour switches of a control, set by SetStyles2.
        /// </summary>
        [Flags]
        internal enum GControlStyles
        {
            /// <summary>
            /// The style bits run from 0x0001 to 0x4000, fifteen bits in all, all within the low 16
            /// bits of the int.
            /// </summary>
            Visible = 0x0001,
            Enabled = 0x0002,
            TabStop = 0x0004,
            AutoSize = 0x0008,
            ClipToBounds = 0x0010,
            ParentNotify = 0x0020,
            Pressable = 0x0040,
            MouseFocus = 0x0080,
            MouseCapture = 0x0100,
            CanHitTest = 0x0200,
            DockWithMargin = 0x0400,
            UseWaitCursor = 0x0800,
            UseBitmapCache = 0x1000,
            HotFade = 0x2000,
            HasTransform = 0x4000,
        }
    }
}
