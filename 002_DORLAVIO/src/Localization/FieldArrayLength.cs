/*
 * Returns a FieldInfo array's length; a null array throws NullReferenceException.
 */
namespace DORLAVIO.Localization
{

	internal sealed class FieldArrayLength
	{

		// Methods
		internal static int Of(System.Reflection.FieldInfo[] fields)
		{
			return fields.Length;
		}
	}
}
