/*
 * Starts the app on MainPage inside a NavigationPage for pushed pages.
 */
using Xamarin.Forms;

namespace App4
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            MainPage = new NavigationPage(new MainPage());
        }
    }
}
