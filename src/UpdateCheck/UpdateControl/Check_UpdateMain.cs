/*
 * Decides whether installed products need an update by picking a server protocol from the registry
 * and comparing installed versions with the server's. In normal use Protocol_Init runs first: it
 * creates and connects the shared m_protocol and hands it to researcher. IsOccurUpdate then
 * re-initializes that same instance through SetProtocol, reads the installed items from the
 * registry subkeys and passes both to Check_CoreCommon.IsLatestAll, which fills m_oldproductList.
 * Both public calls report their outcome as UpdateServerResult codes.
 */
using System;
using System.Collections;
using System.Management;
using System.Windows.Forms;

using SolneNo.UpdateCheck.UpdateControl;
using SolneNo.UpdateCheck.UpdateControl.Protocol;
using SolneNo.UpdateCheck.UpdateControl.Filter;
using SolneNo.UpdateCheck.UpdateControl.Core;
using SolneNo.UpdateCheck.UpdateControl.Util;
using System.Security.Principal;

namespace SolneNo.UpdateCheck.UpdateControl
{
    class Check_UpdateMain
    {
        #region 변수들

        ArrayList m_packageList;
        /// <summary>
        /// Filled by IsLatestAll with "Product;Project;Delta;EncodingKey" entries for products
        /// that need updating.
        /// </summary>
        ArrayList m_oldproductList; //  최신버전이 아닌 Product List

        private readonly string REG_KEY_PROTOCOL = "Protocol";
        private readonly string SERVERTYPE_FTP = "ftp";
        private readonly string SERVERTYPE_TCP = "tcp";

        /// <summary>
        /// Holds the same protocol instance as m_protocol once Protocol_Init gets past SetProtocol.
        /// </summary>
        Core.Check_CoreResearch researcher = new Core.Check_CoreResearch();
        /// <summary>
        /// Created lazily by SetProtocol and kept across calls; it is reset to null only when
        /// IsOccurUpdate's SetProtocol fails, so the next call reads the registry again.
        /// </summary>
        ProtocolBase m_protocol = null;

        #endregion

        #region 생성자, 소멸자

        public Check_UpdateMain()
        {
            m_packageList = new ArrayList(); //  물리적인 Package가 들어온다
        }

        ~Check_UpdateMain()
        {
        }

        #endregion

        #region public 함수들

        /// <summary>
        /// True only when the current Windows identity is in the built-in Administrators role; a
        /// null identity yields false.
        /// </summary>
        public bool IsAdmin()
        {
            WindowsIdentity id = WindowsIdentity.GetCurrent();
            if (id != null)
            {
                WindowsPrincipal principal = new WindowsPrincipal(id);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }

            return false;
        }

        //  제품 최신 버전인지 확인한다. 업데이트가 필요하면 OK, 모두 최신이면 Success_No_Update를 리턴한다.
        public UpdateServerResult IsOccurUpdate()
        {
            // Reuses or creates m_protocol and re-runs its Initialize; on failure the instance is
            // discarded so that a later call rebuilds it from the registry.
            UpdateServerResult Result = SetProtocol();
            if (Result != UpdateServerResult.OK)
            {
                m_protocol = null;
                return Result;
            }

            int DelayTime = 0;
            bool isLatestAll = true;
            // Reset on every call so the list reflects only this check.
            m_oldproductList = new ArrayList();

            ArrayList installed = GetInstalledInfo();

            Core.Check_CoreCommon func = new Core.Check_CoreCommon();
            // Only installed items whose update version is "11.0" are compared; isLatestAll ends
            // false if any one of them differs from the server, and the first error code stops the
            // scan and comes back here.
            Result = func.IsLatestAll(m_protocol, installed, ref DelayTime, ref isLatestAll, ref m_oldproductList);

            switch (Result)
            {
                case UpdateServerResult.OK:
                case UpdateServerResult.OK_Delay:
                    // Example: two items that both match the server leave isLatestAll true and
                    // give Success_No_Update; one mismatch gives OK, meaning an update is needed.
                    if (isLatestAll)
                    {
                        return UpdateServerResult.Success_No_Update;
                    }
                    else
                    {
                        return UpdateServerResult.OK;
                    }
                default:
                    return Result;
            }
        }



        //  Initialize a Update Server
        public UpdateServerResult Protocol_Init()
        {
            UpdateServerResult Result = UpdateServerResult.Not_Set;

            do
            {
                Result = SetProtocol();
                if (Result != UpdateServerResult.OK)
                {
                    break;
                }

                // The researcher gets the protocol before connecting, so it holds the instance
                // even when the connection then fails.
                researcher.SetProtocol(m_protocol);

                Result = m_protocol.ConnectProtocol();

                // Any connect failure, whatever its code, is reported as
                // Error_Unknown_Update_Server.
                if (Result != UpdateServerResult.OK)
                {
                    Result = UpdateServerResult.Error_Unknown_Update_Server;
                    break;
                }
                else
                {
                    Result = UpdateServerResult.OK;
                }

            } while (false);

            return Result;
        }

        #endregion

        #region private 함수들

        //Registry에 Protocol 이 FTP 인지 TCP 인지 확인후 Protocol 생성
        private UpdateServerResult SetProtocol()
        {
            do
            {
                // Once a protocol exists the registry is not read again; only its Initialize
                // result is returned.
                if (m_protocol != null)
                {
                    return m_protocol.Initialize();
                }

                string sProtocol = string.Empty;

                Microsoft.Win32.RegistryKey key = null;
                RegistryConfig.OpenUpdateHKLM(ref key);
                // If the update key cannot be opened, sProtocol stays empty, no protocol is built
                // and the result is Not_Set; a key without a Protocol value defaults to TCP.
                if (key != null)
                {
                    object obj = key.GetValue(REG_KEY_PROTOCOL);
                    if (obj != null)
                    {
                        sProtocol = obj.ToString();
                    }
                    else
                    {
                        sProtocol = SERVERTYPE_TCP;
                    }
                    key.Close();
                }

                //  TCP로 사용
                if (sProtocol == SERVERTYPE_TCP)
                {
                    m_protocol = new ProtocolTCP();
                }

                if (m_protocol == null)
                {
                    break;
                }

                return m_protocol.Initialize();
            } while (false);

            return UpdateServerResult.Not_Set;
        }

        //  Get installed product information
        private ArrayList GetInstalledInfo()
        {
            ArrayList stored = new ArrayList();

            Microsoft.Win32.RegistryKey product_reg = null;
            RegistryConfig.OpenUpdateHKLM(ref product_reg);
            if (product_reg != null)
            {
                String[] subkey = product_reg.GetSubKeyNames();
                UpdateItem item;
                // Each subkey name of the update key is offered to a new UpdateItem, and only the
                // items whose Initialize accepts it are kept; if the key cannot be opened the list
                // is empty.
                foreach (String key in subkey)
                {
                    item = new UpdateItem();

                    if (item.Initialize(key))
                    {
                        stored.Add(item);
                    }
                }
                product_reg.Close();
            }
            return stored;
        }

        #endregion
    }
}
