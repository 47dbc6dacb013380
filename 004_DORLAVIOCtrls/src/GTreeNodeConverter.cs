/*
 * Lets the designer serialize a GCustomTreeNode as a constructor call by converting it to an
 * InstanceDescriptor. The constructor is chosen by two facts: whether both image indexes are set,
 * and whether the node has children. Any other conversion goes to the base TypeConverter.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;

namespace DORLAVIO.Ctrls
{
	public class GTreeNodeConverter : TypeConverter 
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) 
		{
			return destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) 
		{
			if (destinationType == null)
			{
				throw new ArgumentNullException("destinationType");
			}
			if (destinationType == typeof(InstanceDescriptor) && (value is GCustomTreeNode)) 
			{
				GCustomTreeNode n = (GCustomTreeNode)value;

				MemberInfo member = null;
				object[] args = null;
				// If either index is -1, both are dropped and a constructor without indexes is
				// used. Example: ImageIndex 2 with SelectedImageIndex -1 serializes as
				// GCustomTreeNode(text), with no image.
				if ((n.ImageIndex == -1) || (n.SelectedImageIndex == -1)) 
				{
					if (n.Nodes.Count == 0) 
					{
						member = typeof(GCustomTreeNode).GetConstructor(new Type[] {typeof(string)});
						args = new object[] {n.Text};
					}
					else 
					{
						member = typeof(GCustomTreeNode).GetConstructor(new Type[] {typeof(string), typeof(GCustomTreeNode[])});
						GCustomTreeNode[] childNodes = new GCustomTreeNode[n.Nodes.Count];
						// Children are copied into an array so they can be passed as the
						// GCustomTreeNode[] constructor argument.
						n.Nodes.CopyTo(childNodes, 0);
						args = new object[] {n.Text, childNodes};
					}
				}
				else 
				{
					if (n.Nodes.Count == 0) 
					{
						member = typeof(GCustomTreeNode).GetConstructor(new Type[] {typeof(string), typeof(int), typeof(int)});
						args = new object[] {n.Text, n.ImageIndex, n.SelectedImageIndex};
					}
					else 
					{
						member = typeof(GCustomTreeNode).GetConstructor(new Type[] {typeof(string), typeof(int), typeof(int), typeof(GCustomTreeNode[])});
						GCustomTreeNode[] childNodes = new GCustomTreeNode[n.Nodes.Count];
						n.Nodes.CopyTo(childNodes, 0);
						args = new object[] {n.Text, n.ImageIndex, n.SelectedImageIndex, childNodes};
					}
				}
				// GetConstructor returns null when no matching overload exists, and conversion
				// then falls through to the base.
				if (member != null) 
				{
					// The false flag marks the descriptor as incomplete, so the serializer still
					// writes the node's other properties after the constructor call.
					return new InstanceDescriptor(member, args, false);
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
