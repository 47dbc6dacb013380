/*
 * Supplies an abstract PropertySetter whose Invoke override, given a timeline and clock, does
 * nothing, so subclasses inherit a no-op.
 */
using System.Windows.Forms;


namespace DORLAVIO.Animation {
	/// <summary>
	/// 動畫程序概念 描述。
	/// </summary>
	public abstract class ProcessPropertySetter : PropertySetter {

		internal override void Invoke( Timeline timeline,Clock value){}

		protected ProcessPropertySetter(){
		}


	}
}
