using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// An image reference into an ImageList, by index or by key; setting one clears the other.
    /// Subclasses say which ImageList the reference resolves against.
    /// </summary>
    internal class ImageListIndexer
    {
        private int index = -1;
        private string key = string.Empty;
        private bool useIntegerIndex = true;
        private ImageList imageList;

        public virtual ImageList ImageList
        {
            get { return imageList; }
            set { imageList = value; }
        }

        public virtual int Index
        {
            get { return index; }
            set
            {
                key = string.Empty;
                index = value;
                useIntegerIndex = true;
            }
        }

        public virtual string Key
        {
            get { return key; }
            set
            {
                index = -1;
                key = value ?? string.Empty;
                useIntegerIndex = false;
            }
        }

        /// <summary>
        /// The position in the ImageList: the index itself, or the position of the key (-1 when
        /// the key is not found or there is no list).
        /// </summary>
        public int ActualIndex
        {
            get
            {
                if (useIntegerIndex)
                {
                    return Index;
                }
                ImageList list = ImageList;
                if (list != null)
                {
                    return list.Images.IndexOfKey(Key);
                }
                return -1;
            }
        }
    }
}
