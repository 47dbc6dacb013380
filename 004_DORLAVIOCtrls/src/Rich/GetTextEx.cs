/*
 * Holds a size, flags, a codepage and two pointers in the declared order that native code reads
 * them.
 */
namespace DORLAVIO.Ctrls.Rich {
	using System;

	public struct GetTextEx {
		public int		cb;
		public int		flags;
		public int		codepage;
		public IntPtr	lpDefaultChar;
		public IntPtr	lpUsedDefChar;
	}
}
