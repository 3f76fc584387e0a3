using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = false, MaxParallelThreads = 2)]

// Runs the start program (WhaleHost) as a player does: typed commands, one a line, with its own save folder.
public sealed class Play : IDisposable
{
    public readonly string szDataPath = Path.Combine(Path.GetTempPath(), "whale-test-" + Guid.NewGuid().ToString("N"));
    public readonly Dictionary<string, string> dicEnv = new Dictionary<string, string>();

    // Accept the terms and wait for the menu.
    public static readonly string[] TO_MENU = { "press AppStart.ButtonAllCheck", "wait 4" };

    public string Run(params string[] arrCommands)
    {
        ProcessStartInfo info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "WhaleHost.dll"));
        info.Environment["WHALE_DATA_PATH"] = szDataPath;
        foreach (var kv in dicEnv)
            info.Environment[kv.Key] = kv.Value;

        using (Process process = Process.Start(info))
        {
            var taskErr = process.StandardError.ReadToEndAsync();
            var taskOut = process.StandardOutput.ReadToEndAsync();
            foreach (string szCommand in arrCommands)
                process.StandardInput.WriteLine(szCommand);
            process.StandardInput.WriteLine("quit");
            process.StandardInput.Close();
            Assert.True(process.WaitForExit(120000), "the game did not stop");
            return taskOut.Result + taskErr.Result;
        }
    }

    public void Dispose()
    {
        if (Directory.Exists(szDataPath))
            Directory.Delete(szDataPath, true);
    }
}
