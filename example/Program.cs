using System;

/// <summary>
/// The player's console: boots the game, then runs one command a line from stdin until quit or the
/// end of input, which quits too.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Player.Boot(args, Console.Out);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Player.Execute(line))
            {
                return;
            }
        }
        Player.Execute("quit");
    }
}
