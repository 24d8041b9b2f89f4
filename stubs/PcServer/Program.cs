// Stand-in for the program on the PC that the app remote-controls, which is not part of this
// project: it listens on 127.0.0.1 port 63890 and takes one command a connection. It answers
// getdata with this machine's information and clean by emptying the junk folder (the first
// argument); for the other commands it keeps the PC's state and prints what the PC would now do,
// touching nothing on this machine.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

string junk = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "pcserver-junk");
Directory.CreateDirectory(junk);
bool powered = true, blocked = false, safeSearch = false, adBlock = false;
var listener = new TcpListener(IPAddress.Loopback, 63890);
listener.Start();
Console.WriteLine("listening on 127.0.0.1:63890; junk folder " + junk);
while (true)
{
    using Socket client = listener.AcceptSocket();
    byte[] buffer = new byte[500];
    string command = Encoding.UTF8.GetString(buffer, 0, client.Receive(buffer));
    Console.WriteLine("received: " + command);
    string reply = null, now = null;
    switch (command)
    {
        case "getdata":
            reply = Environment.MachineName + "\n" + RuntimeInformation.OSDescription + "\n" + Environment.ProcessorCount + " processors";
            break;
        case "clean":
            long freed = 0;
            foreach (FileInfo file in new DirectoryInfo(junk).GetFiles())
            {
                freed += file.Length;
                file.Delete();
            }
            reply = Math.Round(freed / 1048576.0, 2).ToString(CultureInfo.InvariantCulture);
            break;
        case "turnon":
            powered = false;
            now = "shut down";
            break;
        case "block":
        case "unblock":
            blocked = command == "block";
            now = blocked ? "lock its screen and keep it locked" : "unlock its screen";
            break;
        case "enablesafesearch":
        case "disablesafesearch":
            safeSearch = command == "enablesafesearch";
            now = safeSearch ? "force safe search in its browsers" : "stop forcing safe search";
            break;
        case "adb":
        case "un":
            adBlock = command == "adb";
            now = adBlock ? "block ads" : "stop blocking ads";
            break;
    }
    if (reply != null)
    {
        client.Send(Encoding.UTF8.GetBytes(reply));
        Console.WriteLine("replied: " + reply.Replace("\n", " | "));
    }
    if (now != null)
    {
        Console.WriteLine("the PC would now " + now + " (powered " + powered + ", blocked " + blocked + ", safe search " + safeSearch + ", ad block " + adBlock + ")");
    }
}
