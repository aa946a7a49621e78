/*
 * Holds the data for an update install: a package name, an update-info address and a list of
 * products. Each product is built from a name, a version string, an address and a visibility flag.
 * Product cleans up its version string once, when it is created, so every later read returns the
 * cleaned form.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace SolneNo.UpdateCheck.UpdateControl
{
    public class InstallItem
    {
        private String m_Name = String.Empty;
        public void SetPackageName(String Name) { this.m_Name = Name; }
        public String GetPackageName() { return this.m_Name; }

        private Uri m_updateInfoUri;
        public void SetUpdateInfoUri(Uri updateInfo) { this.m_updateInfoUri = updateInfo; }
        public Uri GetUpdateInfoUri() { return this.m_updateInfoUri; }

        private List<Product> m_ProductList = new List<Product>();
        /// <summary>
        /// The Product is built here, so its version is cleaned on entry. Duplicates are not
        /// checked, and products are appended in call order.
        /// </summary>
        public void AddProduct(String Name, String Version, Uri updateInfo, bool visible)
        {
            Product p = new Product(Name, Version, updateInfo, visible);
            this.m_ProductList.Add(p);
        }

        /// <summary>
        /// Returns the list object itself, so a caller that adds or removes items changes this
        /// InstallItem's contents.
        /// </summary>
        public List<Product> GetProductList()
        {
            return this.m_ProductList;
        }
    }

    public class Product
    {
        private String m_Name = String.Empty;
        private String m_InstallVersion = String.Empty;
        private bool m_Visible = true;
        private Uri m_updateInfoUri;

        public Product(String Name, String Version, Uri updateInfo, bool visible)
        {
            this.m_Name = Name;
            this.m_updateInfoUri = updateInfo;
            this.m_Visible = visible;
            
            if(Version != null)
            {
                Version = Version.Replace(" ", "");
                Version = Version.Replace(",", ".");
            }
            else Version = "0";
            
            this.m_InstallVersion = Version;
        }

        public Uri GetUpdateInfoUri()
        {
            return this.m_updateInfoUri;
        }
        public String GetProductName()
        {
            return this.m_Name;
        }

        public String GetNewVersion()
        {
            return this.m_InstallVersion;
        }

        public bool isShow()
        {
            return this.m_Visible;
        }
    }
}
