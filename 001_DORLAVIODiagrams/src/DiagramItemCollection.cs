/*
 * Narrows the graphic object collection so its read-only indexer returns DiagramItem; an element
 * of another type throws InvalidCastException.
 */
using DORLAVIO.Ctrls;
using DORLAVIO.Forms;


namespace DORLAVIO.Diagrams {
	public class DiagramItemCollection : GraphicObjectCollection {

		public DiagramItemCollection(GScrollableControl owner) : base(owner) { }


		public new DiagramItem this[int index] {
			get { return (DiagramItem)(object)base[index]; }
		}

	}

}
