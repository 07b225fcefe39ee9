// Stands in for the coupon web site, which can't be reached here. On 127.0.0.1 only, it serves the
// coupon list page, one <img> line per .jpg file in its folder, and each of those files' bytes.
// The app's fixed URLs reach it through the proxy setting (http_proxy), so a request names either
// a path or the absolute URL that a proxy receives. Arguments: [folder] [port].
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace CouponSite;

public static class Site
{
    private const string ListPath = "/mclub/coupon_print2.aspx", ImagePath = "/mclub/images/";

    public static void Main(string[] args)
    {
        var folder = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "coupons");
        var listener = Start(folder, args.Length > 1 ? int.Parse(args[1]) : 8765);
        Console.WriteLine($"Coupon site: {Path.GetFullPath(folder)} on http://{listener.LocalEndpoint}");
        Thread.Sleep(Timeout.Infinite);
    }

    // Serves the folder on the port (0: a free one) until the listener is stopped.
    public static TcpListener Start(string folder, int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(client, folder));
            }
        });
        return listener;
    }

    private static void Serve(TcpClient client, string folder)
    {
        using (client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            var target = reader.ReadLine()?.Split(' ').ElementAtOrDefault(1) ?? "/";
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            var path = Uri.UnescapeDataString(target.StartsWith('/') ? target.Split('?')[0] : new Uri(target).AbsolutePath);
            var names = Directory.GetFiles(folder, "*.jpg").Select(Path.GetFileName).Order().ToList();
            byte[] body = null;
            if (path == ListPath)
                body = Encoding.UTF8.GetBytes(string.Concat(names.Select(name => $"<img src=\"{ImagePath}{name}\" />\n")));
            else if (path.StartsWith(ImagePath) && names.Contains(path.Substring(ImagePath.Length)))
                body = File.ReadAllBytes(Path.Combine(folder, path.Substring(ImagePath.Length)));
            var status = body == null ? "404 Not Found" : "200 OK";
            body ??= [];
            stream.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
            stream.Write(body);
        }
    }
}
