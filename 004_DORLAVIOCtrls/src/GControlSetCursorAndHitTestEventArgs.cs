/*
 * Carry two mouse queries on a control: a cursor query holding positions, a hit code and a Handle
 * flag for handlers, and a hit test whose control and window codes handlers can rewrite.
 */
using System;
using DORLAVIO.GDI;

namespace DORLAVIO.Ctrls
{
	[Serializable]
	public class GControlSetCursorEventArgs
	{
		private System.Drawing.Point cursorPos;
		private GControlHitTestCode hitTest;
		/// <summary>
		/// Starts false; it is the only member of these args a handler can change.
		/// </summary>
		private bool handle;
		private System.Drawing.Point location;

		public GControlSetCursorEventArgs(System.Drawing.Point cursorPos, System.Drawing.Point location, GControlHitTestCode hitTest)
		{
			this.cursorPos = cursorPos;
			this.location = location;
			this.hitTest = hitTest;
		}

		public System.Drawing.Point CursorPosition
		{
			get { return cursorPos; }
		}

		public System.Drawing.Point Location
		{
			get { return location; }
		}

		public GControlHitTestCode HitTest
		{
			get { return hitTest; }
		}

		public bool Handle
		{
			get { return handle; }
			set { handle = value; }
		}
	}

	[Serializable]
	public class GControlHitTestEventArgs
	{
		private System.Drawing.Point location;
		private GControlHitTestCode hitTestCode;
		private GWindowHitTestCode windowHitTestCode;

		public GControlHitTestEventArgs(System.Drawing.Point location, GControlHitTestCode hitTestCode)
		{
			this.location = location;
			this.hitTestCode = hitTestCode;

			// Any control code whose numeric value is 1 or more maps to Client; lower values leave
			// the window code at its enum default.
			if ((int)hitTestCode >= 1)
			{
				this.windowHitTestCode = GWindowHitTestCode.Client;
			}
		}

		public System.Drawing.Point Location
		{
			get { return location; }
		}

		public GControlHitTestCode HitTestCode
		{
			get { return hitTestCode; }
			set { hitTestCode = value; }
		}

		public GWindowHitTestCode WindowHitTestCode
		{
			get { return windowHitTestCode; }
			set { windowHitTestCode = value; }
		}
	}
}
