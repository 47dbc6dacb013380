/*
 * Casts directly to XmlElement; other types throw InvalidCastException.
 */
namespace DORLAVIO.Localization
{

	internal sealed class XmlElementCast
	{

		// Methods
		internal static System.Xml.XmlElement From(object value)
		{
			return (System.Xml.XmlElement)value;
		}
	}
}
