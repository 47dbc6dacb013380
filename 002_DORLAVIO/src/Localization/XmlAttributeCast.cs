/*
 * Casts directly to XmlAttribute; other types throw InvalidCastException.
 */
namespace DORLAVIO.Localization
{

	internal sealed class XmlAttributeCast
	{

		// Methods
		internal static System.Xml.XmlAttribute From(object value)
		{
			return (System.Xml.XmlAttribute)value;
		}
	}
}
