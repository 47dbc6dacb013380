/*
 * Carries a boolean property change to handlers, taking only the new value and setting the old
 * value to its negation.
 */
using System;
using DORLAVIO.Ctrls;
using DORLAVIO.GDI;
using System.Drawing.Drawing2D;

namespace DORLAVIO.Ctrls
{
	[Serializable]
	public class BooleanPropertyChangedEventArgs : EventArgs
	{
		private bool oldValue;
		private bool newValue;

		public BooleanPropertyChangedEventArgs(bool newValue)
		{
			this.newValue = newValue;
			this.oldValue = !newValue;
		}

		/// <summary>
		/// 获取属性旧值
		/// </summary>
		public bool OldValue
		{
			get { return oldValue; }
		}

		/// <summary>
		/// 获取属性新值
		/// </summary>
		public bool NewValue
		{
			get { return newValue; }
		}
	}
}
