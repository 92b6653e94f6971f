/*
 * Takes a mobile number from the page and accepts it only when it is exactly ten characters after
 * trimming. It stores that number in the application properties under "Usr" and asks the platform
 * SMS service to send a one-time password from App.NewOTP. On the exact success reply the page
 * moves to ValidateUsr; any other reply or exception shows an alert and returns to the root page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalrador
{
[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ActivateUsr : ContentPage
	{
        public ActivateUsr()
        {
            InitializeComponent();

        }

        void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        void Proc_ActivateUsr(object sender, EventArgs e)
        {
            try
            {

            
                // Together the two checks accept only a trimmed length of exactly 10; the
                // characters are not checked to be digits.
                if ((Entry_Mobile.Text.Trim().Length < 10) || (Entry_Mobile.Text.Trim().Length > 10))
                {
                    DisplayAlert("Bravobex Testing", "Invalid Mobile Number...", "Ok", " ");
                    return;
                }

                Application.Current.Properties["Usr"] = Entry_Mobile.Text.Trim();

                Application.Current.SavePropertiesAsync();

                String SMSSend = DependencyService.Get<ISendSMS>().SMS("SMS_USERNAME", "SMS_PASSWORD", "SMS_SENDER_ID", Entry_Mobile.Text, "Your One time Password for Bravobex Testing is " + App.NewOTP());

                // Only this exact trimmed reply counts as success; every other reply takes the
                // already-registered branch.
                if (SMSSend.Trim() == "SMS message(s) sent")
                {
                    DisplayAlert("OTP Send", SMSSend, "Ok", " ");
                    Navigation.PushAsync(new ValidateUsr());
                }
                else
                {
                    DisplayAlert("OTP Send", "Your Mobile Number is Already Registered...", "Ok", " ");
                    Navigation.PopToRootAsync();
                }
            }
            catch (Exception EX)
            {
                DisplayAlert("OTP Send", EX.Message, "Ok", " ");
                Navigation.PopToRootAsync();
            }

        }
    }
}
