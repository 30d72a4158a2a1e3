// Plain stand-in for the game's music server and ads server: answers GET requests on 127.0.0.1
// with the file at the request's path under its folder (www/ by default). It also takes requests
// sent to it as a proxy (an absolute URL in the request line), which is how the game reaches it.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public class MusicServer
{
    readonly string root;
    readonly TcpListener listener;

    public MusicServer(string root, int port)
    {
        this.root = Path.GetFullPath(root);
        listener = new TcpListener(IPAddress.Loopback, port);
    }

    public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

    public static void Main(string[] args)
    {
        var server = new MusicServer(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "www"), int.Parse(args[0]));
        server.Start();
        Console.WriteLine("Stand-in server on 127.0.0.1:" + server.Port);
        Task.Delay(-1).Wait();
    }

    public void Start()
    {
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Answer(client));
            }
        });
    }

    public void Stop()
    {
        listener.Stop();
    }

    void Answer(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }
            string target = request.Length > 1 ? request[1] : "/";
            string path = Uri.UnescapeDataString(target.StartsWith("http") ? new Uri(target).AbsolutePath : target.Split('?')[0]);
            string file = Path.GetFullPath(Path.Combine(root, path.TrimStart('/')));
            bool found = request[0] == "GET" && file.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(file);
            byte[] body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("Not Found");
            string head = "HTTP/1.1 " + (found ? "200 OK" : "404 Not Found") + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
            stream.Write(Encoding.ASCII.GetBytes(head));
            stream.Write(body);
        }
    }
}
