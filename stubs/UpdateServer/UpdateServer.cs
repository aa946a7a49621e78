// Stand-in for the suite's update server. It listens on loopback, on port 49478 (the port the
// program's TCP protocol uses) unless told another, and answers each request line
//   param<TAB>product<TAB>pidKey<TAB>flag
// with one line
//   result<TAB>project<TAB>delta<TAB>encodingKey<TAB>cdnPath<TAB>delayTime
// taken from a products file: one product a line, tab-separated: product, project, delta,
// encoding key, CDN path, and optionally a result name (OK when left out) and a delay time (0).
// An unknown product gets OK with empty fields.
// Command line: UpdateServer <products file> [port]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public class UpdateServer
    {
        public const int DefaultPort = 49478;

        private readonly TcpListener listener;
        private readonly Dictionary<string, string> replies = new Dictionary<string, string>();

        public UpdateServer(string productsFile, int port = DefaultPort)
        {
            foreach (string line in File.ReadAllLines(productsFile))
            {
                string[] fields = line.Split('\t');
                if (fields.Length < 5)
                {
                    continue;
                }
                string result = (fields.Length > 5 && fields[5] != "") ? fields[5] : "OK";
                string delayTime = (fields.Length > 6) ? fields[6] : "0";
                replies[fields[0]] = string.Join("\t", result, fields[1], fields[2], fields[3], fields[4], delayTime);
            }
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                using (client)
                {
                    try
                    {
                        Answer(client.GetStream());
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        private void Answer(NetworkStream stream)
        {
            string request = new StreamReader(stream, Encoding.UTF8).ReadLine();
            string[] fields = (request ?? "").Split('\t');
            if (fields.Length < 2)
            {
                return;
            }

            string reply;
            if (!replies.TryGetValue(fields[1], out reply))
            {
                reply = "OK\t\t\t\t\t0";
            }
            byte[] data = Encoding.UTF8.GetBytes(reply + "\n");
            stream.Write(data, 0, data.Length);
        }

        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: UpdateServer <products file> [port]");
                return;
            }
            int port = (args.Length > 1) ? int.Parse(args[1]) : DefaultPort;
            UpdateServer server = new UpdateServer(args[0], port);
            server.Start();
            Console.WriteLine("Update server on 127.0.0.1:{0}; press Enter to stop.", port);
            Console.ReadLine();
            server.Stop();
        }
    }
}
