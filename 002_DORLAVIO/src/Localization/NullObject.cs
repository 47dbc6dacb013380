/*
 * Holds a static object field that is null until it is assigned.
 */
namespace DORLAVIO.Localization
{

	internal sealed class NullObject
	{

		// Fields
		internal static object Value;
	}
}
