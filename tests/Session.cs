using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts a scene as the host does, with Application.dataPath on a fresh copy of src/Assets,
// feeds it commands (separated by ';') and gives back what it printed.
public static class Session
{
    /// <summary>
    /// One folder per process, so test runs in other processes do not share it.
    /// </summary>
    public static string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
    private static StringWriter output;

    public static string Run(string scene, string commands)
    {
        // Tests write level files, so each run starts from an unchanged copy.
        if (Directory.Exists(DataPath))
        {
            Directory.Delete(DataPath, true);
        }
        // From the test build's output folder four levels up to the repository.
        string assets = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../src/Assets"));
        foreach (string file in Directory.GetFiles(assets, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(DataPath, Path.GetRelativePath(assets, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        output = new StringWriter();
        // Captures everything the scene prints, for More to return and check.
        Console.SetOut(output);
        Host.Start(scene, DataPath);
        return More(commands);
    }

    // Goes on with the running scene; gives what these commands printed.
    public static string More(string commands)
    {
        // Only output after this offset belongs to these commands.
        int before = output.ToString().Length;
        Host.Play(new StringReader(string.Join("\n", commands.Split(';').Select(command => command.Trim()))));
        // The whole output is checked, so an exception in an earlier call fails every later one
        // too.
        Assert.DoesNotContain("Exception", output.ToString());
        return output.ToString().Substring(before);
    }

    public static Vector3 At(string name)
    {
        return GameObject.Find(name).transform.position;
    }

    public static string Line(string name, int index = 0)
    {
        Transform level = GameObject.Find("Level").transform;
        // The index counts only children with this name, in child order.
        return level.Cast<Transform>().Where(child => child.name == name).ElementAt(index).GetComponent<LevelObject>().compile();
    }
}
