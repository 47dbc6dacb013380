/*
 * Casts directly to IList; other types throw InvalidCastException.
 */
namespace DORLAVIO.Localization
{

	internal sealed class ListCast
	{

		// Methods
		internal static System.Collections.IList From(object value)
		{
			return (System.Collections.IList)value;
		}
	}
}
