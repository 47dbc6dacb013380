/*
 * Lets a property grid show and edit a WSNCScrollBar value and lets the designer write it to code.
 * Text conversion joins the skin name, corner skin name, Enable flag and AddSizeGrid flag with
 * commas and splits them back in the same order. InstanceDescriptor conversion points the designer
 * at the four-argument constructor that takes the same values. GetProperties exposes the type's
 * own properties so the value can be expanded in the grid.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

namespace DORLAVIO.Forms
{
    /// <summary>
    /// For display customzed NC SrcollBar In the Property Box in .Net
    /// </summary>
    public class WSNCScrollBarConverter : TypeConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Returns the properties of the WSNCScrollBar type, filtered by attributes, rather than
        /// those of the given value, so every instance expands the same way.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(
            ITypeDescriptorContext context,
            object value,
            Attribute[] attributes)
        {
            return TypeDescriptor.GetProperties(typeof(WSNCScrollBar), attributes);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
                return true;
            if (destinationType == typeof(InstanceDescriptor))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(
            ITypeDescriptorContext context,
            CultureInfo culture,
            object value,
            Type destinationType)
        {
            string sReturn = "";
            if (destinationType == typeof(string))
            {
                WSNCScrollBar nc = (WSNCScrollBar)value;
                // For example, skins "Blue" and "Corner" with Enable true and AddSizeGrid false
                // become "Blue,Corner,True,False", the format that ConvertFrom expects back.
                sReturn = nc.SkinName + "," + nc.CornerSkinName + "," +
                    nc.Enable.ToString() + "," + nc.AddSizeGrid.ToString();
                return sReturn;
            }

            // Designer code is generated as a call to the constructor taking (string, string,
            // bool, bool), with arguments in the same order as the text form.
            if (destinationType == typeof(InstanceDescriptor))
            {
                WSNCScrollBar w = (WSNCScrollBar)value;
                
                Type[] t = new Type[] {typeof(string),
                    typeof(string), typeof(bool), typeof(bool)};
                ConstructorInfo ct = typeof(WSNCScrollBar).GetConstructor(t);
                return new InstanceDescriptor(ct, new object[] {
                    w.SkinName, w.CornerSkinName, w.Enable, w.AddSizeGrid});
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(
            ITypeDescriptorContext context,
            CultureInfo culture,
            object value)
        {
            if (value is string)
            {
                // Splits on every comma, so a skin name that contains a comma yields more than
                // four parts and is rejected by the check below.
                string[] sValues = ((string)value).Split(new char[] { ',' });
                if (sValues.GetLength(0) != 4)
                    throw new ArgumentException("Invalid Parameter format");
                // Convert.ToBoolean accepts only true/false text in any letter case, so other
                // values in the last two fields throw a FormatException.
                WSNCScrollBar nc = new WSNCScrollBar(sValues[0], sValues[1],
                    Convert.ToBoolean(sValues[2]), Convert.ToBoolean(sValues[3]));
                nc.SkinName = sValues[0];
                nc.CornerSkinName = sValues[1];
                nc.Enable = Convert.ToBoolean(sValues[2]);
                nc.AddSizeGrid = Convert.ToBoolean(sValues[3]);
                return nc;
            }
            return base.ConvertFrom(context, culture, value);
        }
        
    }
}
