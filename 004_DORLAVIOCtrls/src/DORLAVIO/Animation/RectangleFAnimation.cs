/*
 * Animates a RectangleF by linear interpolation. RectangleFAnimation holds the start and end
 * rectangles, and the timeline calls its RectangleFProperSetter with a progress value. The setter
 * computes the in-between rectangle from the animation's FromValue and ToValue and hands it, with
 * a target object, to a delegate. Both classes clone in two steps: CreateNew makes an empty
 * instance, then CloneCore copies this object's state into it.
 */
using System.Drawing;

using DORLAVIO.Animation;

namespace DORLAVIO.Animation
{
    public class RectangleFProperSetter : ProcessPropertySetter
    {
        /// <summary>
        /// Passed unchanged as the first argument of the handler; it may be null.
        /// </summary>
        object target;
        RectangleFPropertySetterHandler hander;

        public RectangleFProperSetter()
        {
        }

        public RectangleFProperSetter(object target, RectangleFPropertySetterHandler hander)
        {
            this.target = target;
            this.hander = hander;
        }

        /// <summary>
        /// Does nothing when no handler was supplied, so a setter built with the parameterless
        /// constructor is inert until a handler is set, for example through cloning.
        /// </summary>
        internal override void Invoke(Timeline timeline, double value)
        {
            if(hander != null)
            {
                hander(target, GetCurrentValue(timeline, value));
            }
        }

        /// <summary>
        /// Each of X, Y, Width and Height is From + (To - From) * value, computed in double and
        /// cast to float; e.g. From.X 0, To.X 100, value 0.25 gives X 25. The value is not clamped,
        /// so values outside 0..1 extrapolate past either end. The timeline must be a
        /// RectangleFAnimation or the cast throws InvalidCastException.
        /// </summary>
        protected virtual RectangleF GetCurrentValue(Timeline timeline, double value)
        {
            RectangleFAnimation ani = (RectangleFAnimation)timeline;
            RectangleF currentValue = new RectangleF();
            currentValue.X = (float)(ani.FromValue.X + (ani.ToValue.X - ani.FromValue.X)*value);
            currentValue.Y = (float)(ani.FromValue.Y + (ani.ToValue.Y - ani.FromValue.Y)*value);
            currentValue.Width = (float)(ani.FromValue.Width + (ani.ToValue.Width - ani.FromValue.Width)*value);
            currentValue.Height = (float)(ani.FromValue.Height + (ani.ToValue.Height - ani.FromValue.Height)*value);
            return currentValue;
        }

        protected override object CreateNew()
        {
            return new RectangleFProperSetter();
        }

        /// <summary>
        /// Fills the instance passed in, normally the one from CreateNew. The target and delegate
        /// references are shared with the clone, not duplicated.
        /// </summary>
        protected override object CloneCore(object obj)
        {
            RectangleFProperSetter o = (RectangleFProperSetter)obj;
            o.Target = Target;
            o.hander = hander;
            return o;
        }

        public object Target
        {
            set { target = value; }
            get { return target; }
        }
    }

    /// <summary>
    /// </summary>
    public class RectangleFAnimation : AnimationTimeLine
    {
        /// <summary>
        /// </summary>
        protected RectangleF fromValue;

        /// <summary>
        /// </summary>
        protected RectangleF toValue;

        /// <summary>
        /// </summary>
        public RectangleFAnimation()
        {
        }

        /// <summary>
        /// </summary>
        public RectangleF FromValue
        {
            set
            {
                fromValue = value;
            }

            get
            {
                return fromValue;
            }
        }

        /// <summary>
        /// </summary>
        public RectangleF ToValue
        {
            set
            {
                toValue = value;
            }

            get
            {
                return toValue;
            }
        }

        /// <summary>
        /// </summary>
        public new RectangleFProperSetter PropertySetter
        {
            // Throws InvalidCastException if the base setter was assigned some other
            // ProcessPropertySetter type.
            get { return (RectangleFProperSetter)base.PropertySetter; }
            set { base.PropertySetter = value; }
        }
        
        /// <summary>
        /// </summary>
        /// <returns></returns>
        protected override object CreateNew()
        {
            return new RectangleFAnimation();
        }

        /// <summary>
        /// </summary>
        /// <param name="timeLine"></param>
        /// <returns></returns>
        protected override object CloneCore(object timeLine)
        {
            // Base state is copied first, then both rectangles; RectangleF is a struct, so the
            // clone gets its own copies.
            base.CloneCore(timeLine);
            RectangleFAnimation ani = (RectangleFAnimation) timeLine;
            ani.FromValue = FromValue;
            ani.ToValue = ToValue;
            return ani;
        }
    }
}
