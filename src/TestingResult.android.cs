/*
 * Splits the token entry into a leading non-digit prefix and the remainder starting at its first
 * digit. It sends both parts, with the mobile number stored under "Usr", to the platform SMS
 * service's OTPResult call and shows the reply in an alert. Logout returns to the root page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalrador
{
[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TestingResult : ContentPage
	{
		public TestingResult ()
		{
			InitializeComponent ();
		}

        void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
           
        }

        void Proc_Logout(object sender, EventArgs e)
        {
            Navigation.PopToRootAsync();
        }

        void Proc_Result(object sender, EventArgs e)
        {
            try
            {
                string Result = "";

                string TokenNumber = "0";


                for (int I = 0; I < Entry_TokenNo.Text.Trim().Length; I++)
                {
                    if (int.TryParse(Entry_TokenNo.Text.Substring(I, 1), out _))
                    {
                        Result = Entry_TokenNo.Text.Substring(0, I);
                        TokenNumber = Entry_TokenNo.Text.Substring(I, Entry_TokenNo.Text.Length - I);
                        I = Entry_TokenNo.Text.Trim().Length;
                    }

                }

                string MobileNo = "";


                // If no number has been stored yet, MobileNo stays empty.
                if (Application.Current.Properties.ContainsKey("Usr"))
                {
                    MobileNo = Application.Current.Properties["Usr"] as string;
                }

                string Results = DependencyService.Get<ISendSMS>().OTPResult("SMS_USERNAME", MobileNo.ToString(), Result, TokenNumber);


                DisplayAlert("Bravobex Testing", Results, "Ok", " ");

                Label lbl = new Label();
                lbl.SetBinding(Label.TextProperty, "Result");
                lbl.BindingContext = new { Result = Results.Trim(), };
            }
            catch (Exception EX)
            {
                // Any exception in parsing or in the service call is only shown; the page does not
                // navigate.
                DisplayAlert("Bravobex Testing", EX.Message, "Ok", " ");
            }
        }
    }
}
