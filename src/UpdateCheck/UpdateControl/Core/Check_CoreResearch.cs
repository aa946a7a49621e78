/*
 * Extends Check_CoreCommon with a holder for the protocol that Check_UpdateMain.Protocol_Init
 * passes in through SetProtocol, replacing any earlier one.
 */
using System.Security.Cryptography;
using System.Collections;
using SolneNo.UpdateCheck.UpdateControl;
using SolneNo.UpdateCheck.UpdateControl.Util;
using SolneNo.UpdateCheck.UpdateControl.Protocol;

namespace SolneNo.UpdateCheck.UpdateControl.Core
{
    class Check_CoreResearch : Check_CoreCommon
    {
        private ArrayList m_installed;
        private ProtocolBase m_protocol;
        private bool m_network_fail;

        public void SetProtocol(ProtocolBase protocol)
        {
            m_protocol = protocol;
        }
    }
}
