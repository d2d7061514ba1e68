// Stand-in for the app's account/equipment server: the plain HTTP/1.1 loop over a TcpListener on 127.0.0.1.
using System.Net.Sockets;
using System.Text;

namespace Server;

public sealed partial class StandInServer
{
    private const int MaxHeadBytes = 64 * 1024;
    private const int MaxBodyBytes = 16 * 1024 * 1024;

    private async Task AcceptLoop(TcpListener listener, CancellationToken stop)
    {
        while (!stop.IsCancellationRequested)
        {
            TcpClient client;
            try
            {
                client = await listener.AcceptTcpClientAsync(stop);
            }
            catch (Exception) when (stop.IsCancellationRequested)
            {
                return;
            }
            catch (SocketException)
            {
                continue;
            }
            lock (_connections) _connections.Add(client);
            _ = Task.Run(async () =>
            {
                try { await Serve(client, stop); }
                catch (Exception) { /* a broken connection only ends itself */ }
                finally
                {
                    lock (_connections) _connections.Remove(client);
                    client.Dispose();
                }
            });
        }
    }

    /// <summary>Serves requests on one connection until the client closes it or asks to.</summary>
    private async Task Serve(TcpClient client, CancellationToken stop)
    {
        var stream = client.GetStream();
        var reader = new ByteReader(stream);
        while (!stop.IsCancellationRequested)
        {
            string? requestLine = await reader.ReadLine(stop);
            if (requestLine == null)
                return;
            if (requestLine.Length == 0)
                continue; // stray CRLF between requests

            string[] parts = requestLine.Split(' ');
            if (parts.Length != 3)
                return;
            string method = parts[0];
            string target = parts[1];
            string version = parts[2];

            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int headBytes = requestLine.Length;
            while (true)
            {
                string? line = await reader.ReadLine(stop);
                if (line == null)
                    return;
                if (line.Length == 0)
                    break;
                headBytes += line.Length;
                if (headBytes > MaxHeadBytes)
                    return;
                int colon = line.IndexOf(':');
                if (colon > 0)
                    headers[line[..colon].Trim()] = line[(colon + 1)..].Trim();
            }

            if (headers.TryGetValue("Expect", out var expect) &&
                expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
            {
                await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"), stop);
            }

            byte[]? body = await ReadBody(reader, headers, stop);
            if (body == null)
                return;

            bool keepAlive = version == "HTTP/1.1"
                ? !HeaderHas(headers, "Connection", "close")
                : HeaderHas(headers, "Connection", "keep-alive");

            string reply = Answer(method, target, headers, body);
            byte[] replyBytes = Encoding.UTF8.GetBytes(reply);
            string head = "HTTP/1.1 200 OK\r\n" +
                          "Content-Type: application/json; charset=utf-8\r\n" +
                          $"Content-Length: {replyBytes.Length}\r\n" +
                          $"Connection: {(keepAlive ? "keep-alive" : "close")}\r\n\r\n";
            await stream.WriteAsync(Encoding.ASCII.GetBytes(head), stop);
            await stream.WriteAsync(replyBytes, stop);
            await stream.FlushAsync(stop);
            if (!keepAlive)
                return;
        }
    }

    private string Answer(string method, string target, Dictionary<string, string> headers, byte[] body)
    {
        string path = target;
        int query = path.IndexOfAny(new[] { '?', '#' });
        if (query >= 0)
            path = path[..query];
        if (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
        {
            int slash = path.IndexOf('/', "http://".Length);
            path = slash < 0 ? "/" : path[slash..];
        }
        string name = Uri.UnescapeDataString(path.Trim('/'));

        if (!method.Equals("POST", StringComparison.OrdinalIgnoreCase))
            return Fail(405, $"Use POST for {name}.").ToJson();

        Dictionary<string, string> form;
        try
        {
            form = ParseForm(Encoding.UTF8.GetString(body));
        }
        catch (Exception)
        {
            return Fail(400, "The request body is not form-urlencoded.").ToJson();
        }
        return Handle(name, form);
    }

    /// <summary>application/x-www-form-urlencoded: key=value pairs joined by '&amp;', '+' for space, %XX escapes.</summary>
    internal static Dictionary<string, string> ParseForm(string body)
    {
        var form = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = eq < 0 ? pair : pair[..eq];
            string value = eq < 0 ? "" : pair[(eq + 1)..];
            form[Decode(key)] = Decode(value);
        }
        return form;

        static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
    }

    private static bool HeaderHas(Dictionary<string, string> headers, string name, string token) =>
        headers.TryGetValue(name, out var v) &&
        v.Split(',').Any(t => t.Trim().Equals(token, StringComparison.OrdinalIgnoreCase));

    private static async Task<byte[]?> ReadBody(ByteReader reader, Dictionary<string, string> headers, CancellationToken stop)
    {
        if (HeaderHas(headers, "Transfer-Encoding", "chunked"))
        {
            using var body = new MemoryStream();
            while (true)
            {
                string? sizeLine = await reader.ReadLine(stop);
                if (sizeLine == null)
                    return null;
                int semi = sizeLine.IndexOf(';');
                if (semi >= 0)
                    sizeLine = sizeLine[..semi];
                if (!int.TryParse(sizeLine.Trim(), System.Globalization.NumberStyles.HexNumber, null, out int size) ||
                    size < 0 || body.Length + size > MaxBodyBytes)
                    return null;
                if (size == 0)
                {
                    // trailers end with an empty line
                    string? trailer;
                    do { trailer = await reader.ReadLine(stop); } while (!string.IsNullOrEmpty(trailer));
                    return trailer == null ? null : body.ToArray();
                }
                byte[]? chunk = await reader.ReadExactly(size, stop);
                if (chunk == null || await reader.ReadLine(stop) == null)
                    return null;
                body.Write(chunk);
            }
        }

        if (headers.TryGetValue("Content-Length", out var lengthText))
        {
            if (!int.TryParse(lengthText, out int length) || length < 0 || length > MaxBodyBytes)
                return null;
            return await reader.ReadExactly(length, stop);
        }
        return Array.Empty<byte>();
    }

    /// <summary>Buffered reads of CRLF lines and exact byte counts from a stream.</summary>
    private sealed class ByteReader(Stream stream)
    {
        private readonly byte[] _buffer = new byte[8192];
        private int _start;
        private int _end;

        private async Task<bool> Fill(CancellationToken stop)
        {
            if (_start == _end)
            {
                _start = 0;
                _end = 0;
            }
            if (_end == _buffer.Length)
            {
                Array.Copy(_buffer, _start, _buffer, 0, _end - _start);
                _end -= _start;
                _start = 0;
            }
            int n = await stream.ReadAsync(_buffer.AsMemory(_end), stop);
            _end += n;
            return n > 0;
        }

        /// <summary>The next line without its CRLF; null when the connection ends first.</summary>
        public async Task<string?> ReadLine(CancellationToken stop)
        {
            var line = new List<byte>();
            while (true)
            {
                for (; _start < _end; _start++)
                {
                    byte b = _buffer[_start];
                    if (b == (byte)'\n')
                    {
                        _start++;
                        if (line.Count > 0 && line[^1] == (byte)'\r')
                            line.RemoveAt(line.Count - 1);
                        return Encoding.ASCII.GetString(line.ToArray());
                    }
                    line.Add(b);
                    if (line.Count > MaxHeadBytes)
                        return null;
                }
                if (!await Fill(stop))
                    return null;
            }
        }

        public async Task<byte[]?> ReadExactly(int count, CancellationToken stop)
        {
            var result = new byte[count];
            int got = 0;
            while (got < count)
            {
                if (_start == _end && !await Fill(stop))
                    return null;
                int n = Math.Min(count - got, _end - _start);
                Array.Copy(_buffer, _start, result, got, n);
                _start += n;
                got += n;
            }
            return result;
        }
    }
}
