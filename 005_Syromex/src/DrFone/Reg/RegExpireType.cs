/*
 * Two-value enum saying whether registration expiry is by time or count.
 */
namespace DrFone.Reg
{
    public enum RegExpireType
    {
        Time,
        Count
    }
}
