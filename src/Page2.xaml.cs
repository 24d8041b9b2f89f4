/*
 * Reads the address saved by MainPage from local storage and, on the main button, sends a short
 * text command over TCP to that address on a fixed port. The send runs on a background thread.
 * Other buttons show an alert or open further pages.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PCLStorage;
using Fingerprint = Plugin.Fingerprint.CrossFingerprint;
using Plugin.Fingerprint.Abstractions;
using System.Net;
using System.Net.Sockets;


namespace App4
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Page2 : ContentPage
    {
        public int digit;
        public Page2()
        {
            InitializeComponent();
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            // The file must already exist in local storage; a missing file throws here.
            var file = await FileSystem.Current.LocalStorage.GetFileAsync("ipconfig.txt");
            var fileContent= await file.ReadAllTextAsync();
            
            // The handler does not await this task, so connection errors surface only through the
            // alert below and never reach the caller.
            Task.Run(() =>
            {
                var Client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // An unparsable address, or a connection or send failure, is shown on the main thread.
                try
                {
                    // The whole file text is parsed as the address, so anything that fails to
                    // parse lands in the catch and shows the alert.
                    IPEndPoint EP = new IPEndPoint(IPAddress.Parse(fileContent), 63890);
                    Client.Connect(EP);
                    string text = "turnon";
                    byte[] buffer = System.Text.Encoding.Default.GetBytes(text);
                    Client.Send(buffer);
                }
                catch
                {
                    Device.BeginInvokeOnMainThread(() => DisplayAlert("Error", "Error on server connection", "OK"));
                }
                // The catch handles every exception, so the socket is closed after both success
                // and failure.
                Client.Close();

            });
        }
        void databtn_Clicked(object sender, EventArgs e)
        {
            DisplayAlert("Alert", "databtn funciona", "OK");
        }

        async void btndatos_Clicked(object sender, EventArgs e)
        {
           
                await Navigation.PushAsync(new Datospc());
           
        }

        void tooolbtn_Clicked(object sender, EventArgs e)
        {
            
                Navigation.PushAsync(new tools());
           
        }
    }
}
