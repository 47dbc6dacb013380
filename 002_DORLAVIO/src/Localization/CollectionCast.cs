/*
 * Casts with as, giving null when the value isn't an ICollection.
 */
namespace DORLAVIO.Localization
{

	internal sealed class CollectionCast
	{

		// Methods
		internal static System.Collections.ICollection As(object value)
		{
			return value as System.Collections.ICollection;
		}
	}
}
