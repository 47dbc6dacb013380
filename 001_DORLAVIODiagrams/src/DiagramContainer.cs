using WinApi = DORLAVIO.Forms.Win32NativeMethods;
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using DORLAVIO.Forms;
using DORLAVIO.Ctrls;

namespace DORLAVIO.Diagrams {
	[DesignerCategory("Code")]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	public class DiagramContainer : GPanel, IGraphicObjectContainer {
		public const int CM_BASE = 0xB000;
		public const int CM_FOCUSCHANGED = CM_BASE + 7;
		private const int WM_MOUSEACTIVATE = 0x21;
		private const int WM_KEYFIRST = 0x100;
		private const int WM_KEYLAST = 0x109;
		private const int WM_MOUSEFIRST = 0x200;
		private const int WM_MOUSEMOVE = 0x200;
		private const int WM_LBUTTONDOWN = 0x201;
		private const int WM_MOUSEWHEEL = 0x20A;
		private const int WM_MOUSELAST = 0x20A;
		private const int WM_MOUSEHOVER = 0x2A1;
		private const int WM_MOUSELEAVE = 0x2A3;

		private static Cursor handupCursor;
		private static Cursor handdownCursor;

		private DiagramItemCollection items;
		private bool isMouseDown;
		private Point dragStartPt;
		private Point dragStartCursorPt;
		private Point dragStartScrollPos;
		private Point dragingPt;
		private Rectangle dragingSelectBox;

		private DiagramStyles diagramStyle;
		private GraphicObject mouseHoverControl;

		private Size diagramSize;
		private GraphicsUnit diagramUnit;
		private float zoom;
		private Color fillColor;
		private Color selectedFrameColor;
		private Color hotFrameColor;
		private Color rotationHandlerColor;
		private Color resizeHandlerColor;
		private Color resizeHandlerFrameColor;
		private Color rotationHandlerFrameColor;
		private DiagramItem focusedItem;

		private static System.Resources.ResourceManager resourceMan;
		private static System.Globalization.CultureInfo resourceCulture;

		private static readonly object EventZoomChanged = new object();
		private static readonly object EventUnitChanged = new object();

		#region UI

		public DiagramContainer() {
			SetStyle(ControlStyles.Selectable, true);
			items = CreateItemsInstance();
			diagramStyle = DiagramStyles.AutoFit | DiagramStyles.Center |
				DiagramStyles.Designing | DiagramStyles.MultiSelect | DiagramStyles.MultiHandlable |
				DiagramStyles.Overlapable | DiagramStyles.OutRangable | DiagramStyles.OutRangeVisible |
				DiagramStyles.KeyNavigate | DiagramStyles.TabNavigateOut;
			DiagramSize = new Size(0, 0);
			diagramUnit = GraphicsUnit.Display;
			zoom = 1.0f;
			fillColor = Color.Black;
			BackColor = Color.White;
			selectedFrameColor = Color.FromArgb(0xff, 99, 154, 231);
			hotFrameColor = Color.Orange;
			rotationHandlerColor = Color.FromArgb(0xff, 137, 230, 59);
			resizeHandlerColor = Color.FromArgb(0xff, 198, 230, 234);
			resizeHandlerFrameColor = Color.FromArgb(0xff, 68, 108, 157);
			rotationHandlerFrameColor = resizeHandlerFrameColor;
		}

		protected virtual DiagramItemCollection CreateItemsInstance() {
			return new DiagramItemCollection(this);
		}


		[System.ComponentModel.DefaultValue(true), System.ComponentModel.Localizable(true)]
		public new bool AutoScroll { get => base.AutoScroll; set => base.AutoScroll = value; }

		[Category("Appearance"), DefaultValue(typeof(Color), "0x63, 0x9A, 0xE7")]
		public Color SelectedFrameColor {
			get => selectedFrameColor;
			set {
				if (value != selectedFrameColor) {
					selectedFrameColor = value;
					Invalidate();
				}
			}
		}

		[Category("Appearance"), DefaultValue(typeof(Color), "Orange")]
		public Color HotFrameColor {
			get => hotFrameColor;
			set {
				if (value != hotFrameColor) {
					hotFrameColor = value;
					Invalidate();
				}
			}
		}

		[Category("Appearance"), DefaultValue(typeof(Color), "137, 230, 59")]
		public Color RotationHandlerColor {
			get => rotationHandlerColor;
			set {
				if (value != rotationHandlerColor) {
					rotationHandlerColor = value;
					if (Designing) {
						Invalidate();
					}
				}
			}
		}

		[Category("Appearance"), DefaultValue(typeof(Color), "198, 230, 234")]
		public Color ResizeHandlerColor {
			get => resizeHandlerColor;
			set {
				if (value != resizeHandlerColor) {
					resizeHandlerColor = value;
					if (Designing) {
						Invalidate();
					}
				}
			}
		}

		[Category("Appearance"), DefaultValue(typeof(Color), "68,108,157")]
		public Color ResizeHandlerFrameColor {
			get => resizeHandlerFrameColor;
			set {
				if (value != resizeHandlerFrameColor) {
					resizeHandlerFrameColor = value;
					if (Designing) {
						Invalidate();
					}
				}
			}
		}

		[Category("Appearance"), DefaultValue(typeof(Color), "68,108,157")]
		public Color RotationHandlerFrameColor {
			get => rotationHandlerFrameColor;
			set {
				if (value != rotationHandlerFrameColor) {
					rotationHandlerFrameColor = value;
					if (Designing) {
						Invalidate();
					}
				}
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GraphicObjectCollection GraphicObjects => items;

		[Category("Behavior")]
		public DiagramItemCollection Items => items;

		[Category("Appearance")]
		public float Zoom {
			get => zoom;
			set {
				if (value != zoom && value > 0) {
					zoom = value;
					CalcScrollRange();
					OnZoomChanged(EventArgs.Empty);
					Invalidate();
				}
			}
		}

		[Category("Appearance"), DefaultValue(typeof(Size), "0,0")]
		public Size DiagramSize {
			get => diagramSize;
			set {
				if (value != diagramSize) {
					diagramSize = value;
					CalcScrollRange();
					Invalidate();
				}
			}
		}

		[Category("Appearance"), DefaultValue(GraphicsUnit.Display)]
		public GraphicsUnit DiagramUnit {
			get => diagramUnit;
			set {
				if (value != diagramUnit && value != GraphicsUnit.World) {
					diagramUnit = value;
					CalcScrollRange();
					OnDiagramUnitChanged(EventArgs.Empty);
					Invalidate();
				}
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PointF DiagramOrigin {
			get {
				PointF pt = AutoScrollPosition;
				pt.X = -pt.X;
				pt.Y = -pt.Y;
				if (Center) {
					var horzSpacing = HorzSpacing;
					var vertSpacing = VertSpacing;
					var hHorzSpacing = horzSpacing / 2;
					var hVertSpacing = vertSpacing / 2;
					pt.X += hHorzSpacing;
					pt.Y += hVertSpacing;
				}
				pt.X = (float)Math.Round(pt.X);
				pt.Y = (float)Math.Round(pt.Y);
				return pt;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float HorzSpacing {
			get {
				var spacing = ClientSize.Width;
				var value = (float)DiagramToPixel(diagramSize.Width);
				float result;
				if (value > 0 && SkinUtils.CompareValue(value, spacing) < 0) {
					result = spacing - value;
				}
				else {
					result = 0;
				}
				return result;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float VertSpacing {
			get {
				var spacing = ClientSize.Height;
				var value = (float)DiagramToPixel(diagramSize.Height);
				float result;
				if (value > 0 && SkinUtils.CompareValue(value, spacing) < 0) {
					result = spacing - value;
				}
				else {
					result = 0;
				}
				return result;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int HorzRange {
			get => diagramSize.Width;
			set => DiagramSize = new Size(value, diagramSize.Height);
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int VertRange {
			get => diagramSize.Height;
			set => DiagramSize = new Size(DiagramSize.Width, value);
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Rectangle DrawRectangle => new Rectangle(0, 0, diagramSize.Width, diagramSize.Height);

		[Category("Appearance")]
		public Color FillColor {
			get => fillColor;
			set {
				if (value != fillColor) {
					fillColor = value;
					Invalidate();
				}
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DiagramItem FocusedItem {
			get => focusedItem;
			set {
				var source = value;
				if (source != focusedItem) {
					focusedItem = source;
				}
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GraphicObject FocusedObject {
			get => focusedItem;
			set {
				var source = value;
				if (source != focusedItem) {
					focusedItem = (DiagramItem)source;
				}
			}
		}

		/// <summary>
		/// 自动缩放
		/// </summary>
		[Category("Behavior"), DefaultValue(true)]
		public bool AutoFit {
			get => GetDiagramStyle(DiagramStyles.AutoFit);
			set => SetDiagramStyle(DiagramStyles.AutoFit, value);
		}

		/// <summary>
		/// 中心显示
		/// </summary>
		[Category("Behavior"), DefaultValue(true)]
		public bool Center {
			get => GetDiagramStyle(DiagramStyles.Center);
			set => SetDiagramStyle(DiagramStyles.Center, value);
		}

		/// <summary>
		/// 可编辑
		/// </summary>
		[Category("Behavior"), DefaultValue(true)]
		public bool Designing {
			get => GetDiagramStyle(DiagramStyles.Designing);
			set => SetDiagramStyle(DiagramStyles.Designing, value);
		}

		/// <summary>
		/// 多选
		/// </summary>
		[Category("Behavior"), DefaultValue(true)]
		public bool MultiSelect {
			get => GetDiagramStyle(DiagramStyles.MultiSelect);
			set => SetDiagramStyle(DiagramStyles.MultiSelect, value);
		}

		/// <summary>
		/// 群组操作
		/// </summary>
		[Category("Behavior"), DefaultValue(true)]
		public bool MultiHandlable {
			get => GetDiagramStyle(DiagramStyles.MultiHandlable);
			set => SetDiagramStyle(DiagramStyles.MultiHandlable, value);
		}

		/// <summary>
		/// 可重叠放置
		/// </summary>
		[Category("Behavior"), DefaultValue(true)]
		public bool Overlapable {
			get => GetDiagramStyle(DiagramStyles.Overlapable);
			set => SetDiagramStyle(DiagramStyles.Overlapable, value);
		}

		/// <summary>
		/// 可超出范围
		/// </summary>
		[Category("Behavior"), DefaultValue(true)]
		public bool OutRangable {
			get => GetDiagramStyle(DiagramStyles.OutRangable);
			set => SetDiagramStyle(DiagramStyles.OutRangable, value);
		}

		/// <summary>
		/// 范围外可见
		/// </summary>
		[Category("Behavior"), DefaultValue(true)]
		public bool OutRangeVisible {
			get => GetDiagramStyle(DiagramStyles.OutRangeVisible);
			set => SetDiagramStyle(DiagramStyles.OutRangeVisible, value);
		}

		/// <summary>
		/// 键盘操作
		/// </summary>
		[Category("Behavior"), DefaultValue(true)]
		public bool KeyNavigate {
			get => GetDiagramStyle(DiagramStyles.KeyNavigate);
			set => SetDiagramStyle(DiagramStyles.KeyNavigate, value);
		}

		/// <summary>
		/// tab键可导出
		/// </summary>
		[Category("Behavior"), DefaultValue(true)]
		public bool TabNavigateOut {
			get => GetDiagramStyle(DiagramStyles.TabNavigateOut);
			set => SetDiagramStyle(DiagramStyles.TabNavigateOut, value);
		}

		/// <summary>
		/// 拖动滚动
		/// </summary>
		[Category("Behavior"), DefaultValue(false)]
		public bool DragScroll {
			get => GetDiagramStyle(DiagramStyles.DragScroll);
			set => SetDiagramStyle(DiagramStyles.DragScroll, value);
		}

		protected GraphicObject MouseHoverControl {
			get => this.mouseHoverControl;
			set {
				if (value != this.mouseHoverControl && Parent != null && Parent.IsHandleCreated) {
					if (this.mouseHoverControl != null) {
						var msg = Message.Create(ContainerHandle, WM_MOUSELEAVE, IntPtr.Zero, IntPtr.Zero);
						this.mouseHoverControl.Perform(ref msg);
					}
					this.mouseHoverControl = value;
					if (this.mouseHoverControl != null) {
						// 发送WM_MOUSEHOVER消息
						var msg = Message.Create(ContainerHandle, WM_MOUSEHOVER, IntPtr.Zero, IntPtr.Zero);
						this.mouseHoverControl.Perform(ref msg);
					}
				}
			}
		}

		protected override void OnPaintForeground(SkinPaintEventArgs e) {
			base.OnPaintForeground(e);
			using (DiagramPaintEventArgs args = new DiagramPaintEventArgs(e.Graphics, e.ClipRectangle, DiagramPaintFlags.None)) {
				PaintWindow(args);
			}
		}

		protected override void WndProc(ref Message m) {
			bool handled = false;
			WndProcHandler(ref m, ref handled);
			if (!handled) {
				base.WndProc(ref m);
			}
		}

		private void CalcScrollRange() {
			if (AutoFit) {
				CalcAutoFit();
			}
			else {
				AutoScrollMinSize = new Size((int)Math.Round(DiagramToPixel(this.diagramSize.Width)), (int)Math.Round(DiagramToPixel(this.diagramSize.Height)));
			}
		}

		/// <summary>
		/// 自动缩放时，忽略序列化zoom.
		/// </summary>
		private bool ShouldSerializeZoom() {
			return !this.AutoFit && this.zoom != 1.0f;
		}

		#endregion

		#region  Item

		private int selectCountCache;

		// 集合类
		public event DiagramItemEventHandler InsertItem;
		public event DiagramItemEventHandler DeleteItem;

		// 相关控件
		public event DiagramItemEventHandler SelectItem;
		public event DiagramItemEventHandler ClickItem;

		public event CanDragDiagramItemHandler CanDragItem;
		public event DragDiagramItemHandler DragItem;

		protected virtual void OnInsertItem(DiagramItemEventArgs args) {
			if (InsertItem != null) {
				InsertItem(this, args);
			}
		}

		protected virtual void OnDeleteItem(DiagramItemEventArgs args) {
			if (DeleteItem != null) {
				DeleteItem(this, args);
			}
		}

		protected bool CanDeleteItem(DiagramItem item) {
			DiagramItemEventArgs args = new DiagramItemEventArgs(item);
			OnDeleteItem(args);
			return args.Allow;
		}

		protected virtual void OnSelectItem(DiagramItemEventArgs args) {
			if (SelectItem != null) {
				SelectItem(this, args);
			}
		}

		protected virtual void OnClickItem(DiagramItemEventArgs args) {
			if (ClickItem != null) {
				ClickItem(this, args);
			}
		}

		protected virtual void OnCanDragItem(DiagramItemDragEventArgs args) {
			if (CanDragItem != null) {
				CanDragItem(this, args);
			}
		}

		protected virtual void OnDragItem(DiagramItemDragEventArgs args) {
			if (DragItem != null) {
				DragItem(this, args);
			}
		}

		private void CanMoveDragHandler(DiagramItemDragEventArgs args) {
			OnCanDragItem(args);
			if (args.AllowDrag) {
				foreach (DiagramItem item in items) {
					item.OnCanDragHandler(args);
					if (!args.AllowDrag) {
						break;
					}
				}
			}
		}

		public void OnDragingHandler(DiagramItemDragEventArgs args) {
			CanMoveDragHandler(args);
			if (args.AllowDrag) {
				OnDragItem(args);
				if (args.AllowDrag) {
					foreach (DiagramItem item in items) {
						item.OnDragingHandler(args);
					}
				}
				Update();
			}
		}

		public void StartDragHandler(DiagramItemDragEventArgs args) {
			foreach (DiagramItem item in items) {
				item.StartDragHandler(args);
			}
		}

		public void DoneDragHandler(DiagramItemDragEventArgs args) {
			if (!Overlapable && CheckOverlap()) {
				RestoreToFirstState();
			}
			foreach (DiagramItem item in items) {
				item.DoneDragHandler(args);
			}
		}


		public void SelectAll(bool select) {
			if (MultiSelect && items.Count > 0) {
				foreach (DiagramItem item in items) {
					item.Selected = select;
				}
				SendSelectChange(items[0]);
			}
		}

		public void DeleteSelected() {
			int n = 0;
			for (int i = items.Count - 1; i >= 0; i--) {
				DiagramItem item = items[i];
				if (item.Selected && CanDeleteItem(item)) {
					items.Remove(item);
					n++;
				}
			}
			if (n > 0) {
				SendSelectChange(null);
			}
		}

		public void ClearSelected() {
			int n = 0;
			for (int i = items.Count - 1; i >= 0; i--) {
				DiagramItem item = items[i];
				if (item.Selected) {
					item.Selected = false;
					n++;
				}
			}
			if (n > 0) {
				SendSelectChange(null);
			}
		}

		public void SelectOne(DiagramItem item) {
			if (item != null) {
				item.Selected = true;
			}
			FocusedItem = item;
			BroadCastOnFocusChange(this, item);

			SendSelectChange(item);
		}

		private void SelectInBox() {
			Rectangle r = Rectangle.FromLTRB(Math.Min(this.dragStartPt.X, this.dragingPt.X), Math.Min(this.dragStartPt.Y, this.dragingPt.Y), Math.Max(this.dragStartPt.X, this.dragingPt.X), Math.Max(this.dragStartPt.Y, this.dragingPt.Y));
			if (r.IsEmpty) {
				return;
			}
			RectangleF rectd = RectToDiagram(r);
			int nSelect = 0;
			foreach (DiagramItem item in items) {
				if (item.Visible && item.Enabled) {
					bool select = item.Bounds.IntersectsWith(rectd);
					item.Selected = select;
					if (select) {
						if (FocusedItem == null) {
							FocusedItem = item;
						}
						nSelect++;
					}
				}
			}
			if (nSelect > 0) {
				SendSelectChange(null);
			}
		}

		[Browsable(false)]
		public int SelCount {
			get {
				int n = 0;
				foreach (DiagramItem item in items) {
					if (item.Selected) {
						n++;
					}
				}
				return n;
			}
		}

		public void SendSelectedToBack() {
			List<DiagramItem> tmList = new List<DiagramItem>();
			foreach (DiagramItem item in items) {
				if (item.Selected) {
					tmList.Add(item);
				}
			}
			// Removed after the loop: a removal inside it made the enumerator skip the next item.
			foreach (DiagramItem item in tmList) {
				items.Remove(item);
			}
			if (tmList.Count > 0) {
				for (int i = tmList.Count - 1; i >= 0; i--) {
					DiagramItem item = tmList[i];
					items.Insert(0, item);
				}
			}
		}

		public void BringSelectedToFront() {
			List<DiagramItem> tmList = new List<DiagramItem>();
			foreach (DiagramItem item in items) {
				if (item.Selected) {
					tmList.Add(item);
				}
			}
			// Removed after the loop: a removal inside it made the enumerator skip the next item.
			foreach (DiagramItem item in tmList) {
				items.Remove(item);
			}
			if (tmList.Count > 0) {
				foreach (DiagramItem item in tmList) {
					items.Add(item);
				}
			}
		}

		public bool CheckOverlap() {
			if (items.Count > 0) {
				bool overlap = false;
				using (Graphics g = CreateGraphics()) {
					Region regionItems = new Region();
					regionItems.MakeEmpty();
					foreach (DiagramItem item in items) {
						if (item.Visible && !item.Overlapable) {
							Region tmpRegion = new Region(item.RotatedBounds);
							tmpRegion.Intersect(regionItems);
							if (!tmpRegion.IsEmpty(g)) {
								overlap = true;
								break;
							}
							else {
								regionItems.Union(item.RotatedBounds);
							}
						}
					}
					regionItems.Dispose();
				}
				return overlap;
			}
			return false;
		}

		public void SendSelectChange(DiagramItem sender) {
			selectCountCache = SelCount;
			OnSelectItem(new DiagramItemEventArgs(sender));
			base.Invalidate();
		}

		private bool CheckControlTabStop(DiagramItem item, bool checkTabStop) {
			return item.Designing || (!checkTabStop || (checkTabStop && item.TabStop));
		}

		public DiagramItem FindNextItem(DiagramItem curItem, bool goForward, bool wrapBack, bool checkTabStop) {
			int startIndex;
			if (goForward) {
				startIndex = int.MaxValue;
				for (int i = 0; i < items.Count; i++) {
					DiagramItem item = items[i];
					if (item == curItem) {
						startIndex = i;
					}
					else if (curItem == null || i > startIndex) {
						if (item.Visible && CheckControlTabStop(item, checkTabStop)) {
							return item;
						}
					}
				}
				if (wrapBack && curItem != null) {
					for (int i = 0; i < items.Count; i++) {
						DiagramItem item = items[i];
						if (item == curItem) {
							break; //'That means it is Reach the start Item and no visible items found'
						}
						else if (i < startIndex) {
							if (item.Visible && CheckControlTabStop(item, checkTabStop)) {
								return item;
							}
						}
					}
				}
			}
			else { // goback ward
				startIndex = 0;
				for (int i = items.Count - 1; i >= 0; i--) {
					DiagramItem item = items[i];
					if (item == curItem) {
						startIndex = i;
					}
					else if (curItem == null || i < startIndex) {
						if (item.Visible && CheckControlTabStop(item, checkTabStop)) {
							return item;
						}
					}
				}
				if (wrapBack && curItem != null) {
					for (int i = items.Count - 1; i >= 0; i--) {
						DiagramItem item = items[i];
						if (item == curItem) {
							break; //'That means it is Reach the start Item and no visible items found'
						}
						else if (i > startIndex) {
							if (item.Visible && CheckControlTabStop(item, checkTabStop)) {
								return item;
							}
						}
					}
				}
			}
			return null;
		}

		public bool SelectNextItem(DiagramItem curItem, bool goForward, bool wrapBack, bool checkTabStop) {
			curItem = FindNextItem(curItem, goForward, wrapBack, checkTabStop);
			bool result = curItem != null;
			if (curItem != null) {
				SelectOne(curItem);
			}
			return result;
		}



		private bool HitTestItem(DiagramItem item, PointF pt) {
			PointF clientPt = item.ParentToClientCoord(pt);
			return item.ClientRectangle.Contains(clientPt.X, clientPt.Y) &&
				item.HitTest(clientPt);
		}

		private bool HitTestItemHandler(DiagramItem item, PointF pt) {
			PointF clientPt = item.ParentToClientCoord(pt);
			var handlerType = item.HitTestHandler(clientPt);
			bool result = handlerType > 0;
			if (handlerType > 0) {
				item.Cursor = item.GetHandlerCursor(handlerType);
			}
			return result;
		}

		public DiagramItem ItemAtPos(Point pt, bool allowDisabled) {
			PointF ptd = PointToDiagram(pt);
			for (int i = items.Count - 1; i >= 0; i--) {
				DiagramItem item = items[i];
				if (item.Visible && (item.Enabled | allowDisabled) && HitTestItem(item, ptd)) {
					return item;
				}
			}

			return null;
		}

		public DiagramItem ItemHandlerAtPos(Point pt) {
			if (CanShowHandler) {
				PointF ptd = PointToDiagram(pt);
				for (int i = items.Count - 1; i >= 0; i--) {
					DiagramItem item = items[i];
					if (item.Visible && item.Enabled && HitTestItemHandler(item, ptd)) {
						return item;
					}
				}
			}
			return null;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool CanShowHandler => selectCountCache <= 1 || MultiHandlable;

		protected void RestoreToFirstState() {
			foreach (DiagramItem item in items) {
				item.RestoreToFirstState();
			}
		}

		protected void RestoreToLastState() {
			foreach (DiagramItem item in items) {
				item.RestoreToLastState();
			}
		}
		#endregion

		#region API

		public float DiagramToPixel(float value) {
			return DiagramUtils.DiagramUnitToPixel(DiagramUnit, value) * zoom;
		}

		public float DiagramFromPixel(float value) {
			return DiagramUtils.DiagramUnitFromPixel(DiagramUnit, value) / zoom;
		}

		public PointF PointToDiagram(PointF pt) {
			PointF ptStart = DiagramOrigin;
			return new PointF(DiagramFromPixel(pt.X - ptStart.X), DiagramFromPixel(pt.Y - ptStart.Y));
		}

		public PointF PointFromDiagram(PointF pt) {
			PointF ptStart = DiagramOrigin;
			return new PointF(DiagramToPixel(pt.X) + ptStart.X, DiagramToPixel(pt.Y) + ptStart.Y);
		}

		public RectangleF RectFromDiagram(RectangleF rect) {
			PointF ptStart = DiagramOrigin;
			return new RectangleF(DiagramToPixel(rect.X) + ptStart.X, DiagramToPixel(rect.Y) + ptStart.Y,
								   DiagramToPixel(rect.Width), DiagramToPixel(rect.Height));
		}

		public Rectangle RectFromDiagram(Rectangle rect) {
			return Rectangle.Round(RectFromDiagram((RectangleF)rect));
		}

		public RectangleF RectToDiagram(RectangleF rect) {
			PointF ptStart = DiagramOrigin;
			return new RectangleF(DiagramFromPixel(rect.X - ptStart.X), DiagramFromPixel(rect.Y - ptStart.Y),
								   DiagramFromPixel(rect.Width), DiagramFromPixel(rect.Height));
		}

		public bool GetDiagramStyle(DiagramStyles index) {
			return (diagramStyle & index) != 0;
		}

		public void SetDiagramStyle(DiagramStyles index, bool value) {
			if (value != GetDiagramStyle(index)) {
				if (value) {
					diagramStyle |= index;
				}
				else {
					diagramStyle &= ~index;
				}
				switch (index) {
					case DiagramStyles.AutoFit:
						if (value) {
							CalcAutoFit();
						}
						else {
							Zoom = 1.0f;
						}
						break;
					case DiagramStyles.MultiSelect:
						if (!value) {
							ClearSelected();
						}
						break;
				}
				Invalidate();
			}
		}

		protected void CalcAutoFit() {
			if (AutoFit) {
				AutoScrollPosition = Point.Empty;
				AutoScrollMinSize = Size.Empty;
				if (this.diagramSize.Width > 0 && this.diagramSize.Height > 0) {
					this.zoom = Math.Min(this.ClientSize.Width / DiagramUtils.DiagramUnitToPixel(DiagramUnit, diagramSize.Width),
						this.ClientSize.Height / DiagramUtils.DiagramUnitToPixel(DiagramUnit, diagramSize.Height));
					Invalidate();
				}
			}
		}

		public void ScrollControlIntoView(GraphicObject activeControl) {
			Rectangle client = ClientRectangle;
			if (ReferenceEquals(activeControl, null) || !ReferenceEquals(activeControl.Parent, this)) {
				return;
			}
			if (!(HScroll || VScroll)) {
				return;
			}
			if (client.Width <= 0 || client.Height <= 0) {
				return;
			}
			PointF scrollDelta = ScrollToControl(activeControl);
			scrollDelta.X = -scrollDelta.X;
			scrollDelta.Y = -scrollDelta.Y;
			ScrollTo(scrollDelta);
		}

		protected PointF ScrollToControl(GraphicObject activeControl) {
			RectangleF displayRect = ClientRectangle;
			Rectangle r = DisplayRectangle;
			float width = r.X;
			float height = r.Y;
			float offsetX = 0;
			float offsetY = 0;

			RectangleF ccontrol = activeControl.Bounds;
			if (ccontrol.X < offsetX) {
				width = r.X + offsetX - ccontrol.X;
			}
			else if (ccontrol.X + ccontrol.Width + offsetX > displayRect.Width) {
				width = displayRect.Width - (ccontrol.X + ccontrol.Width + offsetX - r.X);
				if (ccontrol.X + width - r.X < offsetX) {
					width = r.X + offsetX - ccontrol.X;
				}
			}

			if (ccontrol.Y < offsetY) {
				height = r.Y + offsetY - ccontrol.Y;
			}
			else if (ccontrol.Y + ccontrol.Height + offsetY > displayRect.Height) {
				height = displayRect.Height - (ccontrol.Y + ccontrol.Height + offsetY - r.Y);
				if (ccontrol.Y + height - r.Y < offsetY)
					height = r.Y + offsetY - ccontrol.Y;
			}
			return new PointF(width, height);
		}

		public void ScrollTo(float dx, float dy) {
			ScrollTo(new PointF(dx, dy));
		}

		public void ScrollTo(PointF pt) {
			AutoScrollPosition = Point.Round(pt);
		}

		private void RefreshCursor() {
			if (DragScroll) {
				if (HScroll || VScroll) {
					if (isMouseDown) {
						Cursor.Current = HandDownCursor;
					}
					else {
						Cursor.Current = HandUpCursor;
					}
				}
				else {
					Cursor.Current = Cursor;
				}
			}
		}

		private static Cursor HandUpCursor {
			get {
				if (handupCursor == null) {
					handupCursor = HandupIcon;
				}
				return handupCursor;
			}
		}

		private static Cursor HandDownCursor {
			get {
				if (handdownCursor == null) {
					handdownCursor = HanddownIcon;
				}
				return handdownCursor;
			}
		}

		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged(e);
			if (AutoFit) {
				CalcAutoFit();
			}
			Invalidate();
		}

		protected override void OnMouseEnter(EventArgs e) {
			base.OnMouseEnter(e);
			RefreshCursor();
		}

		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave(e);
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			Capture = true;
			isMouseDown = true;
			RefreshCursor();
			base.OnMouseDown(e);
			dragStartCursorPt = Cursor.Position;
			dragStartScrollPos = AutoScrollPosition;
			dragStartPt = e.Location;
			dragingPt = dragStartPt;
			dragingSelectBox = new Rectangle(dragStartPt.X, dragStartPt.Y, 0, 0);
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			RefreshCursor();
			if (Designing && isMouseDown) {
				if (DragScroll) {
					if (HScroll || VScroll) {
						Point p = Cursor.Position;
						p.X -= dragStartCursorPt.X;
						p.Y -= dragStartCursorPt.Y;
						p.X += dragStartScrollPos.X;
						p.Y += dragStartScrollPos.Y;
						p.X = -p.X;
						p.Y = -p.Y;
						base.AutoScrollPosition = p;
						return;
					}
				}
				//show select box
				if (MultiSelect) {
					Rectangle r;
					if (!dragingSelectBox.IsEmpty) {
						r = dragingSelectBox;
						r.Inflate(1, 1);
						Invalidate(r);
					}
					dragingPt = e.Location;
					dragingSelectBox = Rectangle.FromLTRB(Math.Min(dragStartPt.X, dragingPt.X), Math.Min(dragStartPt.Y, dragingPt.Y), Math.Max(dragStartPt.X, dragingPt.X), Math.Max(dragStartPt.Y, dragingPt.Y));
					r = dragingSelectBox;
					r.Inflate(1, 1);
					Invalidate(r);
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			if (isMouseDown) {
				isMouseDown = false;
				if (DragScroll && (HScroll || VScroll)) {
				}
				else {
					//select box
					if (MultiSelect) {
						SelectInBox();
						Rectangle r = dragingSelectBox;
						r.Inflate(1, 1);
						Invalidate(r);
					}
				}
				dragingSelectBox = Rectangle.Empty;
			}
			Capture = false;
			RefreshCursor();
			base.OnMouseUp(e);
		}

		protected override bool ProcessDialogKey(Keys keyData) {
			if (KeyNavigate) {
				switch (keyData) {
					case Keys.Tab:
					case Keys.Tab | Keys.Shift: // keyData carries Shift, so Keys.Tab alone never saw Shift+Tab
						DiagramItem curItem = FocusedItem;
						if (SelectNextItem(curItem, (keyData & Keys.Shift) == 0, !TabNavigateOut, true)) {
							return false;
						}
						ClearSelected();
						FocusedItem = null;
						break;
					case Keys.Left:
					case Keys.Right:
					case Keys.Up:
					case Keys.Down:
						curItem = FocusedItem;
						if (SelectNextItem(curItem, keyData == Keys.Down || keyData == Keys.Right, true, false)) {
							return false;
						}
						ClearSelected();
						FocusedItem = null;
						break;
				}
			}
			return base.ProcessDialogKey(keyData);
		}

		protected override void OnGotFocus(EventArgs e) {
			base.OnGotFocus(e);
		}

		#endregion


		#region WndProc

		public GraphicObject ControlAtPoint(Point pt) {
			return (GraphicObject)ItemAtPos(pt, false);
		}

		#region WinApi
		public void BroadCastOnFocusChange(object sender, DiagramItem focusItem) {
			foreach (DiagramItem item in items) {
				item.OnFocusChange(sender, focusItem);
			}
		}

		/// <summary>
		/// 是否下级对象激活消息
		/// </summary>
		private bool IsItemActivateMsg(ref Message m, Point pt, DiagramItem item) {
			if (item == null) {
				item = ItemAtPos(pt, false) as DiagramItem;
			}
			if (item != null) {
				pt.X -= (int)Math.Round(item.Left);
				pt.Y -= (int)Math.Round(item.Top);
				//panel send WM_MOUSEACTIVATE by result -> parent
				m.Result = item.Perform(WM_MOUSEACTIVATE, WinApi.Util.MAKELPARAM(pt.X, pt.Y), m.LParam);
				return true;
			}
			return false;
		}

		private void WmMouseActivate(ref Message m, ref bool handled) {
			if (WinApi.Util.LOWORD(m.LParam) == 1) { //hit client
				Point pt = PointToClient(Cursor.Position);
				var controlAtPosition = ItemHandlerAtPos(pt);
				if (controlAtPosition == null) {
					controlAtPosition = ItemAtPos(pt, false);
				}
				if (controlAtPosition != null) {
					IsItemActivateMsg(ref m, pt, controlAtPosition);
				}
				else {
					Focus();
					FocusedItem = null;
					BroadCastOnFocusChange(this, null);
				}
			}
		}

		protected override void OnSetCursor(GControlSetCursorEventArgs e) {
			GraphicObject control = ItemHandlerAtPos(e.Location) as GraphicObject;
			if (control == null) {
				control = ControlAtPoint(e.Location) as GraphicObject;
			}
			if (control != null) {
				Cursor.Current = control.Cursor;
				e.Handle = true;
			}
			else {
				base.OnSetCursor(e);
			}
		}
		#endregion

		private void PaintControls(DiagramPaintEventArgs args, bool allItem) {
			Graphics g = args.Graphics;
			foreach (DiagramItem item in items) {
				if (allItem || item.Visible) {
					if (g.IsVisible(item.MaxDisplayBounds)) {
						var state = args.Graphics.Save();
						try {
							//'Set new origin of g to relocate  the eage of control''
							g.TranslateTransform(item.Left, item.Top);
							//'Rectangle r of Control'
							RectangleF rect = new RectangleF(0, 0, item.Width, item.Height);
							//By Rotating angle'
							if (item.Rotation != 0) {
								PointF originalPt = new PointF(rect.Width / 2.0f, rect.Height / 2.0f);
								System.Drawing.Drawing2D.Matrix mat = g.Transform;
								mat.RotateAt(item.Rotation, originalPt);
								g.Transform = mat;
							}
							//'Paint icontrol'
							using (DiagramPaintEventArgs clipargs = new DiagramPaintEventArgs(args.Graphics, rect, args.PaintFlags)) {
								item.PaintWindow(clipargs);
							}
						}
						finally {
							//'Reset origin to  First'
							g.Restore(state);
						}
					}
				}
			}
		}

		private void PaintHandlers(DiagramPaintEventArgs args, bool allItem) {
			Graphics g = args.Graphics;
			foreach (DiagramItem item in items) {
				if (allItem || item.Visible) {
					if (g.IsVisible(item.MaxDisplayBounds)) {
						var state = args.Graphics.Save();
						try {
							//'Set new origin of g to relocate  the eage of control''
							g.TranslateTransform(item.Left, item.Top);
							//'Rectangle r of Control'
							RectangleF rect = new RectangleF(0, 0, item.Width, item.Height);
							//By Rotating angle'
							if (item.Rotation != 0) {
								PointF originalPt = new PointF(rect.Width / 2.0f, rect.Height / 2.0f);
								System.Drawing.Drawing2D.Matrix mat = g.Transform;
								mat.RotateAt(item.Rotation, originalPt);
								g.Transform = mat;
							}
							//'Paint icontrol'
							using (DiagramPaintEventArgs clipargs = new DiagramPaintEventArgs(args.Graphics, rect, args.PaintFlags)) {
								item.PaintHandlers(clipargs);
							}
						}
						finally {
							//'Reset origin to  First'
							args.Graphics.Restore(state);
						}
					}
				}
			}
		}

		private void PaintSelectBox(SkinPaintEventArgs args) {
			if (isMouseDown && !dragingSelectBox.IsEmpty) {
				Graphics g = args.Graphics;
				Brush brush = new SolidBrush(Color.FromArgb(50, Color.Blue));
				Pen pen = new Pen(Color.FromArgb(255, Color.Blue), 1.0f);
				g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
				g.FillRectangle(brush, dragingSelectBox);
				g.DrawRectangle(pen, dragingSelectBox);
			}
		}

		protected virtual void InitGraphics(Graphics graphics) {
			graphics.PageScale = 1.0f;
			graphics.PageUnit = diagramUnit;
			graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
			graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
		}

		protected virtual void PaintBackground(DiagramPaintEventArgs args) { }

		private void PaintWindow(DiagramPaintEventArgs args) {
			if (zoom == 0) {
				return;
			}
			Graphics g = args.Graphics;
			InitGraphics(g);
			PointF pt = DiagramOrigin;
			g.TranslateTransform(DiagramUtils.DiagramUnitFromPixel(DiagramUnit, pt.X), DiagramUtils.DiagramUnitFromPixel(DiagramUnit, pt.Y));
			g.ScaleTransform(zoom, zoom);
			RectangleF rect = RectToDiagram(args.ClipRectangle);
			DiagramPaintEventArgs tmp = new DiagramPaintEventArgs(args.Graphics, rect, args.PaintFlags);

			//'Paint Controls
			var state = g.Save();
			if (!OutRangeVisible) {
				g.IntersectClip(DrawRectangle);
			}

			PaintBackground(tmp);
			PaintControls(tmp, false);
			g.Restore(state);
			//'Paint Handler
			PaintHandlers(tmp, false);

			//'Reset Graphics
			g.ResetTransform();
			g.ScaleTransform(1, 1);
			g.PageUnit = GraphicsUnit.Display;
			//'Paint select Box
			PaintSelectBox(args);
		}

		private void PaintDiagramBack(SkinPaintEventArgs args) {
			Rectangle rectDraw = RectFromDiagram(DrawRectangle);
			args.DC.SaveHdc();
			try {
				args.DC.ExcludeClip(rectDraw);
				SkinControlPaint.FillRectangle(args.DC, args.ClipRectangle, FillColor);
			}
			finally {
				args.DC.RestoreHdc();
			}
			SkinControlPaint.FillRectangle(args.DC, rectDraw, BackColor);
		}

		/// <summary>
		/// 显示出来的位置也是指定值， 而不需要+origin. 
		/// 换句说，,实例文件对象折算时，需要考虑原缩放和平移+进画矩形的原点
		/// </summary>
		public virtual void PaintTo(Graphics graphics, DiagramPaintFlags flags) {
			using (DiagramPaintEventArgs args = new DiagramPaintEventArgs(graphics, DrawRectangle, flags)) {
				if ((flags & DiagramPaintFlags.NoBackground) == 0) {
					using (Brush brush = new SolidBrush(BackColor)) {
						args.Graphics.FillRectangle(brush, args.ClipRectangle);
					}
					PaintBackground(args);
				}
				bool allItem = (flags & DiagramPaintFlags.NoCheckVisible) != 0;
				PaintControls(args, allItem);
				if ((flags & DiagramPaintFlags.PaintHandlers) != 0) {
					PaintHandlers(args, allItem);
				}
			}
		}

		/// <summary>
		/// 获取图象. 折算指定缩放和平移情况、折算缩放、折算图画矩形的原点位置
		/// </summary>
		public Bitmap GetImage(float zoom, DiagramPaintFlags flags) {
			// Sized with the zoom it draws with (DiagramToPixel would use the display zoom).
			var size = new Size((int)Math.Round(DiagramUtils.DiagramUnitToPixel(DiagramUnit, DiagramSize.Width) * zoom), (int)Math.Round(DiagramUtils.DiagramUnitToPixel(DiagramUnit, DiagramSize.Height) * zoom));
			Bitmap image = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
			Graphics g = Graphics.FromImage(image);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bicubic;
			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			g.ScaleTransform(zoom, zoom);
			PaintTo(g, flags);
			return image;
		}

		public System.IO.Stream GetImageStream(float zoom, DiagramPaintFlags flags) {
			System.IO.Stream stream = new System.IO.MemoryStream();
			GetImage(zoom, flags).Save(stream, ImageFormat.Png);
			stream.Position = 0;
			return stream;
		}

		public void WndProcHandler(ref Message m, ref bool handled) {
			GraphicObject control = null;
			if (m.Msg >= WM_MOUSEFIRST && m.Msg <= WM_MOUSELAST) {
				GraphicObject captured = GraphicObject.CapturedObject;
				bool capture = Capture && captured == null;
				Point mousePt = new Point(WinApi.Util.SignedLOWORD(m.LParam), WinApi.Util.SignedHIWORD(m.LParam));
				if (m.Msg == WM_MOUSEWHEEL) {
					mousePt = PointToClient(mousePt);
				}

				if (captured != null) {
					control = captured;
				}
				else if (!capture) {
					if (ClientRectangle.Contains(mousePt)) {
						control = ItemHandlerAtPos(mousePt);
						if (control == null) {
							control = ControlAtPoint(mousePt);
						}
					}
				}

				if (captured == null && m.Msg == WM_MOUSEMOVE) {
					MouseHoverControl = control;// autoscroll wheel don't fire mousemove
				}

				if (control != null) {
					if (control is DiagramItem) {
						DiagramItem item = (DiagramItem)control;
						PointF itemCoord = item.ParentToClientCoord(PointToDiagram(mousePt));
						item.CursorLocation = itemCoord;
						mousePt = Point.Round(itemCoord);
						if (m.Msg == WM_LBUTTONDOWN) {
							OnClickItem(new DiagramItemEventArgs(item));
						}
					}
					else {
						mousePt.X -= (int)Math.Round(control.Left);
						mousePt.Y -= (int)Math.Round(control.Top);
					}
					var lParam = WinApi.Util.MAKELPARAM(mousePt.X, mousePt.Y);
					m.Result = control.Perform(m.Msg, m.WParam, lParam);
					handled = true;

					if (m.Result == IntPtr.Zero && m.Msg == WM_MOUSEWHEEL) {
						base.WndProc(ref m);
					}
				}
			
			}
			else if (m.Msg >= WM_KEYFIRST && m.Msg <= WM_KEYLAST) {
				if (Parent.Capture && GraphicObject.CapturedObject != null) {
					control = GraphicObject.CapturedObject;
				}
				else if (FocusedObject != null) {
					control = FocusedObject;
				}
				else {
					control = null;
				}
				if (control != null) {
					control.Perform(ref m);
					handled = m.Result != IntPtr.Zero;
				}
			}
			else switch (m.Msg) {
				case WM_MOUSEACTIVATE:
					WmMouseActivate(ref m, ref handled);
					break;
				case WM_MOUSELEAVE:
					MouseHoverControl = null;
					break;
			}
		}

		public void Broadcast(ref Message m) {
			foreach (DiagramItem item in Items) {
				item.Perform(ref m);
				if (m.Result != IntPtr.Zero) {
					break;
				}
			}
		}

		protected virtual void OnZoomChanged(EventArgs e) {
			EventHandler handler = (EventHandler)Events[EventZoomChanged];
			if (handler != null) {
				handler(this, e);
			}
		}

		protected virtual void OnDiagramUnitChanged(EventArgs e) {
			foreach (DiagramItem item in items) {
				if (item.AutoSize) {
					item.AdjustSize();
				}
			}
			EventHandler handler = (EventHandler)Events[EventUnitChanged];
			if (handler != null) {
				handler(this, e);
			}
		}

		public new event KeyEventHandler KeyDown {
			add {
				base.KeyDown += value;
			}
			remove {
				base.KeyDown -= value;
			}
		}

		public new event KeyPressEventHandler KeyPress {
			add {
				base.KeyPress += value;
			}
			remove {
				base.KeyPress -= value;
			}
		}

		public new event KeyEventHandler KeyUp {
			add {
				base.KeyUp += value;
			}
			remove {
				base.KeyUp -= value;
			}
		}

		[Category("Property Changed")]
		public event EventHandler ZoomChanged {
			add => base.Events.AddHandler(EventZoomChanged, value);
			remove => base.Events.RemoveHandler(EventZoomChanged, value);
		}

		[Category("Property Changed")]
		public event EventHandler DiagramUnitChanged {
			add => base.Events.AddHandler(EventUnitChanged, value);
			remove => base.Events.RemoveHandler(EventUnitChanged, value);
		}
		#endregion

		#region HideProperties

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Size AutoScrollMinSize {
			get => base.AutoScrollMinSize;
			set => base.AutoScrollMinSize = value;
		}

		#endregion

		#region Resources

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager {
			get {
				if (resourceMan == null) {
					resourceMan = new ComponentResourceManager(typeof(DiagramContainer));
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static System.Globalization.CultureInfo Culture {
			get => resourceCulture;
			set => resourceCulture = value;
		}

		internal static Cursor HandupIcon {
			get {
				using (System.IO.Stream stream = new System.IO.MemoryStream((byte[])ResourceManager.GetObject("Handup", resourceCulture))) {
					return new Cursor(stream);
				}
			}
		}

		internal static Cursor HanddownIcon {
			get {
				using (System.IO.Stream stream = new System.IO.MemoryStream((byte[])ResourceManager.GetObject("Handdown", resourceCulture))) {
					return new Cursor(stream);
				}
			}
		}

		#endregion
	}
}
