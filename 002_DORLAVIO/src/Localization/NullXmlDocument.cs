/*
 * Holds a static XmlDocument field that is null until it is assigned.
 */
namespace DORLAVIO.Localization
{

	internal sealed class NullXmlDocument
	{

		// Fields
		internal static System.Xml.XmlDocument Value;
	}
}
