// Stand-in for the app's account/equipment server: the command-line start (port and data file from the environment).
namespace Server;

public static class Program
{
    /// <summary>
    /// GOLF_SERVER_PORT: port on 127.0.0.1 (default 5080; 0 picks a free one).
    /// GOLF_SERVER_DATA: optional JSON file that keeps the state between runs.
    /// GOLF_SERVER_KNOWN_ESNS: optional comma-separated device ESNs the server knows (see StandInServer).
    /// Runs until the process is stopped.
    /// </summary>
    public static int Main(string[] args)
    {
        int port = 5080;
        string? portText = Environment.GetEnvironmentVariable("GOLF_SERVER_PORT");
        if (!string.IsNullOrWhiteSpace(portText) && !int.TryParse(portText, out port))
        {
            Console.Error.WriteLine($"GOLF_SERVER_PORT is not a number: {portText}");
            return 2;
        }

        string? dataFile = Environment.GetEnvironmentVariable("GOLF_SERVER_DATA");
        var server = new StandInServer(string.IsNullOrWhiteSpace(dataFile) ? null : dataFile);

        string? esns = Environment.GetEnvironmentVariable("GOLF_SERVER_KNOWN_ESNS");
        if (!string.IsNullOrWhiteSpace(esns))
        {
            foreach (string esn in esns.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                server.AddKnownEsn(esn);
        }

        server.Start(port);
        Console.WriteLine($"Server stand-in listening on {server.BaseUrl}" +
                          (server.DataFile != null ? $" (state in {server.DataFile})" : " (state in memory)"));

        var stopped = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stopped.Set(); };
        AppDomain.CurrentDomain.ProcessExit += (_, _) => stopped.Set();
        stopped.Wait();
        server.Stop();
        return 0;
    }
}
