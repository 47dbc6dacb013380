/*
 * Two-value enum that separates automatic from manual update checks.
 */
namespace Syromex.LiveUpdate
{
    public enum CheckUpdateMethod
    {
        cumAuto,
        cumManual
    }
}
