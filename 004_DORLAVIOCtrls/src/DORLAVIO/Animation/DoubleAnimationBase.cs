/*
 * Holds the start and end values of a double animation plus an optional speed and acceleration.
 * Before a clock is allocated, it turns those value-space rates into progress-space rates. NaN
 * means unset for each speed field. AllocateClock divides a rate by the distance between the two
 * values and multiplies by 100, so a rate becomes a percentage of the full span, and then defers
 * to the base class. CloneCore copies every field, plus the result of cloning the property setter,
 * onto the instance it is given.
 */
using System;
using DORLAVIO.GDI;

namespace DORLAVIO.Animation
{
	public abstract class DoubleAnimationBase : AnimationTimeLine
	{
		#region Fields
		double fromValue;
		double toValue;
		/// <summary>
		/// NaN marks this field and the two below as unset; AllocateClock tests them with
		/// double.IsNaN.
		/// </summary>
		protected double initialSpeed = double.NaN;
		protected double finalSpeed = double.NaN;
		protected double speedAcc = double.NaN;
		#endregion
		
		#region Constructor
		public DoubleAnimationBase() {}
		public DoubleAnimationBase(double fromValue, double toValue, Duration duration, FillBehavior behavior)
		{
            this.fromValue = fromValue;
            this.toValue = toValue;
			this.Duration = duration;
			this.FillBehavior = behavior;
		}
		#endregion

		#region Properties
		internal double InitValue
		{
			get
			{
                return fromValue;
			}
			set
			{
                fromValue = value;
			}
		}

		internal double TargetValue
		{
			get
			{
                return toValue;
			}
			set
			{
                toValue = value;
			}
		}

		public double InitSpeed
		{
			get
			{
				return initialSpeed;
			}
			set
			{
				initialSpeed = value;
            }
        }
        
        public double SpeedAcc
        {
            get
            {
                return speedAcc;
            }
            set
            {
                speedAcc = value;
            }
        }

		#endregion

		#region PropertySetter
		public new DoublePropertySetterBase PropertySetter
		{
			get
			{
				return (DoublePropertySetterBase)base.PropertySetter;
			}
			set
			{
				base.PropertySetter = value;
			}
		}
		#endregion

		#region Alloc Clock
		internal protected override Clock AllocateClock()
		{
			// With no initial speed, the progress speed is cleared and the acceleration is
			// converted if set, or cleared if not. With an initial speed, that speed is
			// converted and the acceleration is converted if set, or cleared if not.
			if (double.IsNaN(initialSpeed))
            {
                this.ProgressInitialSpeed = double.NaN;
                if (!double.IsNaN(speedAcc))
                {
                    double length = Math.Abs(this.toValue - this.fromValue);
                    // When fromValue equals toValue the length is zero, so no division happens and
                    // ProgressSpeedAcc keeps whatever value it already had.
                    if (length != 0)
                    {
                        this.ProgressSpeedAcc = speedAcc / length * 100;
                    }
                }
                else
				{
					this.ProgressSpeedAcc = double.NaN;
				}
            }
            else
            {
                double length = Math.Abs(this.toValue - this.fromValue);
                // Math.Abs makes the direction irrelevant: 10 to 60 and 60 to 10 both give length
                // 50. With zero length neither progress rate is assigned here.
                if (length != 0)
                {
                    // Example: from 10 to 60 gives length 50, so an initial speed of 25 becomes 25
                    // / 50 * 100 = 50.
                    this.ProgressInitialSpeed = this.initialSpeed / length * 100;
                    this.ProgressSpeedAcc = double.IsNaN(speedAcc) ? double.NaN : speedAcc / length * 100;
                }
            }

			return base.AllocateClock();
		}
		#endregion

		#region CloneCore
		protected override object CloneCore(object timeLine)
		{
			// Base fields are copied first; the cast below requires timeLine to be a
			// DoubleAnimationBase.
			base.CloneCore(timeLine);
			DoubleAnimationBase anm = (DoubleAnimationBase)timeLine;
			anm.fromValue = this.fromValue;
			anm.toValue = this.toValue;
			anm.initialSpeed = this.initialSpeed;
			anm.finalSpeed = this.finalSpeed;
			anm.speedAcc = this.speedAcc;
			// The clone receives the result of Clone on this setter; if propertySetter is null,
			// this line throws.
			anm.PropertySetter = (DoublePropertySetterBase)this.propertySetter.Clone();
			return timeLine;
		}
		#endregion
	}
}
