/*
 * Drives a target frame by frame. MovieAnimation re-types its property setter as
 * MovieProperSetter. On each frame that setter passes its stored target and the current frame
 * number to a delegate, and it ignores the interpolated value. Both classes override CreateNew so
 * that base cloning produces the same subclass, and CloneCore then copies the target and the
 * handler into that new instance.
 */
#region using


#endregion

namespace DORLAVIO.Animation
{
    public class MovieAnimation : MovieAnimationBase
    {
        #region Constructors

        protected override object CreateNew()
        {
            return new MovieAnimation();
        }

        #endregion
        #region Public Properties

        new public MovieProperSetter PropertySetter
        {
            get
            {
                // The cast throws InvalidCastException if the base holds a setter of any other
                // type.
                return (MovieProperSetter)base.PropertySetter;
            }
            set
            {
                base.PropertySetter = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// 类配置信息
    /// </summary>
    public class MovieProperSetter : MovieBaseProperSetter
    {
        #region Constructors

        protected MovieProperSetter()
        {
        }

        public MovieProperSetter(object target, MoviePropertySetterHandler hander)
            : this()
        {
            this.target = target;
            this.hander = hander;
        }

        #endregion
        #region Protected Members

        protected object target;

        protected MoviePropertySetterHandler hander;

        #endregion
        #region Methods

        protected override void OnFrame(Timeline timeline,double value, int currentFrameNum)
        {
            // With no handler set, frames advance without touching the target.
            if (this.hander != null)
            {
                this.hander(this.target, currentFrameNum);
            }
        }

        #endregion
        #region Public Properties

        public object Target
        {
            get
            {
                return this.target;
            }
            set
            {
                this.target = value;
            }
        }

        #endregion
        #region Miscellaneous

        protected override object CreateNew()
        {
            return new MovieProperSetter();
        }

        protected override object CloneCore(object obj)
        {
            MovieProperSetter ms = (MovieProperSetter)obj;

            // Only the references are copied, so the clone drives the same target object through
            // the same delegate.
            ms.target = this.target;
            ms.hander = this.hander;

            return ms;
        }

        #endregion
    }
}
