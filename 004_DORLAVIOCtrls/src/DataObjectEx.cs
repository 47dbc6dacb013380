using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Drag data helpers.
    /// </summary>
    public static class DataObjectEx
    {
        /// <summary>
        /// Gives the data object a drag image through the shell's drag helper, so the image
        /// follows the cursor during the drag. offset is the cursor's position inside the image;
        /// colorKey is the color drawn transparent. The helper takes over the bitmap handle.
        /// </summary>
        public static void InitDragImage(Bitmap image, Color colorKey, Point offset, System.Runtime.InteropServices.ComTypes.IDataObject dataObject)
        {
            ShDragImage dragImage = new ShDragImage();
            dragImage.sizeDragImage = image.Size;
            dragImage.ptOffset = offset;
            dragImage.hbmpDragImage = image.GetHbitmap();
            dragImage.crColorKey = ColorTranslator.ToWin32(colorKey);
            IDragSourceHelper helper = (IDragSourceHelper)new CoDragDropHelper();
            try
            {
                helper.InitializeFromBitmap(ref dragImage, dataObject);
            }
            finally
            {
                Marshal.ReleaseComObject(helper);
            }
        }
    }
}
