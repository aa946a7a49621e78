/*
 * Compares installed product versions with the versions a server protocol reports and collects the
 * products that differ. IsLatestAll walks the installed UpdateItem list, skipping any item whose
 * update version is not "11.0", and calls IsLatestProduct for each remaining item. That method
 * asks the protocol for the server project, delta, encoding key and CDN path, stores the key and
 * path on the item, and appends an entry to the caller's list when the versions differ.
 */
using System;
using System.Security.Cryptography;
using System.Collections;
using SolneNo.UpdateCheck.UpdateControl;
using SolneNo.UpdateCheck.UpdateControl.Util;
using SolneNo.UpdateCheck.UpdateControl.Protocol;

namespace SolneNo.UpdateCheck.UpdateControl.Core
{
    class Check_CoreCommon
    {
        private static readonly string DOWNLOAD_LISTCAB_FILENAME = "hupdate.cab";
        private static readonly string FILEEXT_CAB = ".cab";


        private string m_configPath = string.Empty;

        //  Initialize a easy structures
        public Check_CoreCommon()
        {
        }



        public UpdateServerResult IsLatestAll(ProtocolBase protocol, ArrayList installed, ref int delayTime, ref bool isLatestAll, ref ArrayList OldProductList)
        {
            UpdateServerResult res = UpdateServerResult.Not_Set;

            // Starts true and only ever turns false; bSingleLatest is set again by each
            // IsLatestProduct call on every path that returns OK.
            isLatestAll = true;
            bool bSingleLatest = true;
            foreach (UpdateItem item in installed)
            {
                if (item.GetUpdateVersion() != "11.0")
                {
                    continue;
                }
                
                res = IsLatestProduct(protocol, item, ref delayTime, ref bSingleLatest, ref OldProductList);
                switch (res)
                {
                    case UpdateServerResult.OK:
                    case UpdateServerResult.OK_Delay:
                        if (bSingleLatest == false)
                        {
                            isLatestAll = false;
                        }
                        break;
                    default:
                        // Any result other than OK or OK_Delay ends the scan at once, and entries
                        // already added for earlier items stay in OldProductList.
                        return res;
                }
            }            

            // OK_Delay from an item is not passed on; a finished scan reports OK.
            return UpdateServerResult.OK;
        }

        public static UpdateServerResult IsLatestProduct(ProtocolBase protocol, UpdateItem item, ref int delayTime, ref bool isLatest, ref ArrayList OldProductList)
        {
            UpdateServerResult res = UpdateServerResult.Not_Set;            

            // Install version is "Product;Project;Delta", e.g. "P;2;5" gives Product "P",
            // installProject "2", installDelta "5".
            string[] aInstallVer = item.GetInstallVersion().Split(';');
            // Fewer than three fields means there is no usable local version, so the item counts
            // as latest and is never listed.
            if (aInstallVer.Length < 3)
            {
                // 로컬에 설치된것이 버전정보가 없는 경우 이므로 
                // 업데이트 항목에 올리지 않는다.
                isLatest = true;
                return UpdateServerResult.OK;
            }

            string Product         = item.GetInstallVersion().Split(';')[0];
            string installProject  = item.GetInstallVersion().Split(';')[1];
            string installDelta    = item.GetInstallVersion().Split(';')[2];            
            string updateProject   = string.Empty;
            string updateDelta     = string.Empty;
            string encodingKey     = string.Empty;
            string cdnPath         = string.Empty;

            // 서버 경로를 파악한다.
            res = protocol.GetServerProductUrl_Key_Version(protocol.GetRegServerPath(), item.GetProduct(), ref updateProject, ref updateDelta, ref encodingKey, ref cdnPath, ref delayTime);
            // These are stored before the result is checked, so the item carries whatever values
            // the protocol left even when an error is returned next.
            item.SetCDNPath(cdnPath);
            item.SetEncodingKey(encodingKey);
            switch (res)
            {
                case UpdateServerResult.OK:
                case UpdateServerResult.OK_Delay:
                    break;
                case UpdateServerResult.Error_Process_Packet00:
                case UpdateServerResult.Error_Unknown_Update_Server:
                case UpdateServerResult.Error_Recevie_Packet:
                    return res;
                // Other non-OK codes fall through, and the comparison below runs on whatever
                // values were filled, with empty ones counting as latest.
                default:
                    break;
            }

            // 현재 설치된 버전을 서버에 있는 버전과 비교한다.
            if ((updateProject == string.Empty) || (updateDelta == string.Empty))
            {
                item.m_isLatest = true;
                isLatest = true;
            }
            else if ((installProject == updateProject) && (installDelta == updateDelta))
            {
                item.m_isLatest = true;
                isLatest = true;
            }
            else
            {
                item.m_isLatest = false;
                isLatest = false;
                //   update version 을 설치해야 합니다.
                OldProductList.Add(Product +";"+ updateProject +";"+ updateDelta +";"+ encodingKey);                
            }

            return UpdateServerResult.OK;
        }
    }
}
