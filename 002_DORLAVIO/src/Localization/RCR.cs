using System;
using System.Reflection.Emit;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Design;
using System.IO;
using System.Security.Cryptography;

namespace DORLAVIO.Localization
{
		#region Manager Class

		/// <summary>
		/// Encapsulated localization resource manager that supports
		/// multiple resource files.
		/// </summary>
#if !EMBEDDING
	public
#else
	internal
#endif
		static class LocalizationManager
	{

		#region Private Fields and Constructor
		static public string LanguageFolder;

		static ResourceList resources;
		static NCR current;
		static int selectedIndex;
		static public event LocalizationEventHandler LocalizationChanged;
		static LocalizationManager()
		{
			LanguageFolder = EncodedStrings.Get(1442);
			// List of loaded resource files.
			resources = new ResourceList();
		}
		#endregion

		/// <summary>
		/// Loads the resource files that match the search pattern from the language folder.
		/// </summary>
		static public int Load(string searchPattern)
		{
			return LocalizationManager.LoadFrom(Path.Combine(BCR.a_, LocalizationManager.LanguageFolder), searchPattern);
		}

		#region Loading Resource Files
		/// <summary>
		/// Loads the resource files that match the search pattern from the language folder.
		/// </summary>
		static public int Load(string searchPattern, string key)
		{
			return LocalizationManager.LoadFrom(Path.Combine(BCR.a_, LocalizationManager.LanguageFolder), searchPattern, key);
		}

		/// <summary>
		/// Loads the resource files that match the search pattern from a subfolder of the language folder.
		/// </summary>
		static public int LoadSubfolder(string searchPattern, string subfolder, string key)
		{
			return LocalizationManager.LoadFrom(Path.Combine(Path.Combine(BCR.a_, LocalizationManager.LanguageFolder), subfolder), searchPattern, key);
		}

		static public int LoadFrom(string path, string searchPattern)
		{
			return LocalizationManager.LoadFrom(path, searchPattern, string.Empty);
		}

		static public int LoadFrom(string path, string searchPattern, string key)
		{
			int count = 0;
			current = NullResource.Value;
			selectedIndex = -1;
			resources.Clear();
			if (!string.IsNullOrEmpty(path))
			{
				// A single archive file
				if (File.Exists(path))
				{
					LoadArchive(path, searchPattern, key);
				}

				// Files in the folder
				if (Directory.Exists(path))
				{
					string[] files = Directory.GetFiles(path, searchPattern, SearchOption.TopDirectoryOnly);
					foreach (string file in files)
					{
						if (IsZipArchive(file))
						{
							LoadArchive(file, searchPattern, key);
						}
						else
						{
							// Plain resource files are added and loaded on demand
							NCR resource = new NCR(path, file, string.Empty, string.Empty, false);
							resource.I((Stream)null, true);
							resources.Add(resource);
							count++;
						}
					}
				}
			}
			return count;
		}

		static private bool IsZipArchive(string path)
		{
			using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
			{
				return reader.ReadUInt32() == 0x04034B50;
			}
		}

		static private int LoadArchive(string path, string pattern, string key)
		{
			YLM entry;
			XQM archive;
			int count = 0;
			try
			{
				string folder = Path.GetDirectoryName(path);
				FileStream stream = File.OpenRead(path);
				archive = new XQM(stream);
				using (archive)
				{
					if (!string.IsNullOrEmpty(key))
					{
						archive.Z = key;
					}
					while ((entry = archive.Z()) != null)
					{
						if (!entry.PL)
							continue;
						if (!entry.WL)
							continue;
						NCR resource = new NCR(folder, entry.I, path, key, true);
						resource.I(archive, true);
						resources.Add(resource);
						count++;
					}
				}
			}
			catch (System.Exception err)
			{
				Trace.Write(StringConcat.Join(string.Format(EncodedStrings.Get(1365), path), err.ToString()));
				throw;
			}
			return count;
		}
		#endregion

		#region Selecting Resource File
		/// <summary>
		/// Selects and loads a loaded resource file by index.
		/// Raises 'LocalizationChanged'.
		/// </summary>
		static public bool SelectByIndex(int index)
		{
			if (index >= 0)
			{
				current = resources[index];
			}
			else
			{
				current = NullResource.Value;
			}
			selectedIndex = index;
			bool loaded = current != null && current.Z(false);
			LocalizationManager.OnLocalizationChanged(new LocalizationEventArgs(current));
			return loaded;
		}

