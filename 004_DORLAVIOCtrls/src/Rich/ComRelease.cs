/*
 * Describes a native reference-count release call on the given object pointer, returning an int.
 */
namespace DORLAVIO.Ctrls.Rich {
	using System;

	public delegate int ComRelease(IntPtr This);
}
