namespace DORLAVIO.Animation
{
    using System;

    /// <summary>
    /// Carries an animation's progress to its target. On every tick the clock calls both Invoke
    /// methods: first with itself, then with the progress (0 at the start, 1 at the end). OnStart
    /// comes before the first tick of its animation, OnCompleted after the last one when the
    /// animation runs to its end.
    /// </summary>
    public abstract class PropertySetter
    {
        internal abstract void Invoke(Timeline timeline, Clock value);

        internal abstract void Invoke(Timeline timeline, double value);

        internal void Start()
        {
            this.OnStart(EventArgs.Empty);
        }

        internal void Complete()
        {
            this.OnCompleted(EventArgs.Empty);
        }

        protected virtual void OnStart(EventArgs e)
        {
        }

        protected virtual void OnCompleted(EventArgs e)
        {
        }

        public object Clone()
        {
            return this.CloneCore(this.CreateNew());
        }

        /// <summary>
        /// A blank setter of the same type, for CloneCore to fill.
        /// </summary>
        protected abstract object CreateNew();

        protected abstract object CloneCore(object obj);
    }
}
