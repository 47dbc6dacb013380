/*
 * Casts directly to MemberInfo; other types throw InvalidCastException.
 */
namespace DORLAVIO.Localization
{

	internal sealed class MemberInfoCast
	{

		// Methods
		internal static System.Reflection.MemberInfo From(object value)
		{
			return (System.Reflection.MemberInfo)value;
		}
	}
}
