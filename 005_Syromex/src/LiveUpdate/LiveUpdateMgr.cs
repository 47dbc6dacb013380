/*
 * Fetches an update description over HTTP and later, on request, downloads the installer it names,
 * both through one shared WebClient. CheckUpdate starts an asynchronous string download. Its
 * completion handler either parses the XML into the shared UpdateResponse or resets it on error,
 * then invokes the caller's callback. DownloadUpdateFile reads the installer URLs from that same
 * UpdateResponse, so it depends on a check having filled it first. It saves the file under the
 * temp folder and exposes the full path through FileName, and Abort cancels whichever download the
 * WebClient is running.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;

using System.Text;
using System.Xml;


namespace Syromex.LiveUpdate {
    public class LiveUpdateMgr {

        internal UpdateResponse updateResponse;
        WebClient webClient;
        LiveUpdateDoneHandler liveUpdateDone;
        string fileName;

        public LiveUpdateMgr() {

            updateResponse = new UpdateResponse();
            webClient = new WebClient();
        }

        #region Method

        public void Abort() {

            if ( webClient != null ) {

                webClient.CancelAsync();
            }
        }

        #endregion

        #region Interface

        public UpdateResponse UpdateResponse {

            get { return updateResponse; }
        }

        public string FileName {

            get { return fileName; }
        }

        #endregion

        #region Interface

        public delegate void LiveUpdateDoneHandler( object sender, bool busy, UpdateResponse response );
        public void CheckUpdate( string url, LiveUpdateDoneHandler updateDone ) {

            liveUpdateDone = new LiveUpdateDoneHandler( updateDone );
            Uri downloadUri = new Uri( url );
            webClient.Encoding = System.Text.Encoding.GetEncoding( "UTF-8" );
            webClient.DownloadStringAsync( downloadUri );
            webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler( webClient_DownloadStringCompleted );
        }

        #endregion

        #region Event Handle

        private void webClient_DownloadStringCompleted( object sender, DownloadStringCompletedEventArgs e ) {
            bool isBusy = false;

            // e.Result throws on a failed download, so an error, or a client still busy, is
            // reported as busy: the response is reset and parsing is skipped.
            if ( e.Error != null || webClient.IsBusy )
                isBusy = true;

            if ( isBusy )
                updateResponse.Reset();
            else
                OnDone( e.Result );

            if ( liveUpdateDone != null ) {
                liveUpdateDone( null, isBusy, updateResponse );
                // Clearing the stored callback limits each CheckUpdate to a single report.
                liveUpdateDone = null;
            }
        }

        private void OnDone( string result ) {
            XmlDocument doc = new XmlDocument();
            // With no resolver, DTDs or external entities named in the downloaded text are not
            // fetched.
            doc.XmlResolver = null;
            try {
                // Removes at most one leading character that is not '<': "xy<root/>" becomes
                // "y<root/>", which still fails to load, while text already starting with '<' is
                // unchanged.
                result = Regex.Replace( result, @"^[^<]", "" );

                using ( StringReader reader = new StringReader( result ) ) {

                    doc.Load( reader );
                    XmlNode root = doc.DocumentElement;
                    updateResponse.Parse( root );
                }

            } catch ( System.Xml.XmlException ex ) {

                // Malformed XML is only traced, with the raw text, and the callback still receives
                // busy = false.
                System.Diagnostics.Trace.WriteLine( "Get LiveUpdate Error:" + ex.Message );
                System.Diagnostics.Trace.WriteLine( "The LiveUpdate Xml:" + result );
            }
        }

        #endregion

        #region Method

        public void DownloadUpdateFile( System.Net.DownloadProgressChangedEventHandler OnDownloadProgressChanged, System.ComponentModel.AsyncCompletedEventHandler OnDownloadFileCompleted ) {

            Uri downloadUri;

            // The full installer URL is preferred over the trial URL; with neither set, nothing
            // downloads and FileName keeps its previous value.
            if ( !string.IsNullOrEmpty( updateResponse.ExeUrl ) )
                downloadUri = new Uri( updateResponse.ExeUrl );

            else if ( !string.IsNullOrEmpty( updateResponse.ExeTrialUrl ) )
                downloadUri = new Uri( updateResponse.ExeTrialUrl );
            else
                return;

            string outputFile = Path.GetTempPath();
          

            if ( downloadUri.Segments.Length > 0 ) {
                fileName = Uri.UnescapeDataString( downloadUri.Segments[downloadUri.Segments.Length - 1] ).TrimEnd( '/' );
            }

            if ( string.IsNullOrEmpty( fileName ) || fileName.IndexOfAny( Path.GetInvalidFileNameChars() ) >= 0 )
                fileName = "MobileGoUpdateTempFile.exe";

            fileName = System.IO.Path.Combine( outputFile, fileName );

            webClient.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler( OnDownloadProgressChanged );
            webClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler( OnDownloadFileCompleted );
            webClient.DownloadFileAsync( downloadUri, fileName );
        }

        #endregion
    }
}
