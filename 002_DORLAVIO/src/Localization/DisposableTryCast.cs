/*
 * Casts with as, giving null for values that don't implement IDisposable.
 */
namespace DORLAVIO.Localization
{

	internal sealed class DisposableTryCast
	{

		// Methods
		internal static System.IDisposable As(object value)
		{
			return (value as System.IDisposable);
		}
	}
}
