using System;
using System.Security.Cryptography;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalrador
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            MainPage = new NavigationPage(new Login()); 
        }

        // A new six-digit one-time password from a cryptographic random source, for each SMS.
        public static string NewOTP()
        {
            var Bytes = new byte[4];
            using (var Random = RandomNumberGenerator.Create())
                Random.GetBytes(Bytes);
            // Four random bytes give 0 to 4294967295. The remainder keeps six digits, and "D6"
            // pads with zeros, so 42 becomes "000042".
            return (BitConverter.ToUInt32(Bytes, 0) % 1000000).ToString("D6");
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
