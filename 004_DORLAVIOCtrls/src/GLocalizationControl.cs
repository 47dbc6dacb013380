/*
 * Provides a scrollable control that acts as a localization container: when the control is created
 * it loads its language resources through GML.LoadContainerLangRes and then raises Load. The
 * ILocalizationContainer members are implemented explicitly and only forward to protected virtual
 * methods, which raise events stored in the inherited Events list, so derived classes can override
 * the behaviour without exposing the interface publicly. Child components can be looked up by
 * name, ignoring case, through GControls, optionally descending into nested containers.
 */
using System;
using System.ComponentModel;

using DORLAVIO.Forms;
using DORLAVIO.GDI;
using DORLAVIO.Localization;
using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
    public class GLocalizationControl : GScrollableControl, ILocalizationContainer
    {
        /// <summary>
        /// The base version sets no tooltip and reports false; derived controls can override it.
        /// </summary>
        public virtual bool SetToolTip(string tipMemberName, object instance, string tipText)
        {
            return false;
        }

        /// <summary>
        /// Key object for the handler stored in Events; the same pattern is used for each event
        /// below.
        /// </summary>
        private static readonly object EventLoad = new object();

        /// <summary>Occurs when the control is loaded.</summary>
        [Category("Behavior")]
        public event EventHandler Load
        {
            add { Events.AddHandler(EventLoad, value); }
            remove { Events.RemoveHandler(EventLoad, value); }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // Load is raised once base creation has finished, from within OnCreateControl.
            this.OnLoad(EventArgs.Empty);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected virtual void OnLoad(EventArgs e)
        {
            // Language resources are loaded before Load handlers run, so handlers see the
            // localized state.
            this.OnLoadLanguage(e);
            var handler = (EventHandler)Events[EventLoad];
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnLoadLanguage(EventArgs e)
        {
            GML.LoadContainerLangRes(this);
        }

        #region ILocalizationContainer

        void ILocalizationContainer.OnLanguageChanged(EventArgs args)
        {
            this.OnLanguageChanged(args);
        }

        void ILocalizationContainer.OnCustomComponentLanguage(CustomComponentLanguageEventArgs args)
        {
            this.OnCustomComponentLanguage(args);
        }

        void ILocalizationContainer.OnLoadLanguage(EventArgs args)
        {
            this.OnLoadLanguage(args);
        }

        Component ILocalizationContainer.FindChildComponent(string ctlName, bool recursion)
        {
            return FindChildControl(this, ctlName, recursion);
        }

        Component ILocalizationContainer.FindChildComponent(Component parentComponent, string name, bool recursion)
        {
            // Returns null when the given component does not expose GControls.
            var ctns = parentComponent as IGControlContainer;
            if (ctns != null)
            {
                return FindChildControl(ctns, name, recursion);
            }
            return null;
        }

        /// <summary>
        /// Depth-first search that returns the first match. A child whose Name matches, using
        /// current-culture comparison that ignores case so that "okbutton" matches "OKButton", is
        /// returned before its own children are searched. When recursing, children that implement
        /// ILocalizationContainer are asked through their own FindChildComponent, so their
        /// overrides take part. Other children are searched only if they are plain containers.
        /// </summary>
        private static Component FindChildControl(IGControlContainer parent, string ctlName, bool recursion)
        {
            foreach (var child in parent.GControls)
            {
                if (string.Equals(child.Name, ctlName, StringComparison.CurrentCultureIgnoreCase))
                    return (Component)child;
                if (recursion)
                {
                    var ilangcnt = child as ILocalizationContainer;
                    if (ilangcnt != null)
                    {
                        var result = ilangcnt.FindChildComponent(ctlName, recursion);
                        if (result != null)
                            return result;
                    }
                    else
                    {
                        var childctns = child as IGControlContainer;
                        if (childctns != null)
                        {
                            var result = FindChildControl(childctns, ctlName, recursion);
                            if (result != null)
                                return result;
                        }
                    }
                }
            }
            return null;
        }

        private static readonly object EventLanguageChanged = new object();

        /// <summary>Occurs when the language is changed.</summary>
        [Category("DORLAVIO")]
        public event EventHandler LanguageChanged
        {
            add { Events.AddHandler(EventLanguageChanged, value); }
            remove { Events.RemoveHandler(EventLanguageChanged, value); }
        }

        protected virtual void OnLanguageChanged(EventArgs args)
        {
            // The handler is looked up when the event is raised, so it does nothing when no
            // handler is attached.
            var handler = (EventHandler)Events[EventLanguageChanged];
            if (handler != null)
                handler(this, args);
        }

        private static readonly object EventCustomComponentLanguage = new object();

        [Category("DORLAVIO")]
        public event CustomComponentLanguageEventHandler CustomComponentLanguage
        {
            add { Events.AddHandler(EventCustomComponentLanguage, value); }
            remove { Events.RemoveHandler(EventCustomComponentLanguage, value); }
        }

        protected virtual void OnCustomComponentLanguage(CustomComponentLanguageEventArgs args)
        {
            var handler = (CustomComponentLanguageEventHandler)Events[EventCustomComponentLanguage];
            // This delegate is invoked with the event arguments only, without a sender.
            if (handler != null)
                handler(args);
        }

        #endregion
    }
}
