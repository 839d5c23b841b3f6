using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program as play/ does, with its persistent data in a new temporary folder, and drives it
/// with play/'s commands. Console lines (sounds, URLs, ads, logs) are kept in Out.
/// </summary>
public class Game
{
    public readonly string dir;
    readonly StringWriter output = new StringWriter();

    public Game(string prefs = null, string dir = null)
    {
        this.dir = dir ?? Directory.CreateTempSubdirectory("game").FullName;
        if (prefs != null) File.WriteAllText(Path.Combine(this.dir, "playerprefs.txt"), prefs.Replace(' ', '\n'));
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", this.dir);
        Console.SetOut(output);
        Host.Reset();
        Program.Start();
    }

    public string Out => output.ToString();

    public string Do(params string[] commands)
    {
        string answer = null;
        foreach (string command in commands) answer = Program.Command(command);
        return answer;
    }

    /// <summary>Plays and lets the chunks around the player stream in.</summary>
    public Game Play()
    {
        Do("click btn_play", "wait 1.5");
        return this;
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    public static GameObject Player => GameCore.instance.player;
    public static bool Shown(string name) => GameObject.Find(name) != null;

    /// <summary>Stands the player at pos on the ground, looking with yaw and pitch (down is positive).</summary>
    public void Look(Vector3 pos, float yaw, float pitch)
    {
        Player.transform.position = pos;
        FPController fp = Player.GetComponent<FPController>();
        fp.m_CharacterTargetRot = Quaternion.Euler(0, yaw, 0);
        fp.m_CameraTargetRot = Quaternion.Euler(pitch, 0, 0);
        Do("wait 0.1");
    }

    public static Chunk ChunkAt(int x, int z) => GameObject.Find(x + " " + z).GetComponent<Chunk>();
}
