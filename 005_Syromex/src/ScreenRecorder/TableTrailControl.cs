using System.Collections.Generic;
using System.Drawing;
using DORLAVIO.Ctrls;

namespace Syromex.ScreenRecorder
{
    /// <summary>
    /// One row of the trial hint's list: the product's title, its description and a table of
    /// features, each marked for the trial and the full version. Rows are laid out, and the
    /// item's height set to fit them, by InvokeFolde.
    /// </summary>
    public class TableTrailControl : GCustomListItem
    {
        private const int Margin = 12;
        private const int MarkWidth = 60;
        private const int RowHeight = 24;

        private GLabel lblTitle;
        private GLabel lblDesc;
        private List<GLabel[]> rows = new List<GLabel[]>();

        public TableTrailControl(string title)
        {
            this.Size = new Size(490, 40);
            this.Selectable = false;
            lblTitle = new GLabel();
            lblTitle.Font = new Font("Tahoma", 9F, FontStyle.Bold);
            lblTitle.ForeColor = Color.FromArgb(71, 71, 71);
            lblTitle.Location = new Point(Margin, 8);
            lblTitle.Size = new Size(Width - 2 * Margin, 18);
            lblTitle.Text = title;
            lblDesc = new GLabel();
            lblDesc.AutoHeight = true;
            lblDesc.Font = new Font("Tahoma", 8.25F);
            lblDesc.ForeColor = Color.Gray;
            lblDesc.Location = new Point(Margin, 28);
            lblDesc.Size = new Size(Width - 2 * Margin, 16);
            this.GControls.Add(lblTitle);
            this.GControls.Add(lblDesc);
        }

        /// <summary>
        /// The description shown under the title.
        /// </summary>
        public string ContentDesc
        {
            get { return lblDesc.Text; }
            set { lblDesc.Text = value; }
        }

        /// <summary>
        /// Adds a feature row: its text, then whether the trial and the full version have it.
        /// </summary>
        public void AddItem(string text, bool inTrial, bool inFull)
        {
            GLabel[] row = new GLabel[] { NewLabel(text), NewLabel(inTrial ? "\u2713" : "\u2717"), NewLabel(inFull ? "\u2713" : "\u2717") };
            row[1].ForeColor = inTrial ? Color.Green : Color.Red;
            row[2].ForeColor = inFull ? Color.Green : Color.Red;
            rows.Add(row);
            foreach (GLabel label in row)
            {
                this.GControls.Add(label);
            }
        }

        /// <summary>
        /// Lays the rows out under the description and fits the item's height to them.
        /// </summary>
        public void InvokeFolde()
        {
            int top = lblDesc.Bottom + 8;
            int textWidth = Width - 2 * Margin - 2 * MarkWidth;
            foreach (GLabel[] row in rows)
            {
                row[0].SetBounds(Margin, top, textWidth, RowHeight);
                row[1].SetBounds(Margin + textWidth, top, MarkWidth, RowHeight);
                row[2].SetBounds(Margin + textWidth + MarkWidth, top, MarkWidth, RowHeight);
                top += RowHeight;
            }
            this.Height = top + 8;
        }

        private GLabel NewLabel(string text)
        {
            GLabel label = new GLabel();
            label.Font = new Font("Tahoma", 8.25F);
            label.ForeColor = Color.FromArgb(71, 71, 71);
            label.Text = text;
            return label;
        }
    }
}
