using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = false, MaxParallelThreads = 2)]

// Runs the start program (WhaleHost) as a player does: typed commands, one a line, with its own save folder.
public sealed class Play : IDisposable
{
    /// <summary>
    /// A GUID name gives every Play its own save folder, even when two tests run at once.
    /// </summary>
    public readonly string szDataPath = Path.Combine(Path.GetTempPath(), "whale-test-" + Guid.NewGuid().ToString("N"));
    public readonly Dictionary<string, string> dicEnv = new Dictionary<string, string>();

    // Accept the terms and wait for the menu.
    public static readonly string[] TO_MENU = { "press AppStart.ButtonAllCheck", "wait 4" };

    // From the menu, the first play: the opening, stage 1 and its tutorial's two taps; one shot straight up clears it.
    public static readonly string[] FIRST_PLAY = { "press MenuCanvas.ButtonStart", "wait 12",
        "touch 360 640", "release 360 640", "wait 1", "touch 360 640", "release 360 640", "wait 1",
        "touch 360 640", "release 360 640", "wait 12" };

    // The first stage map after stage 1 is cleared shows the collection tutorial: OK opens the collection, its back closes it.
    public static readonly string[] COLLECTION_TUTORIAL = { "press PopupCollectionTutorial.ClickOK", "press PopupCollection.ClickBack" };

    public static string[] Cmds(params object[] arr)
    {
        // String arrays are spliced in and single strings kept. Any other argument fails the cast.
        return arr.SelectMany(o => o as string[] ?? new[] { (string)o }).ToArray();
    }

    // The output of each "show", up to the next command.
    public static string[] Shows(string szOut)
    {
        // Skip(1) drops the start-up output. Each piece is cut at the next echoed command, so
        // "a\n> show\nX\n> back\n" gives ["X"].
        return szOut.Split("> show\n").Skip(1).Select(s => s.Split("\n> ")[0]).ToArray();
    }

    // A saved record, as the game left it.
    public JsonNode Saved(string szKey)
    {
        JsonNode root = JsonNode.Parse(File.ReadAllText(Path.Combine(szDataPath, "playerprefs.json")));
        // Every record is a JSON string inside the "strings" object, so it is parsed twice.
        return JsonNode.Parse((string)root["strings"][szKey]);
    }

    // Changes a saved record between two runs, as another session of the game (or a cleared stage) would have left it.
    public void Edit(string szKey, Action<JsonNode> edit)
    {
        string szFile = Path.Combine(szDataPath, "playerprefs.json");
        JsonNode root = JsonNode.Parse(File.ReadAllText(szFile));
        JsonNode data = JsonNode.Parse((string)root["strings"][szKey]);
        edit(data);
        // It is written back as a string, the form in which the game keeps it.
        root["strings"][szKey] = data.ToJsonString();
        File.WriteAllText(szFile, root.ToJsonString());
    }

    public string Run(params string[] arrCommands)
    {
        // The host named by DOTNET_HOST_PATH is used when set; otherwise dotnet from PATH.
        ProcessStartInfo info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "WhaleHost.dll"));
        // dicEnv is applied after this line, so an entry there can replace the data path.
        info.Environment["WHALE_DATA_PATH"] = szDataPath;
        foreach (var kv in dicEnv)
            info.Environment[kv.Key] = kv.Value;

        using (Process process = Process.Start(info))
        {
            // Both streams are read before the commands are written, so a full pipe cannot stall
            // the game while it waits for input.
            var taskErr = process.StandardError.ReadToEndAsync();
            var taskOut = process.StandardOutput.ReadToEndAsync();
            foreach (string szCommand in arrCommands)
                process.StandardInput.WriteLine(szCommand);
            // "quit" ends the session after the commands, even when they leave the game running.
            process.StandardInput.WriteLine("quit");
            process.StandardInput.Close();
            // The game gets two minutes before the run counts as hung.
            Assert.True(process.WaitForExit(120000), "the game did not stop");
            // The error stream goes after the output, so its lines can be matched too.
            return taskOut.Result + taskErr.Result;
        }
    }

    public void Dispose()
    {
        // A Play whose game never ran has no folder to delete.
        if (Directory.Exists(szDataPath))
            Directory.Delete(szDataPath, true);
    }
}
