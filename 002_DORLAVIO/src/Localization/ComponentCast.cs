/*
 * Casts directly to Component; a null value gives null, other types throw InvalidCastException.
 */
namespace DORLAVIO.Localization
{

	internal sealed class ComponentCast
	{

		// Methods
		internal static System.ComponentModel.Component From(object value)
		{
			return (System.ComponentModel.Component)value;
		}
	}
}
