/*
 * Keeps a WinForms ImageList filled with the image slices of a named skin item. A
 * ControlSkinHelper holds the skin name and calls back OnLoadSkin after a load; OnLoadSkin refills
 * the list when the skin is valid and empties it otherwise. Assigning an ImageList, or a non-empty
 * SkinName while a list is attached, triggers that load. Any skin engine notification clears the
 * helper's cache, and the attached list's Disposed event drops the reference so later loads skip
 * it. Dispose unregisters the engine notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DORLAVIO.Engine;
using System.Drawing.Design;
using System.Drawing;
using DORLAVIO.GDI;

namespace DORLAVIO.Forms
{
    /// <summary>
    /// 可用于皮肤快速绘制的图像列表。图像列表中的所有元素均以透明方式绘制。
    /// </summary>
    [DesignerCategory("Code")]
    public class WSSkinImageList : Component
    {
        /// <summary>
        /// The list being filled; null until assigned, and reset to null when that list is
        /// disposed.
        /// </summary>
        private ImageList imageList;
        /// <summary>
        /// Index returned by RegisterNotification; set to -1 once unregistered, so a second Dispose
        /// does not unregister again.
        /// </summary>
        private int skinNotifIdx;

        private ControlSkinHelper skinPart;

        /// <summary>
        /// 初始化 WSSkinImageList 类的新实例。
        /// </summary>
        public WSSkinImageList()
        {
            skinPart = new ControlSkinHelper();
            // OnLoadSkin is the helper's callback, so every LoadSkin call below ends in
            // OnLoadSkin.
            skinPart.OnLoadSkin = new OnLoadSkin(OnLoadSkin);
            skinNotifIdx = SkinEngine.RegisterNotification(new SkinNotifyEvent(OnSkinEngineNotify));
        }

        //release notification
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (skinNotifIdx >= 0)
                {
                    SkinEngine.UnRegisterNotification(new SkinNotifyEvent(OnSkinEngineNotify));
                    skinNotifIdx = -1;
                }
            }

            base.Dispose(disposing);
        }

        private void OnSkinEngineNotify(Object Sender, SkinNotifyType ANotifyType)
        {
            // Every notification type is handled the same way: only the helper's cache is cleared.
            skinPart.ClearCache();
        }

        private void OnLoadSkin(SkinItemPart SkinPart, bool IsSkinValid)
        {
            // Nothing is written at design time or while no list is attached.
            if (imageList != null && !DesignMode)
            {
                if (IsSkinValid)
                {
                    CopySkinToImageList();
                }
                else
                {
                    imageList.Images.Clear();
                }
            }
        }

        private void OnImageListDetach(object sender, EventArgs args)
        {
            imageList = null;
        }

        private void CopySkinToImageList()
        {
            SkinItem skinItem = skinPart.SkinItem;

            if (skinItem != null && imageList != null)
            {
                // Each rebuild starts from an empty list with 32-bit depth and Color.Transparent
                // as the key colour, so transparency comes from the slice bitmaps themselves.
                imageList.Images.Clear();
                imageList.TransparentColor = Color.Transparent;
                imageList.ColorDepth = ColorDepth.Depth32Bit;

                bool isFirst = true;
                bool isNoId = true;
                // The first slice's size becomes ImageSize for every image; the scan stops at the
                // first slice that has an Id, so a single Id anywhere switches the whole list to
                // keyed adds.
                foreach (SkinItemSlice slice in skinItem.Slices)
                {
                    if (isFirst)
                    {
                        imageList.ImageSize = slice.Size;
                        isFirst = false;
                    }
                    if (!string.IsNullOrEmpty(slice.Id))
                    {
                        isNoId = false;
                        break;
                    }
                }

                if (isNoId)
                {
                    Bitmap sliceImage;
                    // Sized for all slices, then trimmed to the count actually produced: with 5
                    // slices where the third returns null, the loop stops at i = 2 and only two
                    // images are added.
                    Bitmap[] arryImages = new Bitmap[skinItem.Slices.Count];
                    int i = 0;
                    foreach (SkinItemSlice slice in skinItem.Slices)
                    {
                        sliceImage = slice.GetImageSlice(imageList.ImageSize);
                        if (sliceImage == null)
                        {
                            break;
                        }
                        // A slice colour is keyed out only when it has non-zero alpha and is not
                        // Color.Empty.
                        if (slice.TransparentColor.A != 0)
                        {
                            if (!slice.TransparentColor.IsEmpty)
                            {
                                sliceImage.MakeTransparent(slice.TransparentColor);
                            }
                        }
                        arryImages[i] = sliceImage;
                        i++;
                    }
                    Array.Resize(ref arryImages, i);
                    imageList.Images.AddRange(arryImages);
                }
                else
                {
                    foreach (SkinItemSlice slice in skinItem.Slices)
                    {
                        Bitmap sliceImage = slice.GetImageSlice(imageList.ImageSize);
                        if (sliceImage == null)
                        {
                            break;
                        }
                        if (slice.TransparentColor.A != 0)
                        {
                            if (!slice.TransparentColor.IsEmpty)
                            {
                                sliceImage.MakeTransparent(slice.TransparentColor);
                            }
                        }
                        // Keyed mode adds slices one at a time under their Id, stopping at the
                        // first slice that yields no image.
                        imageList.Images.Add(slice.Id, sliceImage);
                    }
                }
            }
        }

        /// <summary>
        /// 获取或设置当前控件的皮肤名称。
        /// 皮肤名称以路径表示。
        /// 皮肤名称为 null，或设置为空白字符串，此时将尝试从控件的 WinForms Tag 进行读取。
        /// 在设计时将转入使用皮肤名称编辑器。
        /// </summary>
        [Category("DORLAVIO")]
        [Browsable(true)]
        [Editor(typeof(DORLAVIO.Design.SkinNameTypeEditor), typeof(UITypeEditor))]
        public string SkinName
        {
            get
            {
                return skinPart.SkinName;
            }
            set
            {
                skinPart.SkinName = value;
                // A null or empty name is only stored; a load happens only for a non-empty name
                // with a list attached.
                if (imageList != null && !string.IsNullOrEmpty(value))
                {
                    skinPart.LoadSkin();
                }
            }
        }

        /// <summary>
        /// 获取或设置被绘制的图像列表，该列表中的所有元素均以透明方式绘制。
        /// </summary>
        public ImageList ImageList
        {
            get
            {
                return imageList;
            }
            set
            {
                // Assigning the same list does nothing; otherwise the Disposed handler moves to
                // the new list and the skin is reloaded, which OnLoadSkin ignores when the new
                // value is null.
                if (value != imageList)
                {
                    if (imageList != null)
                    {
                        imageList.Disposed -= new EventHandler(OnImageListDetach);
                    }
                    imageList = value;
                    if (imageList != null)
                    {
                        imageList.Disposed += new EventHandler(OnImageListDetach);
                    }
                    skinPart.LoadSkin();
                }
            }
        }
    }
}
