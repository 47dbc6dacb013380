/*
 * Labels the detected pointer width in bits; zero means it could not be determined.
 */
namespace DORLAVIO.Forms
{
    public enum OSBits
    {
        Unknown     = 0,
        OS16Bits    = 1,
        OS32Bits    = 2,
        OS64Bits    = 3
    }
}
