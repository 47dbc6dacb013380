using System;
using System.Runtime.InteropServices;

namespace DORLAVIO.GDI {
	/// <summary>
	/// Structures and constants of the GDI layer's own Windows API calls (IntSafeNativeMethods).
	/// </summary>
	public static class IntNativeMethods {
		// DrawFrameControl: the button kind and its states.
		public const int DFC_BUTTON = 4;
		public const int DFCS_BUTTONCHECK = 0x0000;
		public const int DFCS_BUTTONRADIO = 0x0004;
		public const int DFCS_BUTTON3STATE = 0x0008;
		public const int DFCS_BUTTONPUSH = 0x0010;

		// GetDeviceCaps indexes.
		public const int LOGPIXELSX = 88;
		public const int LOGPIXELSY = 90;

		// GetStockObject indexes.
		public const int NULL_BRUSH = 5;
		public const int NULL_PEN = 8;

		public const int TRANSPARENT = 1;
		public const int RGN_AND = 1;
		public const int DI_NORMAL = 3;
		// ImageList_DrawEx: no background colour, and the list's own colours.
		public const int CLR_NONE = unchecked((int)0xFFFFFFFF);
		public const int CLR_DEFAULT = unchecked((int)0xFF000000);

		// LOGFONT values.
		public const int FW_NORMAL = 400;
		public const int FW_BOLD = 700;
		public const int DEFAULT_QUALITY = 0;
		public const int NONANTIALIASED_QUALITY = 3;
		public const int ANTIALIASED_QUALITY = 4;
		public const int CLEARTYPE_QUALITY = 5;

		[StructLayout(LayoutKind.Sequential)]
		public class LOGBRUSH {
			public int lbStyle;
			public int lbColor;
			// ULONG_PTR. A long holds it at the right offset and size on 64-bit Windows, and
			// 32-bit Windows reads only its low half; callers assign the handle as an int.
			public long lbHatch;
		}

		[StructLayout(LayoutKind.Sequential)]
		public class DRAWTEXTPARAMS {
			public int cbSize = Marshal.SizeOf(typeof(DRAWTEXTPARAMS));
			public int iTabLength;
			public int iLeftMargin;
			public int iRightMargin;
			public int uiLengthDrawn;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public class LOGFONT {
			public int lfHeight;
			public int lfWidth;
			public int lfEscapement;
			public int lfOrientation;
			public int lfWeight;
			public byte lfItalic;
			public byte lfUnderline;
			public byte lfStrikeOut;
			public byte lfCharSet;
			public byte lfOutPrecision;
			public byte lfClipPrecision;
			public byte lfQuality;
			public byte lfPitchAndFamily;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string lfFaceName;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct _POINT {
			public int x;
			public int y;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT {
			public int left;
			public int top;
			public int right;
			public int bottom;

			public RECT(System.Drawing.Rectangle r) {
				left = r.Left;
				top = r.Top;
				right = r.Right;
				bottom = r.Bottom;
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SIZE {
			public int cx;
			public int cy;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct BLENDFUNCTION {
			public byte BlendOp;
			public byte BlendFlags;
			public byte SourceConstantAlpha;
			public byte AlphaFormat;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct XFORM {
			public float eM11;
			public float eM12;
			public float eM21;
			public float eM22;
			public float eDx;
			public float eDy;
		}
	}

	/// <summary>
	/// Brush styles of LOGBRUSH.lbStyle (BS_*), as ints since lbStyle is one.
	/// </summary>
	public static class GDIBrushStyle {
		public const int BS_PATTERN = 3;
	}

	/// <summary>
	/// Hatch styles of CreateHatchBrush (HS_*).
	/// </summary>
	public enum WindowsHatchBrushStyle {
		Horizontal = 0,
		Vertical = 1,
		ForwardDiagonal = 2,
		BackwardDiagonal = 3,
		Cross = 4,
		DiagonalCross = 5
	}

	/// <summary>
	/// The DrawText format flags (DT_*). TextFormatFlags carries the same bits in its low 24 bits.
	/// </summary>
	[Flags]
	public enum IntTextFormatFlags {
		VerticalCenter = 0x00000004,
		Bottom = 0x00000008,
		SingleLine = 0x00000020,
		CalculateRectangle = 0x00000400
	}
}
