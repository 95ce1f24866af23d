using System;

/// <summary>
/// Starts the game as a phone would and reads the player's commands, one a line, printing the
/// screen after each.
/// </summary>
public static class Program
{
    public static int Main(string[] _args)
    {
        string data = "save";
        int lang = 0;
        for (int i = 0; i + 1 < _args.Length; i++)
        {
            if (_args[i] == "--data") data = _args[++i];
            else if (_args[i] == "--lang") lang = int.Parse(_args[++i]);
        }

        Host host = new Host(data, lang);
        Console.WriteLine(host.Screen());
        string line;
        while (!host.Quit && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line);
            Console.WriteLine(host.Do(line));
        }

        if (!host.Quit) host.Do("quit");
        return 0;
    }
}
