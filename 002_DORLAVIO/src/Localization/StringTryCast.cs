/*
 * Casts with as, giving null for values that aren't a string.
 */
namespace DORLAVIO.Localization
{

	internal sealed class StringTryCast
	{

		// Methods
		internal static string As(object value)
		{
			return (value as string);
		}
	}
}
