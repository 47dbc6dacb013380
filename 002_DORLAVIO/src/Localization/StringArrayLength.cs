/*
 * Returns a string array's length; a null array throws NullReferenceException.
 */
namespace DORLAVIO.Localization
{

	internal sealed class StringArrayLength
	{

		// Methods
		internal static int Of(string[] values)
		{
			return values.Length;
		}
	}
}
