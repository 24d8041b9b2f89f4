/*
 * Page that sends short text commands to a PC over TCP and, for the clean action, shows the reply.
 * Both senders read the server IP from ipconfig.txt in local app storage, connect to port 63890,
 * send the command encoded with Encoding.Default and then close the socket. senddata only sends,
 * while con also reads one reply into datosfull, which btnclean_Clicked reads right after awaiting
 * con. The block and unblock commands are sent only after a successful fingerprint check.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using PCLStorage;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App4
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class tools : ContentPage
    {
        /// <summary>
        /// Reply text from the last con call, or null when that call failed. It is shared page
        /// state, so read it right after awaiting con.
        /// </summary>
        public string datosfull;
        public tools()
        {
            InitializeComponent();
        }
        public async Task senddata(string data)
        {
            var folder = FileSystem.Current.LocalStorage;
            // IPAddress.Parse below receives the whole file content, so the file must hold just
            // the address text.
            var file = await folder.GetFileAsync("ipconfig.txt");
            string ipconfigtext = await file.ReadAllTextAsync();
            var server = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            

            try
            {
                // Parsing, connecting and sending are all inside the try, so a bad address or an
                // unreachable server shows the alert instead of throwing.
                IPAddress ipServer = IPAddress.Parse(ipconfigtext);
                var serverEndPoint = new IPEndPoint(ipServer, 63890);
                // Connect runs synchronously on the calling thread, unlike con, which moves it to
                // Task.Run.
                server.Connect(serverEndPoint);
                byte[] dataBytes = Encoding.Default.GetBytes(data);
                server.Send(dataBytes);
            }
            catch
            {
                DisplayAlert("Error", "Error on server connection", "OK");
            }
            // Reached after both success and failure, so the socket is released either way.
            server.Close();
        }
        public async Task con(string data)
        {
            // Holds at most 5000 bytes of reply.
            byte[] datosrecibidos = new byte[5000];
            var folder = FileSystem.Current.LocalStorage;
            var file = await folder.GetFileAsync("ipconfig.txt");
            string ipconfigtext = await file.ReadAllTextAsync();
            var server = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            try
            {
                IPAddress ipServer = IPAddress.Parse(ipconfigtext);
                var serverEndPoint = new IPEndPoint(ipServer, 63890);
                await Task.Run(() => server.Connect(serverEndPoint));
                byte[] dataBytes = Encoding.Default.GetBytes(data);
                server.Send(dataBytes);
                // Only one Receive call is made. Its byte count bounds the decoded text, so a
                // 3-byte reply "512" gives datosfull "512" rather than 5000 characters.
                int received = await Task.Run(() => server.Receive(datosrecibidos));
                datosfull = Encoding.Default.GetString(datosrecibidos, 0, received);
            }
            catch
            {
                DisplayAlert("Error", "Error on server connection", "OK");
                // Null signals failure to callers such as btnclean_Clicked.
                datosfull = null;
            }

            server.Close();
        }

        private async void btnclean_Clicked(object sender, EventArgs e)
        {
            await con("clean");
            // Null means con failed and has already shown its own alert.
            if (datosfull != null)
            {
                await DisplayAlert("Info", "Space Cleaned: " + datosfull + " MB", "OK");
            }
        }

        private async void searchswitch_Toggled(object sender, ToggledEventArgs e)
        {
           
            // The switch state after the toggle picks the command.
            if (searchswitch.IsToggled)
            {

                await senddata("enablesafesearch");


            }
            else
            {

                await senddata("disablesafesearch");

            }

        }

        private async void blockpc_Toggled(object sender, ToggledEventArgs e)
        {

            if (blockpc.IsToggled)
            {
                // The warning is neither awaited nor followed by a return, so authentication is
                // still requested afterwards.
                if (!await CrossFingerprint.Current.IsAvailableAsync())
                {
                    DisplayAlert("Warning!", "Biometrics not available", "OK");
                }
                var auth = await CrossFingerprint.Current.AuthenticateAsync(new AuthenticationRequestConfiguration("Hey!", "Use your fingerprint to block your pc please!"));
                // Nothing is sent unless the fingerprint check succeeds.
                if (auth.Authenticated)
                {
                    
                    await senddata("block");

                }
            }
            else
            {

                if (!await CrossFingerprint.Current.IsAvailableAsync())
                {
                    DisplayAlert("Warning!", "Biometrics not available", "OK");
                }
                var auth = await CrossFingerprint.Current.AuthenticateAsync(new AuthenticationRequestConfiguration("Hey!", "Use your fingerprint to unblock your pc please!"));
                if (auth.Authenticated)
                {
                   
                    await senddata("unblock");

                }

            }


        }

        private async void btndatos_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Datospc());
        }

        private async void home_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Page2());
        }

        private async void adbutton_Toggled(object sender, ToggledEventArgs e)
        {

            // On sends "adb" and off sends "un", both without a reply or a fingerprint check.
            if (adbutton.IsToggled)
            {

                await senddata("adb");

            }
            else
            {

                await senddata("un");

            }

        }
    }
}
