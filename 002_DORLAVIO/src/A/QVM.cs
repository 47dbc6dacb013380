using System;

namespace A
{
	/// <summary>
	/// Attribute that decorates an assembly with a version string, a major version number
	/// and a flag telling whether the version was assigned automatically.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	[System.Runtime.InteropServices.ComVisible(false)]
	public sealed class QVM : Attribute
	{
		/// <summary>
		/// Assigned only in the constructor, so the values stay fixed after construction.
		/// </summary>
		private string m_Version;
		private int m_MajorVersion;
		private bool m_AutomaticVersioning;

		/// <summary>
		/// Values are stored as given without checks, so a null version or negative major version
		/// comes back unchanged from the properties.
		/// </summary>
		public QVM(string version, int majorVersion, bool automaticVersioning)
		{
			m_Version = version;
			m_MajorVersion = majorVersion;
			m_AutomaticVersioning = automaticVersioning;
		}

		// This public property allows you to query the value of the internal string.
		public string Version
		{
			get { return m_Version; }
		}

		// Indicates whether the version number was assigned automatically.
		public bool AutomaticVersioning
		{
			get { return m_AutomaticVersioning; }
		}

		/// <summary>
		/// Gets the major version stored inside the assembly that contains this attribute instance.
		/// </summary>
		public int MajorVersion
		{
			get { return m_MajorVersion; }
		}
	}
}
