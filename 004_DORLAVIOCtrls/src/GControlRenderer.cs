using System;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Paints a control in place of its own painting (GControl.Renderer). DoRender records the
    /// control being painted, then OnRender draws it.
    /// </summary>
    public abstract class GControlRenderer : IDisposable
    {
        private GControl control;

        /// <summary>
        /// The control being painted.
        /// </summary>
        protected GControl Control
        {
            get { return control; }
        }

        public void DoRender(GControl control, SkinPaintEventArgs e)
        {
            this.control = control;
            OnRender(e);
        }

        protected abstract void OnRender(SkinPaintEventArgs e);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            control = null;
        }
    }
}
