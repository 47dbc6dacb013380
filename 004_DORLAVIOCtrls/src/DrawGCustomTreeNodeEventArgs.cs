/*
 * Carries what a custom tree node draw handler needs: the tree, the node, its bounds and the skin
 * paint arguments. The WinGraphics, Graphics and DC of the paint arguments are exposed directly.
 * DrawDefault is a settable flag that stays false until a handler sets it.
 */
using System;
using System.Windows.Forms;
using DORLAVIO;
using DORLAVIO.Forms;
using System.Drawing;
using DORLAVIO.GDI;

namespace DORLAVIO.Ctrls
{
	public class DrawGCustomTreeNodeEventArgs : EventArgs
	{
		private GCustomTreeView treeView;
		private SkinPaintEventArgs paintargs;
		private GCustomTreeNode node;
		private Rectangle bounds;
		private bool drawDefault;

		public DrawGCustomTreeNodeEventArgs(GCustomTreeView treeView, SkinPaintEventArgs args, GCustomTreeNode node, Rectangle bounds) : base()
		{
			this.treeView = treeView;
			this.paintargs = args;
			this.node = node;
			this.bounds = bounds;
		}

		/// <summary>
		/// Builds args for the same tree, node and paint arguments with different bounds;
		/// DrawDefault is not carried over and starts false.
		/// </summary>
		internal DrawGCustomTreeNodeEventArgs Clone(Rectangle bounds)
		{
			return new DrawGCustomTreeNodeEventArgs(this.treeView, this.paintargs, this.node, bounds);
		}

		public GCustomTreeView TreeView
		{
			get
			{
				return this.treeView;
			}
		}

		public SkinPaintEventArgs PaintArgs
		{
			get
			{
				return this.paintargs;
			}
		}
		
		public GCustomTreeNode Node
		{
			get
			{
				return this.node;
			}
		}

		public Rectangle Bounds
		{
			get
			{
				return this.bounds;
			}
		}


		/// <summary>
		/// This property and the two after it read through paintargs on each call, so they throw if
		/// the args were built with a null SkinPaintEventArgs.
		/// </summary>
		public WindowsGraphics WinGraphics
		{
			get
			{
				return this.paintargs.WinGraphics;
			}
		}


		public Graphics Graphics
		{
			get
			{
				return this.paintargs.Graphics;
			}
		}


		public DeviceContext DC
		{
			get
			{
				return this.paintargs.DC;
			}
		}

		public bool DrawDefault
		{
			get
			{
				return this.drawDefault;
			}
			set
			{
				this.drawDefault = value;
			}
		}
	}
}
