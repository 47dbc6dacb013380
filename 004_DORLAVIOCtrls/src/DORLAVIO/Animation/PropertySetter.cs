namespace DORLAVIO.Animation
{
    /// <summary>
    /// Carries an animation's progress to its target. On every tick the clock calls both Invoke
    /// methods: first with itself, then with the progress (0 at the start, 1 at the end).
    /// </summary>
    public abstract class PropertySetter
    {
        internal abstract void Invoke(Timeline timeline, Clock value);

        internal abstract void Invoke(Timeline timeline, double value);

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
