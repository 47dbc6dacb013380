namespace Syromex.LiveUpdate {
    public static class UpdateUtils {

        /// <summary>
        /// A byte count as the progress text shows it: "512 B", "1.5 KB", "12.34 MB", "1.02 GB".
        /// </summary>
        public static string GetFileSizeStr( long size ) {

            if ( size < 1024 )
                return size + " B";

            if ( size < 1024 * 1024 )
                return ( size / 1024.0 ).ToString( "0.##" ) + " KB";

            if ( size < 1024 * 1024 * 1024 )
                return ( size / ( 1024.0 * 1024 ) ).ToString( "0.##" ) + " MB";

            return ( size / ( 1024.0 * 1024 * 1024 ) ).ToString( "0.##" ) + " GB";
        }
    }
}
