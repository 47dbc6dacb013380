/*
 * Shows text containing `<b>…</b>` bold runs and `<br>` breaks as a row of child GLabel controls
 * wrapped to the control's width. Setting LabelText normalises the markup and calls ReBuild.
 * ReBuild runs BuildStrings, which splits the text into runs tagged "=1" for bold or "=0" for
 * plain. BuildLabels then turns those runs into new labels, and ArrangeLabels positions them line
 * by line. Each label advances the next one's left by its width minus 7, so neighbours overlap by
 * 7 pixels. A run that does not fit is shortened, and its remainder is inserted as the next label,
 * before lines are optionally centred; LineCount, EndPoint and ItemHeight report the result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.ComponentModel;
using DORLAVIO.Ctrls;

namespace Syromex.ScreenRecorder
{
    [ToolboxItem(true)]
    public class GBoldLabel : GContainerControl
    {
        private string text;
        private bool centerText;
        private bool centerLeft;
        private bool zoomBold;
        private bool autoHeight;
        private Color boldColor;
        private int indentSpace;
        /// <summary>
        /// Reset to 1 by BuildLabels and increased by ArrangeLabels at each wrap; each label's Tag
        /// holds its zero-based line.
        /// </summary>
        private int lineCount = 1;
        private int lineSpace = 4;
        private int itemHeight;
        /// <summary>
        /// Static, so a rebuild running on any instance blocks ReBuild on all of them. While
        /// building, the Height change in DoAutoHeight raises OnResize, and this flag stops that
        /// from starting a nested rebuild.
        /// </summary>
        private static bool building;
        /// <summary>
        /// Right edge and top of the last placed label, set at the end of ArrangeLabels.
        /// </summary>
        private Point endPoint = new Point(0, 0);
        /// <summary>
        /// Runs from BuildStrings, each ending in a two-character "=1" or "=0" bold marker.
        /// </summary>
        private System.Collections.Generic.List<string> strings;
        private System.Collections.Generic.List<GLabel> labels;
        private IContainer components;

        [Localizable(true)]
        [Description("控件文本，支持<b>xxx</b>加粗字体，支持<br>换行...所以为LabelText者，用Text，多语言不能加载，反复试new及override死活不行")]
        [Browsable(true)]
        [Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string LabelText
        {
            get { return text; }
            set
            {
                // A null value throws at the first IndexOf below. Doubled tags are collapsed,
                // non-breaking spaces become spaces, and every newline form becomes `<br>` with
                // one adjacent space removed. For example, "a \r\n b" becomes "a<br>b".
                text = value;
                while (text.IndexOf("<b><b>") != -1)
                {
                    text = text.Replace("<b><b>", "<b>");
                }
                while (text.IndexOf("</b></b>") != -1)
                {
                    text = text.Replace("</b></b>", "</b>");
                }
                text = text.Replace('\u00A0', ' ');
                // "\r\n" must be replaced before "\r" and "\n", or one CRLF pair would become two
                // `<br>` tags.
                text = text.Replace("\r\n", "<br>");
                text = text.Replace("\r", "<br>");
                text = text.Replace("\n", "<br>");
                text = text.Replace(" <br> ", "<br>");
                text = text.Replace("<br> ", "<br>");
                text = text.Replace(" <br>", "<br>");
                ReBuild();
            }
        }

        [Browsable(true)]
        [DefaultValue(false)]
        public bool CenterText
        {
            get { return centerText; }
            set
            {
                centerText = value;
                // In AutoSize mode ArrangeLabels ignores centring, line spacing and indent, so
                // these settings skip the rebuild there.
                if (!AutoSize)
                {
                    ReBuild();
                }
            }
        }

        [DefaultValue(false)]
        [Browsable(true)]
        public bool AutoHeight
        {
            get { return autoHeight; }
            set 
            {
                autoHeight = value;
                // Only recomputes Height from the existing layout; it does not rebuild.
                DoAutoHeight();
            }
        }

        [Browsable(true)]
        [DefaultValue(false)]
        [Description("与CenterText合用，居中时靠左显示")]
        public bool CenterLeft
        {
            get { return centerLeft; }
            set
            {
                centerLeft = value;
                if (!AutoSize)
                {
                    ReBuild();
                }
            }
        }

        [Browsable(true)]
        [DefaultValue(4)]
        public int LineSpace
        {
            get { return lineSpace; }
            set
            {
                lineSpace = value;
                if (!AutoSize)
                {
                    ReBuild();
                }
            }
        }

        [DefaultValue(0)]
        [Description("第二行开始缩进像素距离")]
        [Browsable(true)]
        public int IndentSpace
        {
            get { return indentSpace; }
            set
            {
                indentSpace = value;
                if (!AutoSize)
                {
                    ReBuild();
                }
            }
        }

        [Browsable(true)]
        [DefaultValue(false)]
        public bool ZoomBold
        {
            get { return zoomBold; }
            set
            {
                zoomBold = value;
                // Rebuilds even under AutoSize because bold size and colour are fixed when labels
                // are created.
                ReBuild();
            }
        }

        [DefaultValue(typeof(System.Drawing.Color), "ControlText")]
        [Browsable(true)]
        public Color BoldColor
        {
            get { return boldColor; }
            set
            {
                boldColor = value;
                ReBuild();
            }
        }

        [Browsable(false)]
        public int LineCount
        {
            get { return lineCount; }
        }

        [Browsable(false)]
        public Point EndPoint
        {
            get { return endPoint; }
        }

        [Browsable(false)]
        public int ItemHeight
        {
            get { return itemHeight; }
        }

        public GBoldLabel()
        {
            InitializeComponent();
            strings = new List<string>();
            labels = new List<GLabel>();
            // Captured once here; later ForeColor changes rebuild but leave the bold colour as it
            // was.
            boldColor = ForeColor;
            Width = 88;
            Height = 13;

            // InitializeComponent has already set Name, so the control shows that name until
            // LabelText or Text is assigned.
            text = Name;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ReBuild();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Every resize rebuilds all labels so wrapping follows the new width.
            ReBuild();
        }

        protected override void OnAutoSizeChanged(EventArgs e)
        {
            base.OnAutoSizeChanged(e);
            // Before the handle exists, the rebuild is left to OnLoad.
            if (IsHandleCreated)
            {
                ReBuild();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Passes Text through the LabelText setter so the same normalisation and rebuild
            // apply.
            LabelText = Text;
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            if(IsHandleCreated)
            {
                ReBuild();
            }
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            if (IsHandleCreated)
            {
                ReBuild();
            }
        }

        private void ReBuild()
        {
            // Empty or null text leaves the previous child labels on screen.
            if (text == "" || text == null || building)
            {
                return;
            }

            building = true;
            try
            {
                BuildStrings();
                BuildLabels();
            }
            finally
            {
                // Cleared in finally so a throwing rebuild cannot block all later rebuilds.
                building = false;
            }
        }

        /// <summary>
        /// Example: "ab&lt;b&gt;cd&lt;/b&gt;e" yields "ab=0", then "cd=1" (length 7 - 2 - 3 = 2
        /// from index 5), then the tail "e=0". A `&lt;b&gt;` with no later `&lt;/b&gt;` gives a
        /// negative length, so Substring throws. The empty catch then keeps only the runs built so
        /// far.
        /// </summary>
        private void BuildStrings()
        {
            try
            {
                strings.Clear();
                string s = "";
                int textIndex = 0;

                while (true)
                {
                    int len;
                    int boldStart = text.IndexOf("<b>", textIndex);
                    int boldEnd = text.IndexOf("</b>", textIndex);

                    if (textIndex == boldStart)
                    {
                        len = boldEnd - textIndex - 3;
                        s = text.Substring(textIndex + 3, len) + "=1";
                        strings.Add(s);
                        textIndex = boldEnd + 4;
                        continue;
                    }
                    else if (boldStart == -1)
                    {
                        break;
                    }

                    len = boldStart - textIndex;
                    s = text.Substring(textIndex, len) + "=0";
                    strings.Add(s);
                    textIndex = boldStart;
                }

                if (textIndex < text.Length)
                {
                    s = text.Substring(textIndex, text.Length - textIndex) + "=0";
                    strings.Add(s);
                }
            }
            catch
            {
            }
        }

        private void BuildLabels()
        {
            // Old children are copied out, detached and disposed, so each rebuild starts from an
            // empty control.
            GControl[] oldControls = new GControl[Controls.Count];
            Controls.CopyTo(oldControls, 0);
            Controls.Clear();
            foreach (GControl oldControl in oldControls)
            {
                oldControl.Dispose();
            }
            labels.Clear();
            lineCount = 1;
            string s = "";
            int i = 0;
            while (i <= strings.Count - 1)
            {
                s = strings[i];
                // Bold runs get a new bold font, one point larger under ZoomBold; plain runs share
                // the control's Font.
                float sz = zoomBold ? Font.Size + 1 : Font.Size;
                Font font = s.Substring(s.Length - 1, 1) == "1" ? new Font(Font.FontFamily, sz, FontStyle.Bold) : Font;
                // The last two characters are the "=0"/"=1" marker and are cut off the label text.
                labels.Add(CreateLabel(s.Substring(0, s.Length - 2), font));
                i++;
            }

            SuspendLayout();
            ArrangeLabels();
            ResumeLayout(true);
        }

        private GLabel CreateLabel(string text, Font font)
        {
            GLabel label = new GLabel();
            label.AutoSize = true;
            label.Text = text;
            label.Font = font;
            if (font.Bold)
            {
                label.ForeColor = boldColor;
            }
            return label;
        }

        private void AddLabel(GLabel label, int left = 0, int top = 0)
        {
            // A later-line label placed at the indent begins a wrapped line, so its leading spaces
            // are trimmed.
            if (lineCount > 1 && left == indentSpace)
            {
                label.Text = label.Text.TrimStart();
            }

            Controls.Add(label);
            // The line number stored here is what horizontal centring groups labels by.
            label.Tag = lineCount - 1;
            label.Left = left;
            label.Top = top;

            if (label.Font.Bold && zoomBold)
            {
                Size szBold = System.Windows.Forms.TextRenderer.MeasureText(label.Text, label.Font);
                int heightBold = szBold.Height;

                Size sz = System.Windows.Forms.TextRenderer.MeasureText(label.Text, this.Font);
                int height = sz.Height;
                // A zoomed bold label is raised 1 pixel when it measures exactly 1 pixel taller
                // than plain text, otherwise 2.
                label.Top -= heightBold - height == 1 ? 1 : 2;
            }
        }

        private bool IsSingleBoldWord(GLabel label)
        {
            if (!label.Font.Bold)
            {
                return false;
            }
            // True when this bold text appears in the source right after a space, as in "
            // `<b>`word`</b>`".
            string s = " <b>" + label.Text + "</b>";
            return text.IndexOf(s) != -1;
        }

        private void DoAutoHeight()
        {
            if (autoHeight && !AutoSize && labels.Count > 0)
            {
                // For example, 3 lines of 13-pixel labels with LineSpace 4 give 3*13 + 2*4 + 2 =
                // 49. Every line is assumed to be as tall as the first label.
                Height = lineCount * labels[0].Height + (lineCount - 1) * lineSpace + 2;
            }
        }

        private int GetNextLineTop(GLabel label)
        {
            // A zoomed bold label advances 2 pixels less than its own height plus LineSpace.
            return !label.Font.Bold || !zoomBold ? (label.Height + lineSpace) : (label.Height + lineSpace - 2);
        }

        private void ArrangeLabels()
        {
            GLabel label;
            int left = 0;
            int lineHeight = labels.Count > 0 ? labels[0].Height : 0;
            int i;

            // AutoSize puts every run on one line with no wrapping, so EndPoint and ItemHeight
            // then describe the whole control.
            if (AutoSize)
            {
                for (i = 0; i <= labels.Count - 1; i++)
                {
                    label = labels[i];
                    AddLabel(label, left, 0);
                    left += label.Width - 7;
                }
                AutoSize = true;
                endPoint = new Point(Width, 0);
                itemHeight = Height;
                return;
            }

            // A label fits when left + width - 7 stays within Width - 4.
            int maxLabelWidth = Width - 4;
            int top = 0;
            for (i = 0; i <= labels.Count - 1; i++)
            {
                label = labels[i];
                if (left + label.Width - 7 <= maxLabelWidth && label.Text.IndexOf("<br>") == -1)
                {
                    AddLabel(label, left, top);
                    left += label.Width - 7;
                    continue;
                }

                // Room left on this line, with the 7-pixel overlap added back. For example, Width
                // 200 and left 150 give w = 196 - 150 + 7 = 53.
                int w = maxLabelWidth - left + 7;
                string s = label.Text;
                if (label.Text.IndexOf("<br>") != -1)
                {
                    // The run is cut at its first `<br>`. If that part fits, it ends the line, and
                    // the rest, without leading spaces and one leading `<br>`, is inserted as the
                    // next label.
                    label.Text = label.Text.Remove(label.Text.IndexOf("<br>"));
                    if (label.Width <= w)
                    {
                        AddLabel(label, left, top);
                        lineCount += 1;
                        left = indentSpace;
                        top += GetNextLineTop(label);
                        s = s.Substring(label.Text.Length, s.Length - label.Text.Length).TrimStart();
                        if (s.IndexOf("<br>") == 0)
                        {
                            s = s.Remove(0, 4);
                        }

                        if (s != "")
                        {
                            GLabel newLabel = CreateLabel(s, label.Font);
                            labels.Insert(i + 1, newLabel);
                        }
                        continue;
                    }
                }

                // Text with spaces loses words from the end until it fits or no space remains.
                if (label.Text.IndexOf(" ") != -1)
                {
                    while (label.Width > w && label.Text.LastIndexOf(" ") != -1)
                    {
                        label.Text = label.Text.Remove(label.Text.LastIndexOf(" "));
                        continue;
                    }
                }
                else if (IsSingleBoldWord(label))
                {
                    lineCount += 1;
                    left = indentSpace;
                    top += GetNextLineTop(label);
                    AddLabel(label, left, top);
                    left += label.Width - 7;
                    continue;
                }
                else
                {
                    // A spaceless run is cut one character at a time, keeping at least one
                    // character.
                    while (label.Width > w && label.Text.Length > 1)
                    {
                        label.Text = label.Text.Remove(label.Text.Length - 1);
                        continue;
                    }
                }

                // Text that fits closes this line. Text that still does not fit is placed at the
                // start of the next line instead, so an unbreakable piece is not dropped. Either
                // way the rest of the original run becomes a new label inserted next in the loop.
                bool wOK = !(label.Width > w);
                if (wOK)
                {
                    AddLabel(label, left, top);
                }
                lineCount += 1;
                left = indentSpace;
                top += GetNextLineTop(label);
                if (!wOK)
                {
                    AddLabel(label, left, top);
                    left += label.Width - 7;
                    s = s.Substring(label.Text.Length, s.Length - label.Text.Length);
                }
                else
                {
                    s = s.Substring(label.Text.Length, s.Length - label.Text.Length).TrimStart();
                }

                if (s != "")
                {
                    GLabel newLabel = CreateLabel(s, label.Font);
                    labels.Insert(i + 1, newLabel);
                }
            }

            if (centerText)
            {
                if (!centerLeft)
                {
                    // Each line shifts right by half its spare width. For example, maxLabelWidth
                    // 196 and a 100-pixel line give a shift of 48.
                    for (int j = 0; j <= lineCount - 1; j++)
                    {
                        int lineWidth = 0;
                        for (i = 0; i <= labels.Count - 1; i++)
                        {
                            label = labels[i];
                            if ((int)label.Tag == j)
                            {
                                lineWidth += label.Width - 7;
                            }
                        }
                        if (maxLabelWidth > lineWidth)
                        {
                            int dLeft = (maxLabelWidth - lineWidth) / 2;
                            for (i = 0; i <= labels.Count - 1; i++)
                            {
                                label = labels[i];
                                if ((int)label.Tag == j)
                                {
                                    label.Left += dLeft;
                                }
                            }
                        }
                    }
                }

                if (!autoHeight)
                {
                    // Example: Height 60, two 13-pixel lines and LineSpace 4 give a total of 30
                    // and move every label down 15.
                    int totalHeight = lineCount * lineHeight + (lineCount - 1) * lineSpace;
                    if (Height > totalHeight)
                    {
                        int dTop = (Height - totalHeight) / 2;
                        if (zoomBold)
                        {
                            dTop -= 1;
                        }

                        for (i = 0; i <= labels.Count - 1; i++)
                        {
                            label = labels[i];
                            label.Top += dTop;
                        }
                    }
                }
            }

            // With no labels, EndPoint and ItemHeight keep their previous values.
            if (labels.Count == 0)
            {
                return;
            }

            label = labels[labels.Count - 1];
            endPoint = new Point(label.Left + label.Width, label.Top);
            itemHeight = label.Height;
            DoAutoHeight();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets a 200x60 size, which the constructor then overrides with 88x13.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            Name = "GBoldLabel";
            Size = new Size(200, 60);
            ResumeLayout(false);
        }
    }
}
