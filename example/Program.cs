using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        var host = new Host();
        Console.WriteLine(host.Screen());
        string line;
        while (!Engine.hasQuit && (line = Console.ReadLine()) != null)
            Console.WriteLine(host.Run(line));
        // The end of input quits as the quit button does.
        if (!Engine.hasQuit)
            host.Run("quit");
    }
}
