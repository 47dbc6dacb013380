/*
 * Wraps native WSUtilities.dll functions that load a customization XML file and read string and
 * boolean settings per language, caching a fixed set of pages, IDs and flags in static fields.
 * Init loads the file, records the language and, only when loading succeeds, fills the cache
 * through LoadDefaultInfosInno; assigning a different LanguageCode refills it for the new
 * language. The cached getters return trimmed copies, so before a successful Init they return the
 * field initializers. OpenUrl and OpenUrlHide pass URLs to the native opener and start
 * iexplore.exe with the URL when that call returns false. All state is static and shared across
 * the process.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

namespace Syromex.CBS.DrFone
{
    public class CustomizeClient
    {

        /// <summary>
        /// Values passed as an int to CustomizeNameEnumeratorW to pick which kind of names to
        /// enumerate; GetSupportLang uses LanguageName.
        /// </summary>
        private enum NameEnumertorType : int
        {
            LanguageName = 0,
            SettingName = 1,
            URLName = 2
        }

        /// <summary>
        /// Capacity in characters of the StringInfo buffer; the same number is passed as valueSize
        /// so the native side knows how much it may write.
        /// </summary>
        const int MAX_URL_LEN = 1024;
        /// <summary>
        /// Capacity in characters of the buffer that receives each enumerated name in
        /// GetSupportLang.
        /// </summary>
        const int MAX_SETTING_LEN = 128;

        [DllImport("WSUtilities.dll", CharSet = CharSet.Unicode)]
        private static extern bool LoadCustomizeXMLFileW([MarshalAs(UnmanagedType.LPTStr)]string fileName);

        /// <summary>
        /// Writes the setting into value, limited to valueSize characters; StringInfo passes an
        /// empty type with size 0.
        /// </summary>
        [DllImport("WSUtilities.dll", CharSet = CharSet.Unicode)]
        private static extern bool ReadCustomizeInfoW([MarshalAs(UnmanagedType.LPTStr)] string name, [MarshalAs(UnmanagedType.LPTStr)] string language, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder value, long valueSize, [MarshalAs(UnmanagedType.LPTStr)] string type, long typeSize);

        /// <summary>
        /// The returned bool is the setting itself, so a false setting and a failed read look the
        /// same to the caller.
        /// </summary>
        [DllImport("WSUtilities.dll", CharSet = CharSet.Unicode)]
        private static extern bool ReadCustomizeBoolInfoW([MarshalAs(UnmanagedType.LPTStr)] string name, [MarshalAs(UnmanagedType.LPTStr)] string language);

        /// <summary>
        /// Returns a handle that must be passed to ReleaseCustomizeNameEnumerator once enumeration
        /// ends.
        /// </summary>
        [DllImport("WSUtilities.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CustomizeNameEnumeratorW(int entorType, [MarshalAs(UnmanagedType.LPTStr)] string valueType, [MarshalAs(UnmanagedType.LPTStr)] string language);

        [DllImport("WSUtilities.dll", CharSet = CharSet.Unicode)]
        private static extern bool EnumerateCustomizeNameW(IntPtr enumerator, [MarshalAs(UnmanagedType.LPTStr)]StringBuilder value, long valueSize);

        [DllImport("WSUtilities.dll", CharSet = CharSet.Unicode)]
        private static extern void ReleaseCustomizeNameEnumerator(IntPtr enumerator);

        /// <summary>
        /// Returns false when the URL could not be opened, which OpenUrl and OpenUrlHide treat as
        /// the signal to fall back to iexplore.exe.
        /// </summary>
        [DllImport("WSUtilities.dll", CharSet = CharSet.Unicode)]
        private static extern bool WSOpenURLW(
            [MarshalAs(UnmanagedType.LPTStr)] string strURL,    // URL
            int nOpenMode                  // 打开的类型（正常或者静态） 
            );

        #region Init Load

        /// <summary>
        /// m_currentLang is assigned even when loading fails, so the cache keeps its defaults while
        /// later reads use the new language; a later LanguageCode assignment of that same value
        /// does not reload, since SetLanguage only acts on a change.
        /// </summary>
        public static bool Init(String customizeConfigFile, LanguageCode defLanguageCode)
        {
            bool result = CustomizeClient.LoadCustomizeXMLFileW(customizeConfigFile);
            m_currentLang = defLanguageCode;
            if (result)
            {
                LoadDefaultInfosInno(m_currentLang);
            }
            return result;
        }

        /// <summary>
        /// Reads fresh from the native side on every call for m_currentLang; on failure it returns
        /// String.Empty rather than null, which the getters rely on when they call Trim.
        /// </summary>
        public static string StringInfo(string itemName)
        {
            StringBuilder info = new StringBuilder(MAX_URL_LEN); // 1024-L'\0' FOR PATH URL

            string lang = m_currentLang.ToString();

            if (CustomizeClient.ReadCustomizeInfoW(itemName, lang, info, MAX_URL_LEN, String.Empty, 0))
            {
                return info.ToString();
            }

            return String.Empty;
        }

        /// <summary>
        /// Uncached like StringInfo; the value comes straight from ReadCustomizeBoolInfoW for the
        /// current language.
        /// </summary>
        public static bool BoolInfo(string itemName)
        {
            string lang = m_currentLang.ToString();
            return CustomizeClient.ReadCustomizeBoolInfoW(itemName, lang);
        }

        #endregion

        #region public properties

        /// <summary>
        /// Each read runs a new enumeration and returns a new list, so callers should keep the
        /// result instead of reading it in a loop.
        /// </summary>
        public static List<String> SupportLanguage
        {
            get { return CustomizeClient.GetSupportLang(); }
        }

        /// <summary>
        /// The setter goes through SetLanguage, which reloads every cached field only when the
        /// value differs from the current one.
        /// </summary>
        public static LanguageCode LanguageCode
        {
            get { return m_currentLang; }
            set { CustomizeClient.SetLanguage(value); }
        }

        #endregion

        #region Instance method
        /// <summary>
        /// Null or empty URLs are ignored; bJumed true together with CBSJumpType Hide forces static
        /// mode 1, otherwise mode 0 is used.
        /// </summary>
        public static void OpenUrl(string strURL, bool bJumed = false)
        {
            if (String.IsNullOrEmpty(strURL))
            {
                return;
            }


            int nOpenMode = 0;   // 0：normal  1：static 

            // 如果配置为跳转限制，则强制跳转为静态页面
            if (bJumed && (CustomizeClient.CBSJumpType == CBSJumpType.Hide))
            {
                nOpenMode = 1;
            }

            try
            {
                // 调用第三方的打开URL；如果调用失败，则强制调用IE打开URL
                bool nRet = WSOpenURLW(strURL, nOpenMode);   // 调用
                if (!nRet)
                {
                    // Double quotes become %22 so the URL stays one quoted argument, e.g. a"b
                    // gives -new "a%22b".
                    string strAguments = "-new \"" + strURL.Replace("\"", "%22") + "\"";
                    System.Diagnostics.ProcessStartInfo startInfo =
                                 new System.Diagnostics.ProcessStartInfo("iexplore.exe", strAguments);
                    System.Diagnostics.Process.Start(startInfo);
                }

            }
            catch (Exception e)
            {
                // Exceptions from the native call or from Process.Start are only traced, so a
                // failed open never reaches the caller.
                System.Diagnostics.Trace.WriteLine("OpenUrl :" + e.Message);
            }
        }


        /// <summary>
        /// 打开静态页面
        /// </summary>
        public static void OpenUrlHide(string strURL)
        {
            if (String.IsNullOrEmpty(strURL))
            {
                return;
            }


            // Always static mode 1, whatever CBSJumpType says; the fallback and error handling
            // match OpenUrl.
            int nOpenMode = 1;   // 0：normal  1：static 

            try
            {
                // 调用第三方的打开URL；如果调用失败，则强制调用IE打开URL
                bool nRet = WSOpenURLW(strURL, nOpenMode);   // 调用
                if (!nRet)
                {
                    string strAguments = "-new \"" + strURL.Replace("\"", "%22") + "\"";
                    System.Diagnostics.ProcessStartInfo startInfo =
                                 new System.Diagnostics.ProcessStartInfo("iexplore.exe", strAguments);
                    System.Diagnostics.Process.Start(startInfo);
                }

            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("OpenUrl :" + e.Message);
            }
        }



        public static void OpenStaticURL(string url)
        {
            // Unlike OpenUrl there is no empty check, no fallback and no catch, and the native
            // result is ignored.
            CustomizeClient.WSOpenURLW(url, 1);
        }
        #endregion

        #region property getter and setter

        /// <summary>
        /// Every string field starts as String.Empty and StringInfo never returns null, so Trim
        /// always has a string to work on.
        /// </summary>
        public static string PID
        {
            get { return m_PID.Trim(); }
        }

        public static string OrderPage
        {
            get { return m_OrderPage.Trim(); }
        }

        public static string InstallJumpPage
        {
            get { return m_InstallJumpPage.Trim(); }
        }

        public static string UninstallJumpPage
        {
            get { return m_UninstallJumpPage.Trim(); }
        }

        public static string RegisterJumpPage
        {
            get { return m_RegisterJumpPage.Trim();  }
        }

        public static string UpdateJumpPage
        {
            get { return m_UpdateJumpPage.Trim(); }
        }

        public static string HomePage
        {
            get { return m_HomePage.Trim(); }
        }

        public static string ProductPage
        {
            get { return m_ProductPage.Trim(); }
        }

        public static string SupportPage
        {
            get { return m_SupportPage.Trim(); }
        }

        public static string ContactPage
        {
            get { return m_ContactPage.Trim(); }
        }

        public static string HelpOnlinePage
        {
            get { return m_HelpOnlinePage.Trim(); }
        }

        public static CustomizeType CustomizeType
        {
            get { return m_CustomizeType; }
        }

        public static CBSJumpType CBSJumpType
        {
            get { return m_CBSJumpType; }
        }

        public static string AID
        {
            get { return m_AID.Trim();  }
        }

        /// <summary>
        /// Backed by the setting key "EnableAD", spelled differently from the property name.
        /// </summary>
        public static bool EnabelAD
        {
            get { return m_EnabelAD; }
        }

        public static bool EnableUpdate
        {
            get { return m_EnableUpdate; }
        }

        public static bool TipsEnable
        {
            get { return m_TipsEnable;  }
        }

        public static bool EnableProductSuit
        {
            get { return m_EnableProductSuit;  }
        }
        #endregion

        #region private method

        private static void LoadDefaultInfosInno(LanguageCode languageCode)
        {
            // Every read uses m_currentLang, so both callers assign it before calling.
            m_OrderPage = CustomizeClient.StringInfo("OrderPage");
            m_InstallJumpPage = CustomizeClient.StringInfo("InstallJumpPage");
            m_UninstallJumpPage = CustomizeClient.StringInfo("UninstallJumpPage");
            m_RegisterJumpPage = CustomizeClient.StringInfo("RegisterJumpPage");
            m_UpdateJumpPage = CustomizeClient.StringInfo("UpdateJumpPage");
            m_HomePage = CustomizeClient.StringInfo("HomePage");
            m_ProductPage = CustomizeClient.StringInfo("ProductPage");
            m_SupportPage = CustomizeClient.StringInfo("SupportPage");
            m_ContactPage = CustomizeClient.StringInfo("ContactPage");
            m_HelpOnlinePage = CustomizeClient.StringInfo("HelpOnlinePage");
            m_AID = CustomizeClient.StringInfo("AID");
            m_PID = CustomizeClient.StringInfo("PID");
            m_EnabelAD = CustomizeClient.BoolInfo("EnableAD");
            m_EnableUpdate = CustomizeClient.BoolInfo("EnableUpdate");
            m_TipsEnable = CustomizeClient.BoolInfo("TipsEnable");
            m_EnableProductSuit = CustomizeClient.BoolInfo("EnableProductSuit");
            // A missing CBSJumpType key reads as an empty string and maps to Hide, whereas before
            // any load the field holds Jump.
            m_CBSJumpType = CustomizeClient.StringToCBSJumpType(CustomizeClient.StringInfo("CBSJumpType"));
            m_CustomizeType = CustomizeClient.StringToCustomizeType(CustomizeClient.StringInfo("CustomizeType"));
        }

        private static void SetLanguage(LanguageCode languageCode)
        {
            // Reloading only on change means setting the current language again never rereads the
            // file.
            if (languageCode != m_currentLang)
            {
                m_currentLang = languageCode;
                LoadDefaultInfosInno(m_currentLang);
            }
        }

        private static List<String> GetSupportLang()
        {
            List<String> LangList = new List<string>();

            StringBuilder value = new StringBuilder(MAX_SETTING_LEN);
            // The enumerator is created for the current language with an empty value type.
            IntPtr enumertor = CustomizeNameEnumeratorW((int)NameEnumertorType.LanguageName, String.Empty, m_currentLang.ToString());

            while (EnumerateCustomizeNameW(enumertor, value, MAX_SETTING_LEN))
            {
                // The same buffer is passed on every call (a string is immutable, and a runtime
                // may pass it as a copy), so each name is added as a string of its own.
                LangList.Add(value.ToString());
            }

            // The handle is released once the loop ends and must not be used afterwards.
            ReleaseCustomizeNameEnumerator(enumertor);

            return LangList;
        }
        /// <summary>
        /// ConvertStringJumpType
        /// </summary>
        private static CBSJumpType StringToCBSJumpType(string jumpType)
        {
            // Comparisons ignore case under the current culture: "jump" gives Jump, "DISABLE"
            // gives Disable, and "" or any other text gives Hide.
            if (jumpType.Equals("Jump", StringComparison.CurrentCultureIgnoreCase))
            {
                return CBSJumpType.Jump;
            }
            if (jumpType.Equals("Disable", StringComparison.CurrentCultureIgnoreCase))
            {
                return CBSJumpType.Disable;
            }

            return CBSJumpType.Hide;
        }

        private static CustomizeType StringToCustomizeType(string customizeType)
        {
            // "dr" gives DR, "NORMAL" gives Normal, and anything else, including an empty string,
            // gives None.
            if (customizeType.Equals("DR", StringComparison.CurrentCultureIgnoreCase))
            {
                return CustomizeType.DR;
            }
            if (customizeType.Equals("Normal", StringComparison.CurrentCultureIgnoreCase))
            {
                return CustomizeType.Normal;
            }


            return CustomizeType.None;      // Otherwis just default 
        }

        #endregion

        #region Static Method
        /// <summary>
        /// Falls back to ENG when the text is not an exact member name.
        /// </summary>
        public static LanguageCode StringToLanguageCode(String language)
        {
            LanguageCode langCode = LanguageCode.ENG;

            // IndexOf compares case-sensitively against the enum names, so a lowercase form of a
            // member or a numeric string fails here and yields ENG even though Parse would ignore
            // case; null also finds no match.
            if (Array.IndexOf(Enum.GetNames(typeof(LanguageCode)), language) != -1)
            {
                langCode = (LanguageCode)Enum.Parse(typeof(LanguageCode), language, true);
            }

            return langCode;
        }
        #endregion
        #region private fields
        /// <summary>
        /// Until Init succeeds these initializers are what the getters return, with every flag true
        /// and the jump type Jump.
        /// </summary>
        static LanguageCode m_currentLang = LanguageCode.ENG;
        static string m_OrderPage = String.Empty;
        static string m_InstallJumpPage = String.Empty;
        static string m_UninstallJumpPage = String.Empty;
        static string m_RegisterJumpPage = String.Empty;
        static string m_UpdateJumpPage = String.Empty;
        static string m_HomePage = String.Empty;
        static string m_ProductPage = String.Empty;
        static string m_SupportPage = String.Empty;
        static string m_ContactPage = String.Empty;
        static string m_HelpOnlinePage = String.Empty;
        static string m_AID = String.Empty;
        static string m_PID = String.Empty;
        static bool m_EnabelAD = true;
        static bool m_EnableUpdate = true;
        static bool m_TipsEnable = true;
        static bool m_EnableProductSuit = true;
        static CustomizeType m_CustomizeType = CustomizeType.None;
        static CBSJumpType m_CBSJumpType = CBSJumpType.Jump;

        #endregion
    }
}
