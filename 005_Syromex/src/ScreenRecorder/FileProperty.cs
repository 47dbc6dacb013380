using System.Drawing;

namespace Syromex.ScreenRecorder
{
    /// <summary>
    /// A file type's shell icon and type name, as FilePropertyHelper caches them.
    /// </summary>
    public class FileProperty
    {
        private Image image;
        private string typeName;

        public FileProperty(Image image, string typeName)
        {
            this.image = image;
            this.typeName = typeName;
        }
    }
}
