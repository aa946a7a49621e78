/*
 * Builds the list of products to update for one package from its XML. Each child of Main/Product
 * becomes a DeltaProductItem that must pass VerifyConfig, and unless addAll is set only products
 * with pending work are kept. Package-level main and delta positions come from SetApplyPossible,
 * which uses the same plus-one encoding as the items. A verified self-update product replaces the
 * whole list. WriteUpdateVersion later records each kept product's project and reached delta in
 * the registry, where the items read them back on the next check.
 */
using SolneNo.UpdateCheck.UpdateControl.Protocol;
using SolneNo.UpdateCheck.UpdateControl.Util;
using Microsoft.Win32;
using System.Xml;

namespace SolneNo.UpdateCheck.UpdateControl.Filter.Delta
{
    class DeltaProductList : ProductListBase
    {
        /// <summary>
        /// True when the XML project differs from the project recorded on the installed package
        /// key, so the main package has to be applied.
        /// </summary>
        private bool m_applyPossibleMain = false;
        private int m_applyPossibleBeginDelta = 0;
        private int m_applyPossibleEndDelta = 0;
        private bool m_OnlySelfUpdate = false;

        public DeltaProductList(ProtocolBase protocol, string packageName, bool addAll, string path, string downloadRoot)
        {
            PackageName = packageName;
            DownloadRoot = downloadRoot; 
            SetApplyPossible(path);
            

            // Reset to 0 when the package key exists under a different project; the recorded delta
            // is kept only for the same project.
            int beginDelta = m_applyPossibleBeginDelta ;

            string project = XmlManager.getAttribute("Main/VersionInfo", "Project", path);

            RegistryKey regKeyInstall = null;
            RegistryConfig.OpenUpdateHKLM(ref regKeyInstall, packageName);
            if (regKeyInstall != null)
            {
                beginDelta = 0;

                object regValueProject = regKeyInstall.GetValue(_RegistryPackage.Key.Project.ToString());
                if (regValueProject != null && regValueProject.ToString() == project)
                {
                    beginDelta = m_applyPossibleBeginDelta;
                }
                regKeyInstall.Close();
            }

            XmlNode xmlproduct = XmlManager.getNode("Main/Product", path);

            XmlNodeList xmlproducts = xmlproduct.ChildNodes;

            bool selfUpdate = false;
            DeltaProductItem selfUpdateItem = null;

            foreach (XmlNode productNode in xmlproducts)
            {
                string productName = productNode.Name;
                DeltaProductItem product = new DeltaProductItem(productName, beginDelta, path);


                // Products that fail verification are dropped. A failure caused by a missing
                // protocol also flags the whole list.
                if (!product.VerifyConfig(protocol))
                {
                    if(product.m_network_fail == true)
                    {
                        
                        m_network_fail = true;
                    }
                    continue;
                }

                // If several products are marked self-update, the last verified one is kept.
                if (product.GetSelfUpdate())
                {
                    selfUpdate = true;
                    selfUpdateItem = product;
                }

                if (!addAll)
                {
                    if(product.IsAlwaysUpdate() || product.IsInstalled()|| product.IsNewRelease() || product.IsAddition())
                    {
                        // Without addAll, a product is kept only if it is relevant and its stored
                        // end is still past its stored begin after verification. An End equal to
                        // the project while main is pending gives stored begin and end 0, which
                        // verifies but is not kept.
                        if(product.GetEndDeltaOrgIndex() > product.GetBeginDeltaOrgIndex()) Add(product);
                    }
                }
                else
                {
                    Add(product);
                }
            }

            ReleaseProject = XmlManager.getAttribute("Main/VersionInfo", "Project", path);
            string releaseDelta = XmlManager.getAttribute("Main/VersionInfo", "Delta", path);

            // int.Parse throws FormatException when the VersionInfo Delta attribute is not
            // numeric.
            ReleaseDelta = int.Parse(releaseDelta);

            
            // From here a verified self-update product always ends up as the only entry; the flag
            // records the case where nothing else had been selected.
            if(selfUpdate)
            {
                if (Count == 1 && Contains(selfUpdateItem))
                {
                    m_OnlySelfUpdate = true;
                    return;
                }
                Clear();
                Add(selfUpdateItem);
            }
        }

