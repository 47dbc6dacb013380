using System;
using System.Reflection.Emit;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Security.Cryptography;

namespace DORLAVIO.Localization
{
	#region Event args
	/// <summary>
	/// Implements event argument for the event that is raised
	/// when a string resource is not found.
	/// </summary>
#if !EMBEDDING
	public
#else
	internal
#endif
		class MissingStringEventArgs : EventArgs
	{
		#region Private instance fields
		object source;
		string id;
		bool advisory;
		#endregion

		#region Public constructors
		public MissingStringEventArgs(object source, string id)
		{
			this.source = source;
			this.id = id;
		}
		#endregion

		#region Public properties

		public object Source
		{
			get
			{
				return source;
			}
		}

		/// <summary>
		/// Gets or sets the string id for the missing string resource.
		/// </summary>
		public string Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		/// <summary>
		/// Gets or sets an advisory indication of the target that raised the event.
		/// </summary>
		public bool Advisory
		{
			get
			{
				return advisory;
			}
			set
			{
				advisory = value;
			}
		}

		#endregion
	}
	
	#endregion
}
