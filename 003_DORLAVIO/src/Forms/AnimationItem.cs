/*
 * Base timing for an animation driven by a shared clock. Start records a start time
 * (SkinAnimator.ElapsedMilliseconds plus an optional delay) and captures an AsyncOperation for the
 * calling thread's synchronization context. A driver calls UpdateStartElapsed and
 * UpdateFrame(long) with the clock value, and subclasses turn the milliseconds since start into
 * frames in IncFrame. Frame changes and completion are posted through the captured operation, so
 * OnFrameChanged and OnStop run on that context and not on the driver's thread. Stop posts
 * completion once and drops the operation; AsyncStop drops it first so nothing is posted.
 */
namespace DORLAVIO.Forms 
{
using System;
using System.ComponentModel;
using System.Threading;
/**
 * class AnimationItem
 * 
 **/
public abstract class AnimationItem
{
    protected bool animated;
    protected bool frameDirty;
    int startDelay;

    long startelapsedmsec;
    EventHandler frameChanged = null;
    AsyncOperation asyncOperation;

    SendOrPostCallback operationCompleted;
    SendOrPostCallback framechanged;

    public AnimationItem()
    {
        operationCompleted = new
            SendOrPostCallback(AsyncOperationCompleted);
        framechanged = new
            SendOrPostCallback(AsyncFrameChanged);
    }

    private void AsyncOperationCompleted(object arg)
    {
        OnStop( (EventArgs) arg); 
    }
    
    private void AsyncFrameChanged(object arg)
    {
        OnFrameChanged((EventArgs) arg); 
    }
    
    protected void PostFrameChanged(EventArgs e)
    {
        if (asyncOperation != null)
        {
            asyncOperation.Post(framechanged, e);
        }

    }
    
    protected abstract void IncFrame(long elapsedmsec);
    
    protected virtual void OnStop(EventArgs e)
    {
        OnFrameChanged(e);
    }

    protected virtual void OnFrameChanged(EventArgs e)
    {
        if (frameChanged != null)
        {
            frameChanged(this, e);
        }
    }

    /// <summary>
    /// Should only be called by SkinAnimator to update the internal startelapsedmsec field
    /// 
    /// Pseudocode:
    /// startframemsec = currentelapsed + startDelay
    /// 
    /// =&gt; elapsed = crtmsec - startimestamp
    /// </summary>
    internal void UpdateStartElapsed(long elapsedmsec)
    {
        startelapsedmsec = elapsedmsec + startDelay;
    }
    
    internal void UpdateFrame(long elapsedmsec)
    {
        // Despite its name, this is the number of milliseconds since the start, not a frame count.
        // Started at clock 1000 with delay 200, startelapsedmsec is 1200, so a call at 1500 passes
        // 300 to IncFrame, while a call at 1100 clamps to 0 and is skipped.
        int skippedframes =  Math.Max(0, (int) (elapsedmsec - startelapsedmsec)) ;

        if (skippedframes > 0)
        {
            IncFrame(skippedframes);
        }
    }
    
    public virtual void UpdateFrame() {}

    public virtual void Start()
    {
        if (!animated)
        {
            if (asyncOperation == null)
            {
                // The operation is created once and reused across restarts until Stop or a release
                // clears it; it binds later posts to the synchronization context of the thread
                // that calls Start.
                asyncOperation = AsyncOperationManager.CreateOperation(null);
            }

            startelapsedmsec =
                SkinAnimator.ElapsedMilliseconds + startDelay;

            animated = true;
        }
    }
    
    public void Start(int delay)
    {
        if (!animated)
        {
            startDelay = delay;
            Start();
        }
    }

    public void AsyncStop()
    {
        if (animated)
        {
            // Clearing the operation before Stop means no completion is posted, so OnStop is not
            // raised for this stop.
            this.asyncOperation = null;
            this.Stop();
        }
    }
    
    internal void ReleaseAsyncOperatoin()
    {
        this.asyncOperation = null;
    }

    public virtual void Stop()
    {
        if (animated) {
            animated = false;
            
            if (asyncOperation != null)
            {
                try 
                {
                    // PostOperationCompleted ends the operation, which is why the field is cleared
                    // below and a new one is created on the next Start.
                    asyncOperation.PostOperationCompleted(operationCompleted, EventArgs.Empty);
                }
                catch
                {
                    //
                    // Cross-Thread operation may happen here.
                    // We cannot do anything here except catching this silently.
                }
            }
        }
        
        asyncOperation = null;
        frameDirty = false;
    }
    
    public bool Animated
    {
        get {
            return animated;
        }
        set {
            if (value != animated)
            {
                if (value) Start();
                else Stop();
            }
        }
    }

    public bool FrameDirty
    {
        get { 
            return frameDirty;
        }
    }

    public long ElapsedMilliseconds
    {
        get { 
            if (Animated)
            {
                 return Math.Max(0, SkinAnimator.ElapsedMilliseconds - startelapsedmsec) ;
            }
            return 0;
        }
    }
    
    public event EventHandler FrameChanged {
        add {
            frameChanged += value;
        }
        remove {
            frameChanged -= value;
        }
    }
} // AnimationItem

} // DORLAVIO.Forms
