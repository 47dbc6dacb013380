/*
 * Lists two expiry kinds: Time is 0 and Count is 1.
 */
namespace DORLAVIO.Reg
{
    public enum RegExpireType
    {
        // Fields
        Time = 0,
        Count = 1
    }

}
