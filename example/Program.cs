// The start: builds the scene as Unity would load it, then plays frames from standard input, one
// command a line: a key name pressed for one frame, or a number of seconds to let the game run.
// After each line it prints one line of what a player would see.
using System;
using System.Globalization;
using UnityEngine;

Scene scene = Scene.Build();
// One frame first, so Start and the first Update have run before the first line is read.
Host.Frame();
Console.WriteLine(scene.Describe());
string line;
while (!Host.Quit && (line = Console.ReadLine()) != null)
{
    line = line.Trim();
    // Invariant culture: "0.5" is half a second in any locale.
    if (float.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
    {
        Host.Run(seconds);
    }
    else if (Enum.IsDefined(typeof(KeyCode), line))
    {
        Host.Press(Enum.Parse<KeyCode>(line));
        Host.Frame();
    }
    else
    {
        Console.WriteLine("Type Space, UpArrow, DownArrow, Escape or a number of seconds.");
        continue;
    }
    Console.WriteLine(scene.Describe());
}
