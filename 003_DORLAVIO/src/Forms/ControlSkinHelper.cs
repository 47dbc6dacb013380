using System.ComponentModel;
using System.Windows.Forms;
using DORLAVIO.Engine;

namespace DORLAVIO.Forms
{
    /// <summary>
    /// Told by ControlSkinHelper.LoadSkin which part it holds; IsSkinValid is false when the skin
    /// has no such part or the part is empty.
    /// </summary>
    public delegate void OnLoadSkin(SkinItemPart SkinPart, bool IsSkinValid);

    /// <summary>
    /// Finds and caches the skin part named by SkinName ("Item" or "Item(Part)") for a control or
    /// component. The part is looked up once and kept until ClearCache or until its skin file is
    /// discarded by a skin change.
    /// </summary>
    public class ControlSkinHelper
    {
        private Control control;
        private string skinName;
        private SkinItemPart skinPart;
        private bool loaded;

        /// <summary>
        /// Called by every LoadSkin with the part it found.
        /// </summary>
        public OnLoadSkin OnLoadSkin;

        public ControlSkinHelper()
        {
        }

        public ControlSkinHelper(Control control)
        {
            this.control = control;
        }

        /// <summary>
        /// Looks the part up when it is not cached yet, then tells OnLoadSkin. Returns true for a
        /// part that exists and is not empty.
        /// </summary>
        public bool LoadSkin()
        {
            bool valid = EnsureLoaded();
            if (OnLoadSkin != null)
            {
                OnLoadSkin(skinPart, valid);
            }
            return valid;
        }

        public bool LoadSkin(string SkinName)
        {
            this.SkinName = SkinName;
            return LoadSkin();
        }

        private bool EnsureLoaded()
        {
            // A part whose file was discarded by a skin change is stale.
            if (skinPart != null && skinPart.Owner.Owner.IsDiscard)
            {
                ClearCache();
            }
            if (!loaded)
            {
                ISite site = control == null ? null : control.Site;
                if (site != null && site.DesignMode)
                {
                    skinPart = SkinEngine.GetSkinPart(skinName);
                }
                else
                {
                    skinPart = SkinEngine.LoadSkinPart(skinName);
                }
                // A missing part also counts as loaded, so it is not looked for on every call.
                loaded = true;
            }
            return skinPart != null && !skinPart.IsEmpty;
        }

        public SkinItemState LoadSkinState(bool Enabled, bool Hot, bool Pressed)
        {
            return LoadSkinState(Enabled, Hot, Pressed, false);
        }

        public SkinItemState LoadSkinState(bool Enabled, bool Hot, bool Pressed, bool Focused)
        {
            EnsureLoaded();
            return skinPart == null ? null : skinPart.GetSkinState(Enabled, Hot, Pressed, Focused);
        }

        /// <summary>
        /// Another part of the same item, by id.
        /// </summary>
        public SkinItemPart LoadSkinPart(int PartId)
        {
            EnsureLoaded();
            return skinPart == null ? null : skinPart.Owner.Find(PartId);
        }

        public void ClearCache()
        {
            skinPart = null;
            loaded = false;
        }

        public string SkinName
        {
            get { return skinName; }
            set
            {
                if (value != skinName)
                {
                    skinName = value;
                    ClearCache();
                }
            }
        }

        public SkinItemPart SkinPart
        {
            get
            {
                EnsureLoaded();
                return skinPart;
            }
        }

        public SkinItem SkinItem
        {
            get
            {
                EnsureLoaded();
                return skinPart == null ? null : skinPart.Owner;
            }
        }
    }
}
