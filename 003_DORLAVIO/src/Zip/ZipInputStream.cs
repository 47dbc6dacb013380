using System.IO;

namespace DORLAVIO.Zip
{
    /// <summary>
    /// The zip reader of the language and skin packages: SharpZipLib's stream under the name the
    /// callers use, giving its entries as <see cref="ZipEntry"/>.
    /// </summary>
    public class ZipInputStream : ICSharpCode.SharpZipLib.Zip.ZipInputStream
    {
        public ZipInputStream(Stream baseInputStream)
            : base(baseInputStream)
        {
        }

        public new ZipEntry GetNextEntry()
        {
            ICSharpCode.SharpZipLib.Zip.ZipEntry entry = base.GetNextEntry();
            return entry == null ? null : new ZipEntry(entry);
        }
    }

    /// <summary>An entry of a <see cref="ZipInputStream"/> (SharpZipLib's entry).</summary>
    public class ZipEntry : ICSharpCode.SharpZipLib.Zip.ZipEntry
    {
        public ZipEntry(ICSharpCode.SharpZipLib.Zip.ZipEntry entry)
            : base(entry)
        {
        }
    }
}
