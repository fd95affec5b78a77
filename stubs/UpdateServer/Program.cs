// Stand-in for the vendor's update server: serves the files of a folder by the path of the
// requested URL, on 127.0.0.1 and a port. The program reaches it as its HTTP proxy, so the request
// line carries the whole URL.
//   UpdateServer.exe <folder> <port>
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace UpdateServer
{
    class Program
    {
        static void Main(string[] args)
        {
            string folder = Path.GetFullPath(args[0]);
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[1]));
            listener.Start();
            Console.WriteLine("Serving " + folder + " on " + listener.LocalEndpoint);

            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    string[] request = (reader.ReadLine() ?? "").Split(' ');
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }

                    string target = request.Length > 1 ? request[1] : "/";
                    if (target.StartsWith("http://"))
                        target = new Uri(target).AbsolutePath;
                    string file = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(target).TrimStart('/')));

                    byte[] body = new byte[0];
                    string status = "404 Not Found";
                    if (file.StartsWith(folder) && File.Exists(file))
                    {
                        body = File.ReadAllBytes(file);
                        status = "200 OK";
                    }

                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/plain\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(body, 0, body.Length);
                    Console.WriteLine(status + " " + request[0] + " " + target);
                }
            }
        }
    }
}
