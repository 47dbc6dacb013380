/*
 * Selects which interfaces an object query fills in; ALL_INTERFACES is 1 | 2 | 4 = 7.
 */
namespace DORLAVIO.Ctrls.Rich {
	public enum GetObjectOptions {
		REO_GETOBJ_NO_INTERFACES	= 0x00000000,
		REO_GETOBJ_POLEOBJ			= 0x00000001,
		REO_GETOBJ_PSTG				= 0x00000002,
		REO_GETOBJ_POLESITE			= 0x00000004,
		REO_GETOBJ_ALL_INTERFACES	= 0x00000007
	}
}
