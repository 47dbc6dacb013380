using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using DORLAVIO.Engine;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Load skin item for GControl class;
    /// </summary>
    public struct GControlSkinHelper : IDisposable
    {
        /// <summary>
        /// Create a instance of GControlSkinHelper class using specify GControl class instance.
        /// </summary>
        /// <param name="control">GControl class instance which will use specify skin item.</param>
        public GControlSkinHelper(GControl control)
            : this(control, "")
        {
        }

        /// <summary>
        /// Create a instance of GControlSkinHelper class using specify GControl class instance.
        /// </summary>
        /// <param name="control">GControl class instance which will use specify skin item.</param>
        /// <param name="defaultSkinName">Default skin item name.</param>
        public GControlSkinHelper(GControl control, string defaultSkinName)
        {
            _control = control;
            _skinPart = null;
            _skinName = defaultSkinName;
            _loaded = false;
            _skinChanged = null;

            _region = null;
            _lastRegionSize = Size.Empty;
            animation = null;
            _frameChanged = null;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose all resources.
        /// </summary>
        /// <param name="disposing">Is dispose manual.</param>
        public void Dispose(bool disposing)
        {
            if (animation != null)
            {
                animation.FrameChanged -= new EventHandler(animation_FrameChanged);
                animation.Stop();
                SkinAnimator.Remove(animation);
                animation = null;
            }
            if (_region != null)
            {
                _region.Dispose();
                _region = null;
            }
            _control = null;
            _skinPart = null;
            _loaded = false;
        }

        /// <summary>
        /// Load specify skin and cache skin object.
        /// </summary>
        /// <param name="SkinName">Skin name.</param>
        /// <returns>True if successed.</returns>
        public bool LoadSkin(string SkinName)
        {
            _skinName = SkinName;
            ClearCache();
            return LoadSkin();
        }

        /// <summary>
        /// Load skin and cache skin object.
        /// </summary>
        /// <returns>True if successed.</returns>
        public bool LoadSkin()
        {
            // A skin part whose owning skin has been discarded is stale, so the cache is dropped
            // and the part is loaded again below.
            if (_skinPart != null && _skinPart.Owner.Owner.IsDiscard)
            {
                ClearCache();
            }
            if (!_loaded)
            {
                // Only a sited control can be in design mode; an unsited or missing control always
                // takes the runtime loading path.
                ISite site = _control == null ? null : _control.Site;
                bool designMode = site == null ? false : site.DesignMode;
                if (designMode)
                {
                    // In the designer the part is fetched with GetSkinPart instead of
                    // LoadSkinPart.
                    _skinPart = global::DORLAVIO.Engine.SkinEngine.GetSkinPart(_skinName);
                    // The load counts as done even when the part comes back null, so a missing
                    // skin is not looked up again on every call until ClearCache resets the flag.
                    _loaded = true;
                }
                else
                {
                    _skinPart = global::DORLAVIO.Engine.SkinEngine.LoadSkinPart(_skinName);
                    _loaded = true;
                }
                // SkinChanged is raised only when a part was actually found; a failed load stays
                // silent.
                if (_skinPart != null && _skinChanged != null)
                {
                    _skinChanged(_control, EventArgs.Empty);
                }
            }
            // True only for a loaded, non-null, non-empty part; an empty part still sits in the
            // cache and is reachable through SkinPart.
            return _loaded && _skinPart != null && !_skinPart.IsEmpty;
        }

        /// <summary>
        /// Load specify skin state.
        /// </summary>
        /// <param name="Enabled">Enable state.</param>
        /// <param name="Hot">Hot state.</param>
        /// <param name="Pressed">Pressed state.</param>
        /// <returns>Skin state which matched with parameters.</returns>
        public SkinItemState LoadSkinState(bool Enabled, bool Hot, bool Pressed)
        {
            return LoadSkinState(Enabled, Hot, Pressed, false);
        }

        /// <summary>
        /// Load specify skin state.
        /// </summary>
        /// <param name="Enabled">Enable state.</param>
        /// <param name="Hot">Hot state.</param>
        /// <param name="Pressed">Pressed state.</param>
        /// <param name="Focused">Is Focused.</param>
        /// <returns>Skin state which matched with parameters</returns>
        public SkinItemState LoadSkinState(bool Enabled, bool Hot, bool Pressed, bool Focused)
        {
            LoadSkin();
            SkinItemState state = null;
            if (_skinPart != null)
            {
                state = _skinPart.GetSkinState(Enabled, Hot, Pressed, Focused);
            }
            return state;
        }

        /// <summary>
        /// Check if skin part has focus state.
        /// </summary>
        /// <returns>True is has.</returns>
        public bool HasFocusState()
        {
            LoadSkin();
            bool hasFocusState = false;
            if (_skinPart != null)
            {
                hasFocusState = _skinPart.HasFocusState();
            }
            return hasFocusState;
        }

        /// <summary>
        /// Check if skin part has focus state.
        /// </summary>
        /// <param name="partId">Part id.</param>
        /// <returns>True is has.</returns>
        public bool HasFocusState(int partId)
        {
            LoadSkin();
            bool hasFocusState = false;
            if (_skinPart != null)
            {
                SkinItemPart part = _skinPart.Owner.Find(partId);
                if (part != null)
                {
                    hasFocusState = part.HasFocusState();
                }
            }
            return hasFocusState;
        }

        /// <summary>
        /// Load specify skin state.
        /// </summary>
        /// <param name="StateIdx">State index.</param>
        /// <returns>Skin state or null.</returns>
        public SkinItemState LoadSkinState(int StateIdx)
        {
            LoadSkin();
            SkinItemState state = null;
            if (_skinPart != null)
            {
                state = _skinPart.GetSkinState(StateIdx);
            }
            return state;
        }

        /// <summary>
        /// Load specify skin state.
        /// </summary>
        /// <param name="StateIdx">State index.</param>
        /// <param name="PartId">Part id of the state index.</param>
        /// <param name="firstIfNotExists">use first state if specify index not exists.</param>
        /// <returns>Skin state or null.</returns>
        public SkinItemState LoadSkinState(int PartId, int StateIdx, bool firstIfNotExists)
        {
            LoadSkin();
            SkinItemState state = null;
            if (_skinPart != null)
            {
                SkinItemPart part = _skinPart.Owner.Find(PartId);
                if (part != null)
                {
                    state = part.GetSkinState(StateIdx, firstIfNotExists);
                }
            }
            return state;
        }

        /// <summary>
        /// Load specify skin state.
        /// </summary>
        /// <param name="StateIdx">State index.</param>
        /// <param name="PartId">Part id of the state index.</param>
        /// <returns>Skin state or null.</returns>
        public SkinItemState LoadSkinState(int PartId, int StateIdx)
        {
            return LoadSkinState(PartId, StateIdx, false);
        }

        /// <summary>
        /// Load specify skin state.
        /// </summary>
        /// <param name="PartId">Part id of the state index.</param>
        /// <param name="Enabled">Enable state.</param>
        /// <param name="Hot">Hot state.</param>
        /// <param name="Pressed">Pressed state.</param>
        /// <returns>Skin state which matched with parameters.</returns>
        public SkinItemState LoadSkinState(int PartId, bool Enabled, bool Hot, bool Pressed)
        {
            return LoadSkinState(PartId, Enabled, Hot, Pressed, false);
        }

        /// <summary>
        /// Load specify skin state.
        /// </summary>
        /// <param name="PartId">Part id of the state index.</param>
        /// <param name="Enabled">Enable state.</param>
        /// <param name="Hot">Hot state.</param>
        /// <param name="Pressed">Pressed state.</param>
        /// <param name="Focused">Is Focused.</param>
        /// <returns>Skin state which matched with parameters</returns>
        public SkinItemState LoadSkinState(int PartId, bool Enabled, bool Hot, bool Pressed, bool Focused)
        {
            LoadSkin();
            SkinItemState state = null;
            if (_skinPart != null)
            {
                SkinItemPart part = _skinPart.Owner.Find(PartId);
                if (part != null)
                {
                    state = part.GetSkinState(Enabled, Hot, Pressed, Focused);
                }
            }
            return state;
        }

        public SkinItemState LoadSkinState(string partName, int stateIndex)
        {
            LoadSkin();
            if (_skinPart != null)
            {
                return _skinPart.Owner.GetSkinState(partName, stateIndex);
            }
            return null;
        }

        public SkinItemSlice LoadSkinSlice(string Id)
        {
            LoadSkin();
            if (_skinPart != null)
            {
                return _skinPart.Owner.GetSlice(Id);
            }
            return null;
        }

        public SkinItemSlice LoadSkinSlice(int Idx)
        {
            LoadSkin();
            if (_skinPart != null)
            {
                return _skinPart.Owner.GetSlice(Idx);
            }
            return null;
        }

        public SkinItemPart LoadSkinPart(int PartId)
        {
            LoadSkin();
            SkinItemPart part = null;
            if (_skinPart != null)
            {
                part = _skinPart.Owner.Find(PartId);
            }
            return part;
        }

        public Padding GetRenderExtension(int partId)
        {
            SkinItemPart part = LoadSkinPart(partId);
            if (part != null)
            {
                return part.Extension.ToPadding();
            }
            return Padding.Empty;
        }

        /// <summary>
        /// Clear skins and regions' cache.
        /// </summary>
        public void ClearCache()
        {
            // Captured before the part is cleared so the region cache can be reset and SkinChanged
            // raised only when something had been loaded.
            bool hasLoaded = _skinPart != null;
            // Zeroing the cached size makes the next GetRegion call rebuild the region, unless the
            // control itself is zero by zero, which matches and returns null.
            _lastRegionSize.Width = 0;
            _lastRegionSize.Height = 0;
            // The animation was built from the old part's state, so it is stopped, taken out of
            // SkinAnimator and dropped; the FrameChanged handler is left attached to the released
            // item.
            if (animation != null)
            {
                animation.Stop();
                SkinAnimator.Remove(animation);
                animation = null;
            }
            if (_region != null)
            {
                _region.Dispose();
                _region = null;
            }
            if (hasLoaded)
            {
                _skinPart.Region.ClearCache();
            }
            _skinPart = null;
            _loaded = false;
            // Raised after the fields are reset, so handlers that reload through this helper see
            // the new skin name.
            if (hasLoaded && _skinChanged != null)
            {
                _skinChanged(_control, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Get rect region by skin part object which used in Control's OnResize method.
        /// </summary>
        /// <param name="controlSize">Size of the control.</param>
        public System.Drawing.Region GetRegion(Size controlSize)
        {
            // Cached by size: repeated resize calls with the same size return the same Region
            // instance without rebuilding it.
            if (controlSize.Width == _lastRegionSize.Width && controlSize.Height == _lastRegionSize.Height)
            {
                return _region;
            }
            // The old region is disposed before a new one is built; callers must not keep a Region
            // from an earlier size.
            if (_region != null)
            {
                _region.Dispose();
                _region = null;
            }
            LoadSkin();
            // When no part loads, _lastRegionSize is left as it was, so every call with this size
            // retries the load and returns null.
            if (_skinPart != null)
            {
                // The helper owns this Region and disposes it on resize, ClearCache and Dispose.
                _region = _skinPart.Region.GetRegion(controlSize.Width, controlSize.Height);
                _lastRegionSize = controlSize;
            }
            return _region;
        }

        /// <summary>
        /// Get rect region by skin part object which used in Control's OnResize method.
        /// </summary>
        /// <param name="Width">Width of the control.</param>
        /// <param name="Height">Height of the control.</param>
        public System.Drawing.Region GetRegion(int Width, int Height)
        {
            return GetRegion(new Size(Width, Height));
        }

        public bool HitInRegion(Size controlSize, Point mousePos)
        {
            Region region = this.GetRegion(controlSize);
            // A null region means no shape was loaded, so every point counts as a hit.
            return region == null || region.IsVisible(mousePos);
        }

        private Region _region;
        private Size _lastRegionSize;

        private SkinAnimationItem animation;

        private GControl _control;
        private string _skinName;
        private SkinItemPart _skinPart;
        private bool _loaded;
        private EventHandler _skinChanged;
        private EventHandler _frameChanged;

        /// <summary>
        /// Because the helper is a struct, setters and loads must run on the stored field and not
        /// on a copy, or the cache and events change only on the copy.
        /// </summary>
        public string SkinName
        {
            get { return _skinName; }
            set
            {
                // Setting the same name again neither clears the cache nor repaints.
                if (value != _skinName)
                {
                    _skinName = value;
                    // ClearCache runs after the new name is stored, so SkinChanged handlers that
                    // reload pick up the new skin.
                    ClearCache();
                    if (_control != null)
                    {
                        _control.Invalidate();
                    }
                }
            }
        }

        public int GetStateCount(int partId)
        {
            DORLAVIO.Engine.SkinItemPart part = LoadSkinPart(partId);
            if (part != null)
            {
                return part.States.Count;
            }
            return 0;
        }

        /// <summary>
        /// Skin part which the control binded with.
        /// </summary>
        public global::DORLAVIO.Engine.SkinItemPart SkinPart
        {
            get
            {
                LoadSkin();
                return _skinPart;
            }
        }

        /// <summary>
        /// Skin item which the control binded with.
        /// </summary>
        public SkinItem SkinItem
        {
            get
            {
                // IsSkinValid runs LoadSkin, so reading this property can load the skin and raise
                // SkinChanged.
                if (IsSkinValid)
                {
                    return _skinPart.Owner;
                }
                return null;
            }
        }

        public SkinAnimationItem Animation
        {
            get { return animation; }
        }

        public int AnimationFrame
        {
            // Frame reads as 0 and writes are ignored until an animation has been created by
            // InitAnimate or InitAnimation.
            get { return animation != null ? animation.Frame : 0; }
            set { if (animation != null) animation.Frame = value; }
        }

        /// <summary>
        /// Skin part's back color of the control binded with.
        /// </summary>
        public global::System.Drawing.Color BackColor
        {
            get
            {
                Color color;
                if (IsSkinValid)
                {
                    color = _skinPart.BackColor;
                }
                else
                {
                    color = Color.Empty;
                }
                return color;
            }
        }

        /// <summary>
        /// Skin part's fore color of the control binded with.
        /// </summary>
        public global::System.Drawing.Color ForeColor
        {
            get
            {
                Color color = Color.Empty;
                if (IsSkinValid)
                {
                    // The text colour of state 0 wins; the part font colour is used only when that
                    // state is missing or has an empty colour.
                    DORLAVIO.Engine.SkinItemState state = _skinPart.GetSkinState(0);
                    if (state != null)
                    {
                        color = state.Font.Color;
                    }
                    if (color.IsEmpty)
                    {
                        color = SkinPart.Font.Color;
                    }
                }
                return color;
            }
        }

        /// <summary>
        /// Is the skin loaded.
        /// </summary>
        public bool Loaded
        {
            get { return _loaded; }
        }

        /// <summary>
        /// Is the skin valid.
        /// </summary>
        public bool IsSkinValid
        {
            get { return LoadSkin(); }
        }

        /// <summary>
        /// Is the skin part valid and transparent.
        /// </summary>
        public bool IsSkinTransparent
        {
            get
            {
                SkinItemPart part = this.SkinPart;
                // A missing part counts as transparent so the control does not paint an opaque
                // background with no skin.
                return part == null || part.IsTransparent;
            }
        }

        /// <summary>
        /// Event triggered when skin is loaded.
        /// </summary>
        public event EventHandler SkinChanged
        {
            // Lock-free add: the combined delegate is stored only if the field still holds the
            // value read, otherwise the loop retries with the newer list.
            add
            {
                EventHandler handler = _skinChanged;
                EventHandler nullregistered = null;
                do
                {
                    nullregistered = handler;
                    EventHandler combined = (EventHandler)Delegate.Combine(nullregistered, value);
                    handler = Interlocked.CompareExchange(ref _skinChanged, combined, nullregistered);
                }
                while (handler != nullregistered);
            }
            // Same compare-and-swap loop as add, so a concurrent add or remove is not lost.
            remove
            {
                EventHandler handler = _skinChanged;
                EventHandler nullregistered = null;
                do
                {
                    nullregistered = handler;
                    EventHandler combined = (EventHandler)Delegate.Remove(nullregistered, value);
                    handler = Interlocked.CompareExchange(ref _skinChanged, combined, nullregistered);
                }
                while (handler != nullregistered);
            }
        }

        public event EventHandler FrameChanged
        {
            add
            {
                EventHandler handler = _frameChanged;
                EventHandler nullregistered = null;
                do
                {
                    nullregistered = handler;
                    EventHandler combined = (EventHandler)Delegate.Combine(nullregistered, value);
                    handler = Interlocked.CompareExchange(ref _frameChanged, combined, nullregistered);
                }
                while (handler != nullregistered);
            }
            remove
            {
                EventHandler handler = _frameChanged;
                EventHandler nullregistered = null;
                do
                {
                    nullregistered = handler;
                    EventHandler combined = (EventHandler)Delegate.Remove(nullregistered, value);
                    handler = Interlocked.CompareExchange(ref _frameChanged, combined, nullregistered);
                }
                while (handler != nullregistered);
            }
        }

        /// <summary>
        /// Subscribers replace the default behaviour: only with no FrameChanged handler is the
        /// control repainted, marshalled to its UI thread through SafeInvoke since frames may come
        /// from the animator's thread.
        /// </summary>
        private void OnFrameChanged(EventArgs e)
        {
            EventHandler eh = _frameChanged;
            if (eh != null)
            {
                // The sender is a boxed copy of this struct, not the stored helper.
                eh(this, e);
            }
            else if (_control!= null)
            {
                _control.SafeInvoke(new MethodInvoker(_control.Invalidate)); 
            }
        }

        private void animation_FrameChanged(object sender, EventArgs e)
        {
            OnFrameChanged(e);
        }

        public void InitAnimate(SkinItemState state, bool animated)
        {
            InitAnimate(state, animated, true);
        }

        /// <summary>
        /// Does nothing when an animation already exists; the new state and rewind value are then
        /// ignored.
        /// </summary>
        public void InitAnimation(SkinItemState state, bool rewind)
        {
            if (animation == null)
            {
                // state must not be null here, or reading its Animation throws.
                animation = new SkinAnimationItem(state.Animation);
                animation.Rewind = rewind;
                animation.FrameChanged += new EventHandler(animation_FrameChanged);
            }
        }

        public void InitAnimate(SkinItemState state, bool animated, bool rewind)
        {
            if (animated)
            {
                // Single-frame or missing states never start an animation; an animation already
                // running keeps running in that case.
                if (state != null && state.Animation.FrameCount > 1)
                {
                    bool alreadyAnimated = false;
                    if (animation == null)
                    {
                        InitAnimation(state, rewind);
                    }
                    else
                    {
                        // A running animation is retargeted to the new state's frames without
                        // being added to SkinAnimator a second time.
                        alreadyAnimated = animation.Animated;
                        animation.Rewind = rewind;
                        animation.FromSkin(state.Animation);
                    }
                    // Added to SkinAnimator only when it was not already animating, so each item
                    // is registered at most once.
                    if (!alreadyAnimated)
                    {
                        animation.Animated = animated;
                        SkinAnimator.Add(animation);
                    }
                }
            }
            else
            {
                // Turning animation off keeps the item so it can be restarted later; only a
                // running one is stopped and unregistered.
                if (animation != null)
                {
                    animation.Rewind = rewind;
                    if (animation.Animated)
                    {
                        animation.Stop();
                        SkinAnimator.Remove(animation);
                    }
                }
            }
        }

        public void StopAnimate()
        {
            if (animation != null)
            {
                animation.Stop();
                SkinAnimator.Remove(animation);
            }
        }
    }

    /// <summary>
    /// Load skin item for GControl class;
    /// </summary>
    public struct GSmartSkinHelper : IDisposable
    {
        /// <summary>
        /// Create a instance of GSmartSkinHelper class using specify GControl class instance.
        /// </summary>
        /// <param name="control">GControl class instance which will use specify skin item.</param>
        public GSmartSkinHelper(GControl control)
            : this(control, null)
        {
        }

        /// <summary>
        /// Create a instance of GSmartSkinHelper class using specify GControl class instance.
        /// </summary>
        /// <param name="control">GControl class instance which will use specify skin item.</param>
        /// <param name="defaultSkinName">Default skin item name.</param>
        public GSmartSkinHelper(GControl control, string defaultSkinName)
        {
            _skinName = defaultSkinName;
            _skinPart = null;
            _loaded = false;
            _skinChanged = null;
        }

        public void Dispose()
        {
            Dispose(true);
            // SuppressFinalize on a struct acts on a boxed copy.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose all resources.
        /// </summary>
        /// <param name="disposing">Is dispose manual.</param>
        public void Dispose(bool disposing)
        {
            _skinPart = null;
            _loaded = false;
        }

        private void OnSkinChanged(EventArgs e)
        {
            if (_skinChanged != null)
            {
                _skinChanged(this, e);
            }
        }

        /// <summary>
        /// Load specify skin and cache skin object.
        /// </summary>
        /// <param name="SkinName">Skin name.</param>
        /// <returns>True if successed.</returns>
        public bool LoadSkin(string SkinName)
        {
            _skinName = SkinName;
            ClearCache();
            return LoadSkin();
        }

        /// <summary>
        /// Load skin and cache skin object.
        /// </summary>
        /// <returns>True if successed.</returns>
        public bool LoadSkin()
        {
            if (_skinPart != null && _skinPart.Owner.Owner.IsDiscard)
            {
                ClearCache();
            }
            if (!_loaded)
            {
                // With no skin path set, the part is fetched with GetSkinPart; otherwise it is
                // loaded with LoadSkinPart.
                if (String.IsNullOrEmpty(SkinEngine.SkinPath))
                {
                    _skinPart = SkinEngine.GetSkinPart(_skinName);
                    _loaded = true;
                }
                else
                {
                    _skinPart = SkinEngine.LoadSkinPart(_skinName);
                    _loaded = true;
                }
                // Unlike GControlSkinHelper, SkinChanged is raised after every load, even when no
                // part was found.
                OnSkinChanged(EventArgs.Empty);
            }
            return _loaded && _skinPart != null && !_skinPart.IsEmpty;
        }

        /// <summary>
        /// Load specify skin state.
        /// </summary>
        /// <param name="Enabled">Enable state.</param>
        /// <param name="Hot">Hot state.</param>
        /// <param name="Pressed">Pressed state.</param>
        /// <returns>Skin state which matched with parameters.</returns>
        public SkinItemState LoadSkinState(bool Enabled, bool Hot, bool Pressed)
        {
            return LoadSkinState(Enabled, Hot, Pressed, false);
        }

        /// <summary>
        /// Load specify skin state.
        /// </summary>
        /// <param name="Enabled">Enable state.</param>
        /// <param name="Hot">Hot state.</param>
        /// <param name="Pressed">Pressed state.</param>
        /// <param name="Focused">Is Focused.</param>
        /// <returns>Skin state which matched with parameters</returns>
        public SkinItemState LoadSkinState(bool Enabled, bool Hot, bool Pressed, bool Focused)
        {
            LoadSkin();
            SkinItemState state = null;
            if (_skinPart != null)
            {
                state = _skinPart.GetSkinState(Enabled, Hot, Pressed, Focused);
            }
            return state;
        }

        /// <summary>
        /// Load specify skin state.
        /// </summary>
        /// <param name="StateIdx">State index.</param>
        /// <returns>Skin state or null.</returns>
        public SkinItemState LoadSkinState(int StateIdx)
        {
            LoadSkin();
            SkinItemState state = null;
            if (_skinPart != null)
            {
                state = _skinPart.GetSkinState(StateIdx);
            }
            return state;
        }

        /// <summary>
        /// Load specify skin state.
        /// </summary>
        /// <param name="StateIdx">State index.</param>
        /// <param name="PartId">Part id of the state index.</param>
        /// <returns>Skin state or null.</returns>
        public SkinItemState LoadSkinState(int PartId, int StateIdx)
        {
            LoadSkin();
            SkinItemState state = null;
            if (_skinPart != null)
            {
                SkinItemPart part = _skinPart.Owner.Find(PartId);
                if (part != null)
                {
                    state = part.GetSkinState(StateIdx);
                }
            }
            return state;
        }

        /// <summary>
        /// Load specify skin state.
        /// </summary>
        /// <param name="PartId">Part id of the state index.</param>
        /// <param name="Enabled">Enable state.</param>
        /// <param name="Hot">Hot state.</param>
        /// <param name="Pressed">Pressed state.</param>
        /// <returns>Skin state which matched with parameters.</returns>
        public SkinItemState LoadSkinState(int PartId, bool Enabled, bool Hot, bool Pressed)
        {
            return LoadSkinState(PartId, Enabled, Hot, Pressed, false);
        }

        /// <summary>
        /// Load specify skin state.
        /// </summary>
        /// <param name="PartId">Part id of the state index.</param>
        /// <param name="Enabled">Enable state.</param>
        /// <param name="Hot">Hot state.</param>
        /// <param name="Pressed">Pressed state.</param>
        /// <param name="Focused">Is Focused.</param>
        /// <returns>Skin state which matched with parameters</returns>
        public SkinItemState LoadSkinState(int PartId, bool Enabled, bool Hot, bool Pressed, bool Focused)
        {
            LoadSkin();
            SkinItemState state = null;
            if (_skinPart != null)
            {
                SkinItemPart part = _skinPart.Owner.Find(PartId);
                if (part != null)
                {
                    state = part.GetSkinState(Enabled, Hot, Pressed, Focused);
                }
            }
            return state;
        }

        public SkinItemState LoadSkinState(string partName, int stateIndex)
        {
            LoadSkin();
            if (_skinPart != null)
            {
                return _skinPart.Owner.GetSkinState(partName, stateIndex);
            }
            return null;
        }

        public SkinItemSlice LoadSkinSlice(string Id)
        {
            LoadSkin();
            if (_skinPart != null)
            {
                return _skinPart.Owner.GetSlice(Id);
            }
            return null;
        }

        public SkinItemSlice LoadSkinSlice(int Idx)
        {
            LoadSkin();
            if (_skinPart != null)
            {
                return _skinPart.Owner.GetSlice(Idx);
            }
            return null;
        }

        public SkinItemPart LoadSkinPart(int PartId)
        {
            LoadSkin();
            SkinItemPart part = null;
            if (_skinPart != null)
            {
                part = _skinPart.Owner.Find(PartId);
            }
            return part;
        }

        public Padding GetRenderExtension(int partId)
        {
            SkinItemPart part = LoadSkinPart(partId);
            if (part != null)
            {
                return part.Extension.ToPadding();
            }
            return Padding.Empty;
        }

        /// <summary>
        /// Clear skins and regions' cache.
        /// </summary>
        public void ClearCache()
        {
            bool hasLoaded = _skinPart != null;
            if (hasLoaded)
            {
                _skinPart.Region.ClearCache();
            }
            _skinPart = null;
            _loaded = false;
            if (hasLoaded)
            {
                OnSkinChanged(EventArgs.Empty);
            }
        }

        private string _skinName;
        private SkinItemPart _skinPart;
        private bool _loaded;
        private EventHandler _skinChanged;

        public string SkinName
        {
            // A null name reads back as an empty string, but the stored field stays null, so
            // setting "" counts as a change.
            get { return _skinName != null ? _skinName : ""; }
            set
            {
                if (value != _skinName)
                {
                    _skinName = value;
                    // This helper has no control to repaint; callers react through SkinChanged.
                    ClearCache();
                }
            }
        }

        /// <summary>
        /// Skin part which the control binded with.
        /// </summary>
        public global::DORLAVIO.Engine.SkinItemPart SkinPart
        {
            get
            {
                LoadSkin();
                return _skinPart;
            }
        }

        /// <summary>
        /// Skin item which the control binded with.
        /// </summary>
        public SkinItem SkinItem
        {
            get
            {
                if (IsSkinValid)
                {
                    return _skinPart.Owner;
                }
                return null;
            }
        }

        /// <summary>
        /// Skin part's fore color of the control binded with.
        /// </summary>
        public global::System.Drawing.Color ForeColor
        {
            get
            {
                Color color = Color.Empty;
                if (IsSkinValid)
                {
                    DORLAVIO.Engine.SkinItemState state = _skinPart.GetSkinState(0);
                    if (state != null)
                    {
                        color = state.Font.Color;
                    }
                    if (color.IsEmpty)
                    {
                        color = SkinPart.Font.Color;
                    }
                }
                return color;
            }
        }

        /// <summary>
        /// Skin part's back color of the control binded with.
        /// </summary>
        public global::System.Drawing.Color BackColor
        {
            get
            {
                Color color;
                if (IsSkinValid)
                {
                    color = _skinPart.BackColor;
                }
                else
                {
                    color = Color.Empty;
                }
                return color;
            }
        }

        /// <summary>
        /// Is the skin loaded.
        /// </summary>
        public bool Loaded
        {
            get { return _loaded; }
        }

        /// <summary>
        /// Is the skin valid.
        /// </summary>
        public bool IsSkinValid
        {
            get { return LoadSkin(); }
        }

        /// <summary>
        /// Is the skin part valid and transparent.
        /// </summary>
        public bool IsSkinTransparent
        {
            get
            {
                SkinItemPart part = this.SkinPart;
                return part == null || part.IsTransparent;
            }
        }

        /// <summary>
        /// Event triggered when skin is loaded.
        /// </summary>
        public event EventHandler SkinChanged
        {
            add
            {
                EventHandler handler = _skinChanged;
                EventHandler nullregistered = null;
                do
                {
                    nullregistered = handler;
                    EventHandler combined = (EventHandler)Delegate.Combine(nullregistered, value);
                    handler = Interlocked.CompareExchange(ref _skinChanged, combined, nullregistered);
                }
                while (handler != nullregistered);
            }
            remove
            {
                EventHandler handler = _skinChanged;
                EventHandler nullregistered = null;
                do
                {
                    nullregistered = handler;
                    EventHandler combined = (EventHandler)Delegate.Remove(nullregistered, value);
                    handler = Interlocked.CompareExchange(ref _skinChanged, combined, nullregistered);
                }
                while (handler != nullregistered);
            }
        }

    }
}
