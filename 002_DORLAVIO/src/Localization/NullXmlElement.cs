/*
 * Holds a static XmlElement field that is null until it is assigned.
 */
namespace DORLAVIO.Localization
{

	internal sealed class NullXmlElement
	{

		// Fields
		internal static System.Xml.XmlElement Value;
	}
}
