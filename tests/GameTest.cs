using System;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one world per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs example/'s player in a prefs folder of its own and types the commands a user types.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter output = new StringWriter();
    protected readonly string folder = Directory.CreateTempSubdirectory("game-test").FullName;

    /// <summary>
    /// Progress as the game saves it: the stage index and the units saved under it.
    /// </summary>
    protected void Saved(int stage, params AllianceModel[] units)
    {
        Host.Reset(folder);
        ObscuredPrefs.SetInt("CurrentStageNumber", stage);
        if (units.Length > 0)
        {
            ObscuredPrefs.SetString("Character" + stage, JsonHelper.ToJson(units, true));
        }
    }

    protected static AllianceModel Unit(string job, string tile, float currentHp)
    {
        return new AllianceModel { job = job, currentShadow = tile, currentHp = currentHp, madeStage = 0 };
    }

    protected void Boot(params string[] args)
    {
        Player.Boot(args, output, folder);
    }

    /// <summary>
    /// From the Lobby into the Game scene, its drop-in animations over.
    /// </summary>
    protected void Play(params string[] args)
    {
        Boot(args);
        Run("click Play", "wait 3");
    }

    protected void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Player.Execute(command);
        }
    }

    /// <summary>
    /// What `show` prints now.
    /// </summary>
    protected string Show()
    {
        output.GetStringBuilder().Clear();
        Run("show");
        return output.ToString();
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }
}
