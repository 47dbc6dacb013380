/*
 * Defines an assembly-level attribute that keeps three constructor values for later reading, and a
 * second attribute that accepts a string but stores nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace DORLAVIO.Localization {
	/// <summary>
	/// Assembly-level attribute holding a text, a number and a flag.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	[ComVisible(false)]
	public sealed class WCR : Attribute {
		private string text;
		private bool flag;
		private int number;

		/// <summary>
		/// Values are set only here, and the properties have no setters, so they stay fixed once
		/// the attribute is built.
		/// </summary>
		public WCR(string text, int number, bool flag) {
			this.text = text;
			this.number = number;
			this.flag = flag;
		}

		public string Text {
			get {
				return text;
			}
		}

		public bool Flag {
			get {
				return flag;
			}
		}

		public int Number {
			get {
				return number;
			}
		}
	}

	internal class AssemblyInfoAttribute : Attribute {
		public AssemblyInfoAttribute(string str) {
		}
	}
}
