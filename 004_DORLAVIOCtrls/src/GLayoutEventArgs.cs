/*
 * Describes which component and property a layout pass concerns; the shared Empty instance holds
 * neither.
 */
using System;
using System.ComponentModel;
using DORLAVIO.Ctrls;

namespace DORLAVIO.Ctrls
{
	[Serializable]
	public sealed class GLayoutEventArgs : EventArgs
	{
		private readonly IComponent affectedComponent;
		private readonly string affectedProperty;

		public static readonly GLayoutEventArgs Empty = new GLayoutEventArgs(null, null);

		public GLayoutEventArgs(IComponent affectedComponent, string affectedProperty)
		{
			this.affectedComponent = affectedComponent;
			this.affectedProperty = affectedProperty;
		}

		/// <summary>
		/// The cast selects the IComponent constructor instead of this one; a non-null control that
		/// is not an IComponent throws InvalidCastException.
		/// </summary>
		public GLayoutEventArgs(IGControl affectedControl, string affectedProperty)
			: this((IComponent)affectedControl, affectedProperty)
		{
		}

		public IComponent AffectedComponent
		{
			get { return this.affectedComponent; }
		}

		public IGControl AffectedControl
		{
			// Null when no component was given or it is not an IGControl.
			get { return this.affectedComponent as IGControl; }
		}

		public string AffectedProperty
		{
			get { return this.affectedProperty; }
		}
	}
}
