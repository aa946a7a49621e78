/*
 * Builds one product's update state from a package XML (the path argument) and from the update
 * registry area under that package's key. It then checks the update server for the files that
 * product needs. The constructor runs the Set* readers in a fixed order, so later steps see
 * earlier results, and then derives the selection and visibility flags from them. Delta positions
 * are kept internally as delta number plus one, with 0 meaning the main package, and the Get*Index
 * accessors convert them back. VerifyConfig walks the phases between those positions through
 * VerifyUpdateFile, which narrows the end position and adds up download counts and sizes.
 */
using SolneNo.UpdateCheck.UpdateControl.Protocol;
using SolneNo.UpdateCheck.UpdateControl.Util;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace SolneNo.UpdateCheck.UpdateControl.Filter.Delta
{
    /// <summary>
    /// Implements IProductItemBase, which is how UpdateItem.GetProductList reads these items.
    /// </summary>
    class DeltaProductItem : IProductItemBase
    {
        private string m_productName = string.Empty;
        private bool m_userSelect = false;
        private bool m_installed = false;
        private bool m_newRelease = false;
        private bool m_SelfUpdate = false;
        private bool m_alwaysUpdate = false;
        private bool m_addition = false;
        private string m_name = string.Empty;
        private string m_installedPath = string.Empty;
        private Uri m_updateInfoUri = null;
        /// <summary>
        /// Stored as delta number plus one: 0 means start from the main package, and a Begin of the
        /// delta prefix plus "3" is stored as 4.
        /// </summary>
        private int m_beginDeltaIndex = 0;
        /// <summary>
        /// Same plus-one encoding as the begin position. VerifyConfig can lower it to the highest
        /// phase actually found on the server.
        /// </summary>
        private int m_endDeltaIndex = 0;
        private string m_oldVersion = string.Empty;
        private string m_newVersion = string.Empty;
        private bool m_enableRemoveMark = false;
        private bool m_show = true;
        private int m_downloadCount = 0;
        private long m_downloadSize = 0;
        private string m_project = string.Empty;
        private string m_updateinfo = string.Empty;
        /// <summary>
        /// Set by VerifyConfig only when no protocol was passed, so the list can tell a missing
        /// connection apart from a failed file check.
        /// </summary>
        public bool m_network_fail = false;

        public DeltaProductItem(string productName, int beginDeltaIdx, string path)
        {
            m_productName = productName;

            // Must run before SetUpdateType, which reads m_installed. It also fills the old
            // version and the installed path.
            SetRegistryInfo(path);
            SetName(path);
            // Reads the same NewVersion attribute that SetRegistryInfo may already have read, so
            // the new version is set even when the product is not installed.
            SetNewFileVersion(path);
            SetSelfUpdate(path);
            SetProject(path);
            SetUpdateType(path);
            SetShow(path);

            SetDeltaIndex(path);
            SetEnableUserSelect(path);

            SetUpdateInfo(path);
            SetUpdateInfoUrl(path);

            // The overrides apply in this order, so later ones win. A new, uninstalled release
            // becomes selectable, Always updates are forced unselectable, any selectable item is
            // shown, and Addition makes the item selectable and shown regardless. For example,
            // Update=Always with Show=false stays hidden and unselectable.
            if (m_newRelease && !m_installed)
            {
                m_userSelect = true;
            }

            if (m_alwaysUpdate)
            {
                m_userSelect = false;
            }

            if (m_userSelect)
            {
                m_show = true;
            }

            if (m_addition)
            {
                m_userSelect = true;
                m_show = true;
            }

            // When the product key gave no install path and the item is neither installed nor new,
            // fall back to the Path value on the package key itself.
            if (m_installedPath == string.Empty && m_newRelease == false && m_installed == false)
            {
                string regKeyPackage;
                RegistryKey regKey = null;

                regKeyPackage = XmlManager.getAttribute("Main/VersionInfo", "Package", path);
                RegistryConfig.OpenUpdateHKLM(ref regKey, regKeyPackage);

                if (regKey != null)
                {
                    object regValue = regKey.GetValue(_RegistryProduct.Key.Path.ToString());
                    if (regValue != null)
                    {
                        m_installedPath = regValue.ToString();
                    }
                    regKey.Close();
                }
            }
        }

        public virtual string GetProductName()
        {
            return m_productName;
        }

        public virtual bool IsEnableUserSelect()
        {
            return m_userSelect;
        }

        /// <summary>
        /// Converts the stored begin back to a delta number, clamped at 0, so both main (stored 0)
        /// and stored 1 give 0.
        /// </summary>
        public virtual int GetBeginDeltaIndex()
        {
            int index = m_beginDeltaIndex - 1;

            if (index < 0)
            {
                index = 0;
            }

            return index;
        }

        /// <summary>
        /// Converts without clamping, so an End equal to the project (stored 0) gives -1.
        /// WriteUpdateVersion records this value as the installed Delta.
        /// </summary>
        public virtual int GetEndDeltaIndex()
        {
            return m_endDeltaIndex - 1;
        }

        public virtual int GetBeginDeltaOrgIndex()
        {
            return m_beginDeltaIndex;
        }

        public virtual int GetEndDeltaOrgIndex()
        {
            return m_endDeltaIndex;
        }

        public virtual string GetProject()
        {
            return m_project;
        }

        /// <summary>
        /// True when the stored begin is 0, meaning the main package section must be verified
        /// before any delta.
        /// </summary>
        public virtual bool IsPossibleMain()
        {
            if (m_beginDeltaIndex == 0)
            {
                return true;
            }

            return false;
        }

        public virtual bool IsInstalled()
        {
            return m_installed;
        }

        public virtual bool IsNewRelease()
        {
            return m_newRelease;
        }

        public virtual string GetName()
        {
            return m_name;
        }

        public virtual void EnableRemoveMark(bool enable)
        {
            m_enableRemoveMark = enable;
        }

        public virtual bool IsRemoveMark()
        {
            return m_enableRemoveMark;
        }

        public virtual string GetInstalledPath()
        {
            return m_installedPath;
        }
        public virtual int GetDownloadCount()
        {
            return m_downloadCount;
        }

        public virtual long GetDownloadSize()
        {
            return m_downloadSize;
        }

        public virtual bool IsAlwaysUpdate()
        {
            return m_alwaysUpdate;
        }

        public virtual bool IsShowItem()
        {
            return m_show;
        }

        public virtual string GetUpdateInfo()
        {
            return m_updateinfo;
        }

        public virtual bool IsAddition()
        {
            return m_addition;
        }

        public virtual Uri GetUpdateInfoUri()
        {
            return m_updateInfoUri;
        }

        public virtual string GetOldVersion()
        {
            return m_oldVersion;
        }

        public virtual string GetNewVersion()
        {
            return m_newVersion;
        }

        public virtual bool GetSelfUpdate()
        {
            return m_SelfUpdate;
        }

        private void SetDeltaIndex(string path)
        {
            string beginDelta;
            string prefixDelta;
            string project;

            project = XmlManager.getAttribute("Main/Product/" + m_productName, "Project", path);

            prefixDelta = _IniPackage.Key.Delta.ToString();
            m_beginDeltaIndex = 0;

            string end = XmlManager.getAttribute("Main/Product/" + m_productName, "End", path);
            beginDelta = XmlManager.getAttribute("Main/Product/" + m_productName, "Begin", path);

            // A Begin equal to the project name means start from main. Otherwise the leading
            // characters, as many as the prefix is long, are dropped and the rest is parsed and
            // stored plus one: prefix plus "3" gives 4. A value no longer than the prefix leaves
            // 0, and a non-numeric suffix makes int.Parse throw FormatException.
            if (beginDelta == project)
            {
                m_beginDeltaIndex = 0;
            }
            else
            {
                if (prefixDelta.Length < beginDelta.Length)
                {
                    m_beginDeltaIndex = int.Parse(beginDelta.Substring(prefixDelta.Length)) + 1;
                }
            }

            // If the installed product records the same project, the begin moves past its
            // installed delta. An installed Delta of 5 with stored begin 4 gives 6, while an
            // installed 2 leaves 4.
            string regKeyPackage = XmlManager.getAttribute("Main/VersionInfo", "Package", path);

            if (regKeyPackage != string.Empty)
            {
                RegistryKey regKeyInstall = null;
                RegistryConfig.OpenUpdateHKLM(ref regKeyInstall, regKeyPackage + @"\" + m_productName);
                
                if (regKeyInstall != null)
                {
                    object regValue = regKeyInstall.GetValue(_RegistryProduct.Key.Project.ToString());
                    if (regValue != null)
                    {
                        if (regValue.ToString() == project)
                        {
                            regValue = regKeyInstall.GetValue(_RegistryProduct.Key.Delta.ToString());

                            if (regValue != null)
                            {
                                int installedDelta = int.Parse(regValue.ToString());

                                if (m_beginDeltaIndex <= installedDelta)
                                {
                                    m_beginDeltaIndex = installedDelta + 1;
                                }
                            }
                        }
                    }
                    regKeyInstall.Close();
                }
            }

            // An End equal to the project keeps the end at main (0). Otherwise prefix plus "7"
            // gives 8, and an End no longer than the prefix leaves the initial 0.
            if (project == end)
            {
                m_endDeltaIndex = 0;
                return;
            }

            if (prefixDelta.Length < end.Length)
            {
                m_endDeltaIndex = int.Parse(end.Substring(prefixDelta.Length)) + 1;
            }
        }

        private void SetEnableUserSelect(string path)
        {
            string value = XmlManager.getAttribute("Main/Product/" + m_productName, "UserSelect", path);
            // Any value other than the exact Disable text, including an empty attribute, allows
            // user selection. The constructor's overrides may still change this.
            m_userSelect = _IniPackage.Value.Disable.ToString() != value;
        }

        /// <summary>
        /// Opens the product's subkey under the package key. The product counts as installed only
        /// when its FilePath value names an existing file; otherwise it returns early without
        /// reading an install path. The path comes from the product key's Path value, falling back
        /// to the package key's Path.
        /// </summary>
        private void SetRegistryInfo(string path)
        {
            string regKeyPackage;
            RegistryKey regKey = null;

            regKeyPackage = XmlManager.getAttribute("Main/VersionInfo", "Package", path);
            RegistryConfig.OpenUpdateHKLM(ref regKey, regKeyPackage + @"\" + m_productName);

            if (regKey != null)
            {
                object regValue = regKey.GetValue(_RegistryProduct.Key.FilePath.ToString());
                if (regValue != null)
                {
                    if (SetFileVersionInfo(path, regValue.ToString()) == true)
                    {
                        m_installed = true;
                    }
                    else
                    {
                        m_installed = false;
                        regKey.Close();
                        return;
                    }
                }
                else
                {
                    m_installed = false;
                    regKey.Close();
                    return;
                }

                regValue = regKey.GetValue(_RegistryProduct.Key.Path.ToString());
                if (regValue != null)
                {
                    m_installedPath = regValue.ToString();
                }
                else
                {
                    RegistryKey regKeyInstall = null;
                    RegistryConfig.OpenUpdateHKLM(ref regKeyInstall, regKeyPackage);
                    if (regKeyInstall != null)
                    {
                        regValue = regKeyInstall.GetValue(_RegistryProduct.Key.Path.ToString());
                        if (regValue != null)
                        {
                            m_installedPath = regValue.ToString();
                        }
                        regKeyInstall.Close();
                    }
                }

                regKey.Close();
            }
            else
            {
                m_installed = false;
            }
        }

        /// <summary>
        /// Takes the installed file's version as the old version and the NewVersion attribute as
        /// the new one. Returns false only when the file is missing. A file whose version info has
        /// no FileVersion gets old version "0".
        /// </summary>
        private bool SetFileVersionInfo(string path, string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);

            if (fileInfo.Exists == true)
            {
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(fileInfo.FullName);
                if (fileVersionInfo.FileVersion == null)
                {
                    m_oldVersion = "0";
                    m_newVersion = XmlManager.getAttribute("Main/Product/" + m_productName, "NewVersion", path);
                    return true;
                }
                else
                {
                    m_oldVersion = fileVersionInfo.FileVersion;
                    m_oldVersion = m_oldVersion.Replace(",", ".");
                    m_oldVersion = m_oldVersion.Replace(" ", "");
                    m_newVersion = XmlManager.getAttribute("Main/Product/" + m_productName, "NewVersion", path);
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        private void SetProject(string path)
        {
            m_project = XmlManager.getAttribute("Main/Product/" + m_productName, "Project", path);
        }

        /// <summary>
        /// Chooses the display name from the product key. The English-name value is used when a
        /// NorthAmerica value exists under the shared execute-option key or the locale is US
        /// English; otherwise Name is used. Falls back to Name when the chosen value is absent, and
        /// to the product name when nothing is found or the product key is missing.
        /// </summary>
        private void SetName(string path)
        {
            string regKeyPackage;
            RegistryKey regKey = null;
            object regValue = null;
            string regKeyIndex = string.Empty;

            regKeyPackage = XmlManager.getAttribute("Main/VersionInfo", "Package", path);
            RegistryConfig.OpenUpdateHKLM(ref regKey, regKeyPackage + @"\" + m_productName);

            if (regKey != null)
            {
                //NA 버전인지
                RegistryKey regKeyExecuteOption = Registry.LocalMachine.OpenSubKey(@"Software\Talretec\Shared\ExecuteOption110");

                if (regKeyExecuteOption != null)
                {
                    regValue = regKeyExecuteOption.GetValue(@"NorthAmerica");
                    regKeyExecuteOption.Close();
                }

                if (regValue != null)
                {
                    regKeyIndex = "Name_Enu";
                }
                else
                {
                    RegistryKey regKeyLanguage = Registry.CurrentUser.OpenSubKey(@"Software\TALRETEC\Global Settings\11.0\User Locales");
                    RegistryKey regKeyLanguageSetting = Registry.LocalMachine.OpenSubKey(@"Software\TALRETEC\Global Settings\11.0\User Locales");
                    object languageValue = null;

                    object languageSettingValue = null;

                    var curCulture = System.Globalization.CultureInfo.InstalledUICulture;

                    if (regKeyLanguage != null)
                    {
                        languageValue = regKeyLanguage.GetValue(@"LCID");
                        regKeyLanguage.Close();
                    }

                    if (regKeyLanguageSetting != null)
                    {
                        languageSettingValue = regKeyLanguageSetting.GetValue(@"LCID");
                        regKeyLanguageSetting.Close();
                    }

                    int locale = 0;

                    //if recent language setting does not exist
                    if (languageValue == null && languageSettingValue == null)
                    {
                        locale = curCulture.LCID;
                    }
                    else if (languageValue != null)
                    {
                        locale = (int)languageValue;
                    }
                    else if (languageSettingValue != null)
                    {
                        locale = (int)languageSettingValue;
                    }

                    // Only US English selects the English-name value; every other locale uses
                    // Name.
                    switch (locale)
                    {
                        case 0x0409://(English-US)
                            regKeyIndex = "Name_Enu";
                            break;
                        case 0x0412://(Korean)
                        default:
                            regKeyIndex = "Name";
                            break;
                    }
                }

                regValue = regKey.GetValue(regKeyIndex);

                if (regValue != null)
                {
                    m_name = regValue.ToString();
                }
                else
                {
                    regValue = regKey.GetValue("Name");
                    if (regValue != null)
                    {
                        m_name = regValue.ToString();
                    }
                }

                regKey.Close();
            }

            if (m_name.Length == 0)
            {
                m_name = m_productName;
            }
        }

        private void SetNewFileVersion(string path)
        {
            m_newVersion = XmlManager.getAttribute("Main/Product/" + m_productName, "NewVersion", path);
        }

        private void SetSelfUpdate(string path)
        {
            string value = XmlManager.getAttribute("Main/Product/" + m_productName, "SelfUpdate", path);
            m_SelfUpdate = _IniPackage.Value.True.ToString() == value;
        }

        private void SetUpdateType(string path)
        {
            // The Update attribute is handled as follows. Empty keeps the defaults and Always sets
            // always-update. New marks a new release only when SetRegistryInfo found the product
            // not installed. Addition marks an addition, and any other text changes nothing.
            m_alwaysUpdate = false;

            string value = XmlManager.getAttribute("Main/Product/" + m_productName, "Update", path);
            if (value.Length == 0)
            {
                return;
            }

            if (_IniPackage.Value.Always.ToString() == value)
            {
                m_alwaysUpdate = true;
                return;
            }

            if (_IniPackage.Value.New.ToString() == value)
            {
                m_alwaysUpdate = false;
                if (!m_installed)
                {
                    m_newRelease = true;
                    return;
                }
            }
            else if (_IniPackage.Value.Addition.ToString() == value)
            {
                m_addition = true;
            }
        }

        private void SetShow(string path)
        {
            m_show = true;
            string value = XmlManager.getAttribute("Main/Product/" + m_productName, "Show", path);
            if (value.Length != 0)
            {
                // Only a case-insensitive match with the False text hides the item; empty or any
                // other text keeps it shown.
                if (_IniPackage.Value.False.ToString().ToLower() == value.ToLower())
                {
                    m_show = false;
                }
            }
        }

        private void SetUpdateInfo(string path)
        {
            m_updateinfo = "";
            string value = XmlManager.getAttribute("Main/Product/" + m_productName, "UpdateInfo", path);
            if (value.Length != 0)
            {
                m_updateinfo = value;
            }
        }

        private void SetUpdateInfoUrl(string path)
        {
            string value = XmlManager.getAttribute("Main/Product/" + m_productName, "Information", path);
            // An empty value, or one that is not an absolute URI, leaves m_updateInfoUri null,
            // since TryCreate sets its out argument to null on failure.
            if (value != string.Empty)
            {
                Uri.TryCreate(value, UriKind.Absolute, out m_updateInfoUri);
            }
        }

        /// <summary>
        /// A null protocol sets m_network_fail and fails. If main is needed and its files are
        /// missing, it fails; if no delta phase follows, main alone is enough. Otherwise the result
        /// is whether at least one delta phase verified.
        /// </summary>
        public bool VerifyConfig(ProtocolBase protocol)
        {
            m_network_fail = false;

            if (protocol == null)
            {
                m_network_fail =true;
                return false;
            }

            // Both are delta numbers, and the loop checks phases begin+1 through end. For example,
            // stored begin 4 and stored end 8 check phases 4, 5, 6 and 7.
            int begin = GetBeginDeltaIndex();
            int end = m_endDeltaIndex - 1;

            if (IsPossibleMain())
            {
                if (!VerifyUpdateFile(protocol, _IniPackage.Section.Main.ToString()))
                {
                    return false;
                }

                if (end <= begin)
                {
                    return true;
                }
            }

            bool downloadVerify = false;

            while (begin < end)
            {
                begin++;
                string phase = string.Format("{0}{1}", _IniPackage.Key.Delta, begin);
                if (VerifyUpdateFile(protocol, phase))
                {
                    // Each verified phase moves the stored end to that phase plus one, so
                    // afterwards it names the highest phase that verified. If phase 7 is missing
                    // but 6 exists, the stored end becomes 7 and GetEndDeltaIndex gives 6.
                    m_endDeltaIndex = begin + 1;
                    downloadVerify = true;
                }
            }

            if (downloadVerify)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Downloads the phase's &lt;product&gt;.cab into a PrepareTemp folder under the download
        /// temp path. It passes that file and the protocol key to XmlManager.addXml, then checks
        /// that every file in its Main/DownLoad list exists on the server.
        /// </summary>
        private bool VerifyUpdateFile(ProtocolBase protocol, string phase)
        {
            UpdateServerResult result;
            string tempPath = Util.Path.GetDownloadTempPath();
            Util.Path.AddBackslash(ref tempPath);
            tempPath = tempPath + @"PrepareTemp\" + m_productName + ".cab";

            // Every phase of this product downloads to the same file name, so a copy from an
            // earlier check is removed first.
            if (File.Exists(tempPath))
            {
                File.Delete(tempPath);
            }

            // The phase name (the Main section or prefix plus number) selects the server
            // subdirectory for the download.
            protocol.SetSubDirectory(phase);
            result = protocol.DownloadFile(m_productName + ".cab", tempPath);
            if (result != UpdateServerResult.OK)
            {
                return false;
            }

            string key = protocol.GetKey();
            XmlManager.addXml(tempPath, key);

            long downloadsize = 0;
            XmlNodeList nodelist = XmlManager.getNodes("Main/DownLoad", tempPath);

            foreach (XmlNode node in nodelist)
            {
                long size = 0;
                string fileName = XmlManager.getAttribute(node, "Name");
                string regName = string.Format(@"{0}/{1}", GetProductName(), fileName);

                // One fixed entry skips the existence check and adds size 0. Any other missing
                // file fails the whole phase before anything is counted.
                if (regName != @"TalretecUpdate/TalretecUpdate.cab")
                {
                    if (!protocol.IsExist(regName, out size))
                    {
                        return false;
                    }
                }

                downloadsize += size;
            }

            // Counts and sizes accumulate over every phase that verified, main included.
            m_downloadCount += nodelist.Count;
            m_downloadSize += downloadsize;

            return true;
        }

    }
}
