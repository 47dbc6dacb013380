/*
 * Casts directly to PropertyInfo; other types throw InvalidCastException.
 */
namespace DORLAVIO.Localization
{

	internal sealed class PropertyInfoCast
	{

		// Methods
		internal static System.Reflection.PropertyInfo From(object value)
		{
			return (System.Reflection.PropertyInfo)value;
		}
	}
}
