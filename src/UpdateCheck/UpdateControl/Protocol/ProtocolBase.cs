/*
 * Defines the base for update-server protocols. Every operation is virtual and returns a fixed
 * default, so a subclass overrides only what its transport supports. Setup and download calls
 * default to a protocol-initialize failure, report calls to an unknown-server error and existence
 * checks to false. The connect, CDN and version queries default to OK without touching their ref
 * arguments, so callers keep the values they passed in.
 */
using System;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using SolneNo.UpdateCheck.UpdateControl.Util;

namespace SolneNo.UpdateCheck.UpdateControl.Protocol
{
    class ProtocolBase
    {
        #region Virtual Function..
        /// <summary>
        /// Protected, so instances come only from derived protocol classes.
        /// </summary>
        protected ProtocolBase()
        {
        }

        // Support Function
        public virtual UpdateServerResult Initialize()
        {
            // Forwards an empty product name. A subclass that overrides only the string overload
            // therefore handles both forms.
            return this.Initialize(System.String.Empty);
        }

        public virtual UpdateServerResult Initialize(String productName)
        {
            return UpdateServerResult.Error_Fail_Protocol_Initialize;
        }

        public virtual UpdateServerResult DownloadFile(String filepath, String localPath)
        {
            return UpdateServerResult.Error_Fail_Protocol_Initialize;
        }


        public virtual UpdateServerResult DeltaError_DownloadFile(String filepath, String localPath)
        {
            return UpdateServerResult.Error_Fail_Protocol_Initialize;
        }
        public virtual UpdateServerResult ReportNetfficeAuthStatus(String uniqueID, String serial, String netfficeID, int time)
        {
            return UpdateServerResult.Error_Unknown_Update_Server;
        }
        public virtual UpdateServerResult ReportPatchStatus(String uniqueID, String curPatch, bool status, int time)
        {
            return UpdateServerResult.Error_Unknown_Update_Server;
        }
        public virtual UpdateServerResult ReportDownloadStatus(String uniqueID, String curPatch, String newPatch, bool status, int time) 
        {
            return UpdateServerResult.Error_Unknown_Update_Server;
        }
        public virtual UpdateServerResult ReportUpdateStatus(String uniqueID, String curPatch, String newPatch, bool status, int time)
        {
            return UpdateServerResult.Error_Unknown_Update_Server;
        }

        public virtual bool IsExist(String filepath)
        {
            return false;
        }

        /// <summary>
        /// Sets length to 0 before returning false, since an out parameter must be assigned on
        /// every path.
        /// </summary>
        public virtual bool IsExist(String filepath, out long length)
        {
            length = 0;
            return false;
        }

        public virtual void SetSubDirectory(String subDirectory)
        {
        }


        public virtual UpdateServerResult ConnectProtocol()
        {
            return UpdateServerResult.OK;
        }

        /// <summary>
        /// Returns OK while leaving cdnPath, encodingKey and delayTime as the caller passed them,
        /// so the result alone does not show that nothing was fetched.
        /// </summary>
        public virtual UpdateServerResult GetCDN(String productName, ref String cdnPath, ref String encodingKey, ref int delayTime)
        {
            return UpdateServerResult.OK;
        }

        public virtual void SetCDN(String cdnPath)
        {
        }

        public virtual String GetKey()
        {
            return "";
        }

        public virtual void SetKey(String encodingKey)
        {
        }

        public virtual UpdateServerResult GetServerProductVersion(String urlServer, String product, ref String project, ref String delta, ref int delayTime)
        {
            return UpdateServerResult.OK;
        }


        public virtual UpdateServerResult GetServerProductUrl_Key_Version(String urlServer, String product, ref String project, ref String delta, ref String encodingkey, ref String cdnpath, ref int delayTime)
        {
            return UpdateServerResult.OK;
        }

        /// <summary>
        /// Returns an empty server path. ProtocolTCP overrides this to read the host from the
        /// registry.
        /// </summary>
        public virtual String GetRegServerPath()
        {
            return "";
        }
    }
    #endregion
}
