/*
 * Names storage mode bits that callers OR together; for example ReadWrite | ShareExclusive |
 * Create is 0x1012.
 */
namespace DORLAVIO.Ctrls.ComTypes {
	using System;

	[Serializable,Flags]
	public enum StorageFlags {
		Read					= 0x000000,
		Write					= 0x000001,
		ReadWrite				= 0x000002,
		ShareDenyNone			= 0x000040,
		/// <summary>
		/// Shares bits with ShareDenyWrite and ShareExclusive, so test the share mode by masking
		/// with 0x70 and comparing, not with HasFlag.
		/// </summary>
		ShareDenyRead			= 0x000030,
		ShareDenyWrite			= 0x000020,
		ShareExclusive			= 0x000010,
		Priority				= 0x040000,
		Create					= 0x001000,
		Convert					= 0x020000,
		FailIfThere				= 0x000000,
		Direct					= 0x000000,
		Transacted				= 0x010000,
		NoScratch				= 0x100000,
		NoSnapshot				= 0x200000,
		Simple					= 0x8000000,
		DirectSwmr				= 0x400000,
		DeleteOnRelease			= 0x4000000
	}
}
