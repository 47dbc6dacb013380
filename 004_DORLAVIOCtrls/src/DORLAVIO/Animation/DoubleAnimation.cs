/*
 * A concrete double animation that exposes the base class's start and end values as FromValue and
 * ToValue and narrows PropertySetter to DoublePropertySetter. CreateNew returns an empty instance
 * of this type.
 */
using DORLAVIO.GDI;

namespace DORLAVIO.Animation
{
	#region DoubleAnimation
	public sealed class DoubleAnimation : DoubleAnimationBase
	{
		#region Constructor
		public DoubleAnimation(double fromValue, double toValue, Duration duration, FillBehavior behavior) : base(fromValue, toValue, duration, behavior) {}
		public DoubleAnimation() : base() {}
		#endregion

		#region Properties
		public double FromValue
		{
			get
			{
				return this.InitValue;
			}
			set
			{
				this.InitValue = value;
			}
		}

		public double ToValue
		{
			get
			{
				return this.TargetValue;
			}
			set
			{
				this.TargetValue = value;
			}
		}
		
		/// <summary>
		/// The getter casts, so it throws InvalidCastException if the base holds some other
		/// DoublePropertySetterBase subtype.
		/// </summary>
		public new DoublePropertySetter PropertySetter
		{
			get
			{
				return (DoublePropertySetter)base.PropertySetter;
			}
			set
			{
				base.PropertySetter = value;
			}
		}
		#endregion

		#region CreateNew method
		protected override object CreateNew()
		{
			return new DoubleAnimation();
		}
		#endregion
	}
	#endregion
}
