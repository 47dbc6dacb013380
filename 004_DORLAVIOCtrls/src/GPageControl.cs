/*
 * Hosts a set of pages as the control's own children and shows one of them at a time.
 * GPageCollection holds no list of its own and passes every call through to the owner's GControls.
 * The OnGControlAdding and OnGControlAdded overrides hide each new page and make the first one
 * active. Every change of the active page outside initialization goes through CheckSetActivePage,
 * which raises the cancellable PageChanging event, swaps visibility and then raises PageChanged.
 * Between BeginInit and EndInit, an ActivePage assignment is only stored, and EndInit applies it
 * once the pages are in place.
 */
namespace DORLAVIO.Ctrls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    ///  A control that has a collection of <see cref="GPage"/> panes, displaying
    ///  one at a time. The control also provides the UI to edit and rearrange the pages at design-time.
    /// </summary>
    [Designer("DORLAVIO.Ctrls.Design.DefaultGControlDesigner, DORLAVIO.Ctrls.Design")]
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(TabControl))]
    public class GPageControl : GScrollableControl, ISupportInitialize
    {
        /// <summary>
        /// Created in InitNCControls; OnGControlAdded checks it for null, so pages added before it
        /// exists are not tracked for activation.
        /// </summary>
        private GPageCollection pages;
        /// <summary>
        /// Between BeginInit and EndInit this can hold a page that is not yet a child, because the
        /// ActivePage setter stores it without checks.
        /// </summary>
        private GControl activePage;
        /// <summary>
        /// True between BeginInit and EndInit; while set, the ActivePage setter skips validation
        /// and events.
        /// </summary>
        private bool inInit;

        /// <summary>
        /// Keys into the inherited Events list, so the two events cost no field per instance until
        /// a handler is attached.
        /// </summary>
        private static readonly object EventPageChanging = new object();
        private static readonly object EventPageChanged = new object();
        //---------------------------------------------- Constructor
        /// <summary>
        ///  Creates a new PageControl with nothing selected.
        /// </summary>
        public GPageControl()
        {
        }

        /// <summary>
        /// The page collection is created before the base initialization runs.
        /// </summary>
        protected override void InitNCControls()
        {
            //Init Non-Client Controls
            this.pages = new GPageCollection(this);

            base.InitNCControls();
        }

        protected override void Dispose(bool disposing)
        {
            // Drops the reference to the active page; the pages themselves are disposed as
            // children by the base class.
            this.activePage = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer convention: ActivePage is written to generated code only when a page is active.
        /// </summary>
        private bool ShouldSerializeActivePage()
        {
            return this.activePage != null;
        }

        void ISupportInitialize.BeginInit()
        {
            this.inInit = true;
        }

        /// <summary>
        /// Applies the ActivePage value stored during initialization. The field is cleared first
        /// because CheckSetActivePage does nothing when the value equals the current page, so the
        /// stored page would never be shown or announced otherwise.
        /// </summary>
        void ISupportInitialize.EndInit()
        {
            if (this.inInit)
            {
                this.inInit = false;
                GControl control = this.activePage;
                if (control != null)
                {
                    this.activePage = null;
                    this.CheckSetActivePage(control);
                }
            }
        }

        /// <summary>
        ///  Do not monitor updates to the page control until <see cref="EndUpdate"/> is called.
        /// </summary>
        public void BeginUpdate()
        {
            // Suspends layout only; each page is still hidden, shown and activated as it is added.
            this.SuspendLayout();
        }

        /// <summary>
        ///  Resume monitoring changes on the page control.
        /// </summary>
        public void EndUpdate()
        {
            this.ResumeLayout();
        }

        /// <summary>
        /// Every GControl child is docked to fill, so all pages occupy the same client area and
        /// only visibility decides which one is seen.
        /// </summary>
        protected override void OnInitChildControlBounds(GControlEventArgs e)
        {
            base.OnInitChildControlBounds(e);

            GControl control = e.Control as GControl;
            if (control != null)
            {
                control.Dock = DockStyle.Fill;
            }
        }

        protected override void OnGControlAdding(GControlEventArgs e)
        {
            base.OnGControlAdding(e);

            // Hides the page before it joins the children, so it does not appear on top of the
            // active page.
            e.Control.Hide();
        }

        protected override void OnGControlAdded(GControlEventArgs e)
        {
            base.OnGControlAdded(e);

            GControl page = e.Control as GControl;
            if (page != null && this.pages != null)
            {
                // Count reads the owner's GControls and already includes the new page. For
                // example, adding to an empty control gives a count of 1, so that page becomes
                // active and raises the page events.
                if (this.pages.Count == 1 && this.activePage == null)
                {
                    this.ActivePage = page;
                }
                else
                {
                    page.Hide();
                }
                if (!pages.Contains(page))
                {
                    this.pages.Add(page);
                }
            }
        }

        /// <summary>
        /// Runs while the page is still a child, so the indexes below still include it.
        /// </summary>
        protected override void OnGControlRemoving(GControlEventArgs e)
        {
            base.OnGControlRemoving(e);

            if (e.Control == ActivePage)
            {
                // With a single page the field is cleared directly, so no PageChanging or
                // PageChanged event is raised.
                if (this.pages.Count == 1)
                {
                    this.activePage = null;
                }
                else
                {
                    // For pages A, B, C with C active, removing C activates B. Removing active A
                    // passes null, and CheckSetActivePage turns null into the last page, C.
                    ActivePage = e.Control == this.pages[this.pages.Count - 1] ? this.pages[this.pages.Count - 2] : null;
                }
            }
        }

        protected virtual void OnPageChanging(GPageChangingEventArgs e)
        {
            GPageChangingEventHandler handler = (GPageChangingEventHandler)Events[EventPageChanging];
            if (handler != null) handler(this, e);
        }

        protected virtual void OnPageChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventPageChanged];
            if (handler != null) handler(this, e);
        }

        private void CheckSetActivePage(GControl value)
        {
            // Null means "no choice" while pages exist: the last page is taken. For pages A, B,
            // passing null selects B.
            if (value == null && this.pages.Count > 0)
            {
                value = this.pages[pages.Count - 1];
            }
            if (value != this.activePage)
            {
                //Check if the new value is null or already a child of this container
                if (value == null || (value != null && value.Parent == this))
                {
                    GControl oldPage = this.activePage;

                    GPageChangingEventArgs pcea = new GPageChangingEventArgs(oldPage, value);
                    this.OnPageChanging(pcea);
                    // A PageChanging handler can veto by setting AllowChange to false; then
                    // nothing changes and PageChanged is not raised.
                    if (pcea.AllowChange)
                    {
                        // The field is updated before visibility changes, so code reacting to Show
                        // or Hide already sees the new ActivePage.
                        this.activePage = value;
                        if (value != null)
                        {
                            value.BringToFront();
                            value.Show();
                        }
                        if (oldPage != null)
                        {
                            oldPage.Hide();
                        }
                        this.OnPageChanged(EventArgs.Empty);
                    }
                }
            }
        }

        //------------------------------------- Properties

        protected override Size DefaultSize
        {
            get
            {
                return new Size(150, 150);
            }
        }

        /// <summary>
        /// Hidden from serialization because the children are written through Pages instead, which
        /// avoids emitting them twice.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new GControlCollection GControls
        {
            get
            {
                return base.GControls;
            }
        }

        /// <summary>
        /// Content serialization makes the designer write the collection's items rather than assign
        /// the collection itself.
        /// </summary>
        [Category("Behavior")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GPageCollection Pages
        {
            get
            {
                return this.pages;
            }
        }

        [Category("Behavior")]
        [RefreshProperties(RefreshProperties.All)]
        public GControl ActivePage
        {
            get
            {
                return this.activePage;
            }
            set
            {
                // During initialization the value is kept unchecked and applied by EndInit.
                if (this.inInit)
                {
                    this.activePage = value;
                }
                else
                {
                    this.CheckSetActivePage(value);
                }
            }
        }

        [Browsable(false)]
        [Category("Behavior")]
        [DefaultValue(-1)]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int PageIndex
        {
            // Derived from the active page's position among the children rather than stored, so it
            // follows inserts and removals.
            get
            {
                return this.pages.IndexOf(ActivePage);
            }
            set
            {
                // Out-of-range and unchanged indexes are ignored without an exception. With 3
                // pages, setting 3 or -1 does nothing.
                if (value != this.PageIndex && value >= 0 && value < this.pages.Count)
                {
                    this.ActivePage = pages[value];
                }
            }
        }

        /// <summary>
        /// Hidden from the property grid and from serialization; the control has no use for a
        /// caption of its own.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        [Category("Layout")]
        public event GPageChangingEventHandler PageChanging
        {
            add
            {
                Events.AddHandler(EventPageChanging, value);
            }
            remove
            {
                Events.RemoveHandler(EventPageChanging, value);
            }
        }

        [Category("Layout")]
        public event EventHandler PageChanged
        {
            add
            {
                Events.AddHandler(EventPageChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventPageChanged, value);
            }
        }


        /// <summary>
        /// Live view over the owner's GControls: Count, indexing, enumeration and edits all act on
        /// the children directly, so the order of pages is the order of the children.
        /// </summary>
        public class GPageCollection : IList, ICollection, IEnumerable
        {
            private GPageControl owner;

            //--------------------------------------------- Constructor
            public GPageCollection(GPageControl owner)
            {
                this.owner = owner;
            }

            public int Add(GControl value)
            {
                // No hiding is needed here because OnGControlAdding hides the page during the add.
                return this.owner.GControls.Add(value);
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            public void AddRange(ICollection<GControl> items)
            {
                // Layout is suspended once for the whole batch, and the finally block resumes it
                // even if an add throws.
                owner.BeginUpdate();
                try
                {
                    foreach (GControl control in items)
                    {
                        this.Add(control);
                    }
                }
                finally
                {
                    owner.EndUpdate();
                }
            }

            public virtual void Clear()
            {
                // Removing the children triggers OnGControlRemoving for the active one, which may
                // reassign ActivePage while layout is suspended.
                this.owner.BeginUpdate();
                try
                {
                    this.owner.GControls.Clear();
                }
                finally
                {
                    this.owner.EndUpdate();
                }
            }

            public bool Contains(GControl value)
            {
                return this.owner.GControls.Contains(value);
            }

            public int IndexOf(GControl value)
            {
                return this.owner.GControls.IndexOf(value);
            }

            public void Insert(int index, GControl value)
            {
                //Make sure that the added page is hidden.
                value.Hide();
                // The page is hidden first so it does not appear until it is activated.
                this.owner.GControls.Insert(index, value);
            }

            public void Remove(GControl value)
            {
                this.owner.GControls.Remove(value);
            }

            public void RemoveAt(int index)
            {
                this.owner.GControls.RemoveAt(index);
            }

            //----------------------------------------------------- Properties

            public GControl this[int index]
            {
                get
                {
                    return this.owner.GControls[index];
                }
            }

            public bool IsFixedSize
            {
                get
                {
                    return false;
                }
            }

            public bool IsReadOnly
            {
                get
                {
                    return this.owner.GControls.IsReadOnly;
                }
            }

            #region IList Members

            /// <summary>
            /// The non-generic members cast their argument to GControl, so an object of another
            /// type throws InvalidCastException.
            /// </summary>
            int IList.Add(object item)
            {
                return this.Add((GControl)item);
            }

            void IList.Remove(object item)
            {
                this.Remove((GControl)item);
            }

            bool IList.Contains(object value)
            {
                return Contains((GControl)value);
            }

            int IList.IndexOf(object value)
            {
                return IndexOf((GControl)value);
            }

            void IList.Insert(int index, object value)
            {
                Insert(index, (GControl)value);
            }

            object IList.this[int index]
            {
                get
                {
                    return this[index];
                }
                // Pages cannot be replaced by index; callers insert and remove instead.
                set
                {
                    throw new NotSupportedException();
                }
            }
            #endregion

            #region ICollection
            /// <summary>
            /// Copies the children in child order, which is page order.
            /// </summary>
            public void CopyTo(Array array, int index)
            {
                this.owner.GControls.CopyTo(array, index);
            }

            [Browsable(false)]
            public GPageControl Owner
            {
                get
                {
                    return this.owner;
                }
            }

            public int Count
            {
                get
                {
                    return this.owner.GControls.Count;
                }
            }

            public bool IsSynchronized
            {
                get
                {
                    return this.owner.GControls.IsSynchronized;
                }
            }

            public object SyncRoot
            {
                get
                {
                    return this.owner.GControls.SyncRoot;
                }
            }
            #endregion
            #region IEnumerable
            public IEnumerator GetEnumerator()
            {
                return this.owner.GControls.GetEnumerator();
            }
            #endregion
        }
    }

    /// <summary>
    /// Carries the outgoing and incoming page for PageChanging; either can be null when no page is
    /// active or the selection is cleared.
    /// </summary>
    public class GPageChangingEventArgs : EventArgs
    {
        // Fields
        private GControl oldPage;
        private GControl newPage;
        /// <summary>
        /// Starts true, so a change proceeds unless a handler sets it to false.
        /// </summary>
        private bool allowChange = true;

        public GPageChangingEventArgs(GControl oldPage, GControl newPage)
        {
            this.oldPage = oldPage;
            this.newPage = newPage;
        }

        // Properties
        public GControl NewPage
        {
            get
            {
                return this.newPage;
            }
        }

        public GControl OldPage
        {
            get
            {
                return this.oldPage;
            }
        }

        public bool AllowChange
        {
            get
            {
                return this.allowChange;
            }
            set
            {
                this.allowChange = value;
            }
        }
    }
}
