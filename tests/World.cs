using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh world for each test: the example's lobby and managers, logged in against the game
/// server stand-in on a free port.
/// </summary>
public abstract class World : IDisposable
{
    protected readonly List<string> log = new List<string>();
    protected StandInServer server;
    protected GameObject lobby;

    protected World(Action<JsonObject> editData = null)
    {
        GameLoop.Reset();
        PopupEventSpin.isAfterEventSpin = PopupEventSpin.isLastFreeSpin = PopupEventSpin.isSpin = false;
        PlayerDataManager.sequenceFailCount = 0;
        Application.logMessageReceived += OnLog;

        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server_data.json"))).AsObject();
        editData?.Invoke(data);
        var dataPath = Path.GetTempFileName();
        File.WriteAllText(dataPath, data.ToJsonString());
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        server = new StandInServer(port, dataPath);
        server.Start();
        NetManager.ServerUrl = "http://127.0.0.1:" + port;

        lobby = Program.BuildStart();
        RunUntil(() => lobby.activeSelf);
        GameLoop.Frame();
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        log.Add(condition);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        server.Dispose();
    }

    /// <summary>
    /// Runs frames in real time until the condition holds, as the network answers on its own time.
    /// </summary>
    protected void RunUntil(Func<bool> condition, double seconds = 10)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            Assert.True(DateTime.Now < end, "timed out");
            GameLoop.Frame();
            Thread.Sleep(2);
        }
    }

    protected static T Find<T>() where T : Component
    {
        return (T)Program.Newest(typeof(T));
    }

    protected static PopupManager Popups => MonoSingleton<PopupManager>.Instance;
    protected static PlayerDataManager Player => MonoSingleton<PlayerDataManager>.Instance;

    protected static T Open<T>(PopupType type) where T : Popup
    {
        var popup = (T)Popups.Open(type);
        GameLoop.Frame();
        return popup;
    }

    /// <summary>
    /// Asks the server for the player again, to see what it stored.
    /// </summary>
    protected PacketDataLogin Relogin()
    {
        ResPacketLogin res = null;
        NetRequestLogin.Request(r => res = r);
        RunUntil(() => res != null);
        return res.m_LOGIN;
    }
}
