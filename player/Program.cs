using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: builds the first scene ("Splash", or the one named by the argument) and runs it in
/// real time, about 30 frames a second, carrying out the commands read from standard input
/// between frames.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        Host.Start(args.Length > 0 ? args[0] : "Splash");
        Stopwatch clock = Stopwatch.StartNew();
        double waitLeft = 0;
        long frames = 0;
        while (!Engine.QuitRequested)
        {
            while (waitLeft <= 0 && commands.TryTake(out string line))
            {
                if (line.Trim() == "quit") return;
                Console.WriteLine("> " + line);
                string output = Host.Run(line, out float wait);
                if (output != null) Console.WriteLine(output);
                waitLeft = wait;
            }
            if (waitLeft <= 0 && commands.IsCompleted) return;

            try { Engine.Step(Host.FrameTime); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            waitLeft -= Host.FrameTime;
            frames++;
            int ahead = (int)(frames * Host.FrameTime * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) Thread.Sleep(ahead);
        }
    }
}
