using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using DORLAVIO.Forms;
using DORLAVIO.GDI;

namespace DORLAVIO.Engine
{
    /// <summary>
    /// The image a skin file, item, part or state draws from, named in its "Graphic" or "Image"
    /// element (Name attribute). The image is looked up in SkinEngine.ImageList and, when missing
    /// there, read through the SkinReader relative to the owning file's folder and added to the
    /// list under its name, so every reference to the same name shares one bitmap.
    /// </summary>
    public class SkinImageRef : ICloneable, ISkinSerialiable
    {
        private object owner;
        private string name;
        private SkinImage image;

        public SkinImageRef(object owner)
        {
            this.owner = owner;
        }

        public void Assign(SkinImageRef Source)
        {
            this.name = Source.name;
            this.image = null;
        }

        public object Clone()
        {
            SkinImageRef result = new SkinImageRef(owner);
            result.Assign(this);
            return result;
        }

        public bool LoadFromTag(XmlElement Node)
        {
            Name = SkinUtils.GetXmlNodeAttribute(Node, "Name");
            return true;
        }

        public bool SaveToTag(XmlElement Node)
        {
            if (!string.IsNullOrEmpty(name))
            {
                Node.SetAttribute("Name", name);
            }
            return true;
        }

        /// <summary>
        /// Finds the image again; with reload, a fresh copy is read from the skin even when one is
        /// already held.
        /// </summary>
        public bool LoadImage(bool reload)
        {
            image = null;
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            SkinImage found;
            if (SkinEngine.ImageList.TryGetValue(name, out found))
            {
                if (!reload && (found.bitmap != null || found.gdibitmap != null))
                {
                    image = found;
                    return true;
                }
                SkinEngine.RemoveImage(name);
                found.Dispose();
            }
            Image loaded = SkinEngine.SkinReader.LoadSkinImage(name, string.Empty, GetFilePath());
            if (loaded == null)
            {
                return false;
            }
            // A copy is kept, so the bitmap neither holds the file open nor depends on the stream
            // a package reader decoded it from.
            Bitmap bitmap;
            using (loaded)
            {
                bitmap = ((Bitmap)loaded).Clone(new Rectangle(0, 0, loaded.Width, loaded.Height), loaded.PixelFormat);
            }
            image = SkinEngine.AddImage(name, bitmap);
            return true;
        }

        private string GetFilePath()
        {
            SkinFile file = owner as SkinFile;
            if (owner is SkinItem)
            {
                file = ((SkinItem)owner).Owner;
            }
            else if (owner is SkinItemPart && ((SkinItemPart)owner).Owner != null)
            {
                file = ((SkinItemPart)owner).Owner.Owner;
            }
            else if (owner is SkinItemState && ((SkinItemState)owner).OwnerItem != null)
            {
                file = ((SkinItemState)owner).OwnerItem.Owner;
            }
            return file == null ? string.Empty : file.FilePath;
        }

        private SkinImage GetSkinImage()
        {
            // An image the engine has disposed (SkinEngine.Clear) is looked up again.
            if (image == null || (image.bitmap == null && image.gdibitmap == null))
            {
                LoadImage(false);
            }
            return image;
        }

        [Browsable(false)]
        public object Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public string Name
        {
            get { return name; }
            set
            {
                if (value != name)
                {
                    name = value;
                    image = null;
                }
            }
        }

        [Browsable(false)]
        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(name); }
        }

        [Browsable(false)]
        public Bitmap Image
        {
            get
            {
                SkinImage skinImage = GetSkinImage();
                return skinImage == null ? null : skinImage.Bitmap;
            }
        }

        [Browsable(false)]
        public WindowsBitmap GDIBitmap
        {
            get
            {
                SkinImage skinImage = GetSkinImage();
                return skinImage == null ? null : skinImage.GDIBitmap;
            }
        }
    }
}
