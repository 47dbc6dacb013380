namespace DORLAVIO.Forms
{
    /// <summary>
    /// Which parts of a nine-cell image the stretch renderers draw (GDIImageStretchBltRenderer,
    /// GPImageStretchBltRenderer). Full draws corners, edges and centre; Border leaves out the
    /// centre; Center only the centre; the side values draw that side's cells.
    /// The second group is the set the controls name; Default is the renderers' default, Full.
    /// </summary>
    public enum SkinStretchMode
    {
        Full,
        Border,
        Center,
        HCenter,
        VCenter,
        Left,
        Right,
        Top,
        Bottom,

        Default = Full,
        None = Bottom + 1,
        Fixed,
        Flexable,
        Repeat,
        Scale,
        Title
    }

    /// <summary>
    /// How the stretch renderers colour an image: as it is, in grey, or in one colour (shadows).
    /// </summary>
    public enum SkinRenderStyle
    {
        Normal,
        Grayscale,
        SingleColor
    }

    /// <summary>
    /// Orientation of a skinned scroll bar.
    /// </summary>
    public enum SkinScrollBarKind
    {
        HScrollBar,
        VScrollBar,

        Horizontal = HScrollBar
    }

    /// <summary>
    /// Effect drawn under text. Normal and None draw the text alone; Shadow, Block and Embossed
    /// are SkinControlPaint's, Embossed, Engraved and Relief the controls' (GControlPaint).
    /// </summary>
    public enum TextEffect
    {
        Normal,
        Shadow,
        Block,
        Embossed,
        Engraved,
        Relief,

        None = Normal
    }

    /// <summary>
    /// Placement of a glyph (image) and the text of a button-like control. The Image names are
    /// the same placements as the Glyph names.
    /// </summary>
    public enum TextGlyphRelation
    {
        Default,
        GlyphBeforeText,
        TextBeforeGlyph,
        GlyphAboveText,
        TextAboveGlyph,
        NoText,

        ImageBeforeText = GlyphBeforeText,
        TextBeforeImage = TextBeforeGlyph,
        ImageAboveText = GlyphAboveText,
        TextAboveImage = TextAboveGlyph
    }

    /// <summary>
    /// Why a window is shown or hidden: the lParam of WM_SHOWWINDOW (0 for a ShowWindow call,
    /// else SW_PARENTCLOSING … SW_OTHERUNZOOM).
    /// </summary>
    public enum ShowWindowStatus
    {
        ShowWindow = 0,
        ParentClosing = 1,
        OtherZoom = 2,
        ParentOpening = 3,
        OtherUnzoom = 4
    }
}
