// Stand-in for the game's web server, its HTTP side: one request per connection, proxy-form or origin-form, any host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using LitJson;

public static partial class GameServer
{
    const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=";

    class Request
    {
        public string Method, Path, Token;
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        public Dictionary<string, string> Fields = new Dictionary<string, string>();

        public string Field(string name)
        {
            string v;
            return Fields.TryGetValue(name, out v) ? v : string.Empty;
        }
    }

    class Reply
    {
        public int Status = 200;
        public string Type;
        public byte[] Body;
    }

    static Reply Json(JsonData d)
    {
        return new Reply { Type = "application/json; charset=utf-8", Body = Utf8(d.ToJson()) };
    }

    static byte[] Utf8(string s)
    {
        return Encoding.UTF8.GetBytes(s);
    }

    static void Accept(TcpListener l)
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = l.AcceptTcpClient();
            }
            catch (Exception)
            {
                return;   // Stop() closed the listener
            }
            ThreadPool.QueueUserWorkItem(_ => Serve(client));
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = 10000;
                Request r = Read(stream);
                if (r == null)
                {
                    return;
                }
                Reply reply = Handle(r);
                if (log)
                {
                    Console.WriteLine(r.Method + " " + r.Path + " -> " + reply.Status);
                }
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + reply.Status + (reply.Status == 200 ? " OK" : " Not Found")
                    + "\r\nContent-Type: " + reply.Type + "\r\nContent-Length: " + reply.Body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(reply.Body, 0, reply.Body.Length);
                stream.Flush();
                client.Client.Shutdown(SocketShutdown.Send);
            }
            catch (Exception e)
            {
                // A broken or malformed request only ends its own connection.
                if (log)
                {
                    Console.WriteLine("request failed: " + e.Message);
                }
            }
        }
    }

    static Request Read(NetworkStream s)
    {
        MemoryStream buf = new MemoryStream();
        byte[] chunk = new byte[8192];
        int end;
        while ((end = HeaderEnd(buf)) < 0)
        {
            int n = s.Read(chunk, 0, chunk.Length);
            if (n <= 0 || buf.Length > 65536)
            {
                return null;
            }
            buf.Write(chunk, 0, n);
        }
        string[] lines = Encoding.UTF8.GetString(buf.GetBuffer(), 0, end).Split(new[] { "\r\n" }, StringSplitOptions.None);
        string[] first = lines[0].Split(' ');
        if (first.Length < 2)
        {
            return null;
        }
        Request r = new Request { Method = first[0].ToUpperInvariant() };
        for (int i = 1; i < lines.Length; i++)
        {
            int c = lines[i].IndexOf(':');
            if (c > 0)
            {
                r.Headers[lines[i].Substring(0, c).Trim().ToLowerInvariant()] = lines[i].Substring(c + 1).Trim();
            }
        }

        // Body: Content-Length bytes after the blank line (answering Expect: 100-continue first).
        string value;
        // Only a Content-Length body is read here, and a request sent with chunked transfer coding
        // is taken as having no body; HTTP/1.1 servers decode chunked request bodies.
        int length = r.Headers.TryGetValue("content-length", out value) ? int.Parse(value) : 0;
        MemoryStream body = new MemoryStream();
        body.Write(buf.GetBuffer(), end + 4, (int)buf.Length - end - 4);
        if (body.Length < length && r.Headers.TryGetValue("expect", out value) && value.ToLowerInvariant() == "100-continue")
        {
            byte[] go = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
            s.Write(go, 0, go.Length);
        }
        while (body.Length < length)
        {
            int n = s.Read(chunk, 0, chunk.Length);
            if (n <= 0)
            {
                return null;
            }
            body.Write(chunk, 0, n);
        }

        // Target: proxy-form "http://host:port//api/x?q" or origin-form "/api/x?q"; slashes collapsed.
        string target = first[1];
        int scheme = target.IndexOf("://", StringComparison.Ordinal);
        if (scheme > 0 && scheme < 6)
        {
            int slash = target.IndexOf('/', scheme + 3);
            target = slash < 0 ? "/" : target.Substring(slash);
        }
        int q = target.IndexOf('?');
        r.Path = Regex.Replace(Uri.UnescapeDataString(q < 0 ? target : target.Substring(0, q)), "/{2,}", "/");
        if (q >= 0)
        {
            ParseForm(target.Substring(q + 1), r.Fields);
        }
        string type = r.Headers.TryGetValue("content-type", out value) ? value.ToLowerInvariant() : string.Empty;
        if (length > 0 && (type == string.Empty || type.StartsWith("application/x-www-form-urlencoded")))
        {
            ParseForm(Encoding.UTF8.GetString(body.GetBuffer(), 0, length), r.Fields);
        }
        if (r.Headers.TryGetValue("authorization", out value) && value.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
        {
            r.Token = value.Substring(7).Trim();
        }
        return r;
    }

    static int HeaderEnd(MemoryStream buf)
    {
        byte[] b = buf.GetBuffer();
        for (int i = 0; i + 3 < buf.Length; i++)
        {
            if (b[i] == '\r' && b[i + 1] == '\n' && b[i + 2] == '\r' && b[i + 3] == '\n')
            {
                return i;
            }
        }
        return -1;
    }

    static void ParseForm(string text, Dictionary<string, string> fields)
    {
        foreach (string pair in text.Split('&'))
        {
            if (pair.Length == 0)
            {
                continue;
            }
            int eq = pair.IndexOf('=');
            string key = eq < 0 ? pair : pair.Substring(0, eq);
            string val = eq < 0 ? string.Empty : pair.Substring(eq + 1);
            fields[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(val.Replace('+', ' '));
        }
    }
}
