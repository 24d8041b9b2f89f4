/*
 * Xamarin.Forms page that, when built, reads a server address from the local file ipconfig.txt,
 * sends the text "getdata" to that address on TCP port 63890 and shows the reply in a label. A
 * button rewrites ipconfig.txt from an entry field, so later requests go to the new address. Other
 * buttons push other pages.
 */
using Plugin.Fingerprint;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.IO;
using PCLStorage;

namespace App4
{
    public partial class Datospc : ContentPage
    {
        public string datosfull;
        public Datospc()
        {
            InitializeComponent();
            // GetInfoPC is async void, so the constructor returns before the reply arrives and the
            // label fills in later.
            GetInfoPC();
        }
        public async void GetInfoPC()
        {
            try
            {
                // Failures that leave con, such as a missing ipconfig.txt or a failed receive,
                // reach the catch below.
                await con("getdata");
                connectedto.Text = datosfull;
            }
            catch
            {
                await DisplayAlert("Error", "Server not connected", "OK");
            }
        }
        public async Task con(string data)
        {
            byte[] datosrecibidos = new byte[5000];
            IFile ipconfigfile = await FileSystem.Current.LocalStorage.GetFileAsync("ipconfig.txt");
            string ipconfigtext = await ipconfigfile.ReadAllTextAsync();
            Socket servidor = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            try
            {
                // IPAddress.Parse throws on text that is not an address, which the catch below
                // handles.
                IPEndPoint ser = new IPEndPoint(IPAddress.Parse(ipconfigtext), 63890);
                await Task.Run(() => servidor.Connect(ser));
                byte[] msg = Encoding.Default.GetBytes(data);
                servidor.Send(msg);
            }
            catch
            {
                // This alert is not awaited, and execution goes on to the receive step.
                _ = DisplayAlert("Error", "Error on server connection", "OK");
            }

            try
            {
                // A single Receive reads at most 5000 bytes, and recibidos limits decoding to the
                // bytes actually filled.
                int recibidos = await Task.Run(() => servidor.Receive(datosrecibidos));
                datosfull = Encoding.Default.GetString(datosrecibidos, 0, recibidos);
            }
            finally
            {
                // The socket is closed even when Receive throws, and the exception still reaches
                // the caller.
                servidor.Close();
            }
        }

        async void home_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Page2());
        }
        async void newipbtn_Clicked(object sender, EventArgs e)
        {
            writefile();
        }
        public async void writefile()
        {
            IFolder folder = FileSystem.Current.LocalStorage;
            // ReplaceExisting overwrites the old address, and the new text is checked only by
            // IPAddress.Parse on the next connect.
            IFile ipconfigfile = await folder.CreateFileAsync("ipconfig.txt", CreationCollisionOption.ReplaceExisting);
            await ipconfigfile.WriteAllTextAsync(newip.Text);

            IFile ipconfigfile2 = await folder.GetFileAsync("ipconfig.txt");
            string ipconfigtext = await ipconfigfile2.ReadAllTextAsync();
            await DisplayAlert("IP Changed", "New IP = " + newip.Text, "OK");

        }

        async void tools_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new tools());
        }
    }
}
