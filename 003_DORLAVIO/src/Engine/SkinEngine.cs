/*
 * Loads skin definitions and images through a swappable reader and hands skin items, parts and
 * states to controls. SkinEngine is a static hub. It holds the loaded skin files, a named image
 * cache, registered notification handlers and a one-entry lookup cache. Lookups go from item to
 * part to state and load files on demand when a name is not yet known. A reader supplies XML
 * documents and images: FileSkinReader works from a skin directory and is the default, and
 * PackageSkinReader works from zip packages. Changing the reader, a file reader's skin path or a
 * package path calls SendSkinChanged, which clears all loaded data, reloads the preload list and
 * notifies handlers and the controls of every open form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using DORLAVIO.Forms;
using DORLAVIO.GDI;
using DORLAVIO.Localization;
using DORLAVIO.Zip;


namespace DORLAVIO.Engine
{
	/// <summary>
	/// Holds one image as a Bitmap, a WindowsBitmap, or both. Whichever form is missing is built on
	/// first access from the other, and that copy is kept, so both may end up alive. Dispose
	/// releases both.
	/// </summary>
	public class SkinImage : IDisposable
	{
		public SkinImage(Bitmap newBitmap)
		{
			bitmap = newBitmap;
		}

		public void Dispose()
		{
			if (bitmap != null)
			{
				bitmap.Dispose();
				bitmap = null;
			}
			if (gdibitmap != null)
			{
				gdibitmap.Dispose();
				gdibitmap = null;
			}

		}

		/// <summary>
		/// Builds the Bitmap from the GDI bitmap only when the Bitmap is absent. It returns null
		/// when neither form exists.
		/// </summary>
		internal Bitmap Bitmap
		{
			get
			{
				if (bitmap == null && gdibitmap != null)
				{
					bitmap = gdibitmap.ToBitmap(false);
				}
				return bitmap;
			}
		}

		public Image Image
		{
			get
			{
				Image image = this.Bitmap;
				return image;
			}
		}

		/// <summary>
		/// Mirrors the Bitmap getter in the other direction. It wraps the existing Bitmap in a new
		/// WindowsBitmap once and returns that cached instance afterwards.
		/// </summary>
		public WindowsBitmap GDIBitmap
		{
			get
			{
				if (gdibitmap == null && bitmap != null)
				{
					gdibitmap = new WindowsBitmap(bitmap);
				}
				return gdibitmap;
			}
		}

		public Bitmap bitmap;
		public WindowsBitmap gdibitmap;
	}

	/// <summary>
	/// Maps image names to SkinImage in sorted key order. Dispose frees every image but leaves the
	/// entries in the list, so the list should be cleared after disposing.
	/// </summary>
	public class SkinImageList : SortedList<string, SkinImage>, IDisposable
	{
		public void Dispose()
		{
			for (int i = 0; i < this.Count; i++)
			{
				this.Values[i].Dispose();
			}
		}

		/// <summary>
		/// Hides the base Clear so that images are disposed before their entries are dropped.
		/// Calling Clear through a SortedList reference bypasses this and skips the disposal.
		/// </summary>
		public new void Clear()
		{
			this.Dispose();
			base.Clear();
		}
	}

	//--SkinNotifyEvent--

	public class SkinNotifyEventList : List<SkinNotifyEvent>
	{
	}

	/// <summary>
	/// 皮肤引擎
	/// 管理皮肤切换，皮肤数据的读取和显示
	/// </summary>
	/// 
	public static class SkinEngine
	{
		//---------本地变量---------
        static SkinEngine()
		{
			// Keeps ActiveLangID in step with the localization module from the first use of the
			// engine onward.
			ML.Change += OnLanguageChanged;
			ActiveLangID = ML.ActiveLangID;

			_skinReader = new FileSkinReader();

			_Files = new SkinFileList();
			_ImageList = new SkinImageList();
			_EventList = new SkinNotifyEventList();

			// Skins named here are loaded right after every SendSkinChanged that requests
			// preloading, before handlers are told of the change.
			_preloadSkins = new StringCollection();
			_preloadSkins.Add("Controls");
			_autoFullLoad = true;
		}

		private static void OnLanguageChanged(LanguageChangeEventArgs e)
		{
			ActiveLangID = ML.ActiveLangID;
		}

		static SkinReader _skinReader = null; //简易实现，只支持一个皮肤管理
		static int _ActiveLangID;
		static SkinFileList _Files;
		static SkinImageList _ImageList;
		static SkinNotifyEventList _EventList;
		static bool _modified;
		static bool _autoFullLoad;
		static bool _autoFullLoaded;

		/// <summary>
		/// One-entry cache for GetSkinItem. It is filled only on a successful lookup and reset by
		/// Clear and RefreshUI, so a stale item is never returned after a reload.
		/// </summary>
		static SkinItem _lastSkinItem = null;
		static string _lastSkinName = null;

		static StringCollection _preloadSkins;

		//---------公共函数---------
		//获取窗体引用的皮肤组件
		public static SkinItemState GetSkinState(SkinItemPart Part, bool AEnabled, bool AHot, bool APressed, bool AFocused)
		{
			if (Part != null)
			{
				return Part.GetSkinState(AEnabled, AHot, APressed, AFocused);
			}
			return null;
		}
		//为了兼容VCL
		public static SkinItemState GetSkinState(SkinItemPart Part, bool AEnabled, bool AHot, bool APressed)
		{
			if (Part != null)
			{
				return Part.GetSkinState(AEnabled, AHot, APressed);
			}
			return null;
		}
		/// <summary>
		/// The caller keeps the part in a ref variable as a cache. It is reloaded only when it is
		/// null, or when its grand-owner has been flagged discarded (Clear flags every loaded file
		/// that way), so a control reuses its part until the next skin change.
		/// </summary>
		public static SkinItemState LoadSkinState(string SkinName, ref SkinItemPart Part, bool AEnabled, bool AHot, bool APressed, bool AFocused)
		{
			if (Part == null || Part.Owner.Owner.IsDiscard)
			{
				Part = SkinEngine.LoadSkinPart(SkinName);
			}
			if (Part != null)
			{
				return Part.GetSkinState(AEnabled, AHot, APressed, AFocused);
			}
			return null;
		}
		//为了兼容VCL
		public static SkinItemState LoadSkinState(string SkinName, ref SkinItemPart Part, bool AEnabled, bool AHot, bool APressed)
		{
			return LoadSkinState(SkinName, ref Part, AEnabled, AHot, APressed, false);
		}

		//清空缓冲
		public static void Clear()
		{
			// Flags every file as discarded before dropping it. Parts that callers still hold then
			// fail the IsDiscard checks in LoadSkinState and LoadSkinPart instead of being used
			// after the reload.
			foreach (SkinFile item in _Files)
			{
				item.MarkDiscard(true);
			}
			_Files.Clear();
			_ImageList.Clear();
			_lastSkinItem = null;
			_lastSkinName = null;
			_modified = false;
			_autoFullLoaded = false;
		}

		//导入所有文件
		static bool OnEnumSkinFile(string AName, object wParam, object lParam)
		{
			// Skips names already in the file list, so enumerating a skin twice does not add
			// duplicates. LoadSkin itself performs no such check.
			if (!(_Files.IndexOf(AName) >= 0))
			{
				SkinFile skinFile = SkinEngine.LoadSkin(AName);
				if (skinFile != null)
				{
					_loadedCount++;
				}
			}
			return true;
		}

		static int _loadedCount;

		/// <summary>
		/// Uses the static _loadedCount as the tally shared with OnEnumSkinFile. The result counts
		/// only files that loaded, not every file that was enumerated.
		/// </summary>
		public static int LoadAllSkin()
		{
			_loadedCount = 0;
			_skinReader.EnumSkinFile(OnEnumSkinFile, null, null);
			return _loadedCount;
		}


		//加载皮肤文件
		public static SkinFile LoadSkin(string FileName)
		{
			// The file is added to the engine's list only when loading succeeds. On failure the
			// caller gets null and the list is unchanged.
			SkinFile result = new SkinFile();
			if (result.LoadFromFile(FileName))
			{
				_Files.Add(result);
			}
			else
			{
				result = null;
			}
			return result;
		}

		//加载皮肤文件作为模板
		public static SkinFile LoadSkinTemplate(string SkinName, string NewName)
		{
			SkinFile skinFile = new SkinFile();
			if (skinFile.LoadSkinTemplateFromFile(SkinName, NewName))
			{
				_Files.Add(skinFile);
			}
			else
			{
				skinFile = null;
			}
			return skinFile;
		}

		//保存所有皮肤文件
		public static void SaveAllSkinFile()
		{
			foreach (SkinFile item in _Files)
			{
				item.Save();
			}
			_modified = false;
		}

		public static bool ChangeSkin(string Skin)
		{
			return ChangeSkin(Skin, string.Empty);
		}

		public static bool ChangeSkin(string Skin, string pkgPassword)
		{
			return ChangeSkin(Skin, pkgPassword, string.Empty);
		}

		/// <summary>
		/// Tries the current reader first, then falls back to looking for packages in the expanded
		/// skin directory. Only when a package holds the skin does the engine swap to the package
		/// reader. The swap goes through the SkinReader setter, which raises SendSkinChanged.
		/// </summary>
		public static bool ChangeSkin(string Skin, string pkgPassword, string pkgExtension)
		{
			// When the current reader is a FileSkinReader, a successful or even a failed attempt
			// can already raise SendSkinChanged, because its ChangeSkin assigns SkinPath whenever
			// the path differs.
			bool result = SkinReader.ChangeSkin(Skin);
			if (!result)
			{
				// Packages are searched in the current reader's SkinDir, expanded against the
				// application directory, so a skin folder and a package folder share the same
				// location setting.
				string ExpandedSkinDir = SkinUtils.ExpandAppDirFileName(_skinReader.SkinDir, string.Empty);
				PackageSkinReader newReader = new PackageSkinReader(ExpandedSkinDir, pkgPassword, pkgExtension);
				if (newReader.ChangeSkin(Skin))
				{
					SkinReader = newReader;
					result = true;
				}
			}
			return result;
		}

		//属性修改，刷新皮肤显示
		public static void NotificationControlSkinChanged(Control control)
		{
			// Recurses depth-first, so every child is refreshed and invalidated before its parent.
			foreach (Control ctrl in control.Controls)
			{
				NotificationControlSkinChanged(ctrl);
			}
			// Forms are excluded here even if they implement ISkinControl. Only their child
			// controls receive OnSkinChanged, while the form itself is still invalidated.
			if (control is ISkinControl && !(control is Form))
			{
				((ISkinControl)control).OnSkinChanged();
			}
			control.Invalidate();
		}

		public static void NotificationOpenFormsSkinChanged()
		{
			foreach (Form form in Application.OpenForms)
			{
				NotificationControlSkinChanged(form);
				form.Update();
			}
		}

		/// <summary>
		/// Drops the lookup cache without clearing loaded files. Handlers and every open form then
		/// redraw using the skins already in memory.
		/// </summary>
		public static void RefreshUI()
		{
			_lastSkinName = null;
			_lastSkinItem = null;
			SkinEngine.SendNotification(null, SkinNotifyType.UpdateSkin);
			NotificationOpenFormsSkinChanged();
		}

		//皮肤改变
		public static bool SendSkinChanged()
		{
			bool result = SkinEngine.SendSkinChanged(null, null, 0, true);
			return result;
		}

		//皮肤改变,有函数可以预先加载数据
        public static event SkinNotifyEvent SkinChanged;

        private static void DoSkinChanged()
        {
            if (SkinChanged != null)
            {
                SkinChanged(null, SkinNotifyType.SkinChanged);
            }
            SkinEngine.SendNotification(null, SkinNotifyType.SkinChanged);
            NotificationOpenFormsSkinChanged();
        }

		/// <summary>
		/// Order matters here. Clear runs first, then preload skins are loaded, then the caller's
		/// callback runs, then the SkinChanged event and registered handlers fire, and finally the
		/// open forms refresh. Each later step therefore sees the freshly loaded preload skins. The
		/// method always returns true.
		/// </summary>
		public static bool SendSkinChanged(BeforeSendChangeEvent ABeforeSendChange, object Src, int Param, bool ALoadPreload)
		{
			SkinEngine.Clear();
			if (ALoadPreload)
			{
				LoadPreloadSkins();
			}
			if (ABeforeSendChange != null)
			{
				ABeforeSendChange(null, Src, Param);
			}
			DoSkinChanged();
            return true;
		}

        //提供注册事件机制
        public static int RegisterNotification(SkinNotifyEvent AEvent)
		{
			// Returns the list position the handler had at the moment it was added.
			// UnRegisterNotification works by reference, not by this number.
			int newIdx = _EventList.Count;
			_EventList.Add(AEvent);
			return newIdx;
		}

		public static bool UnRegisterNotification(SkinNotifyEvent AEvent)
		{
			bool result = _EventList.Remove(AEvent);
			return result;
		}

		/// <summary>
		/// Handlers run in registration order. A handler that registers or unregisters during this
		/// loop changes the List during foreach, which throws InvalidOperationException.
		/// </summary>
		public static void SendNotification(object Sender, SkinNotifyType ANotifyType)
		{
			foreach (SkinNotifyEvent skinEvent in _EventList) {
				skinEvent(Sender, ANotifyType);
			}
		}

        //皮肤修改
        public static void MarkModified()
		{
			_modified = true;
		}

        //重新加载皮肤图片
		public static void LoadAllImage()
		{
			// Reloads images at all four levels: file, item, part and state. Each call passes true
			// to LoadImage.
			foreach (SkinFile skinFile in SkinEngine._Files)
			{
				skinFile.Image.LoadImage(true);
				foreach (SkinItem skinItem in skinFile.Items)
				{
					skinItem.Image.LoadImage(true);
					foreach (SkinItemPart skinPart in skinItem.Parts)
					{
						skinPart.Image.LoadImage(true);
						foreach (SkinItemState skinState in skinPart.States)
						{
							skinState.Image.LoadImage(true);
						}
					}
				}
			}
		}

		public static Image LoadImage(string fileName)
		{
			return SkinEngine.SkinReader.LoadSkinImage(fileName, string.Empty, string.Empty);
		}

        //添加图片列表
        public static void AddImage(string Name, SkinImage image)
		{
			// SortedList.Add throws ArgumentException when the name is already present, so names
			// must be unique until they are removed.
			_ImageList.Add(Name, image);
		}

		public static SkinImage AddImage(string Name, Bitmap image)
		{
			SkinImage si = new SkinImage(image);
			AddImage(Name, si);
			return si;
		}

		/// <summary>
		/// An empty or null name returns false without touching the list. Removing an entry does
		/// not dispose its image.
		/// </summary>
		public static bool RemoveImage(string Name)
		{
			return !string.IsNullOrEmpty(Name) && _ImageList.Remove(Name);
		}

		public static int RemoveImage(SkinImage image)
		{
			// Finds the image by reference and returns its former index, or -1 when it is absent.
			// The image is not disposed.
			int idx = _ImageList.IndexOfValue(image);
			if (idx >= 0)
			{
				_ImageList.RemoveAt(idx);
			}
			return idx;
		}

		//获取一个皮肤  
        public static SkinItem GetSkinItem(string SkinName)
		{
			SkinItem result = null;

			// The cache is checked only by name. A miss searches the files in list order, and the
			// first file containing the item wins.
			if (SkinName == _lastSkinName && _lastSkinItem != null)
			{
				result = _lastSkinItem;
			}
			else
			{
				foreach (SkinFile skinFile in Files)
				{
					result = skinFile.Items.Find(SkinName);
					if (result != null)
					{
						break;
					}
				}
				if (result != null)
				{
					_lastSkinItem = result;
					_lastSkinName = SkinName;
				}
			}

			return result;
		}

		//获取一个皮肤定义
		public static SkinItemPart GetSkinPart(string ItemName, int Part)
		{
			if (string.IsNullOrEmpty(ItemName))
			{
				return null;
			}
			SkinItemPart result = null;
			SkinItem skinItem = SkinEngine.GetSkinItem(ItemName);
			if (skinItem != null)
			{
				// Part 0 falls back to the item's DummyPart when no real part 0 exists. Any other
				// missing number yields null.
				result = skinItem.Find(Part);
				if (result == null && Part == 0)
				{
					result = skinItem.DummyPart;
				}
			}
			return result;
		}

		public static SkinItemPart GetSkinPart(string ItemName, string PartName)
		{
			if (string.IsNullOrEmpty(ItemName))
			{
				return null;
			}
			SkinItemPart result = null;
			SkinItem skinItem = SkinEngine.GetSkinItem(ItemName);
			if (skinItem != null)
			{
				result = skinItem.Find(PartName);
				if (result == null && string.IsNullOrEmpty(PartName))
				{
					result = skinItem.DummyPart;
				}
			}
			return result;
		}

        public static SkinItemPart GetSkinPart(string SkinName)
		{
			if (string.IsNullOrEmpty(SkinName))
			{
				return null;
			}
			SkinItemPart result = null;
			string itemName;string partName;
			// A part name that is empty or parses as an integer selects the numeric overload, with
			// empty meaning 0. For example, a part "2" calls GetSkinPart(item, 2), and a part
			// "Arrow" fails the parse and calls the string overload.
			if (SkinUtils.DecodeSkinName(SkinName, out itemName, out partName))
			{
				int partId = 0;
				if (string.IsNullOrEmpty(partName) || int.TryParse(partName, NumberStyles.Integer, CultureInfo.InvariantCulture, out partId))
				{
					result = GetSkinPart(itemName, partId);
				}
				else
				{
					result = GetSkinPart(itemName, partName);
				}
			}
			return result;
		}

		//下面的LoadSkinItem() & LoadSkinPart() 是为界面主动加载皮肤使用的
		//与上面不同之处在于更多考虑运行时性能，上面的代码在此可以使用

		//获取一个皮肤并且即时加载
        public static SkinItem LoadSkinItem(string SkinName)
		{
			if (string.IsNullOrEmpty(SkinName))
			{
				return null;
			}
			// Lookup order is: loaded files first, then the skin name used as a file name, then at
			// most one full enumeration of the active skin.
			SkinItem result = GetSkinItem(SkinName);
			if (result == null)
			{
				if (LoadSkin(SkinName) != null)
				{
					result = GetSkinItem(SkinName);
				}
				else if (AutoFullLoad && !_autoFullLoaded)
				{
					// The full load is tried once per Clear cycle. _autoFullLoaded is set even
					// when nothing loaded, so later misses do not rescan until the next Clear.
					if (LoadAllSkin() > 0)
					{
						result = GetSkinItem(SkinName);
					}
					_autoFullLoaded = true;
				}
			}
			return result;
		}

		public static SkinItemPart LoadSkinPart(string ItemName, int APartId)
		{
			SkinItemPart result = null;
			SkinItem skinItem = SkinEngine.LoadSkinItem(ItemName);
			if (skinItem != null)
			{
				result = skinItem.Find(APartId);
				if (result == null && APartId == 0)
				{
					result = skinItem.DummyPart;
				}
			}
			// A part whose grand-owner has been discarded is reported as missing. Callers such as
			// LoadSkinState then load a fresh part.
			if (result != null && result.Owner.Owner.IsDiscard)
			{
				result = null;
			}
			return result;
		}

		public static SkinItemPart LoadSkinPart(string ItemName, string APartId)
		{
			SkinItemPart result = null;
			SkinItem skinItem = SkinEngine.LoadSkinItem(ItemName);
			if (skinItem != null)
			{
				result = skinItem.Find(APartId);
				if (result == null && string.IsNullOrEmpty(APartId))
				{
					result = skinItem.DummyPart;
				}
			}
			if (result != null && result.Owner.Owner.IsDiscard)
			{
				result = null;
			}
			return result;
		}

		public static SkinItemPart LoadSkinPart(string SkinName)
		{
			SkinItemPart result = null;
			string itemName;string partName;
			if (SkinUtils.DecodeSkinName(SkinName, out itemName, out partName))
			{
				int partId = 0;
				if (string.IsNullOrEmpty(partName) || int.TryParse(partName, NumberStyles.Integer, CultureInfo.InvariantCulture, out partId))
				{
					result = LoadSkinPart(itemName, partId);
				}
				else
				{
					result = LoadSkinPart(itemName, partName);
				}
			}
			return result;
		}

		private static void LoadPreloadSkins()
		{
			foreach (string name in _preloadSkins)
			{
				LoadSkin(name);
			}
		}
		
		//---------属性入口---------
		
		public static SkinReader SkinReader
		{
			get
			{
				return SkinEngine._skinReader;
			}
			set
			{
				// Assigning the same reader again does nothing. Any new reader triggers a full
				// SendSkinChanged, with cache clearing, preloading and notification.
				if (value != SkinEngine._skinReader)
				{
					SkinEngine._skinReader = value;
					SkinEngine.SendSkinChanged();
				}
			}
		}

		public static int ActiveLangID
		{
			get
			{
				return _ActiveLangID;
			}
			set
			{
				_ActiveLangID = value;
			}
		}

		// 皮肤列表
		public static SkinFileList Files
		{
			get
			{
				return _Files;
			}
		}

		// 皮肤图片列表
		public static SkinImageList ImageList
		{
			get
			{
				return _ImageList;
			}
		}

        // 目标目录，是完整的路径
		public static string SkinPath
		{
			get
			{
				return SkinReader.SkinPath;
			}
			set
			{
				SkinReader.SkinPath = value;
			}
		}

        // 当前皮肤
		public static string ActiveSkin
		{
			get
			{
				return _skinReader.ActiveSkin;
			}
			set
			{
				_skinReader.ActiveSkin = value;
			}
		}

		// 是否修改过
		public static bool Modified
		{
			get
			{
				return _modified;
			}
		}

		// 是否自动全加载
		public static bool AutoFullLoad
		{
			get
			{
				return _autoFullLoad;
			}
			set
			{
				_autoFullLoad = value;
			}
		}

		// 预装皮肤列表
		public static StringCollection PreloadSkins
		{
			get
			{
				return _preloadSkins;
			}
		}
	}
	public abstract class SkinReader
	{
		public SkinReader()
		{
			_skinDir = "Skin";
			_activeSkin = "";
		}
		~SkinReader()
		{
		}
		//子类中实现
		public abstract int EnumSkin(EnumSkinCallback ACallback, object wParam, object lParam);

		public abstract int EnumSkinFile(EnumSkinFileCallback ACallback, object wParam, object lParam);

		public abstract bool ChangeSkin(string Skin);

		public abstract bool LoadSkinFile(ref string FileName, ref XmlDocument doc);

		public abstract Image LoadSkinImage(string FileName, string AType, string APath);

		//导出皮肤名称与值
		bool OnEnumSkinNameValue(string AName, string ADesc, object wParam, object lParam)
		{
			// The three callbacks receive the target collection through wParam. Each adds the skin
			// name, or for NameValueCollection the name with its description, and always returns
			// true so that enumeration runs to the end.
			if (wParam != null)
			{
				NameValueCollection lsNames = (NameValueCollection)wParam;
				lsNames.Add(AName, ADesc);
			}
			return true;
		}

		bool OnEnumSkinName(string AName, string ADesc, object wParam, object lParam)
		{
			if (wParam != null)
			{
				StringCollection sl = (StringCollection)wParam;
				sl.Add(AName);
			}
			return true;
		}

		bool OnEnumSkinNameStrings(string AName, string ADesc, object wParam, object lParam)
		{
			if (wParam != null)
			{
				List<string> sl = (List<string>)wParam;
				sl.Add(AName);
			}
			return true;
		}

		//搜索所有皮肤到列表
		public int LoadSkinList(NameValueCollection skinList)
		{
			// Returns 0 regardless of how many skins were found; the count is visible only in the
			// collection passed in.
			EnumSkin(OnEnumSkinNameValue, skinList, null);
			return 0;
		}

		public int LoadSkinList(StringCollection skinList)
		{
			EnumSkin(OnEnumSkinName, skinList, null);
			return 0;
		}

		public int LoadSkinList(List<string> skinList)
		{
			EnumSkin(OnEnumSkinNameStrings, skinList, null);
			return 0;
		}

		public string[] LoadSkinList()
		{
			List<string> list = new List<string>();
			LoadSkinList(list);
			return list.ToArray();
		} 
		
		public virtual string SkinPath
		{
			get
			{
				return _skinDir;
			}
			set
			{
			}
		}

		public string SkinDir
		{
			get
			{
				return _skinDir;
			}
			set
			{
				// Changing the directory immediately re-resolves the active skin against it. The
				// result of ChangeSkin is ignored.
				if (value != _skinDir)
				{
					_skinDir = value;
					ChangeSkin(_activeSkin);
				}
			}
		}

		public string ActiveSkin
		{
			get
			{
				return _activeSkin;
			}
			set
			{
				// ChangeSkin is called only when the value differs. The base setter stores the
				// name only on success, though subclasses may already set _activeSkin inside
				// ChangeSkin.
				if (value != _activeSkin && ChangeSkin(value))
				{
					_activeSkin = value;
				}
			}
		}

		//私有变量
		protected string _skinDir;
		protected string _activeSkin;
	}
	//---------------------------------------------
	//从文件获取数据的实现
	public class FileSkinReader : SkinReader
	{
		public FileSkinReader()
		{
			_skinPath = "";
			_skinFileExt = "xml";
		}

		//枚举皮肤名
		public override int EnumSkin(EnumSkinCallback ACallback, object wParam, object lParam)
		{
			int result = 0;
			// _skinDir is used as given. A relative value such as the default "Skin" resolves
			// against the process's current directory, not the application directory.
			if (string.IsNullOrEmpty(_skinDir))
			{
				return result;
			}
			DirectoryInfo dir = new DirectoryInfo(_skinDir);
			if (!dir.Exists)
			{
				return 0;
			}
			DirectoryInfo[] dirs = dir.GetDirectories();
			foreach (DirectoryInfo subDir in dirs)
			{
				// A callback returning false stops the scan, and the result then counts only the
				// directories accepted before it.
				if (!ACallback(subDir.Name, "", wParam, lParam))
				{
					break;
				}
				result++;
			}
			return result;
		}

		//枚举皮肤中的所有文件
		public override int EnumSkinFile(EnumSkinFileCallback ACallback, object wParam, object lParam)
		{
			int result = 0;
			if (string.IsNullOrEmpty(_skinPath))
			{
				return result;
			}

			DirectoryInfo dir = new DirectoryInfo(_skinPath);
			if (!dir.Exists)
			{
				return 0;
			}

			// The exact-extension check below is needed because, on Windows, a three-character
			// pattern such as "*.xml" also matches longer extensions that start with it.
			string ext = String.Format(".{0}", _skinFileExt);
			FileInfo[] files = dir.GetFiles(String.Format("*.{0}", _skinFileExt), SearchOption.TopDirectoryOnly);
			foreach (FileInfo file in files)
			{
				if (SkinUtils.SameText(file.Extension, ext)) {
					string skinFile = Path.Combine(_skinPath, file.Name);
					if (!ACallback(skinFile, wParam, lParam))
					{
						break;
					}
					result++;
				}
			}
			return result;
		}

		//通过名字定位目录名
		public override bool ChangeSkin(string Skin)
		{
			string skinPath;
			// A name containing a backslash is taken as the skin folder path itself. Otherwise it
			// is a folder under SkinDir expanded against the application directory. A null name
			// throws NullReferenceException here.
			if (Skin.IndexOf('\\') >= 0)
			{
				skinPath = Skin;
			}
			else
			{
				skinPath = SkinUtils.ExpandAppDirFileName(this.SkinDir, Skin);
			}

			// The name and path are stored before existence is checked, so a failed change still
			// moves this reader to the new location. Assigning SkinPath fires SendSkinChanged
			// whenever the path differs.
			_activeSkin = Skin;
			this.SkinPath = skinPath;
			DirectoryInfo info = new DirectoryInfo(skinPath);
			if (info.Exists)
			{
				FileInfo[] files = info.GetFiles(String.Format("*.{0}", _skinFileExt));
				// A skin counts as present only if its folder holds at least one file with the
				// skin extension.
				return files.Length > 0;
			}
			return false;
		}

		//从文件中获取皮肤，FileName可以为 
		// []Name 在皮肤目录中的文件,可以忽略
		// SkinName//Name
		// FullPath +  Name : 路径+ 文件名
		public override bool LoadSkinFile(ref string FileName, ref XmlDocument doc)
		{
			string path;
            // A name with any directory part is used as is. A bare name is placed under the active
            // skin path. For example, "Controls" with skin path "Skin\Blue" becomes
            // "Skin\Blue\Controls" and then "Skin\Blue\Controls.xml".
            bool bRooted = !string.IsNullOrEmpty(Path.GetDirectoryName(FileName));
			if (bRooted)
			{
				path = FileName;
			}
			else if (!string.IsNullOrEmpty(_skinPath))
			{
				path = Path.Combine(_skinPath, FileName);
			}
			else
			{
				path = FileName;
			}
			// The extension test looks at the name as passed in, not at the combined path.
			if (string.IsNullOrEmpty(Path.GetExtension(FileName)))
			{
				path = Path.ChangeExtension(path, _skinFileExt);
			}
			doc = new XmlDocument();
			// With no resolver, the document loader does not fetch external DTDs or entities that
			// the XML refers to.
			doc.XmlResolver = null;
			if (File.Exists(path))
			{
				doc.Load(path);
				// On success the caller's FileName is replaced with the resolved path.
				FileName = path;
			}
			else
			{
				return false;
			}
			return true;
		}

		//装载图片
		public override Image LoadSkinImage(string FileName, string AType, string APath)
		{
			if (string.IsNullOrEmpty(FileName))
			{
				return null;
			}
			string path;
			// Names starting with '.' are always treated as relative even when Path.IsPathRooted
			// says otherwise. The search order is then APath, then SkinPath, then the bare name.
			if (Path.IsPathRooted(FileName) && FileName[0] != '.')
			{
				path = FileName;
			}
			else
			{
				if (!string.IsNullOrEmpty(APath))
				{
					path = Path.Combine(APath, FileName);
				}
				else if (!string.IsNullOrEmpty(SkinPath))
				{
					path = Path.Combine(SkinPath, FileName);
				}
				else
				{
					path = FileName;
				}
			}
			if (File.Exists(path))
			{
				// Image.FromFile keeps the file open for as long as the returned image lives.
				return Image.FromFile(path);
			}
			return null;
		}

		//属性
		public override string SkinPath
		{
			get
			{
				return _skinPath;
			}
			set
			{
				// Only a real change raises SendSkinChanged, which also clears the engine's loaded
				// files and cached images.
				if (value != _skinPath)
				{
					_skinPath = value;
					SkinEngine.SendSkinChanged();
				}
			}
		}

		public string SkinFileExt
		{
			get
			{
				return _skinFileExt;
			}
			set
			{
				if (value != _skinFileExt)
				{
					_skinFileExt = value;
				}
			}
		}

		//属性变量
		string _skinPath;

		string _skinFileExt;
	}


	public class PackageSkinReader : SkinReader
	{
		public PackageSkinReader(string skinDir, string pkgPassword, string pkgExtension)
		{
			this._skinDir = skinDir;
			this._skinPassword = pkgPassword;
			// A null or empty extension falls back to "skin". Skin XML inside a package always
			// uses "xml" unless SkinFileExt is changed.
			this._skinPackageExt = (!string.IsNullOrEmpty(pkgExtension)) ? pkgExtension : "skin";
			this._skinFileExt = "xml";
		}

        public static bool CheckIsPackageFile(string path)
        {
            // Zip File header signature
            using (BinaryReader b = new BinaryReader(File.OpenRead(path)))
            {
                // Reads the first four bytes as a little-endian unsigned integer. A file shorter
                // than four bytes throws EndOfStreamException.
                uint l = b.ReadUInt32();
                return l == 0x04034b50;
            }
        }

		public override bool ChangeSkin(string activeSkin)
		{
			DirectoryInfo dir = new DirectoryInfo(this._skinDir);
			if (dir.Exists)
			{
				try
				{
					// Packages are tried in GetFiles order, and the first one containing the skin
					// wins. Any exception, including one from a wrong password or a short file,
					// shows its message and ends the search with false.
					foreach (FileInfo packageFile in dir.GetFiles(String.Format("*.{0}", this._skinPackageExt)))
					{
						if (PackageSkinReader.CheckIsPackageFile(packageFile.FullName) && this.ChangeSkin(packageFile, activeSkin))
						{
							return true;
						}
					}
				}
				catch (Exception exception)
				{
					MessageBox.Show(exception.Message);
				}
			}
			return false;
		}

		private bool ChangeSkin(FileInfo fileInfo, string activeSkin)
		{
			using (ZipInputStream stream = new ZipInputStream(fileInfo.OpenRead()))
			{
				ZipEntry entry;

				if (!string.IsNullOrEmpty(this._skinPassword))
				{
					stream.Password = this._skinPassword;
				}
				while ((entry = stream.GetNextEntry()) != null)
				{
					// Matching needs an explicit directory entry named "skin/", ignoring case. A
					// package that lists only file entries for that folder is not recognised.
					// Success records the package path and skin name without raising any
					// notification.
					if (entry.IsDirectory && string.Equals(entry.Name, activeSkin + "/", StringComparison.CurrentCultureIgnoreCase))
					{
						this._skinPackageName = fileInfo.FullName;
						this._activeSkin = activeSkin;
						return true;
					}
				}
			}
			return false;
		}

		public override int EnumSkin(EnumSkinCallback ACallback, object wParam, object lParam)
		{
			int skinCount = 0;
			DirectoryInfo dir = new DirectoryInfo(this._skinDir);
			if (dir.Exists)
			{
				foreach (FileInfo packageFile in dir.GetFiles(String.Format("*.{0}", this._skinPackageExt)))
				{
					if (PackageSkinReader.CheckIsPackageFile(packageFile.FullName))
					{
						using (ZipInputStream stream = new ZipInputStream(packageFile.OpenRead()))
						{
							ZipEntry entry;

							if (!string.IsNullOrEmpty(this._skinPassword))
							{
								stream.Password = this._skinPassword;
							}
							while ((entry = stream.GetNextEntry()) != null)
							{
								// Only top-level directory entries count as skins. For example,
								// "Blue/" passes, while "Blue/images/" contains a slash after
								// trimming and is skipped. The same skin name found in two
								// packages is reported twice.
								string name = entry.Name.TrimEnd(new char[] { '/' });
								if (entry.IsDirectory && !name.Contains("/"))
								{
									if (!ACallback(name, string.Empty, wParam, lParam))
									{
										return skinCount;
									}
									skinCount++;
								}
							}
						}
					}
				}
			}
			return skinCount;
		}

		public override int EnumSkinFile(EnumSkinFileCallback ACallback, object wParam, object lParam)
		{
			int fileCount = 0;
			if (string.IsNullOrEmpty(this._skinPackageName))
			{
				return fileCount;
			}
			FileInfo info = new FileInfo(this._skinPackageName);
			if (info.Exists)
			{
				using (ZipInputStream stream = new ZipInputStream(File.OpenRead(this._skinPackageName)))
				{
					ZipEntry entry;
					if (!string.IsNullOrEmpty(this._skinPassword))
					{
						stream.Password = this._skinPassword;
					}
					while ((entry = stream.GetNextEntry()) != null)
					{
						// All file entries below the active skin folder qualify, including those
						// in nested subfolders. The callback receives the full entry name, such as
						// "Blue/Controls.xml".
						if (entry.IsFile && entry.Name.StartsWith(this._activeSkin + "/", StringComparison.CurrentCultureIgnoreCase))
						{
							string extension = Path.GetExtension(entry.Name).TrimStart(new char[] { '.' });
							// This comparison is ordinal and therefore case-sensitive, unlike the
							// case-insensitive folder match just above.
							if (string.Equals(extension, this._skinFileExt))
							{
								if (!ACallback(entry.Name, wParam, lParam))
								{
									break;
								}
								fileCount++;
							}
						}
					}
				}
			}
			return fileCount;
		}

		public override bool LoadSkinFile(ref string FileName, ref XmlDocument doc)
		{
			FileInfo info = new FileInfo(this._skinPackageName);
			if (info.Exists)
			{
				// Backslashes are converted because zip entry names use '/'. For example,
				// "Blue\Controls" becomes "Blue/Controls" and then "Blue/Controls.xml". A bare
				// "Controls" matches only an entry at the package root.
				string entryName = (FileName == null) ? string.Empty : FileName.Replace('\\', '/');
				if (string.IsNullOrEmpty(Path.GetExtension(FileName)))
				{
					entryName = Path.ChangeExtension(entryName, this._skinFileExt);
				}
				using (ZipInputStream stream = new ZipInputStream(File.OpenRead(this._skinPackageName)))
				{
					ZipEntry entry;
					if (!string.IsNullOrEmpty(this._skinPassword))
					{
						stream.Password = this._skinPassword;
					}
					while ((entry = stream.GetNextEntry()) != null)
					{
						if (entry.IsFile && string.Equals(entry.Name, entryName, StringComparison.CurrentCultureIgnoreCase))
						{
							FileName = entryName;
							doc = new XmlDocument();
							doc.XmlResolver = null;
							// After a matching GetNextEntry, the stream reads that entry's
							// contents, so the XML is parsed straight from the package without
							// extracting it.
							doc.Load(stream);
							return true;
						}
					}
				}
			}
			return false;
		}

		public override Image LoadSkinImage(string FileName, string AType, string APath)
		{
			if (string.IsNullOrEmpty(FileName))
			{
				return null;
			}
			FileInfo info = new FileInfo(this._skinPackageName);
			if (info.Exists)
			{
				using (ZipInputStream zipInput = new ZipInputStream(File.OpenRead(this._skinPackageName)))
				{
					ZipEntry zipEntry;

					if (!string.IsNullOrEmpty(this._skinPassword))
					{
						zipInput.Password = this._skinPassword;
					}
					string imageEntryName;
					// The ".." test must come before the "." test because "." also prefixes "..".
					// For example, "../shared.png" maps to "shared.png" at the package root, and
					// "./a.png" maps to "Blue/a.png" when the active skin is "Blue".
					if (FileName.StartsWith(".."))
					{
						imageEntryName = Path.GetFileName(FileName);
					}
					else if (FileName.StartsWith("."))
					{
						imageEntryName = Path.Combine(this.ActiveSkin, Path.GetFileName(FileName));
					}
					else if (!string.IsNullOrEmpty(APath))
					{
						imageEntryName = Path.Combine(APath, FileName);
					}
					else
					{
						imageEntryName = Path.Combine(this.ActiveSkin, FileName);
					}
					// Path.Combine uses backslashes on Windows, so they are converted to match zip
					// entry names.
					imageEntryName = imageEntryName.Replace('\\', '/');
					while ((zipEntry = zipInput.GetNextEntry()) != null)
					{
						if (zipEntry.IsFile && string.Equals(zipEntry.Name, imageEntryName, StringComparison.CurrentCultureIgnoreCase))
						{
							// Copies the entry into a seekable memory stream that stays alive with
							// the image, since Image.FromStream needs its stream for later use.
							MemoryStream imageData = new MemoryStream();
							zipInput.CopyTo(imageData);
							imageData.Position = 0;
							Image img = Image.FromStream(imageData, false, false);
							return img;
						}
					}
				}
			}
			return null;
		}

		public string PackagePath
		{
			get
			{
				return this._skinPackageName;
			}
			set
			{
				if (value != this._skinPackageName)
				{
					this._skinPackageName = value;
					SkinEngine.SendSkinChanged();
				}
			}
		}

		public override string SkinPath
		{
			get
			{
				// Reports the expanded skin directory plus the active skin name, even though files
				// are read from the package. Assigning this property has no effect.
				return Path.Combine(SkinUtils.ExpandAppFileName(this.SkinDir), this._activeSkin);
			}
			set
			{
			}
		}

		public string SkinFileExt
		{
			get
			{
				return this._skinFileExt;
			}
			set
			{
				if (value != this._skinFileExt)
				{
					this._skinFileExt = value;
				}
			}
		}

		string _skinPackageName;
		string _skinPackageExt;
		string _skinPassword;
		string _skinFileExt;
	}
}
