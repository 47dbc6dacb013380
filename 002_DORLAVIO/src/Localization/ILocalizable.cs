using System;
using System.Reflection.Emit;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Security.Cryptography;

namespace DORLAVIO.Localization
{
	#region Interfaces

	/// <summary>
	/// Provides the binding interface that makes your forms UI localizable.
	/// </summary>
#if !EMBEDDING
	public
#else
	internal
#endif
		interface ILocalizable
	{
		string Text
		{
			get;
			set;
		}

		Color ForeColor
		{
			set;
			get;
		}

		Font Font
		{
			get;
			set;
		}

		void OnLocalize(EventArgs e);

		void OnStringMissing(MissingStringEventArgs e);

		void OnLocalized(EventArgs e);

		#region Methods

		/// <summary>
		/// Returns the component instance that corresponds to the specified id.
		/// </summary>
		Component GetComponent(string id, bool primary);

		Component GetComponent(Component parent, string id, bool primary);

		/// <summary>
		/// Localizes state value for specified component id and state key.
		/// </summary>
		bool LocalizeState(string id, object state, string key);
		#endregion
	}
	#endregion
}
