/*
 * Declares the delegate signatures and enumerations that diagram code shares: paint options, drag
 * handle kinds, item state and style bits, drag kinds and diagram-wide style flags.
 */
using System;

namespace DORLAVIO.Diagrams
{
	public delegate void DragDiagramItemHandler(object sender, DiagramItemDragEventArgs args);
	public delegate void CanDragDiagramItemHandler(object sender, DiagramItemDragEventArgs args);

	public delegate void DiagramItemEventHandler(object sender, DiagramItemEventArgs args);

	public enum DiagramPaintFlags
	{
		None = 0,
		NoBackground = 1,
		NoRotation = 2,
		NoCheckVisible = 4,
		PaintHandlers = 8,
	}
	
	public enum DiagramDragHandlerType 
	{
		None = 0,
		Body = 1,
		
		/// <summary>
		/// MinSizeHandlerType and MaxSizeHandlerType bound every side and corner value, and the
		/// Min/Max side and corner aliases bound each group, so a range check can classify a
		/// handler; each alias shares its value with a real member, e.g. Left and BottomLeft.
		/// </summary>
		MinSizeHandlerType = 2,
		MinSideHandlerType = 2,

		Left = 2, 
		Top = 3,
		Right = 4,
		Bottom = 5,
		
		MaxSideHandlerType = 5,
		MinCornerHandlerType = 6,
		
		TopLeft = 6, 
		TopRight = 7, 
		BottomRight = 8,
		BottomLeft = 9,
		
		MaxCornerHandlerType = 9,
		MaxSizeHandlerType = 9,

		Rotation = 10
	}

	/// <summary>
	/// Each value is a separate bit except None and FreeHandlerMask, so states can be combined,
	/// although only DiagramStyles carries the Flags attribute.
	/// </summary>
	public enum DiagramItemStates
	{
		None		= 0x0,
		Selected	= 0x4,
		Hot			= 0x8,
		Pressed		= 0x10,

		Draging   = 0x20,
        Resizing  = 0x40,
        Rotating = 0x80,
		FreeHandlerMask = Draging | Resizing | Rotating, // the states of a drag in progress

		Loading = 0x100, // Flag
		IsMouseDown = 0x200, // Flag
	}

	public enum DiagramItemStyles
	{
		Pressable		= 0x1,
		Movable			= 0x2,
		Resizable		= 0x4,
		Rotatable		= 0x8,
		Overlapable		= 0x10,
		KeepRatio		= 0x20,
		ShowHotFrame	= 0x40,
		BoundsRounding	 = 0x80,
	}


	
	public enum DiagramDragType
	{
		None = 0,
		Move = 1,
		Resize = 2,
		Rotate = 3,
		Unknown = 4,
	}

	[Flags]
    public enum DiagramStyles
	{
		AutoFit    = 0x01,
		Center     = 0x02,
        Designing = 0x04,
		Overlapable = 0x08,
		OutRangable = 0x10,
		OutRangeVisible = 0x20,
		MultiSelect = 0x40,
		MultiHandlable = 0x80,

		KeyNavigate = 0x100,
		TabNavigateOut = 0x200,

		DragScroll = 0x400,
    }
}
