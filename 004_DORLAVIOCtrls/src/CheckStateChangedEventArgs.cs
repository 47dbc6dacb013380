using System;
using System.Windows.Forms;
namespace DORLAVIO.Ctrls;
/// <summary>
/// 表示 GCheckBox 的状态改变时参数类。
/// </summary>
public class CheckStateChangedEventArgs : EventArgs
{
	private CheckState oldState;
	private CheckState newState;
	/// <summary>原来的状态。</summary>
	public CheckState OldState => oldState;
	/// <summary>现在的状态。</summary>
	public CheckState NewState
	{
		get
		{
			return newState;
		}
		// Settable so CheckStateChanged handlers can replace the state the control stores after
		// the event.
		set
		{
			newState = value;
		}
	}
	/// <summary>
	/// 初始化 GCheckBox.CheckStateChangedEventArgs 类的新实例。
	/// </summary>
	/// <param name="newState">现在的状态。</param>
	/// <param name="oldState">原来的状态。</param>
	public CheckStateChangedEventArgs(CheckState newState, CheckState oldState)
	{
		this.newState = newState;
		this.oldState = oldState;
	}
}
