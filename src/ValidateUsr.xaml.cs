/*
 * A Xamarin.Forms page that lets a user set a new password: it checks that two password entries
 * match, then sends the stored user name, the code entry and both passwords to a platform service
 * resolved through DependencyService, and returns to the root page when that service reports
 * success.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalrador
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ValidateUsr : ContentPage
    {
        public ValidateUsr()
        {
            InitializeComponent();
        }
        void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
        void Proc_UpdatePassWord(object sender, EventArgs e)
        {
            try
            {
                // Stays empty when no "Usr" property was stored, so the service then receives an
                // empty user name.
                string UserName = "";
                if( Application.Current.Properties.ContainsKey("Usr"))
                {
                    UserName = Application.Current.Properties["Usr"] as string;
                }
                // Both entries are trimmed before comparing, so passwords that differ only in
                // surrounding spaces count as matching.
                if (Entry_PassWord.Text.Trim() != Entry_CPassWord.Text.Trim())
                {
                    DisplayAlert("Bravobex Testing", "Enter a Valid Password", "Ok", "Cancel");
                    return;
                }
                string Status = DependencyService.Get<ISendSMS>().UpdatePwd("bravobex", UserName.ToString(), Entry_OTP.Text, Entry_PassWord.Text.Trim(), Entry_CPassWord.Text.Trim());
                // Success is recognized only by this exact reply text after trimming; any other
                // reply is shown to the user unchanged.
                if (Status.Trim()=="Password Updated...")
                {
                    DisplayAlert("Bravobex Testing", Status,"Ok", " ");
                    Navigation.PopToRootAsync();
                }
                else
                {
                    DisplayAlert("Bravobex Testing", Status, "Ok", " ");
                }
            }
            catch (Exception EX)
            {
                // Any failure, such as a null entry text reaching Trim, is shown as the full
                // exception text rather than rethrown.
                DisplayAlert("Bravobex Testing", EX.ToString(), "Ok", " ");
            }
        }
    }
}
