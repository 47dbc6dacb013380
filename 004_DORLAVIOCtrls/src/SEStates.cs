namespace DORLAVIO.UIStandard
{
    /// <summary>
    /// Part ids of an edit box's skin item that carries a button: part 0 is the edit's own back
    /// (the text box draws it), then the button's back and the image drawn on it.
    /// </summary>
    public enum SEStates
    {
        Back = 0,
        BottonBack = 1,
        BottonForeImage = 2
    }
}
