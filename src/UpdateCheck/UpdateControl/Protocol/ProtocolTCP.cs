/*
 * Talks to the update server over TCP, using a server host and per-product parameters read from
 * the machine's update registry keys. Initialize checks that a network is up and that the registry
 * host name resolves. GetServerProductUrl_Key_Version reads the product's stored pid key and opens
 * the connection. It then asks TCPService for the project, delta, encoding key, CDN path and
 * delay, and closes the connection on every path after it is opened. On a server error it records
 * the error's name in the registry before returning the code.
 */
using SolneNo.UpdateCheck.UpdateControl.Protocol.TCP;
using SolneNo.UpdateCheck.UpdateControl.Util;
using Microsoft.Win32;
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace SolneNo.UpdateCheck.UpdateControl.Protocol
{
    class ProtocolTCP : ProtocolBase
    {
        #region Member Variable
        /// <summary>
        /// Subkey of the update registry key that holds this protocol's settings, including the
        /// server host read by GetRegServerPath.
        /// </summary>
        private readonly String REGISTRY_SUBKEY = @"_protocol\tcp";

        private readonly String DEFAULT_SERVER_PARAM_PRODUCT = "Torrolix";

        private readonly String REG_KEY_LASTUPDATE = "LastUpdate";
        private readonly String REG_KEY_PRODUCTVERSION = "ProductVersion";
        private readonly String REG_KEY_PIDKEY = "Pidkey";
        private readonly int PORT = 49478;

        private String m_cdnPath = String.Empty;
        private String m_encodingKey = String.Empty;
        private String m_subDirectory = String.Empty;
        String DEFAULT_SERVER_PARAM_PIDKEY = String.Empty;
        private int m_delayTime;
        #endregion

        public override UpdateServerResult Initialize(String productName)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
                return UpdateServerResult.Error_Dissconnect_Network;

            try
            {
                String hostName = this.GetRegServerPath();

                // Only checks that the host resolves, and the result is discarded. Any exception
                // here is reported as a network disconnect.
                System.Net.Dns.GetHostEntry(hostName);
            }
            catch
            {
                return UpdateServerResult.Error_Dissconnect_Network;
            }

            // Clears any subdirectory left from earlier use of this instance. productName plays no
            // part in initialization.
            m_subDirectory = String.Empty;

            return UpdateServerResult.OK;
        }

        public override UpdateServerResult GetServerProductUrl_Key_Version(String urlServer, String product, ref String project, ref String delta, ref String encodingKey, ref String cdnPath, ref int delayTime)
        {
            UpdateServerResult hResult = UpdateServerResult.Not_Set;
            // urlServer and product must not be null. Their Length is read before the try block,
            // so a null throws to the caller instead of becoming an error code.
            if (urlServer.Length == 0)
                return UpdateServerResult.Error_Unknown_Update_Server;

            if (product.Length == 0)
            {
                product = DEFAULT_SERVER_PARAM_PRODUCT;
            }

            // 서버에서 가져오는 변수로 업데이트 진행 ==============================>>>>
            String lastupdate = String.Empty;
            String productVersion = String.Empty;
            String serverParam_Pidkey = String.Empty;
            // Supplies the pid key sent with the request below. It stays null when the registry
            // has no value for it.
            GetServerParameter(ref product, out lastupdate, out productVersion, out serverParam_Pidkey);

            // No connection was opened on this path, so it returns without calling
            // TCPService.Close.
            if (TCPService.OpenServer(urlServer, this.PORT) == false)
                return UpdateServerResult.Error_Unknown_Update_Server;

            String strParam = "Drameza" + ";" + "Studio";

            RegistryKey regkey = null;

            try
            {
                // Writes the caller's project, delta, encodingKey, cdnPath and delayTime directly
                // through out, so they are overwritten even when an error code comes back.
                hResult = TCPService.GetProductUrl_Key_Version(strParam, product, serverParam_Pidkey, false, out project, out delta, out encodingKey, out cdnPath, out delayTime, 10);

                switch (hResult)
                {
                    // OK_Delay counts as success and reaches the caller as plain OK, so any delay
                    // shows only through delayTime.
                    case UpdateServerResult.OK:
                    case UpdateServerResult.OK_Delay:
                        {
                        }
                        break;
                    default:
                        {
                            // Fail, OpenSubKey.
                            regkey = Registry.LocalMachine.OpenSubKey(@"Software\Talretec\Shared\TalretecUpdate");
                            
                            // Only these four results leave an ErrCode value. Other failures
                            // return their code without writing one.
                            switch(hResult)
                            {
                                case UpdateServerResult.Error_Send_Packet:
                                {
                                    if (regkey != null)
                                    {
                                        Registry.SetValue(regkey.ToString(), "ErrCode", "Error_Send_Packet", RegistryValueKind.String);
                                    }
                                }
                                break;
                                case UpdateServerResult.Error_Bad_Serial:
                                {
                                   if (regkey != null)
                                   {
                                        Registry.SetValue(regkey.ToString(), "ErrCode", "Error_Bad_Serial", RegistryValueKind.String);
                                   }
                                }
                                    break;
                                case UpdateServerResult.Error_Bad_Serial_OR_Key:
                                     {
                                        if (regkey != null)
                                        {
                                            Registry.SetValue(regkey.ToString(), "ErrCode", "Error_Bad_Serial_OR_Key", RegistryValueKind.String);
                                        }
                                    }
                                break;
                                case UpdateServerResult.Error_User_Full:
                                {
                                   if (regkey != null)
                                   {
                                        Registry.SetValue(regkey.ToString(), "ErrCode", "Error_User_Full", RegistryValueKind.String);
                                   }
                                }
                                break;
                            }
                          
                            if (regkey != null)
                            {
                                regkey.Close();
                            }

                            TCPService.Close();
                            return hResult;
                        }
                }

                TCPService.Close();
                return UpdateServerResult.OK;
            }
            catch(Exception)
            {
                TCPService.Close();

                hResult = UpdateServerResult.Error_Unknown_Update_Server;
            }
            
            return hResult;
        }

        /// <summary>
        /// Reads the last-update time from the update root key, and the product version and pid key
        /// from the product's own subkey. Each output stays null when its key or value is absent.
        /// </summary>
        private void GetServerParameter(ref String product, out String lastUpdate, out String productVersion, out String pidKey)
        {
            RegistryKey regkey = null;
            lastUpdate = null;
            productVersion = null;
            pidKey = null;

            RegistryConfig.OpenUpdateHKLM(ref regkey);
            if(regkey != null)
            {
                Object val = regkey.GetValue(REG_KEY_LASTUPDATE);
                if(val != null)
                    lastUpdate = val.ToString();

                regkey.Close();
            }
            
            RegistryConfig.OpenUpdateHKLM(ref regkey, product);
            if(regkey != null)
            {
                Object val = regkey.GetValue(REG_KEY_PRODUCTVERSION);
                if(val != null)
                    productVersion = val.ToString();

                val = regkey.GetValue(REG_KEY_PIDKEY);
                if(val != null)
                    pidKey = val.ToString();

                regkey.Close();
            }

            // For one specific product name, the pid key is also kept in
            // DEFAULT_SERVER_PARAM_PIDKEY, even when it is null.
            if (product == "TalretecUtils_2020")
            {
                DEFAULT_SERVER_PARAM_PIDKEY = pidKey;
            }
        }

        public override String GetRegServerPath()
        {
            String server = "";

            RegistryKey key = null;
            // Reads from the protocol subkey, with the value name taken from
            // _RegistryProtocol.Key.Path. An empty string is returned when the key or value is
            // missing.
            RegistryConfig.OpenUpdateHKLM(ref key, REGISTRY_SUBKEY);
            if (key != null)
            {
                Object val = key.GetValue(_RegistryProtocol.Key.Path.ToString());
                if (val != null)
                    server = val.ToString();

                key.Close();
            }

            return server;
        }
    }
}
