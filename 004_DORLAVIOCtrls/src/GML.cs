using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DORLAVIO.Localization;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Provides ML methods. This class cannot be inherited.
    /// </summary>
    public static class GML
    {
        /// <summary>
        /// This caches the active language. ML.Change clears it and LangItem reloads it on the next
        /// read.
        /// </summary>
        private static LanguageItem langItem;

        /// <summary>
        /// The static constructor subscribes to ML.Change for the life of the process and applies
        /// link colours on first use of this class.
        /// </summary>
        static GML()
        {
            ML.Change += ML_Change;
            LoadLinkDefaults();
        }

        /// <summary>
        /// Without an active language the link colours already set stay unchanged.
        /// </summary>
        private static void LoadLinkDefaults()
        {
            LanguageItem item = LangItem;
            if (item != null)
            {
                LinkUtilities.IELinkColor = item.LinkDefaults.Color;
                LinkUtilities.IEActiveLinkColor = item.LinkDefaults.ActiveColor;
                LinkUtilities.IEVisitedLinkColor = item.LinkDefaults.VisitedColor;
            }
        }

        private static void ML_Change(LanguageChangeEventArgs args)
        {
            langItem = null;
            LoadLinkDefaults();
        }

        private static int sendCustomLangLevel;

        /// <summary>
        /// Occurs when a form(or a user control) needs to load its custom elements of a specific component.
        /// </summary>
        /// <param name="AFormOrFrame">The form or user control.</param>
        /// <param name="component">Contains the component that needs to load custom elements.</param>
        /// <param name="componentName">Contains the component name at first. If you changed the component name, please set it
        /// to the new name. DORLAVIO will load custom elements bound to the new component name instead of the original name.</param>
        /// <returns>True if loading is performed by this callback function, otherwise DORLAVIO will perform its built-in loading.</returns>
        public static bool SendCustomComponentLanguage(ILocalizationContainer AFormOrFrame, Object component,
            ref string componentName)
        {
            // While a callback is running, nested calls return false, so built-in loading runs
            // instead of the callback being re-entered.
            if (sendCustomLangLevel > 0) return false;
            bool result = false;

            // The level is raised before the callback runs, so any handler that calls back here
            // sees it above zero.
            Interlocked.Increment(ref sendCustomLangLevel);

            try
            {
                CustomComponentLanguageEventArgs args = new CustomComponentLanguageEventArgs(component, componentName);
                AFormOrFrame.OnCustomComponentLanguage(args);
                result = args.Handled;
                // The name is written back even when the callback did not handle loading, so the
                // caller can look up the tag under the new name.
                componentName = args.ComponentName;
            }
            finally
            {
                Interlocked.Decrement(ref sendCustomLangLevel);
            }
            return result;
        }

        /// <summary>
        /// Loads all language resources to the specified form or user control.
        /// </summary>
        public static bool LoadContainerLangRes(ILocalizationContainer AFormOrFrame)
        {
            LanguageItem item = LangItem;
            if (AFormOrFrame == null || item == null)
                return false;

            bool result = false, active = false;

            // AFormOrFrame must also implement IGControlContainer, because this cast throws
            // otherwise.
            IGControlContainer container = (IGControlContainer)AFormOrFrame;
            // Layout stays suspended during font, colour and text changes. The active flag decides
            // whether ResumeLayout performs a layout pass.
            container.SuspendLayout();
            try
            {
                if (item != null)
                {
                    Color c0, c1 = c0 = AFormOrFrame.ForeColor;
                    System.Drawing.Font f0 = AFormOrFrame.Font;
                    System.Drawing.Font f1 = item.DefaultFont.GetDefaultFormFont(f0, ref c1);
                    // Reference comparison works here because an unchanged font comes back as the
                    // same object.
                    if (f1 != f0)
                    {
                        AFormOrFrame.Font = f1;
                        active = true;
                    }
                    if (!c0.Equals(c1))
                    {
                        AFormOrFrame.ForeColor = c1;
                    }
                    if (item.HasFontMapping)
                    {
                        PerformFontMapping(container);
                        active = true;
                    }
                }

                // The result is true only when a form tag was found. Font or colour changes alone
                // leave it false.
                XmlElement tag = item.QueryFormTag(AFormOrFrame);
                if (tag != null)
                {
                    item.LoadComponentTag(AFormOrFrame, AFormOrFrame, tag, true, active);
                    active = true;
                    result = true;
                }
                SendChildLoadLanguage(container);
                ILocalizationContainer lc = AFormOrFrame;
                // Only containers that are not Controls have OnLanguageChanged raised from here.
                if (lc != null && !(AFormOrFrame is Control))
                {
                    lc.OnLanguageChanged(EventArgs.Empty);
                }
            }
            finally
            {
                container.ResumeLayout(active);
            }
            return result;
        }

        /// <summary>
        /// Loads all language resources to existing forms.
        /// </summary>
        public static bool LoadFormsLangRes()
        {
            // One failing form makes the result false, but the remaining forms are still loaded.
            // Forms that are not ILocalizationContainer are skipped and do not affect the result.
            bool ret = true;
            foreach (Form form in Application.OpenForms)
            {
                ILocalizationContainer lc = form as ILocalizationContainer;
                if (lc != null && !LoadContainerLangRes(lc))
                {
                    ret = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// A localization container handles its own children through OnLoadLanguage. Other
        /// containers are walked to reach nested ones.
        /// </summary>
        private static void SendLoadLanguage(IGControlContainer container)
        {
            ILocalizationContainer lc = container as ILocalizationContainer;
            if (lc != null)
            {
                lc.OnLoadLanguage(EventArgs.Empty);
            }
            else
            {
                SendChildLoadLanguage(container);
            }
        }

        private static void SendChildLoadLanguage(IGControlContainer container)
        {
            foreach (IGControl v in container.GControls)
            {
                IGControlContainer c = v as IGControlContainer;
                if (c != null)
                {
                    SendLoadLanguage(c);
                }
            }
        }

        private static void PerformFontMapping(IGControlContainer container)
        {
            if (container != null)
            {
                container.SuspendLayout();
                try
                {
                    // Non-client controls are mapped before the regular GControls.
                    System.Collections.ICollection colection = container.NCGControls;
                    if (colection != null)
                    {
                        foreach (IGControl v in colection)
                            PerformFontMapping(v);
                    }
                    colection = container.GControls;
                    if (colection != null)
                    {
                        foreach (IGControl v in colection)
                            PerformFontMapping(v);
                    }
                }
                finally
                {
                    container.ResumeLayout(true);
                }
            }
        }

        /// <summary>
        /// Only fonts set explicitly on a control are remapped. This relies on langItem being
        /// loaded, which LoadContainerLangRes ensures by reading LangItem first.
        /// </summary>
        private static void PerformFontMapping(IGControl control)
        {
            if (control != null)
            {
                GControl c = control as GControl;
                if (c != null && c.ShouldSerializeFontInternal())
                {
                    c.Font = langItem.GetMappingFont(c.Font);
                }
                IGControlContainer container = control as IGControlContainer;
                if (container != null)
                    PerformFontMapping(container);
            }
        }

        /// <summary>
        /// The walk starts at the component itself and returns the nearest ILocalizationContainer
        /// up the Parent chain, or null if none is found.
        /// </summary>
        private static ILocalizationContainer FindLocalizationContainer(IGControl component)
        {
            IGControl parent = component;
            while (parent != null && !(parent is ILocalizationContainer))
            {
                parent = parent.Parent as IGControl;
            }
            return (ILocalizationContainer)parent;
        }

        /// <summary>
        /// Loads the language resource from element &lt;comp form=&quot;FormClassName&quot; name=&quot;FormInstName&quot;
        /// ctrlclass=&quot;CtrlClass&quot; name=&quot;CtrlInstName&quot;&gt; ... &lt;/comp&gt; in XML-based language
        /// configuration file.
        /// </summary>
        /// <param name="component">The component you need to load language resource.</param>
        /// <returns>True if success, false if failed.</returns>
        public static bool LoadComponentLangRes(GControl component)
        {
            LanguageItem item = LangItem;
            if (component != null && item != null)
            {
                ILocalizationContainer container = FindLocalizationContainer(component);
                if (container != null)
                {
                    XmlElement pElem = item.QueryFormComponentTag(container, component);
                    if (pElem != null)
                    {
                        string name = pElem.Name, n2 = name;
                        // When the callback handles loading, this method returns false.
                        if (!SendCustomComponentLanguage(container, component, ref n2))
                        {
                            // The names are compared case-insensitively. The tag is queried again
                            // only when the callback chose a different name.
                            if (String.Compare(n2, name, true) != 0)
                            {
                                pElem = item.QueryFormComponentTag(container, component, n2);
                            }
                            if (pElem != null)
                            {
                                return item.LoadComponentTag(container, component, pElem, true, true);
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Loads the language resource from element &lt;comp form=&quot;formClass&quot; name=&quot;formName&quot;
        /// ctrlclass=&quot;ctrlClassName&quot; name=&quot;<paramref name="componentName"/>&quot;&gt; ... &lt;/comp&gt; in XML-based language
        /// configuration file.
        /// </summary>
        /// <param name="component">The component you need to load language resource.</param>
        /// <param name="componentName">The component name associated to component.</param>
        /// <returns>True if success, false if failed.</returns>
        public static bool LoadComponentLangRes(GControl component, string componentName)
        {
            LanguageItem item = LangItem;
            if (component != null && item != null)
            {
                ILocalizationContainer container = FindLocalizationContainer(component);
                if (container != null)
                {
                    // The lookup uses type and instance names, so the component can be bound to a
                    // name other than its own.
                    XmlElement pElem = item.QueryFormComponentTag(container.GetType().Name, container.Name,
                        component.GetType().Name, componentName);
                    if (pElem != null)
                    {
                        return item.LoadComponentTag(container, component, pElem, true, false);
                    }
                }
            }
            return false;
        }

        public static bool LoadContainerComponentLangRes(ILocalizationContainer AFormOrFrame, System.ComponentModel.Component component)
        {
            LanguageItem item = LangItem;
            if (AFormOrFrame != null && item != null)
            {
                XmlElement pElem = LangItem.QueryFormComponentTag(AFormOrFrame, component);
                if (pElem != null)
                {
                    return item.LoadComponentTag(AFormOrFrame, component, pElem, true, true);
                }
            }
            return false;
        }

        /// <summary>
        /// Queries the <see cref="LanguageItem"/>object.
        /// </summary>
        /// <remarks>You should use this property to do all work related to language resource.</remarks>
        public static LanguageItem LangItem
        {
            get
            {
                // If ML.ActiveLanguage is null, it is queried again on every read until a language
                // becomes active.
                LanguageItem item = langItem;
                if (item == null)
                {
                    langItem = ML.ActiveLanguage;
                }
                return langItem;
            }
        }
    }
}
