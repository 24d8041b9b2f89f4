using System;
using System.Collections.Generic;
using System.IO;
using App4;
using PhoneHost;
using Xunit;

// The app's remote-control jobs all use port 63890, and the phone platform is one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App4.Tests
{
    public class AppTests : IDisposable
    {
        readonly string storage = Path.Combine(Path.GetTempPath(), "app4-tests-" + Guid.NewGuid());
        readonly List<string> shown = new List<string>();

        public AppTests()
        {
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

        Phone SetUp(string address)
        {
            var phone = new Phone(shown.Add);
            phone.Do("type pss " + address);
            phone.Do("tap Finish Configuration");
            return phone;
        }

        [Fact]
        public void FirstRunSetupSavesTheAddressAndLaterStartsGoStraightToPage2()
        {
            var phone = new Phone(shown.Add);
            Assert.IsType<MainPage>(phone.Top);

            phone.Do("type pss 127.0.0.1");
            phone.Do("tap Finish Configuration");

            Assert.IsType<Page2>(phone.Top);
            Assert.Equal("127.0.0.1", SavedAddress);
            Assert.IsType<Page2>(new Phone(shown.Add).Top);
        }

        [Fact]
        public void BottomBarMovesBetweenTheScreens()
        {
            var phone = SetUp("127.0.0.1");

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
    }
}
