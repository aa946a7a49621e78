/*
 * Filters a delta update package described by an XML file against what the registry says is
 * installed. Prepare must run before GetProductList, GetSelfUpdate, GetOnlySelfUpdate and
 * ExceptItem give useful results: it checks the XML package name, builds the DeltaProductList
 * those members read, and sets the self-update flags. IsSameVersion separately compares the XML
 * Project and Delta with the values stored in the registry.
 */
using System;
using System.Security.Cryptography;

using SolneNo.UpdateCheck.UpdateControl;
using SolneNo.UpdateCheck.UpdateControl.Filter;
using SolneNo.UpdateCheck.UpdateControl.Filter.Delta;
using SolneNo.UpdateCheck.UpdateControl.Protocol;
using SolneNo.UpdateCheck.UpdateControl.Util;
using Microsoft.Win32;

namespace SolneNo.UpdateCheck.UpdateControl.Filter.Delta
{
    class ConfigFilterDelta : FilterInterface
    {
        string m_packageName;
        string m_downloadPath;
        string m_xmlPath;
        ProductListBase m_productList;
        bool m_newPackage;
        bool m_SelfUpdate = false;
        bool m_OnlySelfUpdate = false;

        public ConfigFilterDelta(string downloadPath, string xmlPath, string packageName, bool newPackage)
        {
            m_downloadPath = downloadPath;
            m_xmlPath = xmlPath;
            m_packageName = packageName;
            m_newPackage = newPackage;
        }

        public override UpdateServerResult Prepare(ProtocolBase protocol)
        {
            string packageName = XmlManager.getAttribute("Main/VersionInfo", "Package", m_xmlPath);
            // The XML Package attribute must equal the constructor's package name and that name
            // must be non-empty; otherwise the configuration is rejected before any list is built.
            if ((packageName != m_packageName) || (m_packageName.Length == 0)) return UpdateServerResult.Error_Invalid_Xml_Config;
            m_productList = new DeltaProductList(protocol, packageName, m_newPackage, m_xmlPath, m_downloadPath);
            if (m_productList.Count == 0)
            {
                // An empty list is split into two cases by m_network_fail: a communication failure
                // asks for a later retry with OK_Delay, and otherwise nothing needs updating.
                if( m_productList.m_network_fail )  // 통신 실패
                {
                    return UpdateServerResult.OK_Delay;
                }
                return UpdateServerResult.Success_No_Update;
            }

            // The self-update flags are set only when the list holds exactly one item; with two or
            // more they stay false.
            if (m_productList.Count == 1)
            {
                DeltaProductItem item = (DeltaProductItem)m_productList[0];
                if (item.GetSelfUpdate())
                {
                    m_SelfUpdate = true;
                }

                if (m_productList.GetOnlySelfUpdate())
                {
                    m_OnlySelfUpdate = true;
                }
            }

            return UpdateServerResult.OK;
        }

        public override ProductListBase GetProductList()
        {
            return m_productList;
        }

        public override bool GetSelfUpdate()
        {
            return m_SelfUpdate;
        }

        public override bool GetOnlySelfUpdate()
        {
            return m_OnlySelfUpdate;
        }


        public override bool IsSameVersion(ProtocolBase protocol)
        {
            RegistryKey key = null;
            RegistryConfig.OpenUpdateHKLM(ref key, "Update");
            string project = string.Empty;
            string embedProject = string.Empty;

            project = XmlManager.getAttribute("Main/VersionInfo", "Project", m_xmlPath);
            if (key != null)
            {
                object obj = key.GetValue(_RegistryPackage.Key.Project.ToString());
                if (obj != null)
                {
                    embedProject = obj.ToString();
                }
            }

            try
            {
                do
                {
                    // The check goes on only when the XML and registry projects are equal and
                    // non-empty; the deltas then decide.
                    if (project != embedProject) break;
                    if (embedProject == string.Empty) break;
                    if (project == string.Empty) return true;

                    int iEmbedDelta = 0;
                    string delta = XmlManager.getAttribute("Main/VersionInfo", "Delta", m_xmlPath);
                    // Int32.Parse throws on a missing or non-numeric Delta, and the finally block
                    // still closes the registry key.
                    int iUpdateIndex = Int32.Parse(delta);

                    if (key != null)
                    {
                        object obj = key.GetValue(_RegistryPackage.Key.Delta.ToString());
                        if (obj != null)
                        {
                            iEmbedDelta = Int32.Parse(obj.ToString());
                        }
                    }

                    // Example: registry Delta 7 against XML Delta 5 returns true, while registry 4
                    // against XML 5 returns false.
                    if (iEmbedDelta < iUpdateIndex) break;

                    return true;

                } while (false);
            }
            finally
            {
                if (key != null)
                {
                    key.Close();
                }
            }

            return false;
        }

        public override void ExceptItem(object removeSelect, bool except)
        {
            // Prepare must have run first, because m_productList is null before it; objects not in
            // the list are ignored, and except is passed to the item's remove mark.
            if (m_productList.IndexOf(removeSelect) >= 0)
            {
                DeltaProductItem item = removeSelect as DeltaProductItem;
                item.EnableRemoveMark(except);
            }
        }
    }


}
