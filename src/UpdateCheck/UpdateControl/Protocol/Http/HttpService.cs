using SolneNo.NetStudio.Packet;
using SolneNo.NetStudio.Packet.Packet;
using SolneNo.NetStudio.Packet.Protocol;
using SolneNo.NetStudio.Network.Protocol.psrc;

namespace SolneNo.UpdateCheck.UpdateControl.Protocol.Http
{
    /// <summary>
    /// Empty TCP-era placeholder; it has no members beyond the constructor.
    /// </summary>
    class HttpService
    {
        public HttpService()
        {
        }
    }
}
