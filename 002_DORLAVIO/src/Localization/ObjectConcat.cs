/*
 * Joins two objects' string forms; string.Concat treats null as empty.
 */
namespace DORLAVIO.Localization
{

	internal sealed class ObjectConcat
	{

		// Methods
		internal static string Join(object first, object second)
		{
			return string.Concat(first, second);
		}
	}
}
