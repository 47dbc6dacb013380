namespace DORLAVIO.Forms
{
	/// <summary>
	/// Numbers match wProcessorArchitecture in SYSTEM_INFO, so a value can be cast directly from
	/// that field.
	/// </summary>
	public enum ProcessorArchitecture
	{
		/// <summary>
		/// x86
		/// </summary>
		X86 = 0,

		/// <summary>
		/// Itanium
		/// </summary>
		IA64 = 6,

		/// <summary>
		/// x64
		/// </summary>
		AMD64 = 9,

		/// <summary>
		/// Unknown
		/// </summary>
		Unknown = 0xffff
	}
}
