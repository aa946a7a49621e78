/*
 * Talks to the update server over one static TcpClient shared by all calls. OpenServer must
 * succeed before GetProductUrl_Key_Version is called, and Close drops the connection. Send,
 * receive and reply-format failures come back as UpdateServerResult values.
 */
using SolneNo.UpdateCheck.UpdateControl.Util;
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SolneNo.UpdateCheck.UpdateControl.Protocol.TCP
{
    /// <summary>
    /// Client of the update server: one request and one reply on an open connection, each a line
    /// of UTF-8 text with tab-separated fields. The reply starts with an UpdateServerResult name.
    /// </summary>
    class TCPService
    {
        private static TcpClient m_client = null;

        public static bool OpenServer(string host, int port)
        {
            // Any earlier connection is dropped so only one is held.
            Close();
            try
            {
                m_client = new TcpClient();
                m_client.Connect(host, port);
                return true;
            }
            catch (SocketException)
            {
                // A failed connect leaves m_client null again.
                Close();
                return false;
            }
        }

        //  요청: param, product, pidKey, flag / 응답: result, project, delta, encodingKey, cdnPath, delayTime
        public static UpdateServerResult GetProductUrl_Key_Version(string param, string product, string pidKey, bool flag, out string project, out string delta, out string encodingKey, out string cdnPath, out int delayTime, int timeoutSeconds)
        {
            project = string.Empty;
            delta = string.Empty;
            encodingKey = string.Empty;
            cdnPath = string.Empty;
            delayTime = 0;

            NetworkStream stream = m_client.GetStream();
            // The timeout is given in seconds while the stream wants milliseconds, so 10 becomes
            // 10000.
            stream.ReadTimeout = timeoutSeconds * 1000;

            // The bool is written as True or False by string.Join.
            byte[] request = Encoding.UTF8.GetBytes(string.Join("\t", param, product, pidKey, flag) + "\n");
            try
            {
                stream.Write(request, 0, request.Length);
            }
            catch (IOException)
            {
                return UpdateServerResult.Error_Send_Packet;
            }

            string reply;
            try
            {
                reply = new StreamReader(stream, Encoding.UTF8).ReadLine();
            }
            catch (IOException)
            {
                // A read timeout surfaces as IOException and is reported as a receive error, like
                // a closed connection.
                reply = null;
            }
            if (reply == null)
            {
                return UpdateServerResult.Error_Recevie_Packet;
            }

            string[] fields = reply.Split('\t');
            UpdateServerResult result;
            // Example: OK, p, d, k, c, 30 parses to OK with delayTime 30. Five fields, an unknown
            // result name or a non-numeric delay gives Error_Process_Packet00.
            if (fields.Length != 6 || !Enum.TryParse(fields[0], out result) || !int.TryParse(fields[5], out delayTime))
            {
                return UpdateServerResult.Error_Process_Packet00;
            }

            // Text fields are set only after the whole reply has parsed.
            project = fields[1];
            delta = fields[2];
            encodingKey = fields[3];
            cdnPath = fields[4];
            return result;
        }

        public static void Close()
        {
            if (m_client != null)
            {
                m_client.Close();
                m_client = null;
            }
        }
    }
}
