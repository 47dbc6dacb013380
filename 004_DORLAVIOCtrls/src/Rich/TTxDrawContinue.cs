/*
 * Callback type that TxDraw receives as a function pointer: it takes dwContinue and returns bool.
 */
namespace DORLAVIO.Ctrls.Rich
{
  public unsafe delegate bool TTxDrawContinue(int dwContinue);
}
