/*
 * Frame-sequence animation built on AnimationItem. IncFrame compares the milliseconds since start
 * with the time of the last advance, and moves at most one frame per call once frameDelay has
 * passed. At the last frame it wraps to 0 when Rewind is set, and otherwise stops and removes
 * itself from SkinAnimator. The control subclass repaints its control whenever a frame change is
 * delivered.
 */
namespace DORLAVIO.Forms 
{
using System;
using DORLAVIO.Engine;
/**
 * class SkinAnimationItem
 * 
 * 
 **/
 
 
 public class SkinAnimationItem : AnimationItem
 {
    int frame;
    int frameCount;
    long   frameTimer;
    int  frameDelay;

    bool rewind = false;

    public SkinAnimationItem(int frameCount, int frameDelay)
    {
        this.frameCount = frameCount;
        this.frameDelay = frameDelay;
        // This starts the animation at once when there is more than one frame; the SkinAnimation
        // constructor does not start it.
        Animated = (frameCount > 1);
    }
    
    public SkinAnimationItem(SkinAnimation animation)
    {
        FromSkin(animation);
    }
    
    public void FromSkin(SkinAnimation animation)
    {
        this.frameCount = animation.FrameCount;
        this.frameDelay = animation.FrameDelay;
    }
    
    public override void Stop()
    {
        base.Stop();
        
        // Resetting the timer makes the first delay after a restart count from the new start.
        frameTimer = 0;
    }
    
    protected override void IncFrame(long milliseconds)
    {
        if (!Animated) return;

        long crtTime = milliseconds;
        
        // With frameDelay 100 and frameTimer 0, a call with 150 advances the frame and sets
        // frameTimer to 150, a call with 220 does nothing, and a call with 250 advances again.
        if (crtTime - frameTimer >= frameDelay)
        {
            frameTimer = crtTime;

            if (frame + 1 < FrameCount)
            {
                Frame++;
            }
            else 
            {
                if (Rewind)
                {
                    Frame = 0;
                }
                else 
                {
                    Stop();
                    SkinAnimator.Remove(this);
                }
            }
        }
    }
    
    
    public int Frame
    {
        get {
            return frame;
        }
        set {
        
            // Unchanged or out-of-range values are ignored, so only a real change marks the frame
            // dirty and posts FrameChanged.
            if (value != frame && value >= 0 && value < frameCount)
            {
                frame = value;
                frameDirty = true;
                PostFrameChanged(EventArgs.Empty);
            }
        }
    }
    
    public int FrameCount
    {
        get {
            return frameCount;
        }
        set {
            this.frameCount = value;
        }
    }
    
    public int FrameDelay
    {
        get {
            return frameDelay;
        }
        set {
            frameDelay = value;
        }
    }
    
    public bool Rewind
    {
        get {
            return rewind;
        }
        set {
            rewind = value;
        }
    }
    

 } // SkinAnimationItem
 
 
 /// <summary>
 /// OnFrameChanged arrives through the posted callback, so the Invalidate below runs on the context
 /// captured at Start.
 /// </summary>
 public class ControlSkinAnimationItem : SkinAnimationItem
 {
    System.Windows.Forms.Control control;
    
    public ControlSkinAnimationItem(System.Windows.Forms.Control control, int frameCount, int frameDelay) : base(frameCount, frameDelay)
    {
        this.control = control;
    }
    
    public ControlSkinAnimationItem(System.Windows.Forms.Control control, SkinAnimation animation) : base(animation)
    {
        this.control = control;
    }

    protected override void OnFrameChanged(EventArgs e)
    {
        // This override raises FrameChanged through the base one. It also queues a repaint of a
        // live control.
        base.OnFrameChanged(e);
        if (control != null && control.Created)
        {
            if (control.IsHandleCreated) control.Invalidate();
        }
    }
 }
 
 
 
}
// DORLAVIO.Forms
