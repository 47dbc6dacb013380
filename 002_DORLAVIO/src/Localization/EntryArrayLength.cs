/*
 * Returns the length of an NCR.SCR.PCR array; a null array throws.
 */
namespace DORLAVIO.Localization
{

	internal sealed class EntryArrayLength
	{

		// Methods
		internal static int Of(NCR.SCR.PCR[] entries)
		{
			return entries.Length;
		}
	}
}
