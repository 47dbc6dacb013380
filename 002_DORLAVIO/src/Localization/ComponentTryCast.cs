/*
 * Casts with as, giving null for values that aren't a Component.
 */
namespace DORLAVIO.Localization
{

	internal sealed class ComponentTryCast
	{

		// Methods
		internal static System.ComponentModel.Component As(object value)
		{
			return (value as System.ComponentModel.Component);
		}
	}
}
