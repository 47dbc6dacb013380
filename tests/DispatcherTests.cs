/*
 * Checks that Send on a DispatcherSynchronizationContext, called from a worker thread, runs its
 * callback on the thread that created the context.
 */
using System.Threading;
using System.Windows.Forms;
using DORLAVIO.Threading;
using Xunit;

namespace Syromex.Tests
{
    public class DispatcherTests
    {
        [Fact]
        public void SendFromWorkerThreadRunsOnOwnerThread()
        {
            var context = new DispatcherSynchronizationContext();
            int owner = Thread.CurrentThread.ManagedThreadId, ran = 0;
            var worker = new Thread(() => context.Send(state => ran = Thread.CurrentThread.ManagedThreadId, null));
            worker.Start();
            // The worker's Send waits for the owner thread, so the owner pumps messages while
            // joining in 10 ms steps, for up to about 10 seconds.
            for (int i = 0; i < 1000 && !worker.Join(10); i++)
                Application.DoEvents();
            Assert.Equal(owner, ran);
        }
    }
}
