// The phone stand-in's console: starts the app, prints the screen shown, reads commands
// (tap N, back, push key=value ..., gps LAT LON, quit) until quit or the end of input.
using System;
using NorneVia.AndroidHost;

var phone = new Phone(Environment.GetEnvironmentVariable("NORNEVIA_HOME") ?? System.IO.Path.Combine(AppContext.BaseDirectory, "phone-home"));
phone.Start();
Console.Write(phone.Screen() + "> ");
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    try
    {
        phone.Command(line);
    }
    catch (Exception ex)
    {
        Console.WriteLine("! " + ex.Message);
    }
    Console.Write(phone.Screen() + "> ");
}
