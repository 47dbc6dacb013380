using System.ComponentModel;
using System.Drawing;
using DORLAVIO.Engine;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// A plain windowless container to place controls on (the base of the flow layout panel and of
    /// the application's panels).
    /// </summary>
    [ToolboxItem(true)]
    public class GPanel : GScrollableControl
    {
        private GSmartSkinHelper skinHelper;

        public GPanel()
        {
            skinHelper = new GSmartSkinHelper(this);
        }

        /// <summary>
        /// The skin item drawn as the panel's background (e.g. a hint bubble); empty draws none.
        /// </summary>
        [DefaultValue("")]
        [Category("DORLAVIO")]
        public string BackgroundSkin
        {
            get { return skinHelper.SkinName ?? string.Empty; }
            set
            {
                skinHelper.SkinName = value;
                Invalidate();
            }
        }

        protected override void OnPaintBorder(SkinPaintEventArgs e)
        {
            SkinItemState skin = skinHelper.LoadSkinState(Enabled, false, false);
            if (skin != null)
            {
                skin.Draw(e.DC, new Rectangle(0, 0, Width, Height));
            }
            else base.OnPaintBorder(e);
        }
    }
}
