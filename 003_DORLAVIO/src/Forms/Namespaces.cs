// DORLAVIO.Drawing and DORLAVIO.Flyover are named in using lines (Win32NativeMethods.cs,
// WindowStateChangeAnimator.cs, 004 GControl.InputMessages.cs) but hold nothing the code uses; a namespace
// exists only with a type in it.
namespace DORLAVIO.Drawing
{
    internal static class NamespaceDoc
    {
    }
}

namespace DORLAVIO.Flyover
{
    internal static class NamespaceDoc
    {
    }
}
