/*
 * Login page for a mobile number and password: it makes sure the "Usr" property exists, checks
 * credentials through the platform ISendSMS service, stores the signed-in number and opens the
 * results page, or texts a one-time password.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalrador
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Login : ContentPage
	{

		public Login()
		{
			InitializeComponent();
			
			// On first run "Usr" is set to 0 so the key always exists; Proc_SignIn repeats this
			// guard.
			if (!Application.Current.Properties.ContainsKey("Usr")) {
				Application.Current.Properties ["Usr"] = 0;
			} 
			Entry_Mobile.Text = "";
			Entry_PassWord.Text = "";
		}

		void Proc_ForgotPassword(Object sender, EventArgs e)
		{
			// Only exactly ten characters after trimming pass, so "98765 43210" (eleven) is
			// rejected.
			if (Entry_Mobile.Text.Trim().Length == 0 || Entry_Mobile.Text.Trim().Length < 10  || Entry_Mobile.Text.Trim().Length > 10)			
			{
				DisplayAlert ("Bravobex Testing", "Invalid Mobile Number...", "Ok", " ");
				return;
			}		
			try
			{
				var Res = DependencyService.Get<ISendSMS>().ForgotSMS("bravobex", "SMS_PASSWORD", "VARUGT", Entry_Mobile.Text, "Your One time Password for Bravobex Testing is " + App.NewOTP());
				// The service's reply is shown as-is, success or not.
				DisplayAlert ("Bravobex Testing", Res.Trim (), "Ok", " ");
			}
			catch (Exception EX)
			{
				DisplayAlert ("Bravobex Testing", EX.Message, "Ok", " ");
			}

		}
		void Proc_SignIn(Object sender, EventArgs e)
		{
			if (!Application.Current.Properties.ContainsKey("Usr")) {
				Application.Current.Properties ["Usr"] = 0;
			} 
			try
			{
				// Only a trimmed reply of "Done" counts as valid.
				if (DependencyService.Get<ISendSMS>().ValidUsr("bravobex",Entry_Mobile.Text.Trim(), Entry_PassWord.Text.Trim()).Trim() == "Done") 
				{
					Application.Current.Properties ["Usr"] = Entry_Mobile.Text.Trim(); 
				
					Application.Current.SavePropertiesAsync();

					Navigation.PushAsync (new TestingResult ());
				} 
				else 
				{
					DisplayAlert ("Bravobex Testing", "InValid User...", "OK");
				}
			}
			catch (Exception EX)
			{
				DisplayAlert ("Bravobex Testing", EX.Message, "OK");
			}
		}
		void Proc_NewUser(Object sender, EventArgs e)
		{
			Navigation.PushAsync (new ActivateUsr ());

		}
	}
}
