// Stand-in for the Android device: `dotnet run --project stubs/Device`, then one command a line.
using System;
using Device;

Phone.Start();
Console.WriteLine("GalreMex on the stand-in phone; commands: " + Phone.Commands);
string line;
while ((line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + line);
    var output = Phone.Do(line);
    if (output.Length > 0) Console.WriteLine(output);
}
