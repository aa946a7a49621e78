/*
 * Holds a package's product items as an ArrayList together with release metadata that subclasses
 * set through the protected setters; the constructor starts with empty names, delta 0 and the
 * download temp path.
 */
using System.Collections;
using System.Windows.Forms;
using SolneNo.UpdateCheck.UpdateControl;
using SolneNo.UpdateCheck.UpdateControl.Util;

namespace SolneNo.UpdateCheck.UpdateControl.Filter
{
    public abstract class ProductListBase : ArrayList
    {
        /// <summary>
        /// Read by ConfigFilterDelta.Prepare to tell an empty list caused by a failed exchange
        /// apart from one with nothing to update.
        /// </summary>
        public bool m_network_fail;

        public string PackageName { get; protected set; }
        public string ReleaseProject { get; protected set; }
        public int ReleaseDelta { get; protected set; }
        public string DownloadRoot { get; protected set; }

        public virtual bool GetOnlySelfUpdate() { return false; }
        public abstract int GetPossibleBeginDelta();
        public abstract int GetPossibleEndDelta();

        public abstract void WriteUpdateVersion();

        protected ProductListBase()
            : base()
        {
            PackageName = string.Empty;
            ReleaseProject = string.Empty;
            ReleaseDelta = 0;
            DownloadRoot = Path.GetDownloadTempPath();
        }
    }
}
