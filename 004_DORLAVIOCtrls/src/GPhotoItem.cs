/*
 * Represents a photo, either a file or an image in memory, as an item of a GPhotoView, and renders
 * its thumbnails into the view's image lists. BuildIcon guards the work and calls BuildThumbnail.
 * That method prefers an assigned Image and otherwise decodes the file through a shared-read
 * stream. The decoded picture is drawn into a large bitmap, framed by the view's icon margins and
 * hooks, and into a small bitmap sized to the small image list. AddThumbnail then stores both
 * bitmaps at the item's image index. Failures set buildError and clear the index, so painting
 * shows an error glyph, and RebuildThumb arms a new build.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DORLAVIO.Engine;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
    public class GPhotoItem : GCustomListViewItem
    {
        #region Constructors

        public GPhotoItem() : this(String.Empty)
        {
        }

        /// <summary>
        /// DateTime.MinValue marks a date as not yet known. The photo date is read from the image
        /// only while it still equals MinValue.
        /// </summary>
        public GPhotoItem(string text) : base(text)
        {
            needBuildThumb = true;
            photoDate = DateTime.MinValue;
            fileModDate = DateTime.MinValue;
        }

        /// <summary>
        /// Initializes a new instance of the class with the specified text and file name.
        /// </summary>
        /// <param name="text">The text of the item.</param>
        /// <param name="fileName">The file name of the item.</param>
        public GPhotoItem(string text, string fileName) : base(text)
        {
            // The field is assigned directly, bypassing the FileName setter. As a result, file
            // attributes, size and modification date are not read from disk here.
            filename = fileName;
            needBuildThumb = true;
            photoDate = DateTime.MinValue;
            fileModDate = DateTime.MinValue;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// The held image is released only on explicit disposal. The finalizer path (disposing
        /// false) leaves it alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && image != null) {
                image.Dispose();
                image = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Build the Icon for the item
        /// </summary>
        protected internal void BuildIcon()
        {
            // isLoading stops a nested build on the same item. An owning view is required because
            // sizes, modes and image lists come from it. NeedBuildThumb skips the work once a
            // thumbnail or an error has been recorded.
            if (!isLoading && ListView != null && NeedBuildThumb) {
                isLoading = true;

                BuildThumbnail();

                isLoading = false;
            }
        }

        /// <summary>
        /// Get thumbnail image
        /// </summary>
        protected virtual void BuildThumbnail()
        {
            // If the image is set, we only use the image.
            if (image != null) {
                // An assigned image takes precedence over the file name.
                BuildThumbnail(image); return;
            }

            // If the file name is empty, there is nothing to build.
            if (string.IsNullOrEmpty(filename))
                return;

            BuildThumbnail(filename);
        }

        /// <summary>
        /// Marks the item as failed and stops further attempts. The switch to the error index is
        /// queued through SafeBeginInvoke rather than done here.
        /// </summary>
        protected void BuildThumbnailError()
        {
            buildError = true;
            needBuildThumb = false;
            SafeBeginInvoke(new MethodInvoker(SetErrorImageIndex));
        }

        /// <summary>
        /// A missing or locked file returns without setting any flag. needBuildThumb therefore
        /// stays true, and a later BuildIcon tries again.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        protected virtual void BuildThumbnail(string fileName)
        {
            // We only handel exist file
            if (!File.Exists(filename) || FileIsLocked(fileName))
                return;

            Stream stream = null;
            Image img = null;
            try {
                // Image.FromFile hold the file open, we want to avoid that.
                stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, System.IO.FileShare.Read);
                // The decoded image lives only for this call. BuildThumbnail(Image) copies its
                // pixels into new bitmaps, so the finally block can close the stream and dispose
                // the image.
                img = Image.FromStream(stream, false, false);

                // The original-capture EXIF date is used, falling back to FileModDate when the tag
                // is absent or unreadable. This happens only when the view asks for photo dates
                // and none is known yet.
                if (ListView.NeedPhotoDate && photoDate == DateTime.MinValue)
                    photoDate = GetPhotoDate(img, ExifTagNames.ExifDTOrig, FileModDate);  

                BuildThumbnail(img);
            }
            catch (Exception) {
                buildError = true;
                needBuildThumb = false;
                // The error index is queued only while the item is not being torn down.
                if (!Disposing && !IsDisposed)
                    SafeBeginInvoke(new MethodInvoker(SetErrorImageIndex));
            }
            finally {
                if (stream != null)
                    stream.Close();

                if (img != null)
                    img.Dispose();
            }
        }

        /// <summary>
        /// Does nothing when CanInvoke is false. Otherwise it sets ImageIndex to -1, meaning no
        /// list image, and repaints, which lets OnPaintIconImage overlay the error skin.
        /// </summary>
        private void SetErrorImageIndex()
        {
            if (CanInvoke == false)
                return;

            lock (this) {
                ImageIndex = -1;
                Invalidate();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private Image BuildSmallThumbnail(GPhotoView listView, Image image)
        {
            // Returns null when the view has no small image list, and AddThumbnail then skips that
            // list. Unlike the large thumbnail, this one fills the whole bitmap with no margins
            // and no hooks.
            Bitmap ret = null;
            var il = listView.SmallImageList;
            if (il != null) {
                var size = il.ImageSize;
                ret = new Bitmap(size.Width, size.Height);
                var graphs = Graphics.FromImage(ret);
                var rect = new Rectangle(Point.Empty, size);
                try {
                    graphs.Clear(Color.Transparent);
                    graphs.InterpolationMode = listView.InterpolationMode;

                    BuildThumbnail(listView, listView.SizeMode, graphs, rect, image);
                } finally {
                    graphs.Dispose();
                }
            }
            return ret;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private Image BuildLargeThumbnail(GPhotoView listView, Image image)
        {
            // The canvas is the view's full ThumbSize, and the margins shrink only the drawing
            // rectangle. For example, a 100x100 ThumbSize with margins of 5 on each side gives a
            // target of (5,5,90,90).
            var size = listView.ThumbSize;
            var largeImageBitmap = new Bitmap(size.Width, size.Height);
            var largeImageGraphics = Graphics.FromImage(largeImageBitmap);
            var largeImageRect = new Rectangle(Point.Empty, size);
            try {
                largeImageGraphics.Clear(Color.Transparent);
                largeImageGraphics.InterpolationMode = listView.InterpolationMode;

                var pad = listView.IconMargins;
                largeImageRect.X += pad.Left;
                largeImageRect.Y += pad.Top;
                largeImageRect.Width -= pad.Horizontal;
                largeImageRect.Height -= pad.Vertical;
                // DefaultDraw starts true. DoBeforeBuildThumb may move args.Rectangle or set
                // DefaultDraw to false and draw on args.Graphics itself. DoAfterBuildThumb runs in
                // both cases with the same args.
                var args = new BuildThumbEventArgs(this, largeImageGraphics, largeImageRect, true);
                listView.DoBeforeBuildThumb(args);
                if (args.DefaultDraw) {
                    BuildThumbnail(listView, listView.SizeMode, largeImageGraphics, args.Rectangle, image);
                }
                listView.DoAfterBuildThumb(args);
            }
            finally {
                largeImageGraphics.Dispose();
            }

            return largeImageBitmap;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected virtual void BuildThumbnail(Image image)
        {
            // A null image counts as a failed build.
            if (image == null)
            {
                BuildThumbnailError();
                return;
            }

            var listView = ListView;
            if (listView == null)
                return;

            // Both bitmaps are finished before the flag is cleared. The image lists are then
            // changed only inside AddThumbnail, which runs through SafeInvoke.
            var largeImageBitmap = BuildLargeThumbnail(listView, image);
            var smallImageBitmap = BuildSmallThumbnail(listView, image);

            needBuildThumb = false;
            SafeInvoke(new MethodInvoker(() => AddThumbnail(listView, smallImageBitmap, largeImageBitmap)));
        }

        /// <summary>
        /// Reuses the item's slot when ImageIndex points inside the large list; otherwise it
        /// appends and takes the old count as the new index. For example, an item with index -1 and
        /// a large list of 7 images gets index 7. The small list uses the same old index or
        /// appends, so its positions match the large list only when both lists held the same number
        /// of images.
        /// </summary>
        private void AddThumbnail(GPhotoView listView, Image smallThumb, Image largeThumb)
        {
            int index = ImageIndex;
            int newIndex = index;
            if (largeThumb != null) {
                try {
                    var largeImageList = listView.LargeImageList; 
                    if (index >= 0 && index < largeImageList.Images.Count) {
                        largeImageList.Images[index] = largeThumb;
                    }
                    else {
                        newIndex = largeImageList.Images.Count;
                        largeImageList.Images.Add(largeThumb);
                    }
                } catch (Exception e) {
                    // If the large list rejects the image, the item keeps its previous index.
                    newIndex = index;
                    Trace.WriteLine("Add image to ImageList error:", e.ToString());
                }
            }
            if (smallThumb != null)
            {
                try {
                    var smallImageList = listView.SmallImageList;
                    if (smallImageList != null) {
                        if (index >= 0 && index < smallImageList.Images.Count) {
                            smallImageList.Images[index] = smallThumb;
                        }
                        else {
                            smallImageList.Images.Add(smallThumb);
                        }
                    }
                } catch (Exception e) {
                    Trace.WriteLine("Add image to smallImageList error:", e.ToString());
                }
            }

            needBuildThumb = false;
            buildError = false;
            ImageIndex = newIndex;
            // When the index is unchanged, the picture was replaced in place. The item is
            // therefore invalidated explicitly so the new thumbnail is painted.
            if (newIndex == index) {
                Invalidate();
            }
        }

        /// <summary>
        /// Computes the target rectangle from the size mode. When UseMetaThumbnail is on and the
        /// source is more than twice the target in either dimension, a reduced copy from
        /// SkinUtils.GetThumbnailImage is drawn instead. For example, 4000x3000 into 90x68
        /// qualifies. Only that temporary copy is disposed; the caller's image is not.
        /// </summary>
        private void BuildThumbnail(GPhotoView listView, GPhotoSizeMode sizeMode, Graphics graphics, Rectangle rect, Image image)
        {
            if (image == null)
            {
                return;
            }

            var rectangle = ImageRectangleFromSizeMode(sizeMode, image.Size, rect);

            Image toDrawingImage;

            // If the size of image is so larger than largeImage, we always use fast mode.
            if (listView.UseMetaThumbnail 
                && (image.Width > rectangle.Width * 2 || image.Height > rectangle.Height * 2)) {
                // Get the standard thumbnail for a faster short time.
                toDrawingImage = SkinUtils.GetThumbnailImage(image, rectangle.Size);
            }
            else {
                toDrawingImage = image;
            }
            graphics.DrawImage(toDrawingImage, rectangle);
            if (toDrawingImage != image)
                toDrawingImage.Dispose();
        }

        protected override void OnPaintIconImage(SkinPaintEventArgs e, Rectangle iconRect, Padding iconPadding)
        {
            // The base icon is painted first; on a failed build the error overlay is drawn on top.
            // The view's error skin for the current state is preferred, with the static PhotoError
            // image as fallback.
            base.OnPaintIconImage(e, iconRect, iconPadding);

            var listView = ListView;
            if (buildError && listView != null)
            {
                var rect = LayoutUtils.DeflateRect(iconRect, iconPadding);
                var state = listView.LoadErrorPhotoSkin(Enabled, Hot, Selected, Focused);
                if (state != null)
                    state.Draw(e.WinGraphics, rect);
                else
                    e.Graphics.DrawImage(GPhotoView.PhotoError, rect);
            }
        }

        #endregion

        [SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimGet")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        private Rectangle ImageRectangleFromSizeMode(GPhotoSizeMode mode, Size imageSize, Rectangle rect)
        {
            // Any mode without a case returns rect unchanged, so DrawImage stretches the picture
            // to fill it.
            double zoomRatio;
            var rectangle = rect;
            switch (mode)
            {
                // Normal keeps the natural size at the rectangle's origin, so a large image runs
                // past the bitmap edge and is clipped.
                case GPhotoSizeMode.Normal:
                    rectangle.Size = imageSize;
                    break;
                case GPhotoSizeMode.CenterImage:
                    // If the image is larger than the rectangle, these offsets go negative and the
                    // picture is cropped equally on both sides.
                    rectangle.X += (rectangle.Width - imageSize.Width) / 2;
                    rectangle.Y += (rectangle.Height - imageSize.Height) / 2;
                    rectangle.Size = imageSize;
                    break;
                // Zoom shrinks to fit but never enlarges. For example, 4000x3000 into 90x90 gives
                // a ratio of min(0.0225, 0.03) = 0.0225. That yields a size of 90 by
                // Math.Round(67.5) = 68 and a Y offset of (90-68)/2 = 11.
                case GPhotoSizeMode.Zoom:
                    if (imageSize.Width > rect.Width || imageSize.Height > rect.Height)
                    {
                        zoomRatio = Math.Min(((double)rect.Width) / imageSize.Width, ((double)rect.Height) / imageSize.Height);
                    }
                    else
                    {
                        zoomRatio = 1;
                    }
                    rectangle.Width = (int)Math.Round(imageSize.Width * zoomRatio);
                    rectangle.Height = (int)Math.Round(imageSize.Height * zoomRatio);
                    rectangle.X = rect.X + (rect.Width - rectangle.Width) / 2;
                    rectangle.Y = rect.Y + (rect.Height - rectangle.Height) / 2;
                    break;
                case GPhotoSizeMode.PanScan:
                    // PanScan scales only when both dimensions exceed the target, using the larger
                    // ratio so the rectangle is covered. For example, 400x200 into 100x100 gives a
                    // ratio of 0.5 and a size of 200x100, with X offset at -50, so the sides are
                    // cropped.
                    if (imageSize.Width > rect.Width && imageSize.Height > rect.Height)
                    {
                        zoomRatio = Math.Max(((double)rect.Width) / imageSize.Width, ((double)rect.Height) / imageSize.Height);
                    }
                    else
                    {
                        zoomRatio = 1;
                    }

                    rectangle.Width = (int)Math.Round(imageSize.Width * zoomRatio);
                    rectangle.Height = (int)Math.Round(imageSize.Height * zoomRatio);
                    rectangle.X = rect.X + (rect.Width - rectangle.Width) / 2;
                    rectangle.Y = rect.Y + (rect.Height - rectangle.Height) / 2;
                    break;
            }
            
            return rectangle;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void RebuildThumb()
        {
            // Clearing the error and re-arming happen only after a finished build. Both branches
            // leave needBuildThumb true, so the invalidate below always runs.
            if (!needBuildThumb)
            {
                buildError = false;
                needBuildThumb = true;
            }

            if (needBuildThumb) {
                Invalidate();
            }
        }

        private static bool FileIsLocked(string FileName)
        {
            return Win32NativeMethods.FileIsLocked(FileName);
        }

        /// <summary>
        /// Reads an EXIF tag as UTF-8 text, strips one trailing NUL and parses the fixed pattern. A
        /// missing tag, an empty value or a parse failure all return defaultValue, because every
        /// exception is swallowed.
        /// </summary>
        private static DateTime GetPhotoDate(Image image, ExifTagNames type, DateTime defaultValue)
        {
            int tagKey = (int)type;
            try
            {
                var ids = image.PropertyIdList;
                if (Array.IndexOf(ids, tagKey) >= 0)
                {
                    var encoding = Encoding.UTF8;

                    var propItem = image.GetPropertyItem(tagKey);
                    string dateTake = encoding.GetString(propItem.Value);
                    if (dateTake.EndsWith("\0"))
                        dateTake = dateTake.Substring(0, dateTake.Length - 1);

                    // The colons are escaped so they match literally instead of being taken as the
                    // culture's time separator.
                    string format = @"yyyy\:MM\:dd HH\:mm\:ss";
                    return DateTime.ParseExact(dateTake, format, null);
                }
            }
            catch
            {}
            return defaultValue;
        }

        #region Properties
        [Browsable(false)]
        public GPhotoView ListView
        {
            // The cast yields null when there is no owner, and it throws if the owner is not a
            // GPhotoView.
            get { return (GPhotoView)Owner; }
        }

        /// <summary>
        /// Gets the FileName of this object if the object represents a file. If the object does not represent a file, this property returns null.
        /// </summary>
        /// <value>The FileName of the file this object represents. The default is null.</value>
        /// <remarks>The FileName of this object includes both the path and the file name.</remarks>
        [Browsable(false)]
        public string FileName
        {
            get { return this.filename; }
            set {
                // Setting the same value does nothing. For a missing file, the earlier attributes,
                // size and modification date are kept.
                if (value == filename)
                {
                    return;
                }

                filename = value;

                if (!string.IsNullOrEmpty(filename) && File.Exists(filename)) {
                    var info = new FileInfo(filename);
                    fileAttr = info.Attributes;
                    fileSize = info.Length;
                    fileModDate = info.LastWriteTime;
                }
            }
        }

        /// <summary>
        /// Gets the image if the object or specifies the image if exist. 
        /// If FileName is not null and exit, then try to load the file as an image.
        /// </summary>
        /// <value>The image this object represents. The default is null.</value>
        /// <remarks>Setting a new image disposes the previous one.</remarks>
        [Browsable(false)]
        public Image Image
        {
            get
            {
                // The image is loaded lazily on first read. A load failure sets buildError but
                // leaves the result null, and the next read tries again.
                if (image == null && File.Exists(filename))
                {
                    try
                    {
                        // The file is read into memory so it is not held open. The memory stream
                        // stays open for the life of the image, as GDI+ requires.
                        Stream stream = new MemoryStream(File.ReadAllBytes(filename));
                        // The property setter is used so any earlier image is disposed and the
                        // photo date gets filled in.
                        this.Image = Image.FromStream(stream, false, false);
                    }
                    catch
                    {
                        buildError = true;
                    }
                }
                return image;
            }
            set
            {
                // The previous image is disposed before the new one is stored. Assigning null just
                // releases the current image.
                if (image != null)
                {
                    image.Dispose();
                    image = null;
                }

                if (value != null)
                {
                    image = value;
                    // The photo date is filled only when the owning view needs it and no date is
                    // known yet.
                    if (ListView != null && ListView.NeedPhotoDate && this.PhotoDate == DateTime.MinValue) {
                        this.PhotoDate = GetPhotoDate(image, ExifTagNames.ExifDTOrig, FileModDate);
                    }
                }
            }
        }

        [Browsable(false)]
        public string FileType
        {
            get { return this.fileType; }
            set { fileType = value; }
        }

        [Browsable(false)]
        public long Id
        {
            get { return this.id; }
            set { id = value; }
        }

        [Browsable(false)]
        public int OrderId
        {
            get { return this.orderId; }
            set { orderId = value; }
        }

        [Browsable(false)]
        public long FileSize
        {
            get { return this.fileSize; }
            set { fileSize = value; }
        }

        [Browsable(false)]
        public FileAttributes FileAttr
        {
            get { return this.fileAttr; }
            set { fileAttr = value; }
        }

        [Browsable(false)]
        public DateTime FileModDate
        {
            get { return this.fileModDate; }
            set { fileModDate = value; }
        }

        [Browsable(false)]
        public DateTime PhotoDate
        {
            get { return this.photoDate; }
            set { photoDate = value; }
        }

        [Browsable(false)]
        public bool IsDirectory
        {
            // Reflects fileAttr, which is filled by the FileName setter or set through FileAttr.
            get { return (this.fileAttr & FileAttributes.Directory) == FileAttributes.Directory; }
        }

        protected internal bool NeedBuildThumb
        {
            get { return needBuildThumb; }
        }

        [Browsable(false)]
        public bool Loading
        {
            get { return isLoading; }
        }

        #endregion

        private enum ExifTagNames
        {
            DateTime = 0x0132,
            ExifDTOrig = 0x9003,
            ExifDTDigitized = 0x9004
        }

        private
        delegate void SetAddToImageListHandler(Bitmap bmp);
           
        #region Fields

        private string filename;
        private string fileType;
        private DateTime fileModDate;
        private DateTime photoDate;
        private FileAttributes fileAttr;
        private long fileSize;
        private long id;
        private int orderId;
        private Image image;   // The image for this item.
        private bool isLoading;
        /// <summary>
        /// True from construction until a build stores a thumbnail or records an error.
        /// RebuildThumb sets it again.
        /// </summary>
        private bool needBuildThumb;
        /// <summary>
        /// Set by any failed build or image load, and cleared by AddThumbnail or RebuildThumb.
        /// OnPaintIconImage reads it to decide on the error overlay.
        /// </summary>
        private bool buildError;

        #endregion
    }

    /// <summary>
    /// Passed to the view's before and after hooks for the large thumbnail. Rectangle and
    /// DefaultDraw are writable so a hook can redirect or take over drawing. Graphics belongs to
    /// the builder and is disposed once DoAfterBuildThumb returns.
    /// </summary>
    public class BuildThumbEventArgs : EventArgs
    {
        public BuildThumbEventArgs(GPhotoItem item, Graphics graphics, Rectangle rect, bool defaultDraw)
        {
            this.item = item;
            this.graphics = graphics;
            this.rectangle = rect;
            this.defaultDraw = defaultDraw;
        }

        public GPhotoItem Item {
            get { return item; }
        }

        public Graphics Graphics {
            get { return graphics; }
        }

        public Rectangle Rectangle
        {
            get { return rectangle; }
            set { rectangle = value; }
        }

        public bool DefaultDraw
        {
            get { return defaultDraw; }
            set { defaultDraw = value; }
        }

        private GPhotoItem item;
        private Graphics graphics;
        private Rectangle rectangle;
        private bool defaultDraw;
    }
}
