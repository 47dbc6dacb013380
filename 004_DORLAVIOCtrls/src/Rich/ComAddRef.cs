/*
 * Describes a native reference-count increment call that takes the object pointer and returns an
 * int.
 */
namespace DORLAVIO.Ctrls.Rich {
	using System;

	public delegate int ComAddRef(IntPtr This);
}
