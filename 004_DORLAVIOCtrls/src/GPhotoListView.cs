using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls {
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [ToolboxBitmap(typeof(ListView))]
    [Designer("DORLAVIO.Ctrls.Design.DefaultGControlDesigner, DORLAVIO.Ctrls.Design")]
    public class GPhotoListView : GCustomListBox {
        private enum GLargePhotoStyles : int {
            BorderSelect = 0x01,
            HideLabels = 0x02,
            NeedPhotoTime = 0x08,
            CenterItem = 0x10,
            ThumbDirty = 0x20,
            UseDefaultErrorImage = 0x40,
        }

        private class PhotoThumbBuilder : IDisposable {
            /// <summary> 工作线程等待休眠时间（毫秒）。 </summary>
            private const int waitingTime = 2;

            private LinkedList<GPhotoListItem> queue;
            private Thread workerThread;
            private EventWaitHandle waitEvent;
            private GPhotoListItem currentItem;
            private bool terminated;

            public PhotoThumbBuilder() {
                this.queue = new LinkedList<GPhotoListItem>();
            }

            public void Dispose() {
                this.KillWorkerThread();

                this.currentItem = null;
                if(this.waitEvent != null) {
                    this.waitEvent.Close();
                    this.waitEvent = null;
                }
            }

            public void KillWorkerThread() {
                // 清空队列。不然有可能永远也不能杀死线程。
                this.Clear();

                Thread thr = this.workerThread;
                this.workerThread = null;

                if(thr != null && thr.IsAlive) {
                    // 杀死线程
                    this.terminated = true;
                    EventWaitHandle wait = this.waitEvent;
                    if(wait != null) {
                        wait.Set();
                    }

                    while(!thr.Join(50)) {
                        Application.DoEvents();
                    }
                }

                this.currentItem = null;
                this.terminated = false;
            }

            public void Add(GPhotoListItem item) {
                if(this.terminated) { return; }

                lock(this.queue) {
                    if(item.CanBuildThumb 
                        && !Object.ReferenceEquals(item, this.currentItem)
                        && !this.queue.Contains(item)) {
                        this.queue.AddLast(item);
                        this.InitWorkerThread();
                        this.waitEvent.Set();
                    }
                }
            }
            public void AddRange(GPhotoListItem[] items) {
                if(this.terminated) { return; }

                lock(this.queue) {
                    for(int i = items.Length - 1; i >= 0; i--) {
                        GPhotoListItem item = items[i];
                        if(item.CanBuildThumb && !Object.ReferenceEquals(item, this.currentItem)) {
                            this.queue.Remove(item);
                            this.queue.AddFirst(item);
                        }
                    }

                    this.InitWorkerThread();
                    this.waitEvent.Set();
                }
            }
            public void Clear() {
                lock(this.queue) {
                    this.queue.Clear();
                }
            }

            private void InitWorkerThread() {
                if(this.waitEvent == null) {
                    this.waitEvent = new AutoResetEvent(false);
                }
                if(this.workerThread == null) {
                    this.workerThread = new Thread(this.WorkProc);
                    this.workerThread.IsBackground = true;
                    this.workerThread.Start();
                }
            }

            private void WorkProc() {
                // 等待一小段时间
                Thread.Sleep(waitingTime);

                try {
                    while(!terminated) {
                        while(!terminated) {
                            // 首先将队列移到本地。（Build时间很长）
                            GPhotoListItem currentItem = null;
                            lock(this.queue) {
                                if(this.queue.Count > 0) {
                                    LinkedListNode<GPhotoListItem> node = this.queue.First;
                                    this.queue.RemoveFirst();

                                    // 当前线程正在构造的项目。
                                    currentItem = node.Value;
                                    this.currentItem = currentItem;
                                }
                            }

                            if(currentItem == null || terminated) { break; }

                            // 构造项目图标
                            currentItem.BuildIcon();

                            // 重置
                            this.currentItem = null;

                            // 这里循环，直到队列内没有节点
                        }

                        if(!waitEvent.WaitOne(20 * 1000, false) || terminated) {
                            break;
                        }

                        // 等待一小段时间
                        Thread.Sleep(waitingTime);
                    }
                } catch(Exception e) {
                    System.Diagnostics.Trace.WriteLine(
                        String.Format("WSPhotoView.WorkerThread happend exception '{0}'", e.Message)
                    );
                }
                this.workerThread = null; // 干完后尝试销毁线程（说不定Application.DoEvents还会continue）

                this.currentItem = null;
            }

            #region Properties
            public bool IsTerminated {
                get {
                    return this.terminated;
                }
            }
            #endregion
        }

        public class GPhotoListItemCollection : GCustomListBox.GListItemCollection {
            public GPhotoListItemCollection(GPhotoListView owner)
                : base(owner) {
            }

            #region List<T>
            public new GPhotoListItem this[int index] {
                get {
                    return (GPhotoListItem)base[index];
                }
                set {
                    base[index] = value;
                }
            }

            public GPhotoListItem Add(String text) {
                GPhotoListItem item = new GPhotoListItem(text);
                this.Add(item);

                return item;
            }

            public GPhotoListItem Add(String text, Image image) {
                GPhotoListItem item = new GPhotoListItem(text, image);
                this.Add(item);

                return item;
            }
            #endregion

            #region Properties
            public new GPhotoListView Owner {
                get {
                    return (GPhotoListView)base.Owner;
                }
            }
            #endregion
        }

        internal readonly int iconBorder = 3;
        internal int textIconSpacing = 3;

        private ListViewAlignment alignment = ListViewAlignment.Top;

        private GPhotoListView.GLargePhotoStyles styles;

        private Size itemSizeCache;

        #region Editor properties
        private Size imageSize = new Size(80, 80);

        private Point textOffset;
        private Size iconSpacing = new Size(1, 8);
        private Color outlineColor = Color.Silver;
        private Image errorImage;
        private int maxSlotCount;

        private GPhotoSizeMode sizeMode = GPhotoSizeMode.Zoom;
        #endregion

        private GPhotoListView.PhotoThumbBuilder thumbBuilder;

        public GPhotoListView() {
            this.LineScroll = false;
            this.OptimizeScroll = false; // 对God级别的ItemSize(里面的Size都是物理上的Size)，我看不出优化有什么作用……

            this.SetPhotoStyles(GLargePhotoStyles.UseDefaultErrorImage, true);
        }

        protected override void Dispose(bool disposing) {
            this.Disposing = true;

            this.errorImage = null;
            if(disposing && (this.thumbBuilder != null)) {
                thumbBuilder.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 迫不得已的封装
        private void SetPhotoStyles(GLargePhotoStyles style, bool value) {
            if(value) {
                this.styles |= style;
            } else {
                this.styles &= ~style;
            }
        }
        private Boolean GetPhotoStyles(GLargePhotoStyles style) {
            return (this.styles & style) == style;
        }
        #endregion

        #region Special for ListView

        #region CreateItemCollection
        protected override GListItemCollection CreateItemCollection() {
            return new GPhotoListItemCollection(this);
        }
        #endregion

        #region Serialize
        private bool ShouldSerializeImageSize() {
            return !this.imageSize.IsEmpty;
        }
        private bool ShouldSerializeErrorImage() {
            return !this.GetPhotoStyles(GLargePhotoStyles.UseDefaultErrorImage);
        }
        #endregion
        #endregion

        #region GetItemRect
        public Rectangle GetItemRect(int index, ItemBoundsPortion portion) {
            if(index >= 0) {
                GPhotoListItem item = this.Items[index];
                return this.GetItemRect(item, portion);
            }
            return Rectangle.Empty;
        }
        public virtual Rectangle GetItemRect(GPhotoListItem item, ItemBoundsPortion portion) {
            if(item != null) {
                switch(portion) {
                case ItemBoundsPortion.Entire:
                    return item.Bounds;

                case ItemBoundsPortion.Icon: {
                    Rectangle rectangle = item.GetPortionRect(ItemBoundsPortion.Icon);
                    rectangle.Location = item.PointToParent(rectangle.Location);
                    return rectangle;
                }

                case ItemBoundsPortion.Label: {
                    Rectangle rectangle = item.GetPortionRect(ItemBoundsPortion.Label);
                    rectangle.Location = item.PointToParent(rectangle.Location);
                    return rectangle;
                }

                case ItemBoundsPortion.ItemOnly:
                    return item.Bounds;
                }
            }
            return Rectangle.Empty;
        }
        #endregion

        #region Locate by point & rect
        public override int IndexFromPoint(Point pt) {
            int cnt = this.Items.Count;

            if(cnt == 0) { return -1; }   // No items, we cant possibly have a leftmost point.

            Rectangle clRc = this.ClientRectangle;

            // 空间外。
            if(!clRc.Contains(pt)) {
                return -1;
            }

            clRc.X += this.Padding.Left;
            clRc.Y += this.Padding.Top;
            clRc.Width -= this.Padding.Horizontal;
            clRc.Height -= this.Padding.Vertical;

            Point startPt = clRc.Location;
            Size itemSize = this.ItemSize;

            int slotCount = this.GetSlotCount();

            if(this.CenterItem) {
                switch(this.alignment) {
                case ListViewAlignment.Top: {
                        int width = clRc.Width - (itemSize.Width + this.iconSpacing.Width) * slotCount;
                        if(width > 0) {
                            startPt.X += width / 2;
                        }
                        break;
                    }

                case ListViewAlignment.Left: {
                        int height = clRc.Height - (itemSize.Height + this.iconSpacing.Height) * slotCount;
                        if(height > 0) {
                            startPt.Y += height / 2;
                        }
                        break;
                    }
                }
            }

            Point scrollPt = this.AutoScrollPosition;
            startPt.Offset(-scrollPt.X, -scrollPt.Y);


            Point fix = new Point(pt.X - startPt.X, pt.Y - startPt.Y);


            int slotWidth = itemSize.Width + this.iconSpacing.Width;
            int slotHeight = itemSize.Height + this.iconSpacing.Height;

            if(fix.X >= 0 && fix.Y >= 0 && fix.X % slotWidth < itemSize.Width && fix.Y % slotHeight < itemSize.Height) {
                int COL = fix.X / slotWidth;
                int ROW = fix.Y / slotHeight;

                switch(this.Alignment) {
                case ListViewAlignment.Top:
                    if(COL < slotCount) {
                        int r = (ROW * slotCount) + COL;
                        if(r < cnt) {
                            return r;
                        }
                    }
                    break;

                case ListViewAlignment.Left:
                    if(ROW < slotCount) {
                        int r = (COL * slotCount) + ROW;
                        if(r < cnt) {
                            return r;
                        }
                    }
                    break;
                }
            }


            return -1;
        }

        public Int32 GetSlotCount() {
            Rectangle clRc = this.ClientRectangle;

            clRc.X += this.Padding.Left;
            clRc.Y += this.Padding.Top;
            clRc.Width -= this.Padding.Horizontal;
            clRc.Height -= this.Padding.Vertical;

            int slotCount = 1;
            switch(this.alignment) {
            case ListViewAlignment.Top:
                slotCount = Math.Max(1, (clRc.Width + this.IconSpacing.Width) / (this.ItemSize.Width + this.iconSpacing.Width));
                break;

            case ListViewAlignment.Left:
                slotCount = Math.Max(1, (clRc.Height + this.IconSpacing.Height) / (this.ItemSize.Height + this.iconSpacing.Height));
                break;
            }

            if(maxSlotCount > 0) {
                return Math.Min(slotCount, this.maxSlotCount);
            }
            return slotCount;
        }
        protected override int GetTopIndex() {
            int cnt = this.Items.Count;

            // When we are scrolling virtually we need to altar the orginal topIndex.
            Rectangle clientRect = this.ClientRectangle;
            Rectangle paddingRect = this.PaddingClientRectangle;

            Point topLeft = paddingRect.Location;
            Point scrollPt = this.AutoScrollPosition;
            topLeft.Offset(-scrollPt.X, -scrollPt.Y);

            Size itemSize = this.ItemSize;
            int slotCount = this.GetSlotCount();

            int slotWidth = itemSize.Width + this.iconSpacing.Width;
            int slotHeight = itemSize.Height + this.iconSpacing.Height;
            int colRowIndex;

            switch(this.Alignment) {
            case ListViewAlignment.Top:
                colRowIndex = (clientRect.Top - topLeft.Y) / slotHeight;
                int topIndex = Math.Min(cnt, colRowIndex * slotCount);
                if(Items.Count > 0) {
                    this.topItemLocation = Items[topIndex].Location;
                }
                this.topIndexDirty = false;
                return topIndex;

            case ListViewAlignment.Left:
                colRowIndex = (clientRect.Left - topLeft.X) / slotWidth;
                topIndex = Math.Min(cnt, colRowIndex * slotCount);
                if(Items.Count > 0) {
                    this.topItemLocation = Items[topIndex].Location;
                }
                this.topIndexDirty = false;
                return topIndex;

            default:
                return 0;
            }
        }
        public override Boolean GetVisibleRange(out Int32 startIndex, out Int32 endIndex) {
            Rectangle clientRect = this.ClientRectangle;
            Rectangle paddingRect = this.PaddingClientRectangle;

            Point topLeft = paddingRect.Location;
            Point scrollPt = this.AutoScrollPosition;
            topLeft.Offset(-scrollPt.X, -scrollPt.Y);

            Size itemSize = this.ItemSize;
            int cnt = this.Items.Count;
            int slotCount = this.GetSlotCount();

            int slotWidth = itemSize.Width + this.iconSpacing.Width;
            int slotHeight = itemSize.Height + this.iconSpacing.Height;

            startIndex = -1;
            endIndex = -1;
            int colRow;
            int maxIndex = cnt - 1;
            switch(this.Alignment) {
            case ListViewAlignment.Top:
                colRow = (clientRect.Top - topLeft.Y) / slotHeight;
                startIndex = Math.Min(maxIndex, colRow * slotCount);
                colRow = (clientRect.Bottom - topLeft.Y + itemSize.Height) / slotHeight;
                endIndex = Math.Min(maxIndex, colRow * slotCount);
                break;

            case ListViewAlignment.Left:
                colRow = (clientRect.Left - topLeft.X) / slotWidth;
                startIndex = Math.Min(maxIndex, colRow * slotCount);
                colRow = (clientRect.Right - topLeft.X + itemSize.Width) / slotWidth;
                endIndex = Math.Min(maxIndex, colRow * slotCount);
                break;
            }
            return (startIndex >= 0 && endIndex >= startIndex);
        }
        #endregion

        #region Get next item index in arrow key pressed down.
        public override int FindNearestIndex(SearchDirectionHint dir, Point pt) {
            int cnt = this.Items.Count;

            if(cnt == 0) { return -1; }   // No items, we cant possibly have a leftmost point.

            Rectangle clRc = this.ClientRectangle;

            clRc.X += this.Padding.Left;
            clRc.Y += this.Padding.Top;
            clRc.Width -= this.Padding.Horizontal;
            clRc.Height -= this.Padding.Vertical;

            Point startPt = clRc.Location;
            Point scrollPt = this.AutoScrollPosition;
            Size itemSize = this.ItemSize;

            int slotCount = this.GetSlotCount();
            int colCount = (cnt + slotCount - 1) / slotCount;

            if(this.CenterItem) {
                switch(this.alignment) {
                case ListViewAlignment.Top: {
                        int width = clRc.Width - (itemSize.Width + this.iconSpacing.Width) * slotCount;
                        if(width > 0) {
                            startPt.X += width / 2;
                        }
                        break;
                    }

                case ListViewAlignment.Left: {
                        int height = clRc.Height - (itemSize.Height + this.iconSpacing.Height) * slotCount;
                        if(height > 0) {
                            startPt.Y += height / 2;
                        }
                        break;
                    }
                }
            }

            startPt.Offset(-scrollPt.X, -scrollPt.Y);
            Point fix = new Point(pt.X - startPt.X, pt.Y - startPt.Y);
            int slotWidth = itemSize.Width + this.iconSpacing.Width;
            int slotHeight = itemSize.Height + this.iconSpacing.Height;

            int COL, ROW;
            if(dir == SearchDirectionHint.Left) { 
                COL = (fix.X + slotWidth - 1) / slotWidth;
            } else {
                COL = fix.X / slotWidth; 
            }

            if(dir == SearchDirectionHint.Up) {
                ROW = (fix.Y + slotHeight - 1) / slotHeight;
            } else {
                ROW = fix.Y / slotHeight;
            }

            // 尝试过负数乘模，也是负数，结果莫名其妙，只能特殊处理了。
            if(fix.X < this.iconSpacing.Width) { COL = -1; }
            if(fix.Y < this.iconSpacing.Height) { ROW = -1; }

            switch(this.Alignment) {
            case ListViewAlignment.Top:
                if(COL >= slotCount && dir != SearchDirectionHint.Left) { 
                    return -1; 
                }
                
                switch(dir) {
                case SearchDirectionHint.Left:
                    if(COL > 0) {
                        COL--;
                    }
                    break;

                case SearchDirectionHint.Right:
                    if(COL < slotCount - 1) {
                        COL++;
                    }
                    break;

                case SearchDirectionHint.Up:
                    if(ROW > 0) {
                        ROW--;
                    }
                    break;

                case SearchDirectionHint.Down:
                    if(ROW < colCount - 1) {
                        ROW++;
                    }
                    COL = Math.Max(0, COL); // 有可能负数了。
                    break;
                }

                return Math.Min(cnt - 1, (ROW * slotCount) + COL);

            case ListViewAlignment.Left:
                if(ROW >= slotCount && dir != SearchDirectionHint.Up) { 
                    return -1; 
                }

                switch(dir) {
                case SearchDirectionHint.Left:
                    if(COL > 0) {
                        COL--;
                    }
                    break;

                case SearchDirectionHint.Right:
                    if(COL < colCount - 1) {
                        COL++;
                    }
                    ROW = Math.Max(0, ROW); // 有可能负数了。
                    break;

                case SearchDirectionHint.Up:
                    if(ROW > 0) {
                        ROW--;
                    }
                    break;

                case SearchDirectionHint.Down:
                    if(ROW < slotCount - 1) {
                        ROW++;
                    }
                    break;
                }

                return Math.Min(cnt - 1, (COL * slotCount) + ROW);

            default:
                return -1;
            }
        }
        public Int32 FindNearestIndex(SearchDirectionHint dir, Int32 index) {
            if(index < 0) {
                return -1;
            }

            int cnt = this.Items.Count;

            if(cnt == 0) { return -1; }   // No items, we cant possibly have a leftmost point.

            Rectangle clRc = this.ClientRectangle;

            clRc.X += this.Padding.Left;
            clRc.Y += this.Padding.Top;
            clRc.Width -= this.Padding.Horizontal;
            clRc.Height -= this.Padding.Vertical;

            Point startPt = clRc.Location;
            Point scrollPt = this.AutoScrollPosition;

            int slotCount = this.GetSlotCount();
            int colCount = (cnt + slotCount - 1) / slotCount;

            startPt.Offset(-scrollPt.X, -scrollPt.Y);

            int COL, ROW;
            switch(this.Alignment) {
            case ListViewAlignment.Top:
                ROW = (index % slotCount);
                COL = (index / slotCount);

                if(ROW >= slotCount && dir != SearchDirectionHint.Left) {
                    return -1;
                }

                switch(dir) {
                case SearchDirectionHint.Left:
                    if(ROW > 0) {
                        ROW--;
                    }
                    break;

                case SearchDirectionHint.Right:
                    if(ROW < slotCount - 1) {
                        ROW++;
                    }
                    break;

                case SearchDirectionHint.Up:
                    if(COL > 0) {
                        COL--;
                    }
                    break;

                case SearchDirectionHint.Down:
                    if(COL < colCount - 1) {
                        COL++;
                    }
                    break;
                }

                return Math.Min(cnt - 1, (COL * slotCount) + ROW);

            case ListViewAlignment.Left:
                ROW = (index / slotCount);
                COL = (index % slotCount);

                if(COL >= slotCount && dir != SearchDirectionHint.Up) {
                    return -1;
                }

                switch(dir) {
                case SearchDirectionHint.Left:
                    if(ROW > 0) {
                        ROW--;
                    }
                    break;

                case SearchDirectionHint.Right:
                    if(ROW < colCount - 1) {
                        ROW++;
                    }
                    break;

                case SearchDirectionHint.Up:
                    if(COL > 0) {
                        COL--;
                    }
                    break;

                case SearchDirectionHint.Down:
                    if(COL < slotCount - 1) {
                        COL++;
                    }
                    break;
                }

                return Math.Min(cnt - 1, (ROW * slotCount) + COL);

            default:
                return -1;
            }
        }
        public GPhotoListItem FindNearestItem(SearchDirectionHint dir, Point pt) {
            int index = this.FindNearestIndex(dir, pt);
            if(index >= 0) {
                return this.Items[index];
            }
            return null;
        }
        public GPhotoListItem FindNearestItem(SearchDirectionHint dir, Int32 index) {
            int i = this.FindNearestIndex(dir, index);
            if(i >= 0) {
                return this.Items[i];
            }
            return null;
        }
        #endregion

        public override void SelectByRect(Rectangle rect) {
            // 大边框拖拉选择
            if(rect.Width > 0 && rect.Height > 0) {
                int startIndex = 0, endIndex = 0;
                Point leftTop = rect.Location;
                Point rightBottom = new Point(rect.Right, rect.Bottom);

                // 获取矩形框四角项目的索引
                switch(this.Alignment) {
                case ListViewAlignment.Top:
                    startIndex = this.IndexFromPoint(leftTop);
                    if(startIndex < 0) {
                        startIndex = this.FindNearestIndex(SearchDirectionHint.Right, leftTop);
                    }
                    if(startIndex < 0) {
                        startIndex = this.FindNearestIndex(SearchDirectionHint.Down, leftTop);
                    }

                    endIndex = this.IndexFromPoint(rightBottom);
                    if(endIndex < 0) {
                        endIndex = this.FindNearestIndex(SearchDirectionHint.Left, rightBottom);
                    }
                    if(endIndex < 0) {
                        endIndex = this.FindNearestIndex(SearchDirectionHint.Up, rightBottom);
                    }
                    break;

                case ListViewAlignment.Left:
                    startIndex = this.IndexFromPoint(leftTop);
                    if(startIndex < 0) {
                        startIndex = this.FindNearestIndex(SearchDirectionHint.Down, leftTop);
                    }
                    if(startIndex < 0) {
                        startIndex = this.FindNearestIndex(SearchDirectionHint.Right, leftTop);
                    }

                    endIndex = this.IndexFromPoint(rightBottom);
                    if(endIndex < 0) {
                        endIndex = this.FindNearestIndex(SearchDirectionHint.Up, rightBottom);
                    }
                    if(endIndex < 0) {
                        endIndex = this.FindNearestIndex(SearchDirectionHint.Left, rightBottom);
                    }
                    break;
                }
                
                // 如果起始为空，那就都为空啦。
                if(endIndex >= startIndex && startIndex >= 0) {
                    Boolean changed = false;

                    this.BeginUpdate();
                    try {
                        // 避免索引折线，先处理空隙区域
                        for(int i = 0; i < startIndex; i++) {
                            if(this.GetSelected(i)) {
                                changed = true;
                                this.SetSelected(i, false);
                            }
                        }

                        // 矩形框内的项目判断是否相交，大于圆或大于方都算作满足要求
                        // （好像我到现在才看见原版显示的问题）
                        for(int i = startIndex; i <= endIndex; i++) {
                            Rectangle itemRect = this.GetItemRect(i);
                            Rectangle inter = itemRect;
                            inter.Intersect(rect);

                            Boolean bSel = (inter.Width * inter.Height) >= 400;
                            if(this.GetSelected(i) != bSel) {
                                this.SetSelected(i, bSel);

                                changed = true;
                            }
                        }

                        // 尾段也清空吧
                        for(int i = endIndex + 1; i < this.Items.Count; i++) {
                            if(this.GetSelected(i)) {
                                changed = true;
                                this.SetSelected(i, false);
                            }
                        }
                        
                        // 设置焦点
                        this.SetSelectedIndex(startIndex, false, false, false);

                        if(changed) {
                            this.OnSelectionChanged(EventArgs.Empty);
                        }
                    } finally {
                        this.EndUpdate(false);
                    }
                } else {
                    this.ClearSelected();
                    return;
                }
            } else {
                this.ClearSelected();
            }
        }

        private Size PerformLeftRightToBottomLayout(Rectangle clientRect) {
            int maxItemHeight = 0;
            Size itemSize = this.ItemSize;
            int slotCount = this.GetSlotCount();

            if(this.CenterItem) {
                int width = clientRect.Width - (itemSize.Width + this.iconSpacing.Width) * slotCount;
                if(width > 0) {
                    clientRect.X += width / 2;
                    clientRect.Width -= width;
                }
            } else {
                clientRect.Width = (itemSize.Width + this.iconSpacing.Width) * slotCount;
            }

            Point startPt = clientRect.Location;
            int ptX = 0;
            int ptY = 0;
            int cellWidth = 0;
            int height = 0;

            foreach(GControl control in this.GControls) {
                ptX = startPt.X;
                ptY = startPt.Y;
                cellWidth = itemSize.Width;
                height = itemSize.Height;
                
                // 右边不能超过边界，所以移动到下一行。
                if(maxItemHeight > 0 && startPt.X + cellWidth > clientRect.Right) {
                    startPt.X = clientRect.Left;
                    ptX = startPt.X;

                    startPt.Y += maxItemHeight + this.iconSpacing.Height;
                    ptY += maxItemHeight + this.iconSpacing.Height;

                    maxItemHeight = 0;
                }

                control.SetBoundsInternal(ptX, ptY, itemSize.Width, itemSize.Height);
                startPt.X += cellWidth + this.iconSpacing.Width;
                maxItemHeight = Math.Max(height, maxItemHeight);
            }

            return new Size(0, startPt.Y - clientRect.Top + maxItemHeight);
        }
        private Size PerformTopDownToRightLayout(Rectangle clientRect) {
            int maxItemWidth = 0;
            Size itemSize = this.ItemSize;
            int slotCount = this.GetSlotCount();

            if(this.CenterItem) {
                int height = clientRect.Height - (itemSize.Height + this.iconSpacing.Height) * slotCount;
                if(height > 0) {
                    clientRect.Y += height / 2;
                    clientRect.Height -= height;
                }
            } else {
                clientRect.Height = (itemSize.Height + this.iconSpacing.Height) * slotCount;
            }

            Point startPt = new Point(clientRect.Left, clientRect.Top);
            int ptX = 0;
            int ptY = 0;
            int width = 0;
            int cellHeight = 0;

            foreach(GControl control in this.GControls) {
                ptX = startPt.X;
                ptY = startPt.Y;
                width = itemSize.Width;
                cellHeight = itemSize.Height;
                
                // 下边不能超过边界，所以移动到右边的一列。
                if(maxItemWidth > 0 && startPt.Y + cellHeight > clientRect.Bottom) {
                    startPt.Y = clientRect.Top;
                    ptY = startPt.Y;

                    startPt.X += maxItemWidth + this.iconSpacing.Width;
                    ptX += maxItemWidth + this.iconSpacing.Width;

                    maxItemWidth = 0;
                }

                control.SetBoundsInternal(ptX, ptY, itemSize.Width, itemSize.Height);
                startPt.Y += cellHeight + this.iconSpacing.Height;
                maxItemWidth = Math.Max(width, maxItemWidth);
            }

            return new Size(startPt.X - clientRect.Left + maxItemWidth, 0);
        }

        protected override void DockControls() {
            Rectangle clientRect = this.ClientRectangle;

            clientRect.X += this.Padding.Left;
            clientRect.Y += this.Padding.Top;
            clientRect.Width -= this.Padding.Horizontal;
            clientRect.Height -= this.Padding.Vertical;

            Rectangle paddingRect = clientRect;
            Point paddingRectLocation = Point.Empty;

            if(!this.VirtualScroll) {
                paddingRectLocation = this.AutoScrollPosition;
                paddingRect.Offset(-paddingRectLocation.X, -paddingRectLocation.Y);
            }

            Size size;
            switch(this.alignment) {
            case ListViewAlignment.Top:
                size = this.PerformLeftRightToBottomLayout(paddingRect);
                this.FixedItemSize = this.ItemSize.Height + this.iconSpacing.Height;
                break;

            case ListViewAlignment.Left:
                size = this.PerformTopDownToRightLayout(paddingRect);
                this.FixedItemSize = this.ItemSize.Width + this.iconSpacing.Width;
                break;

            default:
                size = Size.Empty;
                break;
            }

            if(!this.AutoSize) {
                this.AutoScrollMinSize = size;
            }
        }
        protected override void OnFontChanged(EventArgs e) {
            base.OnFontChanged(e);

            this.ClearItemSizeCache();
            this.PerformDockLayout();
        }
        private void AddVisibleItemToTask() {
            Int32 startIndex, endIndex;
            if(this.GetVisibleRange(out startIndex, out endIndex)) {
                GPhotoListItem[] items = new GPhotoListItem[endIndex - startIndex + 1];
                for(int index = startIndex; index <= endIndex; index++) {
                    GPhotoListItem item = this.Items[index];
                    items[index - startIndex] = item;
                }

                this.InitThumbThread();
                this.thumbBuilder.AddRange(items);
            }
        }
        protected override void OnInitChildControlBounds(GControlEventArgs e) {
            GPhotoListItem item = e.Control as GPhotoListItem;
            if(item != null) {
                item.Size = this.ItemSize;
            }
        }

        private void SelectNextItem(SearchDirectionHint dir, Int32 index, Boolean clearSelected) {
            int next = 0;
            if(index >= 0) {
                next = this.FindNearestIndex(dir, index);
            }

            if((next >= 0) && (next != this.SelectedIndex)) {
                if(clearSelected && this.IsMultiSelectionMode) {
                    ClearSelected();
                }
                SelectedIndex = next;
            }
        }
        protected override void OnKeyDownHandler(KeyEventArgs e) {
            if(!e.Handled && this.FocusedControl == null
                && (e.Modifiers & Keys.Shift) != Keys.Shift) {
                int index = this.SelectedIndex;
                Boolean keepControlOld = (e.Modifiers & Keys.Control) == Keys.Control;
                switch(e.KeyCode) {
                case Keys.Left:
                    this.SelectNextItem(SearchDirectionHint.Left, index, !keepControlOld);
                    e.Handled = true;
                    return;

                case Keys.Right:
                    this.SelectNextItem(SearchDirectionHint.Right, index, !keepControlOld);
                    e.Handled = true;
                    return;

                case Keys.Up:
                    this.SelectNextItem(SearchDirectionHint.Up, index, !keepControlOld);
                    e.Handled = true;
                    return;

                case Keys.Down:
                    this.SelectNextItem(SearchDirectionHint.Down, index, !keepControlOld);
                    e.Handled = true;
                    return;
                }
            }

            base.OnKeyDownHandler(e);
        }

        private void RebuildAllItemThumb() {
            // 减少中间判断过程……
            foreach(GPhotoListItem item in this.Items) {
                item.RebuildThumb();
            }
        }
        protected override void OnPaintControls(SkinPaintEventArgs e) {
            if(this.ThumbDirty) {
                this.ThumbDirty = false;

                this.RebuildAllItemThumb();
            }
            base.OnPaintControls(e);
        }

        protected override void OnPaintItem(GCustomListItem item, SkinPaintEventArgs e, Rectangle destRect, Rectangle clipRect) {
            GPhotoListItem photoItem = (GPhotoListItem)item; // 参数有重合，消除掉
            if(photoItem.CanBuildThumb) {
                this.AddToThumbTask(photoItem);
            }

            base.OnPaintItem(item, e, destRect, clipRect);
        }

        #region AddToThumbTask
        private void InitThumbThread() {
            if(this.thumbBuilder == null) {
                this.thumbBuilder = new PhotoThumbBuilder();
            }
        }
        public void KillThumbThread() {
            if(this.thumbBuilder != null) {
                this.thumbBuilder.KillWorkerThread();
            }
        }
        public void AddToThumbTask(GPhotoListItem Item) {
            this.InitThumbThread();
            this.thumbBuilder.Add(Item);
        }
        #endregion

        protected override void OnPaintInsertMark(SkinPaintEventArgs e) {
            Rectangle markRect = this.InsertMarkRect;
            if(!markRect.IsEmpty) {
                // 覆盖题字要用的空间
                if(e.ClipRectangle.IntersectsWith(markRect)) {
                    Boolean estmateIsBefore = true;
                    switch(this.Alignment) {
                    case ListViewAlignment.Left:
                        estmateIsBefore = false;
                        break;
                    }
                    GControlPaint.DrawInsertMark(e, markRect, estmateIsBefore, this.InsertMarkColor);
                }
            }
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified) {
            this.textIconSpacing = (int)Math.Round(this.textIconSpacing * factor.Height);
            this.textOffset.X = (int)Math.Round(this.textOffset.X * factor.Width);
            this.textOffset.Y = (int)Math.Round(this.textOffset.Y * factor.Height);
            this.imageSize.Width = (int)Math.Round(this.imageSize.Width * factor.Width);
            this.imageSize.Height = (int)Math.Round(this.imageSize.Height * factor.Height);
            this.iconSpacing.Width = (int)Math.Round(this.iconSpacing.Width * factor.Width);
            this.iconSpacing.Height = (int)Math.Round(this.iconSpacing.Height * factor.Height);

            this.ClearItemSizeCache();
            this.ThumbDirty = true;
            base.ScaleControl(factor, specified);
        }

        #region Properties
        [Browsable(false)]
        public Boolean IsThumbThreadTerminated {
            get {
                PhotoThumbBuilder builder = this.thumbBuilder;
                return builder == null || builder.IsTerminated;
            }
        }
        
        #region BaseType
        [Category("Behavior")]
        public new GPhotoListItemCollection Items {
            get {
                return (GPhotoListItemCollection)base.Items;
            }
        }
        #endregion

        #region Not Support $LineScroll $ShowZebras, ListView并不支持。
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public new Boolean LineScroll {
            get {
                return base.LineScroll;
            }
            set {
                base.LineScroll = value;
            }
        }
        #endregion

        [DefaultValue(ListViewAlignment.Top)]
        [Category("Behavior")]
        public ListViewAlignment Alignment {
            get {
                return this.alignment;
            }
            set {
                if(value != ListViewAlignment.Left && value != ListViewAlignment.Top) {
                    value = this.alignment;
                }
                if(value != this.alignment) {
                    this.alignment = value;

                    switch(value) {
                    case ListViewAlignment.Default:
                    case ListViewAlignment.Top:
                        base.Alignment = GListBoxAlignment.Top;
                        break;

                    case ListViewAlignment.Left:
                        base.Alignment = GListBoxAlignment.Left;
                        break;
                    }

                    this.PerformDockLayout();
                }
            }
        }

        [DefaultValue(GPhotoSizeMode.Zoom)]
        [Category("Behavior")]
        public GPhotoSizeMode SizeMode {
            get {
                return this.sizeMode;
            }
            set {
                if(value != this.sizeMode) {
                    this.sizeMode = value; 
                    this.RebuildAllItemThumb();
                    this.Invalidate();
                }
            }
        }

        #region Spacing
        [DefaultValue(typeof(Size), "1, 8")]
        [Category("Appearance")]
        public Size IconSpacing {
            get {
                return this.iconSpacing;
            }
            set {
                if(value != this.iconSpacing) {
                    this.iconSpacing = value;

                    this.PerformDockLayout();
                    this.Invalidate();
                }
            }
        }
        #endregion

        #region Label
        [DefaultValue(typeof(Point), "0, 0")]
        [Category("Behavior")]
        public Point TextOffset {
            get {
                return this.textOffset;
            }
            set {
                if(value != this.textOffset) {
                    this.textOffset = value;
                    this.Invalidate();
                }
            }
        }

        [Browsable(true)]
        [DefaultValue(false)]
        [Category("Behavior")]
        public Boolean HideLabels {
            get {
                return GetPhotoStyles(GLargePhotoStyles.HideLabels);
            }
            set {
                if(value != this.HideLabels) {
                    SetPhotoStyles(GLargePhotoStyles.HideLabels, value);

                    this.ClearItemSizeCache();
                    this.PerformDockLayout();
                    this.Invalidate();
                }
            }
        }
        #endregion

        [Category("Behavior")]
        [DefaultValue(0)]
        public int MaxSlotCount {
            get {
                return maxSlotCount;
            }
            set {
                if(value != maxSlotCount) {
                    maxSlotCount = value;
                    this.PerformDockLayout();
                    this.Invalidate();
                }
            }
        }

        #region PhotoTime
        [Browsable(true)]
        [DefaultValue(false)]
        [Category("Behavior")]
        public Boolean NeedPhotoTime {
            get {
                return GetPhotoStyles(GLargePhotoStyles.NeedPhotoTime);
            }
            set {
                if(value != this.NeedPhotoTime) {
                    SetPhotoStyles(GLargePhotoStyles.NeedPhotoTime, value);
                }
            }
        }
        #endregion

        [Browsable(true)]
        [DefaultValue(typeof(Color), "Silver")]
        [Category("Appearance")]
        public Color OutlineColor {
            get {
                return this.outlineColor;
            }
            set {
                if(value != this.outlineColor) {
                    this.outlineColor = value;

                    this.Invalidate();
                }
            }
        }

        #region ThumbDirty
        private Boolean ThumbDirty {
            get {
                return GetPhotoStyles(GLargePhotoStyles.ThumbDirty);
            }
            set {
                SetPhotoStyles(GLargePhotoStyles.ThumbDirty, value);
            }
        }
        #endregion

        [Category("Behavior")]
        [DefaultValue(false)]
        public Boolean BorderSelect {
            get {
                return GetPhotoStyles(GLargePhotoStyles.BorderSelect);
            }
            set {
                if(value != this.BorderSelect) {
                    SetPhotoStyles(GLargePhotoStyles.BorderSelect, value);
                    this.Invalidate();
                }
            }
        }

        [DefaultValue(false)]
        [Category("Appearance")]
        public Boolean CenterItem {
            get {
                return GetPhotoStyles(GLargePhotoStyles.CenterItem);
            }
            set {
                if(value != this.CenterItem) {
                    SetPhotoStyles(GLargePhotoStyles.CenterItem, value);
                    this.PerformDockLayout();
                    this.Invalidate();
                }
            }
        }

        [Category("Appearance")]
        public Image ErrorImage {
            get {
                if(this.errorImage != null) {
                    return this.errorImage;
                }
                return PhotoError;
            }
            set {
                if(value != this.errorImage) {
                    if(value != PhotoError) {
                        SetPhotoStyles(GLargePhotoStyles.UseDefaultErrorImage, false);
                    }

                    this.errorImage = value;
                    this.Invalidate();
                }
            }
        }

        [Category("Behavior")]
        public Size ImageSize {
            get {
                return this.imageSize;
            }
            set {
                if(value != this.imageSize) {
                    this.imageSize = value;

                    this.ClearItemSizeCache();
                    this.ThumbDirty = true;
                    this.PerformDockLayout();
                    this.Invalidate();
                }
            }
        }
        [Browsable(false)]
        public virtual Size ItemSize {
            get {
                if(!this.itemSizeCache.IsEmpty) {
                    return this.itemSizeCache;
                }

                Size localSize = this.ImageSize;
                if(localSize.IsEmpty) {
                    localSize = new Size(32, 32);
                }
                localSize.Width += this.iconBorder * 2;
                localSize.Height += this.iconBorder * 2;

                if(!this.HideLabels) {
                    Size labelSize = GDITextRenderer.MeasureText("O", this.Font, this.ActualTextRenderingHint);
                    labelSize.Width *= 6;
                    localSize.Height += (labelSize.Height * 2)  + this.textIconSpacing;
                    localSize.Width = Math.Max(localSize.Width, labelSize.Width);
                }

                this.itemSizeCache = localSize;
                return localSize;
            }
        }
        protected void ClearItemSizeCache() {
            this.itemSizeCache = Size.Empty;
        }

        #region Hidden
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override int FixedItemSize {
            get {
                return base.FixedItemSize;
            }
            set {
                base.FixedItemSize = value;
            }
        }

        [Browsable(false)]
        public new Boolean ShowZebras {
            get {
                return base.ShowZebras;
            }
            protected set {
                base.ShowZebras = value;
            }
        }
        [Browsable(false)]
        public new Color OddLineColor {
            get {
                return base.OddLineColor;
            }
            protected set {
                base.OddLineColor = value;
            }
        }
        [Browsable(false)]
        public new Color EvenLineColor {
            get {
                return base.EvenLineColor;
            }
            protected set {
                base.EvenLineColor = value;
            }
        }
        #endregion
        #endregion

        [Browsable(false)]
        public override Rectangle InsertMarkRect {
            get {
                Rectangle rectangle = Rectangle.Empty;
                int insertMarkIndex = this.InsertMarkIndex;
                if(!((insertMarkIndex < 0) || (insertMarkIndex >= this.Items.Count))) {
                    rectangle = this.GetItemRect(insertMarkIndex);
                    if(!rectangle.IsEmpty) {
                        int left = rectangle.Left;
                        int top = rectangle.Top;
                        int right = rectangle.Right;
                        int bottom = rectangle.Bottom;
                        switch(this.Alignment) {
                        case ListViewAlignment.Left:
                            if(this.InsertMarkAfter) {
                                top = rectangle.Bottom;
                            } else {
                                bottom = rectangle.Bottom - rectangle.Height;
                            }
                            top -= 6;
                            bottom += 4;
                            break;

                        default:
                            if(this.InsertMarkAfter) {
                                left = rectangle.Right;
                            } else {
                                right = rectangle.Right - rectangle.Width;
                            }
                            left -= 6;
                            right += 4;
                            break;
                        }
                        rectangle = Rectangle.FromLTRB(left, top, right, bottom);
                    }
                }
                return rectangle;
            }
        }

        #region Resource
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        ///   返回此类使用的缓存的 ResourceManager 实例。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if(object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DORLAVIO.Ctrls.GPhotoListView", typeof(GPhotoListView).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   使用此强类型资源类，为所有资源查找
        ///   重写当前线程的 CurrentUICulture 属性。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static System.Drawing.Bitmap PhotoError {
            get {
                // The picture is kept as its PNG bytes; GDI+ reads the stream while the bitmap lives.
                object obj = ResourceManager.GetObject("PhotoError", resourceCulture);
                return new System.Drawing.Bitmap(new System.IO.MemoryStream((byte[])obj));
            }
        }
        #endregion
    }
}
