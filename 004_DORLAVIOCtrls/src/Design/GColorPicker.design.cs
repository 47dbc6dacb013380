/*
 * Supplies a toolbox item that creates its components in the usual way when dropped onto a
 * designer. If the first created component is a GControl, it then turns on AutoSize for that
 * control.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Security.Permissions;

namespace DORLAVIO.Ctrls.Design
{
    [System.Serializable ()]
    [PermissionSet (SecurityAction.LinkDemand, Name = "FullTrust")]
    [PermissionSet (SecurityAction.InheritanceDemand, Name = "FullTrust")]
    public class AutoSizeToolboxItem : ToolboxItem
    {
        public AutoSizeToolboxItem ()
        {
        }

        public AutoSizeToolboxItem (System.Type toolType)
            : base (toolType)
        {
        }

        /// <summary>
        /// This is the deserialization constructor, which rebuilds the item's state from the stored
        /// info by calling Deserialize.
        /// </summary>
        private AutoSizeToolboxItem (System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            Deserialize (info, context);
        }

        protected override System.ComponentModel.IComponent[] CreateComponentsCore (System.ComponentModel.Design.IDesignerHost host)
        {
            IComponent[] comps = base.CreateComponentsCore (host);

            // Only the first component is checked; all the others are returned unchanged.
            if (comps != null && comps.Length > 0 && comps[0] is GControl) {
                GControl ctrl = comps[0] as GControl;
                ctrl.AutoSize = true;
            }
            return comps;
        }
    }
}
