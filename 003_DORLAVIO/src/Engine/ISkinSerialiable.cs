using System.Xml;

namespace DORLAVIO.Engine
{
    /// <summary>
    /// A skin object that reads itself from, and writes itself to, its element of a skin file.
    /// </summary>
    public interface ISkinSerialiable
    {
        bool LoadFromTag(XmlElement Node);

        bool SaveToTag(XmlElement Node);
    }
}
