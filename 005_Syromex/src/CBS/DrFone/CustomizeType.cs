/*
 * Enums that choose a customization kind and a jump behaviour.
 */
namespace Syromex.CBS.DrFone
{
    public enum CustomizeType
    {
        None,
        Normal,
        DR
    }

    public enum CBSJumpType
    {
        Disable,
        Jump,
        Hide
    }
}
