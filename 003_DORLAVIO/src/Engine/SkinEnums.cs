namespace DORLAVIO.Engine
{
    /// <summary>
    /// Horizontal alignment of a skin part. The values are also read as numbers from the skin
    /// XML (SkinUtils.StrToSkinAlignment), so their order is fixed.
    /// </summary>
    public enum SkinAlignment
    {
        LeftJustify,
        RightJustify,
        Center
    }

    /// <summary>
    /// Direction in which the frames of an animation strip follow each other in the image.
    /// </summary>
    public enum SkinArrangeDirection
    {
        Horizontal,
        Vertical
    }

    /// <summary>
    /// Brush styles of a skin graphic, the GDI brush and hatch styles.
    /// </summary>
    public enum SkinBrushStyle
    {
        Solid,
        Clear,
        Horizontal,
        Vertical,
        FDiagonal,
        BDiagonal,
        Cross,
        DiagCross
    }

    /// <summary>
    /// How a part's image fills the target rectangle. Undefine means the skin did not say.
    /// </summary>
    public enum SkinFillMode
    {
        Undefine,
        None,
        Stretch,
        Tile,
        Center,
        HCenterTile,
        VCenterTile,
        HCenter,
        VCenter,
        Left,
        Top,
        Right,
        Bottom,
        LeftCenter,
        RightCenter,
        TopCenter,
        BottomCenter
    }

    /// <summary>
    /// Shape drawn by a skin graphic.
    /// </summary>
    public enum SkinGraphicType
    {
        Rectangle,
        RoundRect,
        Ellipse,
        HorizontalLine,
        VerticalLine
    }

    /// <summary>
    /// Which size a part keeps when it is bound to a control: none, the client size or the
    /// window size.
    /// </summary>
    public enum SkinKeepingSizeType
    {
        Undefine,
        Client,
        Window
    }

    /// <summary>
    /// Pen styles of a skin graphic; Clear draws no outline.
    /// </summary>
    public enum SkinPenStyle
    {
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDotDot,
        Clear
    }

    /// <summary>
    /// Anchor of a relative position. The known positions are 0..8 (they are also read as
    /// numbers from the skin XML); Unknown lies outside that range (SkinItemPos.IsValid).
    /// </summary>
    public enum SkinPosType
    {
        Unknown = -1,
        TopLeft = 0,
        TopRight,
        BottomLeft,
        BottomRight,
        Left,
        Top,
        Right,
        Bottom,
        Center
    }

    /// <summary>
    /// Shape of a window region: Normal leaves the window's own, Auto builds it from the image.
    /// </summary>
    public enum SkinRegionType
    {
        Normal,
        Auto,
        Rect,
        RoundRect,
        Ellipse
    }

    /// <summary>
    /// Shadow under a state's drawing: one offset copy or two.
    /// </summary>
    public enum SkinShadowStyle
    {
        Unknown,
        Offset,
        Double
    }

    /// <summary>
    /// Transparency of a skin image: opaque, per-pixel alpha or a colour key (mask).
    /// </summary>
    public enum SkinTransMode
    {
        None,
        Alpha,
        Mask
    }

    /// <summary>
    /// A state is drawn from an image slice or from graphics (shapes).
    /// </summary>
    public enum SkinType
    {
        ImageSlice,
        Graphics
    }

    /// <summary>
    /// What a skin notification tells its listeners.
    /// </summary>
    public enum SkinNotifyType
    {
        SkinChanged,
        UpdateSkin,
        ChangeName
    }

    /// <summary>
    /// Index of a state in a part, in the order the states are written in the skin
    /// (SkinItemPart.GetStateIndex).
    /// </summary>
    public enum SkinStateId
    {
        Normal = 0,
        Hot = 1,
        Pressed = 2,
        Disabled = 3,
        Focused = 4
    }
}
