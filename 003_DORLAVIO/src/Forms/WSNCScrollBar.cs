using System.ComponentModel;

namespace DORLAVIO.Forms
{
    /// <summary>
    /// Settings of a skinned non-client scroll bar: the skin of the bars, the skin of the corner
    /// between them, whether skinning is on, and whether the corner shows a size grip. It edits
    /// in the property grid as "SkinName,CornerSkinName,Enable,AddSizeGrid".
    /// </summary>
    [TypeConverter(typeof(WSNCScrollBarConverter))]
    public class WSNCScrollBar
    {
        private string skinName;
        private string cornerSkinName;
        private bool enable;
        private bool addSizeGrid;

        public WSNCScrollBar(string skinName, string cornerSkinName, bool enable, bool addSizeGrid)
        {
            this.skinName = skinName;
            this.cornerSkinName = cornerSkinName;
            this.enable = enable;
            this.addSizeGrid = addSizeGrid;
        }

        public string SkinName
        {
            get { return skinName; }
            set { skinName = value; }
        }

        public string CornerSkinName
        {
            get { return cornerSkinName; }
            set { cornerSkinName = value; }
        }

        public bool Enable
        {
            get { return enable; }
            set { enable = value; }
        }

        public bool AddSizeGrid
        {
            get { return addSizeGrid; }
            set { addSizeGrid = value; }
        }
    }
}
