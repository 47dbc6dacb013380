/*
 * A sealed setter that adds only a private empty constructor, which CreateNew uses to produce
 * blank instances.
 */
namespace DORLAVIO.Animation
{
	#region DoublePropertySetter
	public sealed class DoublePropertySetter : DoublePropertySetterBase
	{
		#region Constructor
		public DoublePropertySetter(object target, DoublePropertySetterHandler hander) : base(target, hander) {}
		private DoublePropertySetter() {}
		#endregion

		protected override object CreateNew()
		{
			return new DoublePropertySetter();
		}
	}
	#endregion
}
