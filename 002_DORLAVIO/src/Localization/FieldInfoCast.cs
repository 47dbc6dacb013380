/*
 * Casts directly to FieldInfo; other types throw InvalidCastException.
 */
namespace DORLAVIO.Localization
{

	internal sealed class FieldInfoCast
	{

		// Methods
		internal static System.Reflection.FieldInfo From(object value)
		{
			return (System.Reflection.FieldInfo)value;
		}
	}
}