        public override int GetPossibleBeginDelta()
        {
            int start = m_applyPossibleBeginDelta - 1;
            if(start < 0)
                start = 0;
            return start;
        }

        public override bool GetOnlySelfUpdate()
        {
            return m_OnlySelfUpdate;
        }

        public override int GetPossibleEndDelta()
        {
            return m_applyPossibleEndDelta -1;
        }

        /// <summary>
        /// Writes each unmarked product's Project and reached delta number under its own subkey,
        /// creating the subkey when absent. Items marked for removal keep their previous record.
        /// The Delta written is GetEndDeltaIndex, the highest verified phase, so a stored end of 6
        /// is written as 5.
        /// </summary>
        public override void WriteUpdateVersion()
        {
            RegistryKey regKeyPackage = null;

            RegistryConfig.OpenWriteUpdateHKLM(ref regKeyPackage, PackageName);

            if (regKeyPackage == null)
            {
                return;
            }

            foreach (DeltaProductItem product in this)
            {
                if (product.IsRemoveMark())
                {
                    continue;
                }

                RegistryKey regKeyProduct = null;

                regKeyProduct = regKeyPackage.OpenSubKey(product.GetProductName(), RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (regKeyProduct == null)
                {
                    regKeyProduct = regKeyPackage.CreateSubKey(product.GetProductName(), RegistryKeyPermissionCheck.ReadWriteSubTree);

                }

                if (regKeyProduct != null)
                {
                    regKeyProduct.SetValue(_RegistryProduct.Key.Project.ToString(), product.GetProject(), RegistryValueKind.String);
                    regKeyProduct.SetValue(_RegistryProduct.Key.Delta.ToString(), product.GetEndDeltaIndex(), RegistryValueKind.DWord);
                    regKeyProduct.Close();
                }
            }
            regKeyPackage.Close();
        }

        /// <summary>
        /// Encodes package positions the same way as the items. The end is the VersionInfo Delta
        /// plus one, and the begin is the installed package Delta plus one only when the recorded
        /// project matches; otherwise it is 0. Non-numeric values make int.Parse throw.
        /// </summary>
        private void SetApplyPossible(string path)
        {
            string regKeyPackage;
            string project;
            regKeyPackage = XmlManager.getAttribute("Main/VersionInfo", "Package", path);
            project = XmlManager.getAttribute("Main/VersionInfo", "Project", path);

            RegistryKey regKey = null;
            string installedPackageProject = "";
            RegistryConfig.OpenUpdateHKLM(ref regKey, regKeyPackage);
            if (regKey != null)
            {
                object regValue = regKey.GetValue(_RegistryPackage.Key.Project.ToString());
                if (regValue != null)
                {
                    installedPackageProject = regValue.ToString();
                }
                regKey.Close();
                regKey = null;
            }

            m_applyPossibleMain = project != installedPackageProject;
            
            string delta = XmlManager.getAttribute("Main/VersionInfo", "Delta", path);

            m_applyPossibleEndDelta = int.Parse(delta) + 1;
            m_applyPossibleBeginDelta = 0;

            if (!m_applyPossibleMain)
            {
                RegistryKey regKeyInstall = null;
                RegistryConfig.OpenUpdateHKLM(ref regKeyInstall, regKeyPackage);
                if (regKeyInstall != null)
                {
                    object regValue = regKeyInstall.GetValue(_RegistryPackage.Key.Delta.ToString());
                    if (regValue != null)
                    {
                        m_applyPossibleBeginDelta = int.Parse(regValue.ToString()) + 1;
                    }
                    regKeyInstall.Close();
                }
            }
        }
    }
}
