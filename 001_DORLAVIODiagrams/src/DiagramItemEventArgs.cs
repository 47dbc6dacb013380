/*
 * Event data naming one diagram item with a writable Allow flag; the one-argument constructor
 * leaves Allow false.
 */
using System;
using System.Windows.Forms;
using DORLAVIO.Forms;


namespace DORLAVIO.Diagrams {
	public class DiagramItemEventArgs : EventArgs {
		private DiagramItem item;
		
		public bool Allow;

		
		public DiagramItemEventArgs(DiagramItem item) {
			this.item = item;
		}


		public DiagramItemEventArgs(DiagramItem item, bool allow) {
			this.item = item;
			Allow = allow;
		}


		public DiagramItem Item {
			get { return item; }
		}
		
		
	}
}
