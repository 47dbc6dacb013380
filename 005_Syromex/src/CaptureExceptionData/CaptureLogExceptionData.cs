namespace Syromex.CaptureExceptionData
{
    /// <summary>
    /// Feedback state
    /// </summary>
    public enum FeedbackState
    {
        Feedback,
        ProductError,
        Tips
    }
    
    /// <summary>
    /// exception files type
    /// </summary>
    public enum ExceptionFileType
    {
        /// <summary>
        /// Numbering starts at 1, so a zero value matches no member.
        /// </summary>
        ExceptionLog = 1, 
        ExceptionCrash = 2,    
        ExceptionResource = 3,
    }
}
