/*
 * Describes one updatable package or product for callers outside the filter. A package entry is
 * filled from its update registry key, from INI data for a new package, or from the package XML.
 * Product entries are copied from a filter's product items by GetProductList. Copied entries keep
 * the filter and the source item, so setting Except forwards the change back to that filter. The
 * CDN path, encoding key and delay come from the protocol through SetCDN.
 */
using SolneNo.UpdateCheck.UpdateControl.Filter;
using SolneNo.UpdateCheck.UpdateControl.Protocol;
using SolneNo.UpdateCheck.UpdateControl.Util;
using Microsoft.Win32;
using System;
using System.Collections;

namespace SolneNo.UpdateCheck.UpdateControl
{
    public class UpdateItem
    {
        private static string REG_KEY_PRODUCTNAME = "ProductName";
        private static string REG_KEY_PRODUCT = "Product";
        private static string REG_KEY_PROJECT = "Project";
        private static string REG_KEY_Delta = "Delta";
        private static string REG_KEY_PRODUCTPATH = "ProductPath";
        private static string REG_KEY_PATH = "Path";
        private static string REG_KEY_UPDATEVERSION = "UpdateVersion";

        private string m_name = string.Empty;
        private string m_product = string.Empty;
        private int m_productVersion = 0;
        private string m_updateVersion = string.Empty;
        private string m_installVersion = string.Empty;
        private Uri m_updateInfoUri = null;
        private bool m_enableSelect = false;
        public bool m_isLatest = true;
        private UpdateServerResult m_error;
        private string m_cdnPath = string.Empty;
        private string m_encodingKey = string.Empty;

        private FilterInterface m_filter = null;

        private int m_delayTime = 0;
        private bool m_newRelease = false;
        private bool m_isShow = true;
        private string m_oldVersion = string.Empty;
        private string m_newVersion = string.Empty;

        private object m_referenceEngineItem = null;

        /// <summary>
        /// The setter forwards the change to the filter along with the source product item;
        /// assigning the field directly skips that call.
        /// </summary>
        private bool m_except = false;
        public bool Except
        {
            get
            {
                return m_except;
            }
            set
            {
                m_except = value;

                if (m_filter != null)
                {
                    m_filter.ExceptItem(m_referenceEngineItem, m_except);
                }
            }
        }

        

        public UpdateItem()
        {
            m_error = UpdateServerResult.OK;
        }

        /// <summary>
        /// Returns false when the key is missing or its Product value does not equal the path it
        /// was opened with. The install version joins the values present as product;project;delta,
        /// for example "P;X;3", skipping any that are absent.
        /// </summary>
        internal bool Initialize(string regProductPath)
        {
            object value;
            RegistryKey regKey = null;

            RegistryConfig.OpenUpdateHKLM(ref regKey, regProductPath);

            if (regKey == null)
            {
                return false;
            }

            value = regKey.GetValue(REG_KEY_PRODUCT);
            if (value != null)
            {
                m_product = value.ToString();
                m_installVersion = value.ToString();
            }


            if (m_product != regProductPath)
            {
                regKey.Close();
                return false;
            }

            value = regKey.GetValue(REG_KEY_PROJECT);
            if (value != null)
            {
                m_installVersion = m_installVersion + ";" + value.ToString();
            }

            value = regKey.GetValue(REG_KEY_Delta);
            if (value != null)
            {
                m_installVersion = m_installVersion + ";" + value.ToString();
            }

            value = regKey.GetValue(REG_KEY_PRODUCTNAME);
            if (value != null)
            {
                m_name = value.ToString();
            }

            value = regKey.GetValue(REG_KEY_UPDATEVERSION);
            if (value != null)
            {
                m_updateVersion = value.ToString();
            }

            regKey.Close();

            return true;
        }

        internal void Initialize(string package, string iniPath)
        {
            // Takes the display name from the package's INI Name key and resets the product
            // version to 0.
            m_name = INIManager.GetString(package, _IniMain.Key.Name, package, iniPath);
            m_product = package;
            m_productVersion = 0;
        }

        internal void InitializeNewPackage(string package, string iniPath)
        {
            m_newRelease = true;
            Initialize(package, iniPath);
        }

        public void SetCDNPath(string cdnPath)
        {
            m_cdnPath = cdnPath;
        }

        public void SetEncodingKey(string encodingKey)
        {
            m_encodingKey = encodingKey;
        }

        public string GetName()
        {
            return m_name;
        }

