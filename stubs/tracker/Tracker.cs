// Stand-in for the analytics client (outside code that is not here): Tracker.Instance.TrackEvent
// sends nothing; it writes the event it is given to the trace.
using System.Diagnostics;

namespace Syromex.ScreenRecorder
{
    public class Tracker
    {
        private static readonly Tracker instance = new Tracker();

        public static Tracker Instance
        {
            get { return instance; }
        }

        public void TrackEvent(string category, string action, string label, object value)
        {
            Trace.WriteLine(string.Format("Tracker: {0} {1} {2} {3}", category, action, label, value));
        }
    }
}
