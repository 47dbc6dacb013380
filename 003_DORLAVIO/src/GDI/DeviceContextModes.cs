namespace DORLAVIO.GDI {
	/// <summary>
	/// Graphics modes of a device context (SetGraphicsMode). World transforms need Advanced.
	/// </summary>
	public enum DeviceContextGraphicsMode {
		Compatible = 1,
		Advanced = 2
	}

	/// <summary>
	/// Stretching modes of a device context (SetStretchBltMode).
	/// </summary>
	public enum DeviceContextStretchBltMode {
		COLORONCOLOR = 3,
		HalfTone = 4
	}

	/// <summary>
	/// Raster operation codes for the bit block transfers (BitBlt, StretchBlt, PatBlt). They are
	/// plain ints, as DeviceContext.Blt and its kin take them.
	/// </summary>
	public static class TernaryRasterOperations {
		public const int SRCCOPY = 0x00CC0020;
	}
}
