namespace DORLAVIO.Ctrls
{
    public delegate void BuildThumbEventHandler(object sender, BuildThumbEventArgs e);

    /// <summary>
    /// Asked for each file before GPhotoView lists it; setting accept to false leaves the file
    /// out (it arrives true).
    /// </summary>
    public delegate void CheckAddFileEventHandler(object sender, string fileName, ref bool accept);
}
