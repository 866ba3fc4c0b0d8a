/*
 * Console entry point. It takes the save folder from LMR_DATA or from LocalApplicationData/LMR,
 * prints the first settled screen, then passes each input line to Host.Do until the game quits or
 * input ends.
 */
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        string data = Environment.GetEnvironmentVariable("LMR_DATA")
            ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LMR");
        var host = new Host(data);
        Console.Write(host.Run());
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine();
            Console.Write(host.Do(line));
        }
        Console.WriteLine();
    }
}
