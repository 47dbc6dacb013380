namespace DORLAVIO.Animation
{
    /// <summary>
    /// A frame animation that plays an effect on a GControl through a GControlEffectPropertySetter.
    /// </summary>
    public abstract class GControlEffectAnimation : MovieAnimationBase
    {
        protected GControlEffectAnimation()
        {
        }

        /// <summary>
        /// Whether the effect is meant to paint from a cached picture of the control; nothing reads
        /// it yet.
        /// </summary>
        protected internal virtual bool UseCache
        {
            get
            {
                return false;
            }
        }
    }
}
