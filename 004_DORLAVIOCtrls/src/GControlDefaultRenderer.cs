/*
 * Renders by passing the paint arguments straight to the control's InternalPaintWindow.
 */
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
	public class GControlDefaultRenderer : GControlRenderer
	{
		protected override void OnRender(SkinPaintEventArgs e)
		{
			Control.InternalPaintWindow(e);
		}
	}
}
