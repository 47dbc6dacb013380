/*
 * Plays a frame-by-frame effect on a GControl by drawing images from a skin image list.
 * SliderAnimation only hands the target to a SliderPropertySetter, answers true to UseCache and
 * makes blank instances through CreateNew. On start, the setter creates a nested renderer. On each
 * update it passes the current frame number to that renderer, and on completion it disposes it.
 * The renderer then paints the image for the last stored frame at the top-left corner.
 */
using System;
using DORLAVIO.Ctrls;
using DORLAVIO.Forms;

namespace DORLAVIO.Animation
{
	/// <summary>
	/// Summary description for SliderAnimation.
	/// </summary>
	public class SliderAnimation : GControlEffectAnimation
	{
        public SliderAnimation(GControl target)
        {
            // The setter is stored through the base PropertySetter property, which the typed
            // property below casts back.
            PropertySetter = new SliderPropertySetter(target);
        }
        /// <summary>
        /// Parameterless form used by CreateNew; it leaves PropertySetter unset.
        /// </summary>
        protected SliderAnimation()
        {}

        protected internal override bool UseCache
        {
            get
            {
                return true;
            }
        }

        public SliderPropertySetter PropertySetter
        {
            get
            {
                return (SliderPropertySetter)base.PropertySetter;
            }
            set
            {
                base.PropertySetter = value;
            }
        }

        /// <summary>
        /// Returns a blank instance with no setter; no state is copied here.
        /// </summary>
        protected override object CreateNew()
        {
            return new SliderAnimation();
        }
    
	}

    public class SliderPropertySetter : GControlEffectPropertySetter
    {
        public SliderPropertySetter(GControl target)
            :base(target)
        {
        }

        private SliderPropertySetter()
            :base()
        {}

        protected override void OnStart(EventArgs e)
        {
            // A fresh renderer is made on every start, before the base start runs, so Render
            // already returns it during that call.
            render = new SliderRender(this);
            base.OnStart(e);
        }

        protected override void OnCompleted(EventArgs e)
        {
            // Disposal follows the base completion, and the field still holds the disposed
            // renderer afterwards.
            base.OnCompleted(e);
            if (render != null)
                render.Dispose();
        }

        WSSkinImageList imageList;
        public WSSkinImageList ImageList
        {
            get 
            {
                return imageList;
            }
            set 
            {
                imageList = value;
            }
        }
        protected override object CreateNew()
        {
            return new SliderPropertySetter();
        }

        /// <summary>
        /// Copies only ImageList onto the blank instance obj and returns that same object; the
        /// renderer is not shared.
        /// </summary>
        protected override object CloneCore(object obj)
        {
            SliderPropertySetter c = (SliderPropertySetter)obj;
            c.ImageList = imageList;
            return obj;
        }

        /// <summary>
        /// Only the frame number is forwarded, and timeline and value are ignored; render is set in
        /// OnStart, so updates depend on a start having run.
        /// </summary>
        protected override void OnUpdate(Timeline timeline, double value, int currentFrameNum)
        {
            render.Update(currentFrameNum);
        }

        protected override GControlRenderer Render
        {
            get
            {
                return render;
            }
        }

        SliderRender render;

        class SliderRender : GControlRenderer
        {
            SliderPropertySetter owner;
            int frameCount;

            internal SliderRender(SliderPropertySetter sliderSetter)
            {
                owner = sliderSetter;            
            }

            protected override void OnRender(SkinPaintEventArgs e)
            {
                // Example: frame 3 with five images draws Images[2], while frame 7 with five
                // images draws nothing.
                if (owner.ImageList != null && owner.ImageList.ImageList.Images.Count >= frameCount && frameCount > 1)
                    e.Graphics.DrawImage(owner.ImageList.ImageList.Images[frameCount-1], System.Drawing.Point.Empty);
            }

            /// <summary>
            /// Stores the frame only; the image changes on the next OnRender.
            /// </summary>
            internal void Update(int frameCount)
            {
                this.frameCount = frameCount;
            }
        }
    }

}
