/*
 * Describes one drag step on a diagram item: the handle grabbed, that handle adjusted for the
 * item's rotation, the start point and the offset. The constructor sorts the handle into a move,
 * rotate or resize drag. dx, dy and AllowDrag are public fields, so any code holding the args can
 * change them.
 */
using System;
using System.Drawing;
using DORLAVIO.Ctrls;


namespace DORLAVIO.Diagrams {
	public class DiagramItemDragEventArgs : EventArgs {
		private DiagramItem sender;
		private DiagramDragType dragType;
		private DiagramDragHandlerType handler;
		private DiagramDragHandlerType rotatedHandler;
		private Point startPt;

		
		public float dx;
		public float dy;
		public bool AllowDrag;

		
		public DiagramItemDragEventArgs(
			DiagramItem sender,
			DiagramDragHandlerType handler,
			Point startPt,
			float dx,
			float dy,
			bool allowDrag) {
			this.sender = sender;
			this.handler = handler;
			// DiagramUtils maps the handle through the item's Rotation, while Handler keeps it as
			// grabbed; a null sender throws here.
			this.rotatedHandler = DiagramUtils.RotationDiagramDragHandler(sender.Rotation, handler);
			this.startPt = startPt;
			this.dx = dx;
			this.dy = dy;
			this.AllowDrag = allowDrag;

			// The unrotated handle decides the drag type, so every edge and corner handle resizes
			// whatever the rotation.
			switch (handler) {
			case DiagramDragHandlerType.Body:
				this.dragType = DiagramDragType.Move;
				break;

			case DiagramDragHandlerType.Rotation: 
				this.dragType = DiagramDragType.Rotate;
				break;

			case DiagramDragHandlerType.Left:
			case DiagramDragHandlerType.Top:
			case DiagramDragHandlerType.Right:
			case DiagramDragHandlerType.Bottom:
			case DiagramDragHandlerType.TopLeft:
			case DiagramDragHandlerType.TopRight:
			case DiagramDragHandlerType.BottomRight:
			case DiagramDragHandlerType.BottomLeft:
				this.dragType = DiagramDragType.Resize;
				break;

			// Any other handle value gives Unknown.
			default:
				this.dragType = DiagramDragType.Unknown;
				break;
			}
		}


		public DiagramItem Sender {
			get { return sender; }
		}


		public DiagramDragHandlerType Handler {
			get { return handler; }
		}

		
		public DiagramDragHandlerType RotatedHandler {
			get { return rotatedHandler; }
		}


		public DiagramDragType DragType {
			get { return dragType; }
		}


		public Point StartPt {
			get { return startPt; }
		}
	}
}
