using System;
using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
	/// <summary>
	///  Callback definition for Before/AfterLabelEdit events.
	/// </summary>
	public class GCustomTreeNodeLabelEditEventArgs : EventArgs
	{
		/// <summary>
		/// Starts false, so the edit goes ahead unless it is set.
		/// </summary>
		private bool cancelEdit;
		private string label;
		private readonly GCustomTreeNode node;

		/// <summary>
		///  The standard constructor for GCustomTreeNodeLabelEditEventArgs.  You can
		///  optionally cancel a label edit operation using the CancelEdit
		///  property.
		/// </summary>
		public GCustomTreeNodeLabelEditEventArgs(GCustomTreeNode node)
		{
			this.node = node;
			// A null label marks that no new text came with this event.
			this.label = null;
		}

		/// <summary>
		///  The standard constructor for GCustomTreeNodeLabelEditEventArgs.  You can
		///  optionally cancel a label edit operation using the CancelEdit
		///  property.  The label parameter can be used to get or set a new
		///  label for the node we started dealing with.
		/// </summary>
		public GCustomTreeNodeLabelEditEventArgs(GCustomTreeNode node, String label)
		{
			this.node = node;
			// Handlers may replace the label, but the node is readonly and stays fixed.
			this.label = label;
		}

		/// <summary>
		///  Cancels or allows the edit operation.
		/// </summary>
		public bool CancelEdit
		{
			get
			{
				return cancelEdit;
			}
			set
			{
				cancelEdit = value;
			}
		}

		/// <summary>
		///  Gets or sets the label of the node being edited.
		/// </summary>
		public string Label
		{
			get
			{
				return label;
			}
			set
			{
				label = value;
			}
		}

		/// <summary>
		///  Returns the node we're dealing with.
		/// </summary>
		public GCustomTreeNode Node
		{
			get
			{
				return node;
			}
		}
	}
}
