/*
 * A list item that shows a photo thumbnail with a text label beneath it, owned by a
 * GPhotoListView. The thumbnail comes from an in-memory Image or from a file. BuildIcon may run
 * off the UI thread, since it checks InvokeRequired. It draws the source into a Bitmap of the
 * view's ImageSize, scaled by the view's size mode, then asks for a repaint. Painting runs
 * DrawDefault, then OnPaintIcon and OnPaintLabel, and GetPortionRect supplies the layout. Flag
 * bits guarded by stateLock keep building and painting apart: a build waits out any paint in
 * progress, and a paint skips the bitmap while a build runs.
 */
namespace DORLAVIO.Ctrls
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;
	using DORLAVIO.Engine;
	using DORLAVIO.Forms;
	using DORLAVIO.GDI;

	public class GPhotoListItem : GCustomListItem
	{
		/// <summary>
		/// Source path of the photo; the FileName setter also refreshes fileSize and fileModTime
		/// from it.
		/// </summary>
		private string fileName;
		private Image image;
		/// <summary>
		/// Rendered thumbnail owned by this item; it is disposed when replaced and in Dispose.
		/// </summary>
		private Bitmap thumbImage;
		/// <summary>
		/// DateTime.MinValue means the photo time has not been read yet, so the EXIF lookup in
		/// BuildThumbnail(string) runs at most once per item.
		/// </summary>
		private DateTime photoTime;
		private DateTime fileModTime;
		private int id;
		private int fileSize;
		/// <summary>
		/// Bit set of GPhotoListItemStates, read and written only under stateLock.
		/// </summary>
		private GPhotoListItemStates states;
		/// <summary>
		/// Also locked directly in OnPaintIconImage, so that testing BuildingThumb and setting
		/// PaintingThumb happen as one step.
		/// </summary>
		private readonly object stateLock = new object();

		public GPhotoListItem()
		{
            photoTime = DateTime.MinValue;
            fileModTime = DateTime.MinValue;
            // Starts as needing a build even with no source; in that case BuildThumbnail() draws
            // nothing and BuildIcon then clears the flag.
            NeedBuildThumb = true;
		}

		public GPhotoListItem(string text)
		{
			this.Text = text;
		}

		public GPhotoListItem(string text, Image image)
		{
			this.Text = text;
            photoTime = DateTime.MinValue;
            fileModTime = DateTime.MinValue;
			this.image = image;
			// A thumbnail is needed only when there is an image to draw.
			NeedBuildThumb = image != null;
		}

		public GPhotoListItem(string text, string imageFileName)
		{
			this.Text = text;
            photoTime = DateTime.MinValue;
            fileModTime = DateTime.MinValue;
			// The FileName setter runs RebuildThumb and reads file info; the next line then sets
			// NeedBuildThumb from the name alone.
			this.FileName = imageFileName;
			NeedBuildThumb = !String.IsNullOrEmpty(imageFileName);
		}

		/// <summary>
		/// Releases only the thumbnail bitmap; the value of the Image property is not disposed
		/// here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && thumbImage != null) {
				thumbImage.Dispose();
				thumbImage = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// True only when every bit in stateMask is set.
		/// </summary>
		private bool GetStates(GPhotoListItemStates stateMask)
		{
			lock (stateLock) {
				return (states & stateMask) == stateMask;
			}
		}

		private void SetStates(GPhotoListItemStates stateMask, bool value)
		{
			lock (stateLock) {
				if (value)
					states |= stateMask;
				else
					states &= ~stateMask;
			}
		}

		/// <summary>
		/// Re-arms a build only after one has finished or failed; when one is already pending
		/// nothing changes. BuildThumbError must be cleared, because CanBuildThumb refuses to build
		/// while it is set.
		/// </summary>
		public void RebuildThumb()
		{
			if (!NeedBuildThumb || BuildThumbError)
			{
				BuildThumbError = false;
				NeedBuildThumb = true;
				Invalidate();
			}
		}

		/// <summary>
		/// Polls every millisecond until OnPaintIconImage clears PaintingThumb.
		/// </summary>
		private void WaitForPaint()
		{
			while (PaintingThumb) {
				System.Threading.Thread.Sleep(1);
			}
		}

		/// <summary>
		/// Runs only when CanBuildThumb holds and an owner view exists. BuildingThumb is set before
		/// waiting, so no new paint can start, and any paint already running finishes before the
		/// bitmap is swapped. The finally block clears NeedBuildThumb even when the build throws,
		/// so the item is not retried until RebuildThumb.
		/// </summary>
		protected internal void BuildIcon()
		{
			GPhotoListView view = this.PhotoView;
			if (CanBuildThumb && view != null) {
				BuildingThumb = true;
				WaitForPaint();
				try {
					BuildThumbnail();
				}
				finally {
					NeedBuildThumb = false;
					BuildingThumb = false;
				}

				// Notify control to update it's UI elements - the notification is delivared
				// through to the Windows messaging system. This gets around any
				// cross-thread COM Interop issues.
		        if (CanInvoke)
		        {
		            // Off the UI thread, Invalidate is posted through BeginInvoke, and not at all
		            // once the view's thumbnail thread is terminated.
		            if (InvokeRequired)
		            {
		                if (CanInvoke && !view.IsThumbThreadTerminated) {
		                    this.BeginInvoke(new MethodInvoker(this.Invalidate));
		                }
		            } else { 
		                this.Invalidate();
		            }
		        }
			}
		}

		protected virtual void BuildThumbnail()
		{
			// An in-memory image takes precedence over the file name.
			if (image != null) {
				BuildThumbnail(this.image);
			} else if (!String.IsNullOrEmpty(fileName)) {
				BuildThumbnail(this.fileName);
			}
		}

        private enum ExifTagNames
        {
            DateTime = 0x0132,
            ExifDTOrig = 0x9003, // date/time of original 
            ExifDTDigitized = 0x9004 // date/time of digital data generation
        }

        /// <summary>
        /// Reads the tag as raw bytes, decodes them as UTF-8 text, drops one trailing NUL and
        /// parses the colon-separated EXIF layout. A missing tag or any read or parse failure
        /// returns defaultValue.
        /// </summary>
        private static DateTime GetPhotoDate(System.Drawing.Image image, ExifTagNames type, DateTime defaultValue)
        {
            int tagId = (int)type;
            try
            {
                if (Array.IndexOf(image.PropertyIdList, tagId) >= 0)
                {
                    var encoding = System.Text.Encoding.UTF8;
                    string dateTimeString = encoding.GetString(image.GetPropertyItem(tagId).Value);
                    if (dateTimeString.EndsWith("\0")) {
                        dateTimeString = dateTimeString.Substring(0, dateTimeString.Length - 1);
                    }
                    const string format = @"yyyy\:MM\:dd HH\:mm\:ss";
                    return DateTime.ParseExact(dateTimeString, format, null);
                }
            }
            catch
            {
            }
            return defaultValue;
        }

		protected virtual void BuildThumbnail(string fileName)
		{
			// A missing or locked file draws nothing here; BuildIcon still clears NeedBuildThumb
			// afterwards.
			if (File.Exists(fileName))
			{
				if (!Win32NativeMethods.FileIsLocked(fileName)) {
					Stream stream = null;
					System.Drawing.Image image = null;
					try {
						stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
						image = System.Drawing.Image.FromStream(stream, false, false);
						// The photo time is read only when the view asks for it and only once;
						// without the EXIF tag it falls back to the file's last write time.
						if (PhotoView.NeedPhotoTime && photoTime == DateTime.MinValue) {
                            photoTime = GetPhotoDate(image, ExifTagNames.ExifDTOrig, FileModTime);
						}
						BuildThumbnail(image);
					}
					catch (Exception catchedException) {
						// Any load failure draws the view's ErrorImage and sets BuildThumbError,
						// so CanBuildThumb stays false until RebuildThumb.
						BuildThumbError = true;
						BuildThumbnail(PhotoView.ErrorImage);
						NeedBuildThumb = false;
						System.Diagnostics.Trace.WriteLine(String.Format("Build the file '{0}' thumbnail error, Error message is '{1}'.", fileName, catchedException.Message));
					}
					finally {
						// The thumbnail is a separate bitmap, so the file stream and the decoded
						// image can be released as soon as drawing ends.
						if (stream != null) 
							stream.Close();
                        if (image != null)
							image.Dispose();
					}
				}
			}
		}

		protected virtual void BuildThumbnail(System.Drawing.Image image)
		{
			GPhotoListView view = PhotoView;
			Size sz = view.ImageSize;
			// The old thumbnail is detached and disposed before the new one is made, so a paint
			// never sees a disposed bitmap through the field.
			Bitmap oldImage = thumbImage;
			thumbImage = null;
			if (oldImage != null)
				oldImage.Dispose();
			Bitmap bmp = new Bitmap(sz.Width, sz.Height);
			Graphics graphics = Graphics.FromImage(bmp);
			Rectangle rect = new Rectangle(Point.Empty, sz);
			try {
				// Insets the drawing area by the item's Padding. For example, an ImageSize of
				// 100x80 with 4 on every side gives the rect (4,4,92,72).
				rect.X += Padding.Left;
				rect.Y += Padding.Top;
				rect.Width -= Padding.Horizontal;
				rect.Height -= Padding.Vertical;
				BuildThumbnail(view.SizeMode, graphics, rect, image);
				// Assigned only after drawing succeeds.
				thumbImage = bmp;
				NeedBuildThumb = false;
			}
			finally {
				graphics.Dispose();
			}
		}

		protected virtual void BuildThumbnail(GPhotoSizeMode sizeMode, Graphics graphics, Rectangle rect, Image image)
		{
		    Size targetSize = image.Size;
		    Rectangle targetRect = ImageRectangleFromSizeMode(sizeMode, targetSize, rect);
			System.Drawing.Image bmp;
            // When the target is wider or taller than 160 pixels, the source is drawn directly.
            // When the target is smaller and the source exceeds it, a reduced copy from
            // SkinUtils.GetThumbnailImage is drawn. Otherwise the source is drawn as is.
            if (targetRect.Width > 160 || targetRect.Height > 160)
            {
                bmp = image;
            } 
            else if (image.Width > targetRect.Width || image.Height > targetRect.Height) 
			{
                bmp = SkinUtils.GetThumbnailImage(image, targetRect.Size);
			}
			else
			{
				bmp = image;
			}
			graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
			graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
			graphics.DrawImage(bmp, targetRect);
            // Only the temporary reduced copy is disposed; the source image belongs to the caller.
            if (bmp != image) bmp.Dispose();
		}

		/// <summary>
		/// Places imageSize inside rect by mode; any other mode returns rect unchanged.
		/// </summary>
		private Rectangle ImageRectangleFromSizeMode(GPhotoSizeMode mode, Size imageSize, Rectangle rect)
		{
			Rectangle targetRect = rect;
			float scale;
			switch (mode) {
				case GPhotoSizeMode.Normal:
					// Keeps the rect's origin and the image's natural size, which may spill past
					// rect.
					targetRect.Size = imageSize;
					break;

				case GPhotoSizeMode.CenterImage:
					// Offsets go negative when the image is larger than rect, so it is cropped
					// evenly on both sides.
					targetRect.X += ((targetRect.Width - imageSize.Width) / 2);
					targetRect.Y += ((targetRect.Height - imageSize.Height) / 2);
					targetRect.Size = imageSize;
					break;

				case GPhotoSizeMode.Zoom:
					// Shrinks to fit but never enlarges. For example, 400x300 into 100x100 uses
					// scale min(0.25, 0.333) = 0.25, giving 100x75 with a y offset of (100-75)/2 =
					// 12.
					if (imageSize.Width > rect.Width || imageSize.Height > rect.Height) 
					{
						scale = Math.Min((float)rect.Width / (float)imageSize.Width, (float)rect.Height / (float)imageSize.Height);
					}
					else
					{
						scale = 1f;
					}
					targetRect.Width = (int)(imageSize.Width * scale);
					targetRect.Height = (int)(imageSize.Height * scale);
					targetRect.X = rect.X + (rect.Width - targetRect.Width) / 2;
					targetRect.Y = rect.Y + (rect.Height - targetRect.Height) / 2;
					break;

				case GPhotoSizeMode.PanScan:
					// Scales only when both sides exceed rect, then fills it. For example, 400x300
					// into 100x100 uses scale 0.333, giving 133x100 with an x offset of
					// (100-133)/2 = -16, so the overflow is cropped.
					if (imageSize.Width > rect.Width && imageSize.Height > rect.Height) 
					{
						scale = Math.Max((float)rect.Width / (float)imageSize.Width, (float)rect.Height / (float)imageSize.Height);
					}
					else
					{
						scale = 1f;
					}
					targetRect.Width = (int)(imageSize.Width * scale);
					targetRect.Height = (int)(imageSize.Height * scale);
					targetRect.X = rect.X + (rect.Width - targetRect.Width) / 2;
					targetRect.Y = rect.Y + (rect.Height - targetRect.Height) / 2;
					break;
			}
			return targetRect;
		}

		protected override void InitCheckBox(GCheckBox checkBox)
		{
			base.InitCheckBox(checkBox);
			int border = this.PhotoView.iconBorder;
			// Puts the check box at the top-left corner, inside the icon border.
			checkBox.Location = new Point(border + 1, border);
		}

		protected override void InitLabelEditor(GTextBox editor, int subItemIndex)
		{
			base.InitLabelEditor(editor, subItemIndex);
			editor.Bounds = GetPortionRect(ItemBoundsPortion.Label);
		}

		/// <summary>
		/// Entire, ItemOnly and any other value return the whole client rectangle; Icon and Label
		/// return Rectangle.Empty when the item has no owner view.
		/// </summary>
		public virtual Rectangle GetPortionRect(ItemBoundsPortion portion)
		{
			Size iconSize = Size.Empty;
			Point textOffset;
			int spacing;
			int border;
			Rectangle always = this.ClientRectangle;
			switch (portion) {
				case ItemBoundsPortion.Entire:
					break;

				case ItemBoundsPortion.Icon:
        			GPhotoListView view = this.PhotoView;
        			if (view != null) 
        			{
						border = view.iconBorder;
						iconSize = view.ImageSize;
						// Centred horizontally, with its top one icon border below the item's top.
						int x = always.X + (always.Width - iconSize.Width) / 2;
						int y = always.Y + border;
						return new Rectangle(x, y, iconSize.Width, iconSize.Height);
					}
					return Rectangle.Empty;

				case ItemBoundsPortion.Label:
        			view = this.PhotoView;
        			if (view != null) 
        			{
        				border = view.iconBorder;
						textOffset = view.TextOffset;
						spacing = view.textIconSpacing;
						iconSize = view.ImageSize;
						
						string text = this.Text;
						if (!string.IsNullOrEmpty(text)) 
						{
							// The label starts below the icon, with a border above and below it,
							// plus spacing. For example, an icon height of 100, a border of 4 and
							// a spacing of 2 give y = top + 110.
							int y = always.Y + iconSize.Height + (border * 2) + spacing;
						    Rectangle textRect = new Rectangle(
						    	always.X + textOffset.X, 
						    	y + textOffset.Y, 
						    	always.Width - textOffset.X, 
						    	always.Bottom - y - textOffset.Y
						    );
						    TextFormatFlags wfTextFlags = 
						        TextFormatFlags.EndEllipsis | 
						        TextFormatFlags.NoPrefix | 
						        TextFormatFlags.TextBoxControl | 
						        TextFormatFlags.WordBreak; 
						    // Measured with the same flags OnPaintLabel draws with, apart from
						    // HorizontalCenter, so the editor bounds match the painted text.
						    Size textSize = GDITextRenderer.MeasureText(text, this.Font, textRect.Size, wfTextFlags, this.ActualTextRenderingHint);
						    // Clamped so that wrapped text never reaches past the item's bottom.
						    textSize.Height = Math.Min(textSize.Height, textRect.Height);
						    Rectangle rcBorder = new Rectangle(textRect.Left + (textRect.Width - textSize.Width) / 2, textRect.Y, textSize.Width, textSize.Height);
						    // Grows the box by 1 pixel left and right and 2 pixels up and down
						    // around the measured text.
						    rcBorder.Inflate(1, 2);
							return rcBorder;
						}
					}
					return Rectangle.Empty;

				case ItemBoundsPortion.ItemOnly:
					break;
			}
			return always;
		}
		
		/// <summary>
		/// Paints four 3-pixel bars just outside the box at (x,y) of size dx by dy. The left bar
		/// spans from y-3 for dy+4 pixels, the top bar runs from x to x+dx, and the right bar at
		/// x+dx spans dy+6. The bottom bar at y+dy runs from x-3 to x+dx, and its width comes from
		/// the right bar's left edge.
		/// </summary>
		protected void DrawBorderSel(SkinPaintEventArgs e, int x, int y, int dx, int dy, int iconBorder, Color clrBorder)
		{
			Rectangle r = Rectangle.Empty;

			//left
			r.X = x - 3;
			r.Y = y - 3;
			r.Width = 3;
			r.Height = dy + 4;
			GControlPaint.PaintBackColor(e, r, clrBorder);

			//top
			r.X = r.Right;
			r.Width = dx;
			r.Height = 3;
			GControlPaint.PaintBackColor(e, r, clrBorder);

			//right
			r.X = r.Right;
			r.Width = 3;
			r.Height = dy + 6;
			GControlPaint.PaintBackColor(e, r, clrBorder);

			//bottom
			r.Y = r.Bottom - 3;
			int tr = r.Left;
			r.X = r.Left - dx - 3;
			r.Width = tr - r.X;
			r.Height = 3;
			GControlPaint.PaintBackColor(e, r, clrBorder);
		}


		protected virtual void OnPaintIconImage(SkinPaintEventArgs e, Rectangle iconRect)
		{
			bool canPaint;
			// The test and the claim share one lock, so BuildIcon cannot set BuildingThumb between
			// them.
			lock (stateLock) {
				canPaint = !BuildingThumb;
				if (canPaint)
					PaintingThumb = true;
			}
			// While a build runs nothing is drawn, so the icon area stays empty for that paint.
			if (canPaint) {
	            try {
					if (thumbImage != null) {
	                    // Stretches the whole bitmap into iconRect.
	                    e.Graphics.DrawImage(thumbImage, iconRect, new Rectangle(0, 0, thumbImage.Width, thumbImage.Height), GraphicsUnit.Pixel);
					}
	            }
	            finally {
	                PaintingThumb = false;
	            }
			}
		}

		protected virtual void OnPaintIcon(SkinPaintEventArgs e, Rectangle iconBounds)
		{
        	GPhotoListView view = PhotoView;
        	bool sel = this.Selected;
        	bool hot = this.Hot;
        	int iconBorder = view.iconBorder;
        	bool borderSel = view.BorderSelect;
            Color outlineColor = view.OutlineColor;
        	int borderX = iconBounds.X;
        	int borderY = iconBounds.Y;

        	// Paint the icon image
			this.OnPaintIconImage(e, iconBounds);
			
			// Draw the icon outline
			if (outlineColor.A > 0) 
			{
				Rectangle rcOutline = iconBounds;
				rcOutline.Inflate(1, 1);
				// Opaque colours are drawn with a GDI pen; translucent ones use GDI+. GDI+
				// DrawRectangle covers width+1 pixels, so the width and height are reduced by one
				// to match.
				if (outlineColor.A == 255) 
				{
					WindowsGraphics wg = e.WinGraphics;
					WindowsPen pen = new WindowsPen(e.DC, WindowsPenStyle.Solid, 1, outlineColor);
                    wg.DrawRectangle(pen, rcOutline);
					pen.Dispose();
				} 
				else 
				{
					rcOutline.Width -= 1;
					rcOutline.Height -= 1;
					Pen pen = new Pen(outlineColor, 1f);
					e.Graphics.DrawRectangle(pen, rcOutline);
					pen.Dispose();
				}
			}
			
			// Draw the icon sel
			if (borderSel) 
			{
				if (sel) 
				{
	                Color clrBorder = view.ActualHighlightBackColor;
	                if (clrBorder.A > 0) 
	                {
	                	this.DrawBorderSel(e, borderX, borderY, iconBounds.Width, iconBounds.Height, iconBorder, clrBorder);
					}
    			} 
    			else if (hot) 
    			{
	                Color clrBorder = view.HotlightBackColor;
	                if (clrBorder.A > 0) 
	                {
	                	this.DrawBorderSel(e, borderX, borderY, iconBounds.Width, iconBounds.Height, iconBorder, clrBorder);
	                }
    			}
			}
		}
		
		protected virtual void OnPaintLabel(SkinPaintEventArgs e, Rectangle textBounds, Font textFont, Color textBackColor, Color textForeColor)
		{
			// A focus rectangle is drawn only when the item is selectable, focused and the control
			// shows focus cues.
			bool CanShowFocus = this.Selectable && this.Focused;
			string text = this.Text;
			if (!String.IsNullOrEmpty(text)) {
        		TextFormatFlags wfTextFlags = 
        		    TextFormatFlags.EndEllipsis | 
					TextFormatFlags.NoPrefix | 
					TextFormatFlags.TextBoxControl | 
        		    TextFormatFlags.WordBreak; 
        		wfTextFlags |= TextFormatFlags.HorizontalCenter; 
				// The background is filled only when the colour is not fully transparent.
				if (textBackColor.A > 0) {
	        		GControlPaint.PaintBackColor(e, textBounds, textBackColor);
				}
				if (this.UseCompatibleTextRendering) {
					GPTextRenderer.DrawText(e.Graphics, text, textFont, textBounds, textForeColor, wfTextFlags);
				} else {
		            // The GDI path marks e.NeedFixAlpha after drawing.
		            GDITextRenderer.DrawText(e.WinGraphics, text, textFont, textBounds, textForeColor, wfTextFlags);
		            e.NeedFixAlpha = true;
		        }
				if (CanShowFocus && ShowFocusCues) {
					GControlPaint.DrawFocusRectangle(e.WinGraphics, textBounds);
				}
			}
		}

		protected virtual void DrawDefault(SkinPaintEventArgs e)
		{
        	GPhotoListView view = PhotoView;
            bool CanShowFocus = Selectable && Focused;
            bool CanShowSelect = Selectable && (Selected || Pressed);
            bool CanShowHot = Hot;
            // Hot is passed to the skin only when the item does not show focus.
            SkinItemState skinState = skinHelper.LoadSkinState(
            	this.Enabled, 
            	CanShowHot && !CanShowFocus, 
            	CanShowSelect, 
            	CanShowFocus);
            Color clrFore = ForeColor;
            Color clrBack = Color.Empty;
            Font ft = Font;
            Font sft = ft;
			Color stColor;
            // Colours are resolved in turn: the item's defaults, then the view's highlight or
            // hotlight colours with selection first, each applied only when not transparent. After
            // that the skin state may override the background and substitute the font.
            if (view != null) {
            	if (CanShowSelect) {
	                stColor = view.ActualHighlightBackColor;
	                if (stColor.A > 0) 
	                	clrBack = stColor;
	                stColor = view.ActualHighlightForeColor;
	                if (stColor.A > 0) 
	                	clrFore = stColor;
				} else if (CanShowHot) {
	                stColor = view.HotlightBackColor;
	                if (stColor.A > 0) 
	                	clrBack = stColor;
	                stColor = view.HotlightForeColor;
	                if (stColor.A > 0) 
	                	clrFore = stColor;
				}
			}
            if (skinState != null) {
                skinState.Draw(e.WinGraphics, ClientRectangle);
                if (skinState.BackColor.A > 0) 
                    clrBack = skinState.BackColor;
                sft = skinState.GetFont(sft, ref clrFore);
            }

        	if (view != null) {
        		// Draw the icon
				Rectangle iconBounds = this.GetPortionRect(ItemBoundsPortion.Icon);
				this.OnPaintIcon(e, iconBounds);
        		
        		// Draw the text block
        		if (!view.HideLabels) 
        		{
					Rectangle textBounds = this.GetPortionRect(ItemBoundsPortion.Label);
					this.OnPaintLabel(e, textBounds, sft, clrBack, clrFore);
        		}
        	}
            
            // A font substituted by the skin is disposed here; the item's own font is kept.
            if (sft != ft) {
                sft.Dispose();
            }
		}

		protected override void OnPaintForeground(SkinPaintEventArgs e)
		{
    		this.DrawDefault(e);
		}

		public GPhotoListView PhotoView
		{
			get
			{
				// Null when there is no owner; a cast exception when the owner is another type.
				return (GPhotoListView)Owner;
			}
		}

		[Category("Appearance")]
        public Image Image
        {
            get
            {
                return this.image;
            }
            set
            {
                // A rebuild is re-armed only when the reference changes.
                if (value != this.image)
                {
                    this.image = value;
                    this.RebuildThumb();
                }
            }
        }

        [Browsable(false)]
        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

		[Browsable(false)]
		[Category("Appearance")]
		public string FileName
		{
			get 
			{
				return fileName;
			}
			set
			{
				// Size and modification time are refreshed only when the file exists; otherwise
				// the previous values stay.
				if (value != fileName) {
					fileName = value;
					RebuildThumb();
					if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName)) {
						FileInfo fi = new FileInfo(fileName);
						fileSize = (int)fi.Length;
						fileModTime = fi.LastWriteTime;
					}
	                Invalidate();
				}
			}
		}

        [Browsable(false)]
		public int FileSize
		{
			get 
			{
				return fileSize;
			}
		}

        [Browsable(false)]
		public DateTime FileModTime
		{
			get 
			{
				return fileModTime;
			}
		}

		[Browsable(false)]
        internal bool CanBuildThumb
        {
            get 
            {
                // Blocks a build while one is running, and after a failure until RebuildThumb
                // clears the error.
                return NeedBuildThumb && !BuildingThumb && !BuildThumbError;
            }
        }

		[Browsable(false)]
        public bool NeedBuildThumb
        {
            get
            {
                return GetStates(GPhotoListItemStates.NeedBuildThumb);
            }
            private set
            {
                SetStates(GPhotoListItemStates.NeedBuildThumb, value);
            }
        }

		[Browsable(false)]
        public bool BuildingThumb
        {
            get
            {
                return GetStates(GPhotoListItemStates.BuildingThumb);
            }
            private set
            {
                SetStates(GPhotoListItemStates.BuildingThumb, value);
            }
        }

		[Browsable(false)]
        public bool PaintingThumb
        {
            get
            {
                return GetStates(GPhotoListItemStates.PaintingThumb);
            }
            private set
            {
                SetStates(GPhotoListItemStates.PaintingThumb, value);
            }
        }

		[Browsable(false)]
        public bool BuildThumbError
        {
            get
            {
                return GetStates(GPhotoListItemStates.BuildThumbError);
            }
            private set
            {
                SetStates(GPhotoListItemStates.BuildThumbError, value);
            }
        }

        [Flags]
        private enum GPhotoListItemStates : sbyte
        {
            NeedBuildThumb = 0x1,
            BuildingThumb = 0x2,
            BuildThumbError = 0x4,
            PaintingThumb = 0x8
        }
	}
}
