/*
 * Declares a parameterless callback type that returns nothing.
 */
namespace DORLAVIO.Forms
{
    public delegate void RedrawScrollProc();
}
