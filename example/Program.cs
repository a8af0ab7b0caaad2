// The start: builds the menu and the level, then plays one typed command a line.
using System;

var level = new Level();
Console.WriteLine("play | quit | a frame of: Q E F C R Space, move X, touch NAME, hit NAME, wait SECONDS");
string line;
while ((line = Console.ReadLine()) != null) Console.WriteLine(level.Run(line));
