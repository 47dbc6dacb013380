using System.Drawing.Imaging;

namespace DORLAVIO.GDI {
	/// <summary>
	/// Pixel formats of a GDI bitmap. The values are those of System.Drawing.Imaging.PixelFormat,
	/// so the two enums convert into each other by a plain cast.
	/// </summary>
	public enum GDIPixelFormat {
		Undefined = PixelFormat.Undefined,
		Format1bppIndexed = PixelFormat.Format1bppIndexed,
		Format4bppIndexed = PixelFormat.Format4bppIndexed,
		Format8bppIndexed = PixelFormat.Format8bppIndexed,
		Format16bppRgb555 = PixelFormat.Format16bppRgb555,
		Format16bppRgb565 = PixelFormat.Format16bppRgb565,
		Format24bppRgb = PixelFormat.Format24bppRgb,
		Format32bppArgb = PixelFormat.Format32bppArgb,
		Format32bppPArgb = PixelFormat.Format32bppPArgb,
		// The names DORLAVIO.Ctrls uses for the same two 32-bit formats.
		Format32bppARGB = Format32bppArgb,
		Format32bppARGBPremultiplied = Format32bppPArgb,
		Format32bppPARGB = Format32bppPArgb
	}
}
