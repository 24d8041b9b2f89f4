// Starts the app in the phone-platform stand-in and acts on the commands read, one a line; after
// the start and each command the phone waits half a second for what it started (a reply, a push).
using System;
using PhoneHost;

var phone = new Phone(Console.WriteLine);
string command;
while ((command = Console.ReadLine()) != null)
{
    try
    {
        phone.Do(command);
    }
    catch (ArgumentException e)
    {
        Console.WriteLine(e.Message);
    }
}
