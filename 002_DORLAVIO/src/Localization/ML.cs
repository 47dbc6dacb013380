/*
 * Keeps one process-wide list of available languages and the active one, loaded from a folder or a
 * ZIP package under the application's resources. LoadLanguages must run first: it clears the list
 * and the active language, then adds a LanguageItem for each matching loose file and for each
 * readable file entry inside a package. The LoadLangRes methods then pick an item by index, id or
 * numeric language id, load it and raise Change. GetText and the form helpers read from the active
 * item and fall back to defaults when none is active.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using DORLAVIO.Localization;
using DORLAVIO.Forms;
using DORLAVIO.Zip;

namespace DORLAVIO.Localization
{
	public class LanguageList : List<LanguageItem>
	{
		public LanguageList()
		{ }

		/// <summary>
		/// Linear search by numeric language id; the first of any duplicates wins, and -1 means
		/// absent.
		/// </summary>
		public int IndexOfLangId(int id)
		{
			int i;
			for (i=0; i<this.Count; i++)
			{
				LanguageItem lanItem = this[i];
				if (lanItem.LangID == id)
					return i;
			}
			return -1;
		}
		/// <summary>
		/// Matches the id or its alias from ML.langugeIdDict, ignoring case, so "eng" also finds an
		/// item whose Id is "ENU". The alias lookup itself is case-sensitive, so "ENG" gets no
		/// alias and matches only an "eng" Id.
		/// </summary>
		public int IndexOfId(string id)
		{
			int i;
			for (i=0; i<this.Count; i++)
			{
				LanguageItem lanItem = this[i];
				string aId;
                ML.langugeIdDict.TryGetValue(id, out aId);
                if (String.Equals(lanItem.Id, id, StringComparison.OrdinalIgnoreCase) || String.Equals(lanItem.Id, aId, StringComparison.OrdinalIgnoreCase))
                    return i;
			}
			return -1;
		}
		/// <summary>
		/// Case-insensitive match on Name in the current culture.
		/// </summary>
		public int IndexOfName(string name)
		{
			int i;
			for (i=0; i<Count; i++)
			{
				LanguageItem lanItem = this[i];
				if (String.Compare(lanItem.Name, name, true) == 0)
					return i;
			}
			return -1;
		}
	}

	public static class ML
	{
		/// <summary>
		/// Subfolder of SampleApplication.ResourcesPath that LoadDefaultLanguages searches; it is
		/// public and writable, so changing it redirects later loads.
		/// </summary>
		public static string DefaultLanguagesFolder = "Languages";

		public static int LoadDefaultLanguages(string searchPattern)
		{
			return LoadLanguages(Path.Combine(SampleApplication.ResourcesPath, DefaultLanguagesFolder), searchPattern);
		}

        public static int LoadDefaultLanguages(string searchPattern, string packagePassword)
        {
            return LoadLanguages(Path.Combine(SampleApplication.ResourcesPath, DefaultLanguagesFolder), searchPattern, packagePassword);
        }

        /// <summary>
        /// packageName is appended to the languages folder, so it can name a package file or a
        /// subfolder; LoadLanguages tells the two apart.
        /// </summary>
        public static int LoadDefaultLanguages(string searchPattern, string packageName, string packagePassword)
        {
            return LoadLanguages(Path.Combine(Path.Combine(SampleApplication.ResourcesPath, DefaultLanguagesFolder), packageName), searchPattern, packagePassword);
        }

		public static int LoadLanguages(string path, string searchPattern)
		{
			return LoadLanguages(path, searchPattern, String.Empty);
		}
    
        /// <summary>
        /// ActiveLanguageIndex is reset together with the list, so an old index never points into
        /// the new list. Only the top directory is searched. A path that is itself a file is opened
        /// as a package without the signature check, and exceptions from any package stop the scan.
        /// </summary>
        public static int LoadLanguages(string path, string searchPattern, string password)
        {
            int result = 0;
            activeLanguage = null;
            activeLangIdx = -1;

            lanList.Clear();
            if (!string.IsNullOrEmpty(path))
            {
                if (Directory.Exists(path))
                {
                    string[] searchList = Directory.GetFiles(path, searchPattern, SearchOption.TopDirectoryOnly);
                    foreach (string file in searchList)
                    {
                        // Files starting with the ZIP signature are expanded into their entries
                        // instead of being loaded as one language.
                        if (CheckIsPackageFile(file))
                        {
                            LoadLanguagesFromPackageFile(file, searchPattern, password);
                            continue;
                        }
                        LanguageItem lanItem = new LanguageItem(path, file, String.Empty, String.Empty, false);
                        lanItem.Load((Stream)null, true);
                        lanList.Add(lanItem);
                        result++;
                    }
                }
                else if (File.Exists(path))
                {
                    LoadLanguagesFromPackageFile(path, searchPattern, password);
                }
            }
            return result;
        }

        static bool CheckIsPackageFile(string path)
        {
            // Reads the first four bytes as a little-endian integer and compares it with the ZIP
            // local file header signature; a file shorter than four bytes makes ReadUInt32 throw.
            using (BinaryReader br = new BinaryReader(File.OpenRead(path)))
            {
                uint signature = br.ReadUInt32();
                return signature == 0x04034b50u;
            }
        }

        static int LoadLanguagesFromPackageFile(string path, string searchPattern, string password)
        {
            int result = 0;
            try
            {
                string dir = Path.GetDirectoryName(path);
                using (ZipInputStream ZStr = new ZipInputStream(File.OpenRead(path)))
                {
                    if (!string.IsNullOrEmpty(password))
                        ZStr.Password = password;
                    ZipEntry ze;
                    while ((ze = ZStr.GetNextEntry()) != null)
                    {
                        // Directory entries and entries that cannot be decompressed are skipped.
                        // Each other entry is loaded from the stream while it is positioned at
                        // that entry, and the item keeps the package path and password.
                        if (ze.IsFile && ze.CanDecompress)
                        {
                            LanguageItem lanItem = new LanguageItem(dir, ze.Name, path, password, true);
                            lanItem.Load(ZStr, true);
                            lanList.Add(lanItem);
                            result++;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The failure is traced with the package path and rethrown, so one failing package
                // aborts the whole LoadLanguages call.
                System.Diagnostics.Trace.Write(String.Format("Load package language file {0} Error: ", path) + ex.ToString());
                throw;
            }

            return result;
        }
		
		/// <summary>
		/// Index is not checked, so an out-of-range value throws from the list indexer before any
		/// state changes. Change is raised whether or not Load succeeds.
		/// </summary>
		public static bool LoadLangRes(int Index)
		{
			activeLanguage = lanList[Index];
			activeLangIdx = Index;
			bool result = activeLanguage.Load(false);
			OnChange(new LanguageChangeEventArgs(activeLanguage));
			return result;
		}

		/// <summary>
		/// An empty or unknown id leaves the active language unchanged, raises no event and returns
		/// false.
		/// </summary>
		public static bool LoadLangResById(string Id)
		{
			bool result = false;
			if (!string.IsNullOrEmpty(Id))
			{
				int i = lanList.IndexOfId(Id);
				if (i >=0)
				{
					activeLangIdx = i;
					activeLanguage = lanList[i];
					result = activeLanguage.Load(false);
					OnChange(new LanguageChangeEventArgs(activeLanguage));
				}
			}
			return result;
		}

		/// <summary>
		/// Looks up the numeric language id and behaves like LoadLangResById when nothing matches.
		/// </summary>
		public static bool LoadLangResByLangId(int Id)
		{
			bool result = false;
			int i = lanList.IndexOfLangId(Id);
			if (i >=0)
			{
				activeLangIdx = i;
				activeLanguage = lanList[i];
				result = activeLanguage.Load(false);
				OnChange(new LanguageChangeEventArgs(activeLanguage));
			}
			return result;
		}

		public static string GetLangName(int Index)
		{
			LanguageItem lanItem = lanList[Index];
			return lanItem.Name;
		}

		public static string GetLangId(int Index)
		{
			LanguageItem lanItem = lanList[Index];
			return lanItem.Id;
		}

		/// <summary>
		/// Handlers run synchronously on the calling thread; with no subscribers nothing happens.
		/// </summary>
		internal static void OnChange(LanguageChangeEventArgs args)
		{
			if (change != null) change(args);
		}

		/// <summary>
		/// -1 until a language is chosen, and again after each LoadLanguages call.
		/// </summary>
		public static int ActiveLanguageIndex
		{
			get {return activeLangIdx;}
		}
		
		public static LanguageItem ActiveLanguage { get { return activeLanguage; } }

		public static string ActiveLanguageId
		{
			get { if (activeLanguage != null) return activeLanguage.Id; else return string.Empty;}
		}

		public static int ActiveLangID
		{
			get { if (activeLanguage != null) return activeLanguage.LangID; else return 0;}
		}

		public static int ActiveLangeCodePage
		{
			get { if (activeLanguage != null) return activeLanguage.CodePage; else return 0;}
		}
		
		public static String ActiveLanguageName
		{
			get { if (activeLanguage != null) return activeLanguage.Name; else return string.Empty;}
		}

		public static String ActiveLanguageLocalName
		{
			get { if (activeLanguage != null) return activeLanguage.LocaleName; else return string.Empty;}
		}

		public static LanguageList Languages
		{ get { return lanList; } }

		/// <summary>
		/// LocaleName values in list order, so an array index is also a valid LoadLangRes index.
		/// </summary>
		public static string[] LanguageNames
		{
			get
			{
				string[] result = new string[lanList.Count];
				int i = 0;
				foreach (LanguageItem lanItem in lanList) 
				{
					result[i] = lanItem.LocaleName;
					i++;
				}
				return result;
			}
		}

		/// <summary>
		/// With no active language the form is still notified through OnLanguageChanged with
		/// EventArgs.Empty, and false is returned.
		/// </summary>
		public static bool LoadFormLangRes(ILocalizationContainer form)
		{
			if (activeLanguage != null)
				return activeLanguage.LoadFormLangRes(form);
			else
			{
				if (form != null) 
					form.OnLanguageChanged(EventArgs.Empty);
				return false;
			}
		}

		/// <summary>
		/// False when no language is active; otherwise the active item's own result.
		/// </summary>
		public static bool LoadFormComponentLangRes(ILocalizationContainer formOrFrame, System.ComponentModel.Component component)
		{
			return (activeLanguage != null && activeLanguage.LoadFormComponentLangRes(formOrFrame, component));
		}

		/// <summary>
		/// Returns defaultText when no language is active; the one-argument overload uses an empty
		/// default.
		/// </summary>
		public static string GetText(string textId, string defaultText)
		{
			if (activeLanguage != null)
				return activeLanguage.GetText(textId, defaultText);
			else
				return defaultText;
		}

		public static string GetText(string textId)
		{
			return GetText(textId, string.Empty);
		}

		/// <summary>
		/// Shared static state: one list and one active item per process, with no locking.
		/// </summary>
		static LanguageList lanList = new LanguageList();
		static LanguageItem activeLanguage;
		static int activeLangIdx = -1;
		static event LanguageChangeHandler change;
		public static event LanguageChangeHandler Change
		{
			add { change += value; }
			remove { change -= value; }
		}

        /// <summary>
        /// Two-way alias so "enu" and "eng" find each other in IndexOfId.
        /// </summary>
        internal static Dictionary<string, string> langugeIdDict = new Dictionary<string, string> { { "enu", "eng" }, {"eng","enu"} };
    }

	/// <summary>
	/// Carries the newly activated item to Change handlers.
	/// </summary>
	public class LanguageChangeEventArgs : EventArgs
	{
		LanguageItem language;
		public LanguageChangeEventArgs(LanguageItem newLangItem)
		{
			language = newLangItem;
		}

		public LanguageItem Language
		{ get { return language; } }
	}


    /// <summary>
    /// Pairs a component with a name that handlers may replace, plus a Handled flag they can set.
    /// </summary>
    public class CustomComponentLanguageEventArgs : EventArgs
    {
        object component;
        string componentName;
        bool handled;

        public CustomComponentLanguageEventArgs(object component, string componentName)
        {
            this.component = component;
            this.componentName = componentName;
        }

        public object Component { get { return component; } }
        public string ComponentName { get { return componentName; } set { componentName = value; } }
        public bool Handled { get { return handled; } set { handled = value; } }
    }
}
