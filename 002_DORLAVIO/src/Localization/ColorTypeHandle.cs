/*
 * Returns the runtime type handle of System.Drawing.Color.
 */
namespace DORLAVIO.Localization
{

	internal sealed class ColorTypeHandle
	{

		// Methods
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.Drawing.Color).TypeHandle;
		}
	}
}
