/*
 * Shows text with links, bold runs and line breaks marked by tags in Text. EnsureParsed turns Text
 * into styled segments and a link list, cached until the text changes. LayoutText measures the
 * segments word by word into wrapped, aligned pieces, and painting, preferred size and link hit
 * testing each run it again with the current bounds. A left press records the link under the
 * pointer, and the release raises LinkClicked only if it lands on that same link. Bold and
 * underline fonts are built from Font on demand and kept until Font changes or the label is
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Handler type for LinkClicked; the event data is built from the clicked Link and the button
    /// that was released.
    /// </summary>
    public delegate void GLinkLabelLinkClickedEventHandler(object sender, GLinkLabelLinkClickedEventArgs e);

    /// <summary>
    /// A label whose text holds links. The text may carry simple markup: &lt;a&gt;…&lt;/a&gt;
    /// (or &lt;a href="…"&gt;, whose address becomes the link's LinkData) marks a link,
    /// &lt;b&gt;…&lt;/b&gt; bold text and &lt;br&gt; a line break; the tags are not shown. Text
    /// without any &lt;a&gt; is one link as a whole. Links are drawn underlined in LinkColor
    /// (VisitedLinkColor once a handler marks them visited, ActiveLinkColor while pressed); a
    /// click on a link raises LinkClicked with that link.
    /// </summary>
    [DefaultEvent("LinkClicked")]
    [ToolboxBitmap(typeof(System.Windows.Forms.LinkLabel))]
    public class GLinkLabel : GLabel
    {
        /// <summary>
        /// One link: a range of the shown text (tags removed).
        /// </summary>
        public class Link
        {
            /// <summary>
            /// Used only to repaint the label when Visited changes.
            /// </summary>
            private readonly GLinkLabel owner;
            /// <summary>
            /// Offset into the shown text, where tags are removed and each line break counts as one
            /// character.
            /// </summary>
            private readonly int start;
            private readonly int length;
            private object linkData;
            private bool visited;

            /// <summary>
            /// Only the label creates links, while parsing its text.
            /// </summary>
            internal Link(GLinkLabel owner, int start, int length, object linkData)
            {
                this.owner = owner;
                this.start = start;
                this.length = length;
                this.linkData = linkData;
            }

            public int Start
            {
                get { return start; }
            }

            public int Length
            {
                get { return length; }
            }

            /// <summary>
            /// The address of an &lt;a href&gt; link, else null; callers may keep their own data here.
            /// </summary>
            public object LinkData
            {
                get { return linkData; }
                set { linkData = value; }
            }

            public bool Visited
            {
                get { return visited; }
                set
                {
                    // Setting the same value again does not repaint.
                    if (visited != value)
                    {
                        visited = value;
                        owner.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// A run of shown text in one style; linkIndex is -1 outside links. A null text is a line
        /// break.
        /// </summary>
        private struct Segment
        {
            /// <summary>
            /// Null marks a line break; otherwise a non-empty run with no line breaks in it.
            /// </summary>
            public string Text;
            public bool Bold;
            /// <summary>
            /// Index into the label's link list, or -1.
            /// </summary>
            public int LinkIndex;
        }

        /// <summary>
        /// A measured piece of a line, in client coordinates.
        /// </summary>
        private struct Piece
        {
            public string Text;
            public Font Font;
            public int LinkIndex;
            /// <summary>
            /// Set first relative to the top-left of the text block, then shifted by LayoutText
            /// into place within the text bounds.
            /// </summary>
            public RectangleF Bounds;
        }

        /// <summary>
        /// Key of the LinkClicked handlers in the Events list.
        /// </summary>
        private static readonly object EventLinkClicked = new object();
        /// <summary>
        /// Matches &lt;a&gt;, &lt;/a&gt;, &lt;b&gt;, &lt;/b&gt;, &lt;br&gt; and their self-closing
        /// forms; group 1 is the slash, group 2 the tag name, group 3 a double-quoted href. For
        /// &lt;br&gt; the alternation tries b first, fails on the r, and backtracks to br. Any
        /// other text, such as an href in single quotes, is not matched and stays in the shown
        /// text.
        /// </summary>
        private static readonly Regex TagPattern = new Regex(
            "<(/?)(a|b|br)(?:\\s+href\\s*=\\s*\"([^\"]*)\")?\\s*/?>",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Color.Empty means the matching property returns the LinkUtilities default, and the
        /// ShouldSerialize methods leave it out of designer code.
        /// </summary>
        private Color linkColor = Color.Empty;
        private Color activeLinkColor = Color.Empty;
        private Color visitedLinkColor = Color.Empty;
        /// <summary>
        /// Null means Text must be parsed again before layout or Links.
        /// </summary>
        private List<Segment> segments;
        /// <summary>
        /// Starts empty so the first parse has a list to compare against.
        /// </summary>
        private List<Link> links = new List<Link>();
        /// <summary>
        /// The link the left button went down on, cleared on release and on text change.
        /// </summary>
        private Link pressedLink;
        /// <summary>
        /// Last hover result, so the cursor is only set when it changes.
        /// </summary>
        private bool overLink;
        /// <summary>
        /// Fonts derived from Font by style, owned and disposed by the label; the base Font itself
        /// is never stored here.
        /// </summary>
        private readonly Dictionary<FontStyle, Font> styleFonts = new Dictionary<FontStyle, Font>();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The derived fonts are freed only on an explicit dispose, not on a finalizer
                // call.
                ClearStyleFonts();
            }
            base.Dispose(disposing);
        }

        #region Properties

        [Category("Appearance")]
        public Color LinkColor
        {
            get { return linkColor.IsEmpty ? LinkUtilities.IELinkColor : linkColor; }
            set { linkColor = value; Invalidate(); }
        }

        [Category("Appearance")]
        public Color ActiveLinkColor
        {
            get { return activeLinkColor.IsEmpty ? LinkUtilities.IEActiveLinkColor : activeLinkColor; }
            set { activeLinkColor = value; Invalidate(); }
        }

        [Category("Appearance")]
        public Color VisitedLinkColor
        {
            get { return visitedLinkColor.IsEmpty ? LinkUtilities.IEVisitedLinkColor : visitedLinkColor; }
            set { visitedLinkColor = value; Invalidate(); }
        }

        private bool ShouldSerializeLinkColor() { return !linkColor.IsEmpty; }
        private bool ShouldSerializeActiveLinkColor() { return !activeLinkColor.IsEmpty; }
        private bool ShouldSerializeVisitedLinkColor() { return !visitedLinkColor.IsEmpty; }

        /// <summary>
        /// The links of the current text, in the order they appear.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ReadOnlyCollection<Link> Links
        {
            get
            {
                // Parses first so the list matches the current Text. The wrapper views the list
                // held now; if a later parse replaces that list, a collection taken earlier still
                // shows the old links.
                EnsureParsed();
                return links.AsReadOnly();
            }
        }

        [Category("Action")]
        public event GLinkLabelLinkClickedEventHandler LinkClicked
        {
            // Handlers are kept in the shared Events list under EventLinkClicked.
            add { Events.AddHandler(EventLinkClicked, value); }
            remove { Events.RemoveHandler(EventLinkClicked, value); }
        }

        #endregion

        #region Markup

        /// <summary>
        /// Splits Text into styled runs and links. The links are kept when the shown text and
        /// their ranges are unchanged, so a Visited mark survives setting the same text again.
        /// </summary>
        private void EnsureParsed()
        {
            if (segments != null)
            {
                return;
            }
            // A null Text parses as empty, giving no segments and no links.
            string text = Text ?? string.Empty;
            List<Segment> parsed = new List<Segment>();
            List<Link> found = new List<Link>();
            StringBuilder shown = new StringBuilder();
            bool bold = false;
            int linkIndex = -1;
            int linkStart = 0;
            object linkData = null;
            int pos = 0;
            // Text before each tag becomes a segment in the style in force before that tag. For Go
            // <a href="u">here</a> now: "Go " is added plain, the <a> opens link 0 at start 3 with
            // data u, "here" is added as part of link 0, the </a> makes a link of start 3 and
            // length 4, and " now" is added after the loop.
            foreach (Match m in TagPattern.Matches(text))
            {
                AddSegment(parsed, shown, text.Substring(pos, m.Index - pos), bold, linkIndex);
                pos = m.Index + m.Length;
                bool closing = m.Groups[1].Length > 0;
                // Lowercased because the pattern ignores case.
                string tag = m.Groups[2].Value.ToLowerInvariant();
                if (tag == "b")
                {
                    // Bold is a single switch, not a count: the first </b> ends it even inside
                    // nested <b> tags.
                    bold = !closing;
                }
                else if (tag == "br")
                {
                    // Any of <br>, <br/> and </br> breaks the line, adding one character to the
                    // shown text so later link offsets count it.
                    parsed.Add(new Segment { Text = null, LinkIndex = -1 });
                    shown.Append('\n');
                }
                else if (!closing && linkIndex < 0)
                {
                    linkIndex = found.Count;
                    linkStart = shown.Length;
                    linkData = m.Groups[3].Success ? m.Groups[3].Value : null;
                    // Reserves the index so segments of the link can refer to it before its length
                    // is known.
                    found.Add(null);
                }
                else if (closing && linkIndex >= 0)
                {
                    found[linkIndex] = new Link(this, linkStart, shown.Length - linkStart, linkData);
                    linkIndex = -1;
                }
            }
            AddSegment(parsed, shown, text.Substring(pos), bold, linkIndex);
            if (linkIndex >= 0)
            {
                // An <a> left open runs to the end of the text.
                found[linkIndex] = new Link(this, linkStart, shown.Length - linkStart, linkData);
            }
            // An empty <a></a> still counts as a link, so the whole-text rule does not apply then;
            // empty text gets no link at all.
            if (found.Count == 0 && shown.Length > 0)
            {
                // No link markup: the whole text is the link.
                found.Add(new Link(this, 0, shown.Length, null));
                // Marks every text segment as part of link 0; break segments stay at -1.
                for (int i = 0; i < parsed.Count; i++)
                {
                    Segment s = parsed[i];
                    if (s.Text != null)
                    {
                        s.LinkIndex = 0;
                        parsed[i] = s;
                    }
                }
            }
            // Existing Link objects are kept only when count, starts, lengths and LinkData all
            // match the new parse; LinkData changed by a caller makes the match fail unless it
            // equals the parsed value, and then the new, unvisited links replace them.
            if (!SameRanges(found, links))
            {
                links = found;
            }
            segments = parsed;
        }

        private static void AddSegment(List<Segment> parsed, StringBuilder shown, string text, bool bold, int linkIndex)
        {
            // Empty text adds nothing, so adjacent tags create no empty segments.
            if (text.Length == 0)
            {
                return;
            }
            // Line breaks in the text itself break the line too.
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            // Each split after the first adds a break: a\nb gives a, break, b; a\n gives a, break;
            // a lone \r is not split.
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                {
                    parsed.Add(new Segment { Text = null, LinkIndex = -1 });
                    shown.Append('\n');
                }
                // Empty lines add only their break, so two breaks in a row give an empty line.
                if (lines[i].Length > 0)
                {
                    parsed.Add(new Segment { Text = lines[i], Bold = bold, LinkIndex = linkIndex });
                    shown.Append(lines[i]);
                }
            }
        }

        private static bool SameRanges(List<Link> a, List<Link> b)
        {
            if (a.Count != b.Count)
            {
                return false;
            }
            for (int i = 0; i < a.Count; i++)
            {
                // The static Equals treats two null LinkData values as equal.
                if (a[i].Start != b[i].Start || a[i].Length != b[i].Length || !Equals(a[i].LinkData, b[i].LinkData))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Layout

        private Font GetStyleFont(FontStyle style)
        {
            Font font = Font;
            // The requested style is added to the base font's own style. With a bold Font, asking
            // for Bold returns Font itself; asking for Underline gives a cached Bold and Underline
            // font.
            style |= font.Style;
            if (style == font.Style)
            {
                return font;
            }
            Font styled;
            if (!styleFonts.TryGetValue(style, out styled))
            {
                styled = new Font(font, style);
                // Cached by the combined style; ClearStyleFonts drops these when Font changes.
                styleFonts[style] = styled;
            }
            return styled;
        }

        private void ClearStyleFonts()
        {
            foreach (Font f in styleFonts.Values)
            {
                f.Dispose();
            }
            styleFonts.Clear();
        }

        private static StringFormat CreatePieceFormat()
        {
            // Cloned so that changing flags leaves the shared GenericTypographic instance alone;
            // the caller disposes the clone.
            StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone();
            // Trailing spaces count in each word's width so the next word starts after them, and
            // NoWrap keeps a piece on one line.
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
            return format;
        }

        /// <summary>
        /// No padding so the widths of adjacent pieces add up to the run, no prefix so an ampersand
        /// shows as typed, and one line per piece.
        /// </summary>
        private const TextFormatFlags PieceTextFlags = TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine;

        private SizeF MeasurePiece(Graphics g, StringFormat format, string text, Font font)
        {
            // A measurement Graphics is passed only for compatible (GDI+) rendering; otherwise the
            // GDI renderer measures against an unbounded size.
            if (g != null)
            {
                return g.MeasureString(text, font, PointF.Empty, format);
            }
            return GDITextRenderer.MeasureText(text, font, new Size(int.MaxValue, int.MaxValue), PieceTextFlags, ActualTextRenderingHint);
        }

        /// <summary>
        /// Places the text word by word in lines no wider than maxWidth (when WordWrap is on),
        /// aligned within bounds by TextAlign. Returns the pieces and the size of the text block.
        /// </summary>
        private List<Piece> LayoutText(Rectangle bounds, int maxWidth, out Size blockSize)
        {
            EnsureParsed();
            List<Piece> pieces = new List<Piece>();
            // Per line: the index of its first piece, its width and its height.
            List<int> lineStarts = new List<int>();
            List<float> lineWidths = new List<float>();
            List<float> lineHeights = new List<float>();
            // A maxWidth of 0 turns wrapping off, which is how GetPreferredSizeCore asks for the
            // unconstrained size.
            bool wrap = WordWrap && maxWidth > 0;
            // Lines start at the font height, so an empty line between two breaks still takes up
            // height.
            float x = 0, y = 0, lineHeight = Font.Height;
            lineStarts.Add(0);

            // Disposed together with the format in the finally block.
            Graphics g = UseCompatibleTextRendering ? GPTextRenderer.CreateMeasurementGraphics() : null;
            StringFormat format = CreatePieceFormat();
            try
            {
                if (g != null)
                {
                    g.TextRenderingHint = ActualTextRenderingHint;
                }
                foreach (Segment s in segments)
                {
                    if (s.Text == null)
                    {
                        NewLine(pieces, lineStarts, lineWidths, lineHeights, ref x, ref y, ref lineHeight);
                        continue;
                    }
                    // Link pieces are underlined, on top of bold where it is set.
                    FontStyle style = (s.Bold ? FontStyle.Bold : FontStyle.Regular) |
                        (s.LinkIndex >= 0 ? FontStyle.Underline : FontStyle.Regular);
                    Font font = GetStyleFont(style);
                    // Each match is a word with the whitespace after it, and leading whitespace
                    // forms a match of its own: "hi there" gives "hi ", "there" and an empty
                    // match, which is skipped.
                    foreach (Match word in Regex.Matches(s.Text, "\\S*\\s*"))
                    {
                        if (word.Length == 0)
                        {
                            continue;
                        }
                        SizeF size = MeasurePiece(g, format, word.Value, font);
                        // The fit test leaves out trailing whitespace: with maxWidth 100 and x at
                        // 70, a word 28 wide that is 35 with its space still fits. A word at the
                        // start of a line is placed even when it is wider than maxWidth.
                        if (wrap && x > 0 && x + MeasurePiece(g, format, word.Value.TrimEnd(), font).Width > maxWidth)
                        {
                            NewLine(pieces, lineStarts, lineWidths, lineHeights, ref x, ref y, ref lineHeight);
                        }
                        pieces.Add(new Piece { Text = word.Value, Font = font, LinkIndex = s.LinkIndex, Bounds = new RectangleF(x, y, size.Width, size.Height) });
                        x += size.Width;
                        // The line's height grows to its tallest piece, never below the font
                        // height.
                        lineHeight = Math.Max(lineHeight, Math.Max(size.Height, font.Height));
                    }
                }
            }
            finally
            {
                format.Dispose();
                if (g != null)
                {
                    g.Dispose();
                }
            }
            // Closes the last line, so y ends as the total height of the text block.
            NewLine(pieces, lineStarts, lineWidths, lineHeights, ref x, ref y, ref lineHeight);

            float blockWidth = 0;
            foreach (float w in lineWidths)
            {
                blockWidth = Math.Max(blockWidth, w);
            }
            // Rounded up so the block fully holds the fractional measurements.
            blockSize = new Size((int)Math.Ceiling(blockWidth), (int)Math.Ceiling(y));

            ContentAlignment align = TextAlign;
            // One vertical shift applies to the whole block: a bounds height of 50, a text height
            // of 30 and a middle alignment give the top plus 10.
            float dy = bounds.Top;
            if ((align & GWindowsFormsUtils.AnyBottomAlign) != 0)
            {
                dy += bounds.Height - y;
            }
            else if ((align & GWindowsFormsUtils.AnyMiddleAlign) != 0)
            {
                dy += (bounds.Height - y) / 2;
            }
            for (int line = 0; line < lineWidths.Count; line++)
            {
                float dx = bounds.Left;
                if ((align & GWindowsFormsUtils.AnyRightAlign) != 0)
                {
                    dx += bounds.Width - lineWidths[line];
                }
                else if ((align & GWindowsFormsUtils.AnyCenterAlign) != 0)
                {
                    dx += (bounds.Width - lineWidths[line]) / 2;
                }
                // lineStarts holds one more entry than there are lines, so the next line's start
                // gives this line's end.
                int end = line + 1 < lineStarts.Count ? lineStarts[line + 1] : pieces.Count;
                for (int i = lineStarts[line]; i < end; i++)
                {
                    Piece p = pieces[i];
                    p.Bounds.Offset(dx, dy);
                    // The pieces of a line share its baseline.
                    p.Bounds.Y += lineHeights[line] - p.Bounds.Height;
                    pieces[i] = p;
                }
            }
            return pieces;
        }

        private static void NewLine(List<Piece> pieces, List<int> lineStarts, List<float> lineWidths, List<float> lineHeights,
            ref float x, ref float y, ref float lineHeight)
        {
            // Records the closed line's width and height and moves y past it.
            lineWidths.Add(x);
            lineHeights.Add(lineHeight);
            y += lineHeight;
            x = 0;
            // Records where the next line's pieces begin.
            if (lineStarts.Count == lineWidths.Count)
            {
                lineStarts.Add(pieces.Count);
            }
        }

        private Rectangle TextBounds
        {
            get
            {
                // The client area minus Padding; text is laid out and hit-tested inside this.
                Rectangle r = ClientRectangle;
                Padding padding = Padding;
                return new Rectangle(r.X + padding.Left, r.Y + padding.Top,
                    r.Width - padding.Horizontal, r.Height - padding.Vertical);
            }
        }

        protected override Size GetPreferredSizeCore(Size proposedConstraints)
        {
            // Padding plus the non-client size (the size of an empty client area), added back to
            // the text block at the end.
            Size bordersAndPadding = Padding.Size + SizeFromClientSize(Size.Empty);
            // A constraint of int.MaxValue / 2 or more counts as unconstrained and turns wrapping
            // off; otherwise the width left for text is used, at least 1. A constraint 200 wide
            // with 10 of padding and borders wraps at 190.
            int maxWidth = proposedConstraints.Width >= int.MaxValue / 2 ? 0 :
                Math.Max(1, proposedConstraints.Width - bordersAndPadding.Width);
            Size blockSize;
            // Only the block size is used, so the bounds can be empty.
            LayoutText(Rectangle.Empty, maxWidth, out blockSize);
            if (blockSize.Height == 0)
            {
                blockSize.Height = Font.Height;
            }
            return blockSize + bordersAndPadding;
        }

        /// <summary>
        /// The link under a point in client coordinates, or null.
        /// </summary>
        protected Link PointInLink(Point pt)
        {
            Rectangle bounds = TextBounds;
            Size blockSize;
            // Lays out again with the same bounds and width as painting, so the hit areas match
            // the drawn pieces.
            foreach (Piece p in LayoutText(bounds, bounds.Width, out blockSize))
            {
                if (p.LinkIndex >= 0 && p.Bounds.Contains(pt))
                {
                    // LinkIndex points into the current links list, which EnsureParsed inside
                    // LayoutText has just settled.
                    return links[p.LinkIndex];
                }
            }
            return null;
        }

        #endregion

        #region Painting and input

        protected override void OnPaintForeground(SkinPaintEventArgs e)
        {
            Rectangle bounds = TextBounds;
            Size blockSize;
            List<Piece> pieces = LayoutText(bounds, bounds.Width, out blockSize);
            bool compatible = UseCompatibleTextRendering;
            using (StringFormat format = CreatePieceFormat())
            {
                foreach (Piece p in pieces)
                {
                    Color color = ForeColor;
                    if (p.LinkIndex >= 0)
                    {
                        Link link = links[p.LinkIndex];
                        // A pressed link shows the active color even if it is visited; otherwise a
                        // visited link shows the visited color.
                        color = link == pressedLink ? ActiveLinkColor : link.Visited ? VisitedLinkColor : LinkColor;
                    }
                    if (!Enabled)
                    {
                        // Disabled text uses DisabledColor for links too.
                        color = DisabledColor;
                    }
                    // Drawing takes the same path that LayoutText measured with, and for GDI+ the
                    // same format, so the pieces line up.
                    if (compatible)
                    {
                        using (Brush brush = new SolidBrush(color))
                        {
                            e.Graphics.DrawString(p.Text, p.Font, brush, p.Bounds.Location, format);
                        }
                    }
                    else
                    {
                        GDITextRenderer.DrawText(e.WinGraphics, p.Text, p.Font, Rectangle.Ceiling(p.Bounds), color, PieceTextFlags);
                    }
                }
            }
            if (e.RenderTransparency)
            {
                e.FixAlphaChannel(bounds);
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // Drops the parse so the next layout reparses, and forgets the press because the link
            // may no longer exist.
            segments = null;
            pressedLink = null;
            base.OnTextChanged(e);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            // The derived fonts were made from the old Font; layout measures again on each use, so
            // nothing else needs clearing.
            ClearStyleFonts();
            base.OnFontChanged(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            bool over = PointInLink(e.Location) != null;
            // Only a change sets the cursor: Hand over a link, null when leaving it.
            if (over != overLink)
            {
                overLink = over;
                Cursor = over ? Cursors.Hand : null;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                // Pressing outside any link sets this to null, so the later release raises
                // nothing.
                pressedLink = PointInLink(e.Location);
                if (pressedLink != null)
                {
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// A link is clicked when the button goes up over the link it went down on.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // A release of any button ends the press, and the click reports that button.
            Link link = pressedLink;
            if (link != null)
            {
                pressedLink = null;
                // Repaints so the link loses the active color before handlers run.
                Invalidate();
                // Compares the Link object itself; the same range in a different Link does not
                // count.
                if (PointInLink(e.Location) == link)
                {
                    OnLinkClicked(new GLinkLabelLinkClickedEventArgs(link, e.Button));
                }
            }
        }

        protected virtual void OnLinkClicked(GLinkLabelLinkClickedEventArgs e)
        {
            GLinkLabelLinkClickedEventHandler handler = (GLinkLabelLinkClickedEventHandler)Events[EventLinkClicked];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion
    }
}
