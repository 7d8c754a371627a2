// Stand-in for the Unity player program: typed commands on standard input are the touch screen.
using System;
using System.Globalization;
using UnityEngine;

namespace Player
{
  /// <summary>
  /// dotnet run --project stubs/Player [-- --data DIR]; commands, one a line:
  /// click View[#n].Handler, tap GameObject, key KeyCode, wait seconds, screen, quit.
  /// </summary>
  public static class Program
  {
    public static int Main(string[] args)
    {
      string dataDir = "data";
      for (int i = 0; i + 1 < args.Length; i++)
      {
        if (args[i] == "--data")
        {
          dataDir = args[i + 1];
        }
      }

      var game = new Game();
      game.Boot(dataDir);
      string line;
      // Commands are read one line at a time from standard input until the input ends or the game
      // quits, whereas a real Unity player runs its own frame loop driven by touch input.
      while (!Application.IsQuitting && (line = Console.ReadLine()) != null)
      {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
        {
          continue;
        }
        Console.WriteLine("> " + line);
        string[] words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        try
        {
          switch (words[0])
          {
            case "click":
              game.Click(argument);
              break;
            case "tap":
              game.Tap(argument);
              break;
            case "key":
              game.Key(argument);
              break;
            case "wait":
              game.Wait(float.Parse(argument, CultureInfo.InvariantCulture));
              break;
            case "screen":
              Console.Write(game.Screen());
              break;
            case "quit":
              game.Quit();
              return 0;
            default:
              Console.WriteLine("error: unknown command (click, tap, key, wait, screen, quit)");
              break;
          }
        }
        catch (Exception e)
        {
          Console.WriteLine("error: " + e.Message);
          Console.Error.WriteLine(e);
        }
      }
      game.Exit();
      return 0;
    }
  }
}
