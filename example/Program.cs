// The host's part: plays Unity's player for the scripts. It builds the scene, runs the frame loop and takes typed
// commands for the user's input, printing what the program logged after each one.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Host.RunFrame();
        Console.WriteLine("Ready. Commands: frames N, quit");
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            if (words[0] == "quit")
                break;
            if (words[0] == "frames")
                Host.RunFrames(words.Length > 1 ? int.Parse(words[1]) : 1);
            else
                Console.WriteLine("unknown command: " + words[0]);
        }
    }
}
