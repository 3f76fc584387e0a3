// Stands in for the Google Sheets CSV export server: serves /spreadsheets/d/{key}/export?format=csv&id={key}&gid={gid} from {folder}/{key}_{gid}.csv on 127.0.0.1, 404 for an unknown sheet.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

public class SheetServer
{
    private static readonly Regex s_Path = new Regex(@"^/spreadsheets/d/([\w-]+)/export\?(.*)$");
    private readonly TcpListener listener;
    private readonly string szFolder;

    public int Port { get; private set; }
    public string Host { get { return "127.0.0.1:" + Port; } }

    // Listens on a free port of 127.0.0.1.
    public SheetServer(string _szFolder)
    {
        szFolder = _szFolder;
        listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Task.Run(AcceptLoop);
    }

    // The file that answers a request path, or null.
    public string FileFor(string szPathAndQuery)
    {
        Match m = s_Path.Match(szPathAndQuery);
        if (!m.Success) return null;
        string szGid = null, szFormat = null;
        foreach (string szPair in m.Groups[2].Value.Split('&'))
        {
            string[] kv = szPair.Split('=');
            if (kv.Length != 2) continue;
            if (kv[0] == "gid") szGid = kv[1];
            else if (kv[0] == "format") szFormat = kv[1];
        }
        if (szFormat != "csv" || szGid == null || !Regex.IsMatch(szGid, @"^\d+$")) return null;
        string szFile = Path.Combine(szFolder, m.Groups[1].Value + "_" + szGid + ".csv");
        return File.Exists(szFile) ? szFile : null;
    }

    private async Task AcceptLoop()
    {
        while (true)
        {
            TcpClient client;
            try { client = await listener.AcceptTcpClientAsync().ConfigureAwait(false); }
            catch (Exception) { return; }
            _ = Task.Run(() => Serve(client));
        }
    }

    private void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            try
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string szLine = reader.ReadLine() ?? "";
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                string[] parts = szLine.Split(' ');
                string szFile = parts.Length >= 2 && parts[0] == "GET" ? FileFor(parts[1]) : null;
                byte[] body = szFile != null ? File.ReadAllBytes(szFile) : Encoding.UTF8.GetBytes("Not Found");
                string szHead = (szFile != null ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") +
                    "\r\nContent-Type: " + (szFile != null ? "text/csv" : "text/plain") + "; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                byte[] head = Encoding.ASCII.GetBytes(szHead);
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
            }
            catch (IOException) { }
        }
    }
}
