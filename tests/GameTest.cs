using System;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh engine with the main menu loaded, as the start does, and drives
/// the game with the start's commands. What the stand-ins print is kept in log.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter log = new StringWriter();

    protected GameTest()
    {
        Console.SetOut(log);
        Engine.Reset();
        UnityPurchasing.paidProducts.Clear();
        Program.Start();
    }

    /// <summary>No script threw while the test ran.</summary>
    public void Dispose() { Assert.Equal(0, Engine.errors); }

    protected static void Do(params string[] commands)
    {
        foreach(string command in commands) Program.Do(command);
    }

    /// <summary>From the main menu, as a player picks the level, until its fade-in ends.</summary>
    protected static void Play(string group, int number)
    {
        Do("wait 0.1", "tap OnLevelButton " + group, "tap LoadLevel " + group + " " + number, "wait 2.2");
    }

    protected static void Buy(string product)
    {
        UnityPurchasing.paidProducts.Add(product);
        Do(product == MGWaterGlobal.NO_AD ? "tap OnRestoreItems" : "tap OnFullVersion");
    }

    protected static GameObject Find(string name) { return Engine.Find(name); }
    protected static bool Shown(string name) { return Find(name).activeInHierarchy; }
    protected static Vector3 Position(string name) { return Find(name).transform.position; }
    protected static Rigidbody Body(string name) { return Find(name).GetComponent<Rigidbody>(); }
    protected static MGWaterGame Game { get { return MGWaterGame.Instance; } }
    protected static MGWaterGlobal Global { get { return MGWaterGlobal.instance; } }
    protected static MGWaterPlayer Player { get { return Find("Player").GetComponent<MGWaterPlayer>(); } }
    protected static MGWaterPlayer.PlayerState State { get { return Player.currentState; } }
    protected static int Lives { get { return Game.livesManager.Lives; } }
    protected static string Window { get { return tk2dUIExtNavigationManager.Instance.current.name; } }
    protected static bool BannerShown { get { return Global.admob.bannerView.isShown; } }
    protected static string[] Levels(string group) { return Find("Levels" + group).GetComponent<MGLevelWindow>().levels; }
}
