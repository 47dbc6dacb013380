/*
 * Compares string values with ==; two nulls count as equal.
 */
namespace DORLAVIO.Localization
{

	internal sealed class StringEquality
	{
		// Methods
		internal static bool AreEqual(string first, string second)
		{
			return first == second;
		}
	}
}
