using System.Drawing;

namespace DORLAVIO.GDI {
	/// <summary>
	/// A device context that tells whether drawing on it must keep the alpha channel, in which
	/// case callers draw through GDI+ instead of plain GDI.
	/// </summary>
	public interface IDeviceContext2 : IDeviceContext {
		bool RenderTransparency { get; }
	}
}
