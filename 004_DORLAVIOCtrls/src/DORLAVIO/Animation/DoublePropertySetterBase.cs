/*
 * Applies an animation's progress to a target. It interpolates linearly between the timeline's
 * FromValue and ToValue and passes the result, with the stored target, to the handler delegate.
 */
namespace DORLAVIO.Animation
{
	public abstract class DoublePropertySetterBase : ProcessPropertySetter
	{
		#region Fields
		protected object target;
		protected DoublePropertySetterHandler hander;
		#endregion

		protected DoublePropertySetterBase()
		{
		}

		public DoublePropertySetterBase(object target, DoublePropertySetterHandler hander) : this()
		{
			this.target = target;
			this.hander = hander;
		}

		internal override void Invoke(Timeline timeline, double value)
		{
			// With no handler, Invoke does nothing and GetCurrentValue is never reached.
			if (this.hander != null)
				this.hander( target, this.GetCurrentValue(timeline, value) );
		}

		protected virtual double GetCurrentValue(Timeline timeline, double value)
		{
			// The cast requires a DoubleAnimation. Example: value 0.25 from 10 to 30 yields 10 +
			// 20 * 0.25 = 15.
			DoubleAnimation doubleTimeLine = (DoubleAnimation)timeline;
			return doubleTimeLine.FromValue + (doubleTimeLine.ToValue-doubleTimeLine.FromValue)*value;
		}

		#region Properties
		public object Target
		{
			get
			{
				return target;
			}
			set
			{
				target = value;
			}
		}
		#endregion
		
		#region CloneCore
		/// <summary>
		/// Copies the target and handler into obj, so the copy calls the same delegate with the
		/// same target.
		/// </summary>
		protected override object CloneCore(object obj)
		{
			DoublePropertySetterBase setter = (DoublePropertySetterBase)obj;
			setter.target = this.target;
			setter.hander = this.hander;
			return setter;
		}
		#endregion
	}
}
