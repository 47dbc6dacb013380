/*
 * Casts directly to XmlNode; other types throw InvalidCastException.
 */
namespace DORLAVIO.Localization
{

	internal sealed class XmlNodeCast
	{

		// Methods
		internal static System.Xml.XmlNode From(object value)
		{
			return (System.Xml.XmlNode)value;
		}
	}
}
