/*
 * Defines an HTTP service class that has only an empty constructor.
 */
namespace SolneNo.UpdateCheck.UpdateControl.Protocol.Http
{
    class HttpService
    {
        public HttpService()
        {
        }
    }
}
