using System;
using System.Reflection;

// The start: builds the app's objects, runs the first frame, then runs the commands read from
// standard input, one a line, until it ends.
Scene.Start();
string line;
while ((line = Console.ReadLine()) != null)
{
    try
    {
        Commands.Run(line);
    }
    catch (Exception e)
    {
        Console.WriteLine($"{line}: {(e is TargetInvocationException ? e.InnerException : e).Message}");
    }
}
