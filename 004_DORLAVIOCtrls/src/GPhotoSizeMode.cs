namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// How an image is placed in its area: at its own size at the top left, centred, scaled to fit
    /// inside keeping its proportions (Zoom), or scaled to fill the area and cropped evenly
    /// (PanScan).
    /// </summary>
    public enum GPhotoSizeMode
    {
        Normal = 0,
        CenterImage,
        Zoom,
        PanScan,
    }
}
