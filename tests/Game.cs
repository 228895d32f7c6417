/*
 * Environment variables and Connector.connexionString are process-wide, which is why tests run one
 * at a time. The constructor sets both before each test body runs, and Dispose stops the server.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using DataAccess;
using SqlServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets its own score server (stubs/SqlServer) on a free port and its own PlayerPrefs file.</summary>
public abstract class Game : IDisposable
{
    protected readonly string Database = Path.GetTempFileName();
    readonly ScoreServer server;

    protected Game()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.GetTempFileName());
        server = new ScoreServer(0, Database);
        Connector.connexionString = $"Data Source=127.0.0.1,{server.Port};Initial Catalog=scores;User Id=sa;Password=none";
    }

    /// <summary>
    /// Returns a loopback port that was free and is closed again, for connection-failure tests.
    /// </summary>
    protected static int ClosedPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    protected static string Run(params string[] commands)
    {
        var screen = "";
        // Only the screen after the last command is returned.
        foreach (var command in commands) screen = Program.Command(command);
        return screen;
    }

    public void Dispose() => server.Dispose();
}
