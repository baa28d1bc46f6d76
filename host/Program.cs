// The console host: plays Unity's part. It starts the game as the menu would, then reads one command a line.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        var regime = GameRegime.Mission;
        var level = 0;
        var car = CarType.Traktor;
        // Arguments come in pairs, and a trailing argument without a value is ignored; enum names
        // match ignoring case.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--regime":
                    regime = (GameRegime)Enum.Parse(typeof(GameRegime), args[i + 1], true);
                    break;
                case "--level":
                    level = int.Parse(args[i + 1]);
                    // A level outside the mission list prints the usage and exits with 2; with
                    // three missions, --level 3 does so.
                    if (level < 0 || level >= GameScene.Missions.Length) goto default;
                    break;
                case "--car":
                    car = (CarType)Enum.Parse(typeof(CarType), args[i + 1], true);
                    break;
                default:
                    Console.Error.WriteLine("Usage: Host [--regime Mission|Free] [--level N] [--car Traktor|Harvester]");
                    return 2;
            }
        }

        Launcher.Start(regime, level, car);
        var commands = new Commands();
        string line;
        // Reading stops when Run returns false, which exits at once with 0, or when input ends,
        // which first calls Engine.Quit.
        while ((line = Console.ReadLine()) != null)
        {
            if (!commands.Run(line)) return 0;
        }
        UnityEngine.Engine.Quit();
        return 0;
    }
}