		/// <summary>
		/// Selects and loads the specified resource file by file name.
		/// Raises 'LocalizationChanged' when the file is found.
				/// </summary>
				static public bool SelectByFileName(string fileName)
		{
			bool loaded = false;
			int index = resources.IndexOfFileName(fileName);
			if (index >= 0)
			{
				selectedIndex = index;
				current = resources[index];
				loaded = current.Z(false);
				LocalizationManager.OnLocalizationChanged(new LocalizationEventArgs(current));
			}
			return loaded;
		}

		/// <summary>
		/// Selects and loads the specified resource file by unique identifier.
		/// Raises 'LocalizationChanged' when the resource is found.
		/// </summary>
		static public bool SelectById(int id)
		{
			bool loaded = false;
			int index = resources.IndexOfId(id);
			if (index >= 0)
			{
				selectedIndex = index;
				current = resources[index];
				loaded = current.Z(false);
				LocalizationManager.OnLocalizationChanged(new LocalizationEventArgs(current));
			}
			return loaded;
		}

		/// <summary>
		/// Returns a category name for the resource of the specified index.
		/// </summary>
		static public string GetCategory(int index)
		{
			NCR resource = resources[index];
			return resource.QL;
		}

		/// <summary>
		/// Returns filename (without path) for the resource of the specified index.
		/// </summary>
		static public string GetFileName(int index)
		{
			NCR resource = resources[index];
			return resource.WL;
		}
		#endregion

		#region Localizing Controls
		/// <summary>
		/// Localizes all controls on the specified form.
		/// </summary>
		static public bool LocalizeForm(ILocalizable form)
		{
			if (current != null)
			{
				return current.br(form);
			}
			if (form != null)
			{
				form.OnLocalize(EventArgs.Empty);
			}
			return false;
		}

		/// <summary>
		/// Localizes the specified component of the form.
		/// </summary>
		static public bool LocalizeComponent(ILocalizable form, Component component)
		{
			if (current != null)
			{
				return current.Z(form, component);
			}
			return false;
		}
		#endregion

		#region Localizing Strings
		static public string GetString(string id, string defaultText)
		{
			if (current != null)
			{
				return current.DL(id, defaultText);
			}
			return defaultText;
		}

		static public string GetString(string id)
		{
			return LocalizationManager.GetString(id, "");
		}
		#endregion



		#region Properties
		static public int SelectedIndex
		{
			get
			{
				return selectedIndex;
			}
		}

		static public NCR Current
		{
			get
			{
				return current;
			}
		}

		static public string CurrentFileName
		{
			get
			{
				if (current != null)
					return current.WL;
				return "";
			}
		}

		static public int CurrentId
		{
			get
			{
				if (current != null)
					return current.I;
				return 0;
			}
		}

		static public int CurrentCode
		{
			get
			{
				if (current != null)
					return current.Z;
				return 0;
			}
		}

		static public string CurrentCategory
		{
			get
			{
				if (current != null)
					return current.QL;
				return "";
			}
		}

		static public string CurrentName
		{
			get
			{
				if (current != null)
					return current.BL;
				return "";
			}
		}

		static public ResourceList Resources
		{
			get
			{
				return resources;
			}
		}

		static public string[] Names
		{
			get
			{
				string[] names = StringArrays.Create(resources.Count);
				int index = 0;
				foreach (NCR resource in resources)
				{
					names[index] = resource.BL;
					index++;
				}
				return names;
			}
		}
		#endregion

		static internal void OnLocalizationChanged(LocalizationEventArgs e)
		{
			LocalizationEventHandler handler = LocalizationChanged;
			if (handler != null)
			{
				handler(e);
			}
		}
	}
		#endregion

	#region Event args class

	/// <summary>
	/// Represents the method that handles a change of the active resource file.
	/// </summary>
#if !EMBEDDING
	public
#else
	internal
#endif
		delegate void LocalizationEventHandler(LocalizationEventArgs e);
#if !EMBEDDING
	/// <summary>
	/// Implements the event arguments for localization events (changing the active resource file).
	/// </summary>
	public
#else
	internal
#endif
		class LocalizationEventArgs : EventArgs
	{
		#region Private instance fields
		NCR resource;
		#endregion

		public LocalizationEventArgs(NCR resource)
		{
			this.resource = resource;
		}

		/// <summary>
		/// Returns reference an object that implements the resource.
		/// This object provides access to the resource contents string id's to localized strings, etc.
		/// </summary>
		public NCR Resource
		{
			get
			{
				return resource;
			}
		}
	}
	#endregion
}
