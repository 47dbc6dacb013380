using System.Collections.Generic;

namespace DORLAVIO.Localization
{
	/// <summary>
	/// List of loaded resource files.
	/// </summary>
#if !EMBEDDING
	public
#else
	internal
#endif
		class ResourceList : List<NCR>
	{
		public ResourceList()
		{
		}

		/// <summary>
		/// Returns the index of the resource with the specified identifier, or -1.
		/// </summary>
		public int IndexOfId(int id)
		{
			for (int index = 0; index < Count; index++)
			{
				NCR resource = base[index];
				if (resource.I == id)
					return index;
			}
			return -1;
		}

		/// <summary>
		/// Returns the index of the resource with the specified file name (case-insensitive), or -1.
		/// </summary>
		public int IndexOfFileName(string fileName)
		{
			for (int index = 0; index < Count; index++)
			{
				NCR resource = base[index];
				if (string.Compare(resource.WL, fileName, true) == 0)
					return index;
			}
			return -1;
		}

		/// <summary>
		/// Returns the index of the resource with the specified category (case-insensitive), or -1.
		/// </summary>
		public int IndexOfCategory(string category)
		{
			for (int index = 0; index < Count; index++)
			{
				NCR resource = base[index];
				if (string.Compare(resource.QL, category, true) == 0)
					return index;
			}
			return -1;
		}
	}
}
