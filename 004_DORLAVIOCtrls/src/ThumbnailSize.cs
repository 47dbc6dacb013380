namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// GPhotoView's thumbnail sizes, from 40x30 (tsMicro) to 240x180 (tsGiant); tsCustom uses the
    /// size given to ThumbSize. GPhotoView's size table is indexed by these values, in this order.
    /// </summary>
    public enum ThumbnailSize
    {
        tsMicro,
        tsMini,
        tsSmall,
        tsBig,
        tsHuge,
        tsGiant,
        tsCustom,
    }
}
