/*
 * Names bit flags for loading images, combined with the bitwise OR that [Flags] allows; for
 * example LoadFromFile | LoadTransparent is 0x0030.
 */
namespace DORLAVIO.Ctrls.ComTypes {
	using System;

	[Flags,Serializable]
	public enum LoadImageFlags {
		DefaultColor			= 0x0000,
		Monochrome				= 0x0001,
		Color					= 0x0002,
		CopyReturnOriginal		= 0x0004,
		CopyDeleteOriginal		= 0x0008,
		LoadFromFile			= 0x0010,
		LoadTransparent			= 0x0020,
		DefaultSize				= 0x0040,
		VgaColor				= 0x0080,
		LoadMap3DColors			= 0x1000,
		CreateDibSection		= 0x2000,
		CopyFromResource		= 0x4000,
		Shared					= unchecked((int)0x8000)
	}
}
