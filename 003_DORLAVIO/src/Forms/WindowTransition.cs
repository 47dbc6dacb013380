using System.ComponentModel;

namespace DORLAVIO.Forms
{
    /// <summary>
    /// How a SkinForm animates a change of its window: the kind of animation, its direction and
    /// how long it runs (SkinFormAnimator.AnimateWindow).
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class WindowTransition
    {
        private WindowAnimateType animateType = WindowAnimateType.Default;
        private WindowAnimateDirection direction = WindowAnimateDirection.None;
        private int duration = 200;

        [DefaultValue(WindowAnimateType.Default)]
        public WindowAnimateType AnimateType
        {
            get { return animateType; }
            set { animateType = value; }
        }

        [DefaultValue(WindowAnimateDirection.None)]
        public WindowAnimateDirection Direction
        {
            get { return direction; }
            set { direction = value; }
        }

        /// <summary>
        /// Milliseconds.
        /// </summary>
        [DefaultValue(200)]
        public int Duration
        {
            get { return duration; }
            set { duration = value; }
        }
    }
}
