/*
 * Holds a static string field that is null until it is assigned.
 */
namespace DORLAVIO.Localization
{

	internal sealed class NullString
	{

		// Fields
		internal static string Value;
	}
}
