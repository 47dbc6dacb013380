/*
 * Casts with as, giving null for values that aren't an XmlElement.
 */
namespace DORLAVIO.Localization
{

	internal sealed class XmlElementTryCast
	{

		// Methods
		internal static System.Xml.XmlElement As(object value)
		{
			return value as System.Xml.XmlElement;
		}
	}
}
