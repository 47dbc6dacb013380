/*
 * Returns a MemberInfo array's length; a null array throws NullReferenceException.
 */
namespace DORLAVIO.Localization
{

	internal sealed class MemberArrayLength
	{

		// Methods
		internal static int Of(System.Reflection.MemberInfo[] members)
		{
			return members.Length;
		}
	}
}
