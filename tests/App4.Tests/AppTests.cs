using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using App4;
using PhoneHost;
using Xamarin.Forms;
using Xunit;

// The app's remote-control jobs all use port 63890, and the phone platform is one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App4.Tests
{
    public class AppTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a fresh folder.
        /// </summary>
        readonly string storage = Path.Combine(Path.GetTempPath(), "app4-tests-" + Guid.NewGuid());
        /// <summary>
        /// Each line the phone prints; alerts are checked here.
        /// </summary>
        readonly List<string> shown = new List<string>();

        static AppTests()
        {
            // The test thread blocks while the phone runs, and on two cores the test runner's own
            // threads can leave the pool none for the storage's work within the phone's half second.
            ThreadPool.SetMinThreads(8, 8);
        }

        public AppTests()
        {
            // Set before any Phone starts, since LocalStorage builds its path on each access.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", storage);
        }

        public void Dispose()
        {
            if (Directory.Exists(storage))
            {
                Directory.Delete(storage, true);
            }
        }

        string SavedAddress => File.ReadAllText(Path.Combine(storage, "App4", "ipconfig.txt"));

        Phone SetUp()
        {
            var phone = new Phone(shown.Add);
            phone.Do("type pss 127.0.0.1");
            // A name with a space matches no x:Name, so the button is found by its text.
            phone.Do("tap Finish Configuration");
            return phone;
        }

        [Fact]
        public void FirstRunSetupSavesTheAddressAndLaterStartsGoStraightToPage2()
        {
            // Empty storage, so the app opens on MainPage for setup.
            Assert.IsType<MainPage>(new Phone(shown.Add).Top);

            Assert.IsType<Page2>(SetUp().Top);
            Assert.Equal("127.0.0.1", SavedAddress);
            // A new start on the same storage skips setup.
            Assert.IsType<Page2>(new Phone(shown.Add).Top);
        }

        [Fact]
        public void BottomBarMovesBetweenTheScreens()
        {
            var phone = SetUp();

            phone.Do("tap toolbtn");
            Assert.IsType<tools>(phone.Top);
            phone.Do("tap btndatos");
            Assert.IsType<Datospc>(phone.Top);
            phone.Do("tap home");
            Assert.IsType<Page2>(phone.Top);
            phone.Do("tap btndatos");
            Assert.IsType<Datospc>(phone.Top);
            phone.Do("tap tools");
            Assert.IsType<tools>(phone.Top);
            phone.Do("tap home");
            Assert.IsType<Page2>(phone.Top);
        }

        [Fact]
        public void TurnOffSendsTurnon()
        {
            // Empty reply: only the command that arrives is checked.
            using var pc = new FakePc("");
            var phone = SetUp();

            phone.Do("tap Turn Off");

            // Next waits up to five seconds, giving null if nothing came.
            Assert.Equal("turnon", pc.Next());
        }

        [Fact]
        public void PcInfoShowsTheReplyToGetdataAndAlertsWhenThePcIsUnreachable()
        {
            var phone = SetUp();
            phone.Do("tap btndatos");
            // No FakePc listens yet, so the connection fails and the app alerts.
            Assert.Contains("alert: Error: Server not connected", shown);

            phone.Do("tap home");
            // Answers 2000 ms after the command arrives.
            using var pc = new FakePc("pc\nLinux\n2 processors", 2000);
            var tap = Stopwatch.StartNew();
            phone.Do("tap btndatos");
            phone.Do("show");
            // The two Do calls settle for about 1000 ms; staying under 1800 ms means the tap did
            // not wait out the PC's 2000 ms delay.
            Assert.True(tap.ElapsedMilliseconds < 1800, "the phone stood still while the PC was slow to answer");
            // About 1000 ms plus 1500 ms passes the 2000 ms reply, so the label is set by now.
            Thread.Sleep(1500);

            Assert.Equal("getdata", pc.Next());
            Assert.Equal("pc\nLinux\n2 processors", phone.Top.FindByName<Label>("connectedto").Text);
        }

        [Fact]
        public void SaveIpReplacesTheSavedAddress()
        {
            var phone = SetUp();
            phone.Do("tap btndatos");

            phone.Do("type newip 127.0.0.2");
            phone.Do("tap newipbtn");

            Assert.Equal("127.0.0.2", SavedAddress);
            Assert.Contains("alert: IP Changed: New IP = 127.0.0.2", shown);
        }

        [Fact]
        public void CleanAlertsTheSpaceThePcFreed()
        {
            using var pc = new FakePc("4");
            var phone = SetUp();
            phone.Do("tap toolbtn");

            phone.Do("tap btnclean");

            Assert.Equal("clean", pc.Next());
            // The reply "4" shows up in the alert as the megabytes freed.
            Assert.Contains("alert: Info: Space Cleaned: 4 MB", shown);
        }

        [Theory]
        [InlineData("searchswitch", "enablesafesearch", "disablesafesearch")]
        [InlineData("blockpc", "block", "unblock")]
        [InlineData("adbutton", "adb", "un")]
        public void ToolsSwitchesSendTheirCommandOnThenOff(string toggle, string on, string off)
        {
            using var pc = new FakePc("");
            var phone = SetUp();
            phone.Do("tap toolbtn");

            phone.Do("toggle " + toggle);
            phone.Do("toggle " + toggle);

            // Each toggle sends its own command, on first, then off.
            Assert.Equal(new[] { on, off }, new[] { pc.Next(), pc.Next() });
        }

        [Fact]
        public void ToolsAlertWhenThePcIsUnreachable()
        {
            var phone = SetUp();
            phone.Do("tap toolbtn");

            phone.Do("toggle searchswitch");

            // No FakePc, so the switch's command cannot be sent.
            Assert.Contains("alert: Error: Error on server connection", shown);
        }

        /// <summary>
        /// The PC's side: records each command that arrives and answers with the reply given, as late as asked.
        /// </summary>
        sealed class FakePc : IDisposable
        {
            /// <summary>
            /// This is the app's fixed port, so Start throws while another listener holds it; tests
            /// run one at a time for this reason.
            /// </summary>
            readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 63890);
            readonly BlockingCollection<string> received = new BlockingCollection<string>();

            public FakePc(string reply, int replyAfterMilliseconds = 0)
            {
                listener.Start();
                // Serves connections one by one until Dispose stops the listener and the pending
                // accept throws.
                Task.Run(async () =>
                {
                    while (true)
                    {
                        using Socket client = await listener.AcceptSocketAsync();
                        byte[] buffer = new byte[500];
                        // One Receive of up to 500 bytes is taken as the whole command.
                        received.Add(Encoding.UTF8.GetString(buffer, 0, client.Receive(buffer)));
                        await Task.Delay(replyAfterMilliseconds);
                        client.Send(Encoding.UTF8.GetBytes(reply));
                    }
                });
            }

            /// <summary>
            /// A five-second limit lets a test fail instead of hanging.
            /// </summary>
            public string Next() => received.TryTake(out string command, 5000) ? command : null;

            public void Dispose() => listener.Stop();
        }
    }
}
