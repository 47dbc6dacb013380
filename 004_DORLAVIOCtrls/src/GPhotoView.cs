/*
 * Shows image files as a list view whose thumbnails are built on one background thread, fed from a
 * shared queue. Items are added from a folder or by file name, and thumbnails are queued in three
 * ways: when the list asks an item for its image index, after docking, and when a scroll ends.
 * Scroll-end queuing covers the visible range plus some items ahead in the scroll direction. Any
 * change to thumbnail size, scaling, skin or drawing options clears the image lists, resets every
 * item's image index and queues every item again. The nested worker class owns the queue, a wait
 * handle and the thread; the owner's Dispose kills that thread before the image list is released.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using DORLAVIO.Forms;
using DORLAVIO.Design;
using DORLAVIO.Engine;

namespace DORLAVIO.Ctrls {
	[ToolboxItem(true)]
    public partial class GPhotoView : GCustomListView, ISkinControl {
        /// <summary>
        /// Keys into the control's Events list, so handlers are stored only when subscribed.
        /// </summary>
        private static readonly object EventBeforeBuildThumb = new object();
        private static readonly object EventAfterBuildThumb = new object();
        private static readonly object EventThumbSizeChange = new object();

        /// <summary>
        /// Created lazily by AddToThumbTask or AddVisibleItemToTask, so it stays null until some
        /// item first needs a thumbnail.
        /// </summary>
        private BuildThumbThread thumbThread;
        private ThumbnailSize thumbnailSize = ThumbnailSize.tsMini;
        /// <summary>
        /// Indexed by the integer value of thumbnailSize; ScaleThumbnailSizes rescales every entry
        /// except the last, so the last slot keeps whatever ThumbSize's setter stored.
        /// </summary>
        private Size[] ThumbnailSizes = { 
            new Size(40, 30), //tsMicro
            new Size(80, 60), //tsMini
            new Size(120, 90), //tsSmall
            new Size(160, 120), //tsBig
            new Size(200, 150), //tsHuge
            new Size(240, 180), //tsGiant
            new Size(40, 30) //自定义
        };
        /// <summary>
        /// Scaled with the control in ScaleControl; any change through IconMargins rebuilds every
        /// thumbnail.
        /// </summary>
        private Padding iconMargins;
        private GPhotoSizeMode sizeMode = GPhotoSizeMode.Zoom;
        private bool needPhotoDate;
        private InterpolationMode interpolationMode = InterpolationMode.High;
        private bool useMetaThumbnail;
        /// <summary>
        /// Recorded on each scroll event other than EndScroll, then read at EndScroll to decide
        /// which side of the visible range to prefetch.
        /// </summary>
        private bool lastScrollForward;
        private GSmartSkinHelper errorPhotoSkin;

		/// <summary>
		/// The large image list takes its size from the current ThumbnailSize, so before any
		/// scaling a new control gets 80x60 slots for tsMini.
		/// </summary>
		public GPhotoView() : base() {
            iconMargins = new Padding(0);
            ImageList img = new ImageList();
			img.ColorDepth = ColorDepth.Depth32Bit;
            img.ImageSize = ThumbSize;
            img.TransparentColor = Color.Transparent;
            errorPhotoSkin = new GSmartSkinHelper(this);

			View = View.LargeIcon;
			HeaderStyle = ColumnHeaderStyle.None;
			LargeImageList = img;
		}

        /// <summary>
        /// Replaces the base collection so that Items can be cast to GPhotoItemCollection in the
        /// Items property.
        /// </summary>
        protected override GCustomListBox.GListItemCollection CreateItemCollection() {
            return new GPhotoItemCollection(this);
        }

        /// <summary>
        /// The worker thread is disposed before the image list so that no thumbnail is still being
        /// built when its image list goes away.
        /// </summary>
        protected override void Dispose(bool disposing) {
            Disposing = true;
			if (disposing) {
                if (thumbThread != null)
                    thumbThread.Dispose();
                DisposeImageList();
			}
			base.Dispose(disposing);
		}

        /// <summary>
        /// Style 0 is used for LargeIcon and style 1 for every other view; if style 1 has no skin
        /// state for these flags, the style 0 state is returned instead, and null only when neither
        /// exists.
        /// </summary>
        internal SkinItemState LoadErrorPhotoSkin(bool enabled, bool hot, bool selected, bool focused) {
            int style;
            if (View == System.Windows.Forms.View.LargeIcon)
                style = 0;
            else
                style = 1;
            SkinItemState st = errorPhotoSkin.LoadSkinState(style, enabled, hot, selected, focused);
            if (st == null && style != 0)
                st = errorPhotoSkin.LoadSkinState(0, enabled, hot, selected, focused);
            return st;
        }

        /// <summary>
        /// 释放ImageList资源，必须设置控件的SmallImageList和LargeImageList为null，否则会出现ObjectDisposedException
        /// </summary>
        protected void DisposeImageList() {
            // The property is set to null before the list is disposed, which is the order the
            // summary above requires.
            ImageList large = LargeImageList;
            if (large != null) {
                LargeImageList = null;
            	large.Dispose();
            }
        }

        /// <summary>
        /// Every file is accepted when no handler is given; a handler rejects a file by setting ok
        /// to false through the ref argument.
        /// </summary>
        protected virtual bool OnCheckAddHandler(CheckAddFileEventHandler checkAddHandler, string fileName) {
            bool ok = true;
            if (checkAddHandler != null)
                checkAddHandler(this, fileName, ref ok);
            return ok;
        }

        /// <summary>
        /// 从指定的目录加入Item
        /// </summary>
        /// <returns>返回加入的Item数</returns>
        public int GetPhotoFromDir(string path, bool doEvants, CheckAddFileEventHandler checkAddHandler) {
            // A folder that does not exist returns -1, unlike an empty folder, which returns 0.
            DirectoryInfo dir = new DirectoryInfo(path);
            if (!dir.Exists)
                return -1;
            FileInfo[] files = dir.GetFiles("*.*", SearchOption.TopDirectoryOnly);
            // Hidden, system and directory entries are skipped before the check handler runs, so
            // the handler never sees them.
            FileAttributes atts = FileAttributes.Hidden | FileAttributes.System | FileAttributes.Directory;
            int result = 0;
            GPhotoItem item;
            // BeginUpdate and EndUpdate wrap all the additions so the list is updated once; the
            // finally block ends the update even if adding throws.
            BeginUpdate();
            try {
                foreach (FileInfo file in files) {
                    if ((file.Attributes & atts) != 0)
                        continue;
                    if (OnCheckAddHandler(checkAddHandler, file.FullName)) {
                        item = Items.Add(file.Name, file.FullName);
                        result++;
                    }
                    // Pumping messages after each file keeps the window responsive during a long
                    // load, but it also lets other UI events run while the loop is still going.
                    if (doEvants)
                        Application.DoEvents();
                }
            } finally {
                EndUpdate();
            }
            return result;
        }

        /// <summary>
        /// Tells the designer to write IconMargins only when it differs from Padding.Empty.
        /// </summary>
        protected bool ShouldSerializeIconMargins() {
            return iconMargins != Padding.Empty;
        }

        internal bool InitImageList() {
            // Returns true only when the large image list existed and its slot size differed from
            // ThumbSize, which means every stored image index is now invalid.
            bool rebuild = false;
            ImageList img = SmallImageList; //必须调用Handle创建控件的Imagelist，否则生成的缩略图不能正确显示在控件上
            if (img != null) {
                var h = img.Handle; //生成handle相关信息
            }
            img = LargeImageList;
            if (img != null && img.ImageSize != ThumbSize) {
                img.Images.Clear(); //必须先清除，否则修改ImageSize没用
                img.ImageSize = ThumbSize;
                var h = img.Handle;
                rebuild = true;
            }
            return rebuild;
        }

        protected override void RecreateSmallImageListHandle(object sender, EventArgs e) {
            base.RecreateLargeImageListHandle(sender, e);
        }

        public void KillThumbThread() {
            if (thumbThread != null)
                thumbThread.KillWorkerThread();
        }

        public void ClearThumbQueue() {
            if (thumbThread != null)
                thumbThread.Clear();
        }

        public void AddToThumbTask(GPhotoItem Item) {
            if (thumbThread == null)
                thumbThread = new BuildThumbThread();
            thumbThread.Add(Item);
        }

        /// <summary>
        /// With clear set, the worker queue and both image lists are emptied and every item's
        /// ImageIndex is reset to -1; without it, items keep their indexes and only RebuildThumb is
        /// called on each. In both cases each item's RebuildThumb runs inside one
        /// BeginUpdate/EndUpdate block.
        /// </summary>
        public void RebuildThumb(bool clear) {
            if (InitImageList()) {
                clear = true; //重新生成Imagelist，因此所有ImageIndex都要重置
            }
            if (clear) {
                ClearThumbQueue(); //清除工作线程原有的任务
                ImageList a = SmallImageList;
                if (a != null)
                    a.Images.Clear();
                a = LargeImageList;
                if (a != null)
                    a.Images.Clear();
            }
            // Nothing is rebuilt when there are no items or when neither image list exists.
            if ((LargeImageList != null || SmallImageList != null) && Items.Count > 0) {
                BeginUpdate();
                try {
                    foreach (GPhotoItem item in Items) {
                        if (clear)
                            item.ImageIndex = -1;
                        item.RebuildThumb();
                    }
                }
                finally {
                    EndUpdate(false);
                }
            }
        }

        /// <summary>
        /// After docking changes the layout, the items now on screen are queued in place of any
        /// older queue.
        /// </summary>
        protected override void OnAfterDock(EventArgs e) {
            base.OnAfterDock(e);
            AddVisibleItemToTask(false, false, true);
        }

        /// <summary>
        /// Queues the items that need thumbnails in the visible range, widened in the requested
        /// direction. In LargeIcon view it widens by the count GetSlotCount returns. In other views
        /// it widens by half the visible span: with first 10 and last 30, forward gives last =
        /// min(Count - 1, 40). Only OnScroll passes forward or backward, and it never passes both.
        /// </summary>
        private void AddVisibleItemToTask(bool forward, bool backward, bool clear) {
            // Outside LargeIcon view, this method never creates the worker; it only feeds one that
            // already exists.
            if (thumbThread == null && View != View.LargeIcon)
                return;
            int first, last;
            if (!GetVisibleRange(out first, out last))
                return;
            if (View == View.LargeIcon) {
                int c = GetSlotCount();
                if (forward)
                    last = Math.Min(Items.Count - 1, last + c);
                if (backward)
                    first = Math.Max(0, first - c);
            }
            else {
                if (forward) {
                    last = Math.Min(Items.Count - 1, last + ((last - first) / 2));
                }
                if (backward) {
                    first = Math.Max(0, first - ((last - first) / 2));
                }
            }
            if (thumbThread == null) {
                thumbThread = new BuildThumbThread();
            }
            GPhotoItem item;
            // BeginUpdate holds the queue lock across the whole batch, so the worker cannot take
            // items halfway through. The work is signalled only once, when EndUpdate runs.
            thumbThread.BeginUpdate();
            try {
                if (clear)
                    thumbThread.Clear();
                for (int i = first; i <= last; ++i) {
                    item = Items[i];
                    // AddInternal does not skip items already queued, which is why clear is
                    // usually passed as true by the callers.
                    if (item.NeedBuildThumb)
                        thumbThread.AddInternal(item);
                }
            }
            finally {
                thumbThread.EndUpdate();
            }
        }

        /// <summary>
        /// Forces the image list handles to exist once the control is created, as the comment in
        /// InitImageList requires.
        /// </summary>
        protected override void OnCreateControl() {
            base.OnCreateControl();
            InitImageList();
        }

        /// <summary>
        /// Queues thumbnails lazily: an item is queued only when the list asks for its image and it
        /// still needs a thumbnail.
        /// </summary>
        protected override void OnGetImageIndex(GCustomListViewItem item) {
            base.OnGetImageIndex(item);
            GPhotoItem photo = (GPhotoItem)item;
            if (photo.NeedBuildThumb) {
                AddToThumbTask(photo);
            }
        }

        /// <summary>
        /// Goes through SafeInvoke only when a handler is registered, so the delegate is not
        /// created when nobody listens. SafeInvoke is handed the private forwarder below, which
        /// calls the virtual OnBeforeBuildThumb with the same arguments.
        /// </summary>
        internal void DoBeforeBuildThumb(BuildThumbEventArgs e) {
            BuildThumbEventHandler handler = Events[EventBeforeBuildThumb] as BuildThumbEventHandler;
            if (handler != null) {
                SafeInvoke(new BuildThumbEventHandler(OnBeforeBuildThumb), this, e);
            }
        }

        /// <summary>
        /// Same pattern as DoBeforeBuildThumb, forwarding to the virtual OnAfterBuildThumb.
        /// </summary>
        internal void DoAfterBuildThumb(BuildThumbEventArgs e) {
            BuildThumbEventHandler handler = Events[EventAfterBuildThumb] as BuildThumbEventHandler;
            if (handler != null) {
                SafeInvoke(new BuildThumbEventHandler(OnAfterBuildThumb), this, e);
            }
        }

        /// <summary>
        /// Adapts the virtual one-argument method to the BuildThumbEventHandler signature that
        /// SafeInvoke needs.
        /// </summary>
        private void OnBeforeBuildThumb(Object sender, BuildThumbEventArgs e) {
            OnBeforeBuildThumb(e);
        }

        private void OnAfterBuildThumb(Object sender, BuildThumbEventArgs e) {
            OnAfterBuildThumb(e);
        }

        /// <summary>
        /// 必须在工作线程中调用
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnBeforeBuildThumb(BuildThumbEventArgs e) {
            BuildThumbEventHandler handler = Events[EventBeforeBuildThumb] as BuildThumbEventHandler;
            if (handler != null) {
                handler(this, e);
            }
        }

        /// <summary>
        /// 必须在工作线程中调用
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnAfterBuildThumb(BuildThumbEventArgs e) {
            BuildThumbEventHandler handler = Events[EventAfterBuildThumb] as BuildThumbEventHandler;
            if (handler != null) {
                handler(this, e);
            }
        }

        /// <summary>
        /// The item size cache is cleared first so the layout below uses the new size. Thumbnails
        /// are rebuilt only in LargeIcon view, and subscribers are notified last.
        /// </summary>
        protected virtual void OnThumbSizeChange(EventArgs e) {
            ClearItemSizeCache();
            if (View == View.LargeIcon)
                RebuildThumb(true);
            PerformDockLayout();
            EventHandler handler = Events[EventThumbSizeChange] as EventHandler;
            if (handler != null) {
                handler(this, e);
            }
        }

        /// <summary>
        /// Only EndScroll queues work. That call clears the old queue and prefetches on the side of
        /// the last recorded direction: forward when the scroll value rose, backward otherwise.
        /// </summary>
        protected override void OnScroll(ScrollEventArgs se) {
            base.OnScroll(se);
            switch (se.Type) {
                case ScrollEventType.EndScroll:
                    AddVisibleItemToTask(lastScrollForward, !lastScrollForward, true);
                    break;
                default:
                    lastScrollForward = se.NewValue > se.OldValue;
                    break;
            }
        }

        /// <summary>
        /// Both width and height are multiplied by factor.Height, which keeps each size's 4:3
        /// ratio. For example, a factor of 1.5 turns the 80x60 tsMini entry into 120x90.
        /// </summary>
        private void ScaleThumbnailSizes(SizeF factor) {
            int last = ThumbnailSizes.Length - 1;
            float factor2 = factor.Height;
            Size size;
            // The loop stops before the last index, so the custom size is never scaled.
            for (int i = 0; i < last; ++i) {
                size = ThumbnailSizes[i];
                ThumbnailSizes[i].Width = (int)Math.Round(size.Width * factor2);
                ThumbnailSizes[i].Height = (int)Math.Round(size.Height * factor2);
            }
        }

        /// <summary>
        /// Thumbnail sizes and margins are scaled before the thumbnails are rebuilt, so the rebuild
        /// uses the new values. Margins use the width factor for Left/Right and the height factor
        /// for Top/Bottom: Left 4 at a factor of 1.25 becomes 5.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified) {
            ScaleThumbnailSizes(factor);
            float wf = factor.Width;
            float hf = factor.Height;
            iconMargins.Left = (int)Math.Round(iconMargins.Left * wf);
            iconMargins.Right = (int)Math.Round(iconMargins.Right * wf);
            iconMargins.Top = (int)Math.Round(iconMargins.Top * hf);
            iconMargins.Bottom = (int)Math.Round(iconMargins.Bottom * hf);
            RebuildThumb(true);
            base.ScaleControl(factor, specified);
        }

        [Browsable(false)]
        public bool IsThumbThreadTerminated {
            get {
                // The field is read once into a local, so the null test and the IsTerminated read
                // use the same instance.
                BuildThumbThread thread = thumbThread;
                return thread == null || thread.IsTerminated;
            }
        }

        [Browsable(false)]
        public new ImageList LargeImageList {
            get { return base.LargeImageList; }
            // The setter is protected, so outside code cannot swap the image list that thumbnails
            // are written into.
            protected set { base.LargeImageList = value; }
        }

        [Browsable(false)]
        [Category("Behavior")]
        public new GPhotoItemCollection Items {
            get { return (GPhotoItemCollection)base.Items; }
        }

        [DefaultValue(ColumnHeaderStyle.None)]
        public new ColumnHeaderStyle HeaderStyle {
            get { return base.HeaderStyle; }
            set { base.HeaderStyle = value; }
        }

        [DefaultValue(System.Windows.Forms.View.LargeIcon)]
        public new System.Windows.Forms.View View {
            get {
                return base.View;
            }
            set {
                base.View = value;
            }
        }

        [Category("DORLAVIO")]
        [Editor(typeof(SkinNameAndPartTypeEditor), typeof(UITypeEditor))]
        [DefaultValue("")]
        public string ErrorPhotoSkin {
            get {
                return errorPhotoSkin.SkinName;
            }
            // Changing the skin rebuilds every thumbnail, since the error-photo look comes from
            // this skin.
            set {
                errorPhotoSkin.SkinName = value;
                RebuildThumb(true);
            }
        }

        [DefaultValue(false)]
        [Category("Behavior")]
        [Browsable(true)]
        public bool NeedPhotoDate {
            get {
                return needPhotoDate;
            }
            set {
                if (value == needPhotoDate)
                    return;
                needPhotoDate = value;
            }
        }

        [DefaultValue(ThumbnailSize.tsMini)]
        [Category("Behavior")]
        public ThumbnailSize ThumbnailSize {
            get {
                return thumbnailSize;
            }
            // Setting the same value returns early, so no rebuild or ThumbSizeChange event
            // happens.
            set {
                if (value == thumbnailSize)
                    return;
                thumbnailSize = value;
                OnThumbSizeChange(EventArgs.Empty);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Size ThumbSize {
            get {
                Size size = ThumbnailSizes[(int)thumbnailSize];
                return size;
            }
            // Only the custom slot can be written; any other ThumbnailSize throws. A value equal
            // to the current size changes nothing and raises no event.
            set {
                if (thumbnailSize != ThumbnailSize.tsCustom)
                    throw new ArgumentException("Please set ThumbnailSize to tsCustom first.");
                if (value != ThumbSize) {
                    ThumbnailSizes[(int)thumbnailSize] = value;
                    OnThumbSizeChange(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(GPhotoSizeMode.Zoom)]
        [Category("Behavior")]
        public GPhotoSizeMode SizeMode {
            get {
                return sizeMode;
            }
            // Changing the size mode rebuilds every thumbnail and then repaints.
            set {
                if (value == sizeMode)
                    return;
                sizeMode = value;
                RebuildThumb(true);
                Invalidate();
            }
        }

        [Category("Appearance")]
        [DefaultValue(InterpolationMode.High)]
        public InterpolationMode InterpolationMode {
            get {
                return interpolationMode;
            }
            // Changing the interpolation rebuilds every thumbnail, so the new mode applies to
            // images already shown too.
            set {
                if (value == interpolationMode)
                    return;
                interpolationMode = value;
                RebuildThumb(true);
            }
        }

        [DefaultValue(false)]
        [Category("Appearance")]
        public bool UseMetaThumbnail {
            get {
                return useMetaThumbnail;
            }
            set {
                if (value == useMetaThumbnail)
                    return;
                useMetaThumbnail = value;
                RebuildThumb(true);
            }
        }

        [Description("缩略图内框的间距（相当于Item.Padding）")]
        [Category("Appearance")]
        [Browsable(true)]
        public Padding IconMargins {
            get {
                return iconMargins;
            }
            // The new margins apply only through the full rebuild below.
            set {
                if (value == iconMargins)
                    return;
                iconMargins = value;
                RebuildThumb(true);
            }
        }

        [Description("在Item生成缩略图前触发")]
        [Category("DORLAVIO")]
        [Browsable(true)]
        public event BuildThumbEventHandler BeforeBuildThumb {
            add { Events.AddHandler(EventBeforeBuildThumb, value); }
            remove { Events.RemoveHandler(EventBeforeBuildThumb, value); }
        }

        [Description("在Item生成缩略图后触发")]
        [Category("DORLAVIO")]
        [Browsable(true)]
        public event BuildThumbEventHandler AfterBuildThumb {
            add { Events.AddHandler(EventAfterBuildThumb, value); }
            remove { Events.RemoveHandler(EventAfterBuildThumb, value); }
        }

        [Description("在ThumbSize后触发")]
        [Category("DORLAVIO")]
        [Browsable(true)]
        public event EventHandler ThumbSizeChange {
            add { Events.AddHandler(EventThumbSizeChange, value); }
            remove { Events.RemoveHandler(EventThumbSizeChange, value); }
        }

#region BuildThumbThread
        /// <summary>
        /// Owns one background thread that takes items from the head of a linked list and calls
        /// BuildIcon on each. The list itself is the lock object for every queue access. The thread
        /// sleeps on an AutoResetEvent while the queue is empty and exits after 20 seconds without
        /// a signal; the next Start then creates a fresh thread.
        /// </summary>
        private class BuildThumbThread : IDisposable {
            /// <summary>
            /// Milliseconds slept before the worker first reads the queue and after each wake-up.
            /// </summary>
            private const int waitingTime = 2;

            private LinkedList<GPhotoItem> queue;
            private Thread workerThread;
            private EventWaitHandle waitEvent;
            /// <summary>
            /// The item now being built, read by Add and AddRange so it is not queued a second time
            /// while it is in progress.
            /// </summary>
            private GPhotoItem currentItem;
            private bool terminated;
            /// <summary>
            /// Nesting depth of BeginUpdate; Start signals the worker only when this is back at
            /// zero.
            /// </summary>
            private int updateCount;

            public BuildThumbThread() {
                queue = new LinkedList<GPhotoItem>();
            }

            public void Dispose() {
                KillWorkerThread();
                currentItem = null;
                if (waitEvent != null) {
                    waitEvent.Close();
                    waitEvent = null;
                }
            }

            /// <summary>
            /// The queue is cleared first so the worker finds nothing more to do. Setting
            /// terminated and signalling the event wake a worker that is waiting. The join polls
            /// every 500 ms and pumps messages in between. terminated is reset at the end, so later
            /// Add calls work again.
            /// </summary>
            public void KillWorkerThread() {
                Clear();
                Thread thread = workerThread;
                workerThread = null;
                if (thread != null && thread.IsAlive) {
                    terminated = true;
                    EventWaitHandle evt = waitEvent;
                    if (evt != null)
                        evt.Set();
                    while (!thread.Join(500)) {
                        Application.DoEvents();
                    }
                }
                currentItem = null;
                terminated = false;
            }

            /// <summary>
            /// Holds the queue lock until the matching EndUpdate; each call must be paired on the
            /// same thread.
            /// </summary>
            public void BeginUpdate() {
                Monitor.Enter(queue);
                ++updateCount;
            }

            public void EndUpdate() {
                Monitor.Exit(queue);
                --updateCount;
                Start();
            }

            /// <summary>
            /// Creates the thread if needed and signals it. Because Monitor is reentrant, Add can
            /// call this while still holding the queue lock.
            /// </summary>
            private void Start() {
                if (updateCount == 0 && !terminated) {
                    InitWorkerThread();
                    waitEvent.Set();
                }
            }

            /// <summary>
            /// 加入新的队列，请在UI线程中调用
            /// </summary>
            /// <param name="item"></param>
            public void Add(GPhotoItem item) {
                // Additions are ignored while the worker is being stopped.
                if (terminated)
                    return;
                lock (queue) {
                    // Skips the item being built and items already queued; each accepted item
                    // signals the worker.
                    if (item != currentItem && !queue.Contains(item)) {
                        queue.AddLast(item);
                        Start();
                    }
                }
            }

            /// <summary>
            /// Does not lock, start the worker or check for duplicates; callers must hold the lock
            /// through BeginUpdate, and EndUpdate starts the worker.
            /// </summary>
            internal void AddInternal(GPhotoItem item) {
                if (item != currentItem) {
                    queue.AddLast(item);
                }
            }

            /// <summary>
            /// Walks the list backwards and puts each item at the head of the queue, so [a, b, c]
            /// ends up first in the order a, b, c. Items that are already queued are moved forward
            /// instead of being added twice.
            /// </summary>
            public void AddRange(IList<GPhotoItem> items) {
                if (terminated)
                    return;
                GPhotoItem item;
                lock (queue) {
                    for (int i = items.Count - 1; i >= 0; --i) {
                        item = items[i];
                        if (item != currentItem) {
                            queue.Remove(item);
                            queue.AddFirst(item);
                        }
                    }
                    Start();
                }
            }

            public void Clear() {
                lock (queue) {
                    queue.Clear();
                }
            }

            /// <summary>
            /// The event and the thread are created only once each. A thread that has exited sets
            /// workerThread to null, so this creates a new one on the next Start.
            /// </summary>
            private void InitWorkerThread() {
                //新建或开启线程
                if (waitEvent == null)
                    waitEvent = new AutoResetEvent(false);
                if (workerThread == null) {
                    workerThread = new Thread(WorkProc);
                    // As a background thread, it does not keep the process alive.
                    workerThread.IsBackground = true;
                    workerThread.Start();
                }
            }

            private void WorkProc() {
                Thread.Sleep(waitingTime);
                try {
                    while (!terminated) {
                        GPhotoItem item = null;
                        // Only taking the item happens under the lock; BuildIcon runs outside it,
                        // so the UI thread can keep adding items while a thumbnail is being built.
                        lock (queue) {
                            if (queue.Count > 0) {
                                LinkedListNode<GPhotoItem> node = queue.First;
                                queue.RemoveFirst();
                                item = node.Value;
                                currentItem = item;
                            }
                        }
                        if (item != null && !terminated) {
                            item.BuildIcon();
                            currentItem = null;
                        }
                        else {
                            // The wait ends the loop when 20 seconds pass with no signal or when a
                            // stop was requested; otherwise the loop checks the queue again.
                            if (!waitEvent.WaitOne(20000, false) || terminated)
                                break;
                            Thread.Sleep(waitingTime);
                        }
                    }
                }
                catch (Exception err) {
                    Trace.WriteLine(string.Format("WSPhotoView.WorkerThread happend exception '{0}'", err.Message));
                }
                //关闭线程
                workerThread = null;
                currentItem = null;
            }

            public bool IsTerminated {
                get { return terminated; }
            }
        }
#endregion

#region PhotoItemCollection
        /// <summary>
        /// Typed item collection that clears the worker queue and the owner's image lists whenever
        /// all items are removed.
        /// </summary>
        public class GPhotoItemCollection : GCustomListViewItemCollection {
		    public GPhotoItemCollection(GPhotoView owner): base(owner) {}

            /// <summary>
            /// Creates a GPhotoItem with a display text and a file path and adds it through the
            /// base Add.
            /// </summary>
            public GPhotoItem Add(string text, string fileName) {
                GPhotoItem item = new GPhotoItem(text, fileName);
                Add(item);
                return item;
            }

            public override void Clear() {
                // When there is no owner or no large image list, only the base Clear runs.
                ImageList img = Owner.LargeImageList;
                GPhotoView owner = Owner;
                if (owner != null && img != null) {
                    // The queue is emptied before the items are removed, so the worker is given
                    // none of the removed items.
                    owner.ClearThumbQueue();
                    owner.BeginUpdate();
                    try {
                        base.Clear();
                        // After the items are cleared, the image list is emptied and re-initialised
                        // only when it holds more than one image.
                        if (img.Images.Count > 1) {
                            img.Images.Clear();
                            if (owner.SmallImageList != null)
                                owner.SmallImageList.Images.Clear();
                            owner.InitImageList();
                        }
                    }
                    finally {
                        owner.EndUpdate();
                    }
                }
                else
                    base.Clear();
            }

            public new GPhotoView Owner {
                get { return (GPhotoView)base.Owner; }
            }

		    /// <summary>
		    /// Typed indexer; the getter casts, so it expects every stored item to be a GPhotoItem.
		    /// </summary>
		    public new GPhotoItem this[int index] {
		        get { return (GPhotoItem)base[index]; }
		        set { base[index] = value; }
		    }
		}
#endregion
    }
}