        public string GetProduct()
        {
            return m_product;
        }

        public string GetOldVersion()
        {
            return m_oldVersion;
        }

        public string GetNewVersion()
        {
            return m_newVersion;
        }

        public string GetInstallVersion()
        {
            return m_installVersion;
        }

        public string GetUpdateVersion()
        {
            return m_updateVersion;
        }

        public int GetProductVersion()
        {
            return m_productVersion;
        }

        public Uri GetUpdateInfoUri()
        {
            return m_updateInfoUri;
        }

        public UpdateServerResult GetErrorCode()
        {
            return m_error;
        }

        public bool IsNewRelease()
        {
            return m_newRelease;
        }

        public bool IsShow()
        {
            return m_isShow;
        }

        internal void SetFilter(FilterInterface filter)
        {
            m_filter = filter;
        }

        internal FilterInterface GetFilter()
        {
            return m_filter;
        }

        internal UpdateServerResult SetCDN(ProtocolBase protocol)
        {
            // The protocol fills the CDN path, encoding key and delay through the ref arguments,
            // and its result code is returned unchanged.
            return protocol.GetCDN(m_product, ref m_cdnPath, ref m_encodingKey, ref m_delayTime);
        }

        internal string GetCDN()
        {
            return m_cdnPath;
        }

        /// <summary>
        /// Wraps each filter product in a new UpdateItem that shares this filter and keeps the
        /// source item. m_except is copied into the field rather than set through Except, so
        /// building the list does not call back into the filter. Returns an empty list when there
        /// is no filter.
        /// </summary>
        public ArrayList GetProductList()
        {
            ArrayList arr = new ArrayList();

            if (m_filter != null)
            {
                foreach (object item in m_filter.GetProductList())
                {
                    IProductItemBase updateServerItem = item as IProductItemBase;

                    UpdateItem updateItem = new UpdateItem();
                    updateItem.m_newRelease = updateServerItem.IsNewRelease();
                    updateItem.m_product = updateServerItem.GetProductName();
                    updateItem.m_name = updateServerItem.GetName();
                    updateItem.m_enableSelect = updateServerItem.IsEnableUserSelect();
                    updateItem.m_isShow = updateServerItem.IsShowItem();
                    updateItem.m_updateInfoUri = updateServerItem.GetUpdateInfoUri();
                    updateItem.m_filter = m_filter;
                    updateItem.m_referenceEngineItem = item;
                    updateItem.m_oldVersion = updateServerItem.GetOldVersion();
                    updateItem.m_newVersion = updateServerItem.GetNewVersion();
                    updateItem.m_except = updateServerItem.IsRemoveMark();
                    arr.Add(updateItem);
                }
            }

            return arr;
        }

        public bool IsEnableUserSelect()
        {
            return m_enableSelect;
        }

        /// <summary>
        /// Reads the install path from this package's key, preferring Path over ProductPath.
        /// Returns an empty string when the key or both values are missing.
        /// </summary>
        public string GetPath()
        {
            string path = "";

            RegistryKey regKey = null;
            RegistryConfig.OpenUpdateHKLM(ref regKey, m_product);

            if (regKey != null)
            {
                object regValue = regKey.GetValue(REG_KEY_PATH);
                if (regValue == null)
                {
                    regValue = regKey.GetValue(REG_KEY_PRODUCTPATH);
                }

                if (regValue != null)
                {
                    path = regValue.ToString();
                }

                regKey.Close();
            }

            return path;
        }

        public string GetKey()
        {
            return m_encodingKey;
        }

        internal void SetUpdateInfoUri(Uri updateInfoUri)
        {
            m_updateInfoUri = updateInfoUri;
        }

        internal void SetErrorCode(UpdateServerResult error)
        {
            m_error = error;
        }

        /// <summary>
        /// Builds the update version as package;project;delta from the VersionInfo element, in the
        /// same field order as the install version built in Initialize. A null or empty path leaves
        /// it unchanged.
        /// </summary>
        internal void SetInfoFromXml(string path)
        {
            if (path == null)
            {
                return;
            }

            if (path == string.Empty)
            {
                return;
            }

            string delta = XmlManager.getAttribute("Main/VersionInfo", "Delta", path);

            string project = XmlManager.getAttribute("Main/VersionInfo", "Project", path);

            string regKeyPackage = XmlManager.getAttribute("Main/VersionInfo", "Package", path);

            m_updateVersion = regKeyPackage + ";" + project + ";" + delta;
        }
    }
}
