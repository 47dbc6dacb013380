/*
 * Casts directly to LocalizationEventHandler; other types throw InvalidCastException.
 */
namespace DORLAVIO.Localization
{

	internal sealed class LocalizationEventHandlerCast
	{

		// Methods
		internal static LocalizationEventHandler From(object value)
		{
			return (LocalizationEventHandler)value;
		}
	}
}
