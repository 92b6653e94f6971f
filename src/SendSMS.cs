/*
 * Implements ISendSMS by turning each call into a blocking HTTP GET whose query lists the
 * arguments in order, and returns the reply body as text. The assembly attribute registers the
 * class with the Xamarin.Forms DependencyService. The base address is read from SENDSMS_URL on
 * every call, so changing the variable affects the next call at once.
 */
using System;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;

[assembly: Dependency(typeof(dalrador.SendSMS))]

namespace dalrador
{
    // The client of the app's web service: each call is one GET to <SENDSMS_URL>/<method>?<parameters>.
    public class SendSMS : ISendSMS
    {
        /// <summary>
        /// One client shared by all calls and instances.
        /// </summary>
        static readonly HttpClient Client = new HttpClient();

        public string SMS(string UserName, string PassWord, string SenderId, string Mobile, string Message)
        {
            return Get("SMS", "UserName", UserName, "PassWord", PassWord, "SenderId", SenderId, "Mobile", Mobile, "Message", Message);
        }

        public string ForgotSMS(string UserName, string PassWord, string SenderId, string Mobile, string Message)
        {
            return Get("ForgotSMS", "UserName", UserName, "PassWord", PassWord, "SenderId", SenderId, "Mobile", Mobile, "Message", Message);
        }

        public string ValidUsr(string Company, string Mobile, string PassWord)
        {
            return Get("ValidUsr", "Company", Company, "Mobile", Mobile, "PassWord", PassWord);
        }

        public string UpdatePwd(string Company, string UserName, string OTP, string PassWord, string CPassWord)
        {
            return Get("UpdatePwd", "Company", Company, "UserName", UserName, "OTP", OTP, "PassWord", PassWord, "CPassWord", CPassWord);
        }

        public string OTPResult(string UserName, string Mobile, string Result, string TokenNumber)
        {
            return Get("OTPResult", "UserName", UserName, "Mobile", Mobile, "Result", Result, "TokenNumber", TokenNumber);
        }

        // NamesAndValues holds each parameter's name followed by its value.
        static string Get(string Method, params string[] NamesAndValues)
        {
            var Url = new StringBuilder((Environment.GetEnvironmentVariable("SENDSMS_URL") ?? "http://localhost:5000/").TrimEnd('/'));
            Url.Append("/").Append(Method);
            for (int I = 0; I < NamesAndValues.Length; I += 2)
            {
                // Only values are escaped, and a null value becomes an empty one: Mobile "a b&c"
                // gives "?Mobile=a%20b%26c".
                Url.Append(I == 0 ? "?" : "&").Append(NamesAndValues[I]).Append("=").Append(Uri.EscapeDataString(NamesAndValues[I + 1] ?? ""));
            }
            // Blocks the caller until the reply arrives; a failed connection or an error status is
            // thrown as an exception rather than returned.
            return Client.GetStringAsync(Url.ToString()).GetAwaiter().GetResult();
        }
    }
}
