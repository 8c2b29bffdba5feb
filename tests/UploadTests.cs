/*
 * Tests uploading the player's data: a stub upload server is started as its own dotnet process,
 * the player is pointed at it with --upload-server, and the upload is run from Settings; with no
 * server at the given address, the failure message and the kept zip are checked instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

public class UploadTests
{
    /// <summary>
    /// Binds port 0 so the system picks a free port, then releases it and returns a loopback URL
    /// for it.
    /// </summary>
    static string FreeUrl()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return "http://127.0.0.1:" + port;
    }

    static Process StartServer(string url, string dir)
    {
        var config = AppContext.BaseDirectory.Contains("Release") ? "Release" : "Debug";
        var dll = Path.Combine(PlayerRun.root, "stubs", "UploadServer", "bin", config, "net10.0", "UploadServer.dll");
        var server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" {url} \"{dir}\"") { RedirectStandardOutput = true });
        // Blocks until the server prints that it is listening, so the player never uploads before
        // it is ready.
        while (!server.StandardOutput.ReadLine().Contains("Now listening")) { }
        return server;
    }

    static string[] Zips(PlayerRun player)
        => Directory.GetFiles(player.data, "*.zip", SearchOption.AllDirectories);

    static string Upload(PlayerRun player)
    {
        player.Do("click Start");
        player.Do("click Settings");
        player.Do("click ButtonUpload");
        Assert.Contains("text: Upload your data now?", player.Do("show"));
        player.Do("click OK");
        player.Do("wait 2");
        return player.Do("show");
    }

    [Fact]
    public void DataIsZippedAndStoredOnTheServer()
    {
        var url = FreeUrl();
        var stored = PlayerRun.NewDir();
        using var server = StartServer(url, stored);
        try
        {
            using var player = new PlayerRun(extraArgs: "--upload-server " + url);
            var shown = Upload(player);
            Assert.Matches("text: Stored L\\w{4}/\\d+\\.zip \\(build 1\\.0\\)\nbutton: ButtonOk", shown);
            // After a stored upload no zip remains in the data folder; the server side holds
            // exactly one, under one folder.
            Assert.Empty(Zips(player));
            var playerDir = Assert.Single(Directory.GetDirectories(stored));
            Assert.Single(Directory.GetFiles(playerDir, "*.zip"));

            player.Do("click OK");
            player.Do("click \"Name the Food\"");
            player.Do("click ButtonUpload");
            Assert.Contains("text: Data can only be uploaded from the game menu.", player.Do("show"));
        }
        finally
        {
            // The using only disposes the Process handle, so the server is killed here even when
            // an assertion fails.
            server.Kill();
        }
    }

    [Fact]
    public void WithTheServerDownTheErrorShowsAndTheZipStays()
    {
        using var player = new PlayerRun(extraArgs: "--upload-server " + FreeUrl());
        Assert.Contains("text: The upload failed. Try again later.\nbutton: ButtonOk", Upload(player));
        Assert.Single(Zips(player));
    }
}
