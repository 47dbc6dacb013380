/*
 * Lists four numbered rendering choices, None through AsIs, valued zero to three.
 */
namespace DORLAVIO.Ctrls.ComTypes {
	using System;

	[Serializable]
	public enum OleRender {
		None	= 0,
		Draw	= 1,
		Format	= 2,
		AsIs	= 3
	}
}
