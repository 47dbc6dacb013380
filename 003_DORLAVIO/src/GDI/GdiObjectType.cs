using System;

namespace DORLAVIO.GDI {
	/// <summary>
	/// Kinds of GDI objects (the OBJ_* values of GetObjectType).
	/// </summary>
	public enum GdiObjectType {
		Pen = 1,
		Brush = 2,
		Font = 6,
		Bitmap = 7,
		Region = 8
	}

	/// <summary>
	/// A bitmap is device independent (a DIB section, its bits reachable) or device dependent.
	/// </summary>
	public enum GDIBitmapType {
		DIB,
		DDB
	}

	/// <summary>
	/// A GDI object that can be selected into a DeviceContext.
	/// </summary>
	public interface IGDIObject {
		IntPtr Handle { get; }
		GdiObjectType ObjectType { get; }
	}
}
