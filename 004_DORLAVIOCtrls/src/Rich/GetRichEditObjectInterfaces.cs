/*
 * Gives the GetObjectOptions values readable names under [Flags]; because each value is cast from
 * that enum, the two stay equal and All is still OleObject | Storage | OleSite.
 */
namespace DORLAVIO.Ctrls.Rich {
	using System;

	[Serializable,Flags]
	public enum GetRichEditObjectInterfaces {
		None				= (int)GetObjectOptions.REO_GETOBJ_NO_INTERFACES,
		OleObject			= (int)GetObjectOptions.REO_GETOBJ_POLEOBJ,
		Storage				= (int)GetObjectOptions.REO_GETOBJ_PSTG,
		OleSite				= (int)GetObjectOptions.REO_GETOBJ_POLESITE,
		All					= (int)GetObjectOptions.REO_GETOBJ_ALL_INTERFACES
	}
}
