using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DORLAVIO.Ctrls;
using DORLAVIO.Diagrams;

namespace DiagramExample
{
	/// <summary>
	/// A diagram with a rectangle and an ellipse on a host form. Click an item to select it, drag
	/// its body, handles or rotation knob; Tab and Shift+Tab move between items, End sends the
	/// selection to the back, Home brings it to the front, Delete deletes it. The title shows the
	/// last DragItem event. With a file name argument, the diagram is saved there as a PNG at
	/// zoom 2 when the window closes.
	/// </summary>
	/// <summary>
	/// The host form. Windows tells a clicked child window by WM_MOUSEACTIVATE before the click,
	/// and the diagram selects the item under the mouse on it; the host form forwards only mouse
	/// and key messages to its controls, so it passes that message on itself.
	/// </summary>
	class HostForm : GHostForm
	{
		public DiagramContainer Diagram;

		protected override void WndProc(ref Message m)
		{
			const int WM_MOUSEACTIVATE = 0x21, WM_LBUTTONDOWN = 0x201, HTCLIENT = 1;
			if (m.Msg == WM_LBUTTONDOWN && Diagram != null)
			{
				Diagram.Perform(WM_MOUSEACTIVATE, Handle, (IntPtr)(WM_LBUTTONDOWN << 16 | HTCLIENT));
			}
			base.WndProc(ref m);
		}
	}

	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			GControl.UseCompatibleTextRenderingDefault = true;

			HostForm form = new HostForm();
			form.Text = "DiagramExample";
			form.ClientSize = new Size(480, 360);

			DiagramContainer diagram = new DiagramContainer();
			diagram.DiagramSize = new Size(480, 360);
			diagram.Dock = DockStyle.Fill;
			diagram.Items.Add(new DiagramRectangle { Bounds = new RectangleF(60, 60, 140, 80), BackColor = Color.LightSkyBlue });
			diagram.Items.Add(new DiagramEllipse { Bounds = new RectangleF(260, 170, 150, 100), BackColor = Color.Khaki });
			diagram.Invalidate();

			diagram.DragItem += (s, e) => form.Text = string.Format("DragItem {0} {1} dx={2:0} dy={3:0}",
				e.Sender.GetType().Name, e.DragType, e.dx, e.dy);
			diagram.DeleteItem += (s, e) => e.Allow = true;
			diagram.KeyDown += (s, e) =>
			{
				if (e.KeyCode == Keys.Delete) diagram.DeleteSelected();
				else if (e.KeyCode == Keys.End) diagram.SendSelectedToBack();
				else if (e.KeyCode == Keys.Home) diagram.BringSelectedToFront();
				diagram.Invalidate();
			};
			if (args.Length > 0)
			{
				form.FormClosed += (s, e) =>
				{
					using (Bitmap image = diagram.GetImage(2, DiagramPaintFlags.None))
					{
						image.Save(args[0], ImageFormat.Png);
					}
				};
			}

			form.Diagram = diagram;
			form.GControls.Add(diagram);
			Application.Run(form);
		}
	}
}
