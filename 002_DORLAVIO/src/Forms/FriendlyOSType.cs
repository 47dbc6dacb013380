/*
 * Names the operating system family; each family except Unknown has its own single bit value.
 */
namespace DORLAVIO.Forms
{
    [System.Reflection.Obfuscation]
    public enum FriendlyOSType
    {
        Unknown         = 0,
        Windows         = 1,
        MacOSX          = 1 << 1,
        Linux           = 1 << 2,
        FreeBSD         = 1 << 3,
        Unix            = 1 << 4
    }
}
