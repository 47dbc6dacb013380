/*
 * Holds a static object array field that is null until it is assigned.
 */
namespace DORLAVIO.Localization
{

	internal sealed class NullObjectArray
	{

		// Fields
		internal static object[] Value;
	}
}
