/*
 * Saves an address typed by the user to a local file and skips this page once that file exists.
 * The constructor starts an unawaited check that opens Page2 if the file is present. The button
 * writes the entry text to the file and then opens Page2.
 */
using System;
using PCLStorage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App4
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
            checkfile();
        }

        public async void checkfile()
        {
            var file = await FileSystem.Current.LocalStorage.CheckExistsAsync("ipconfig.txt");
            if (file == ExistenceCheckResult.FileExists)
            {
                await Navigation.PushAsync(new Page2());
            }
        }

        public async void writefile()
        {

            IFolder rootFolder = FileSystem.Current.LocalStorage;
            // ReplaceExisting overwrites any earlier file, so each save keeps only the latest
            // entry text.
            IFile file = await rootFolder.CreateFileAsync("ipconfig.txt", CreationCollisionOption.ReplaceExisting);
            await file.WriteAllTextAsync(pss.Text);
            IFile readfile = await rootFolder.GetFileAsync("ipconfig.txt");
            string contents = await readfile.ReadAllTextAsync();

            await Navigation.PushAsync(new Page2());
        }
        public void Button_Clicked(object sender, EventArgs e)
        {
            writefile();
        }
    }
}
