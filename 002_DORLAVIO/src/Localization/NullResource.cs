/*
 * Holds a static NCR field that is null until it is assigned.
 */
namespace DORLAVIO.Localization
{
	internal sealed class NullResource
	{
		// Fields
		internal static NCR Value;
	}
}
