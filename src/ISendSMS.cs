/*
 * Declares the calls the app makes to its web service: sending an SMS, a forgotten-password SMS,
 * checking a sign-in, setting a password with an OTP, and looking up a result.
 */
namespace dalrador
{
    public interface ISendSMS
    {
        string SMS(string UserName, string PassWord, string SenderId, string Mobile, string Message);

        string ForgotSMS(string UserName, string PassWord, string SenderId, string Mobile, string Message);

        string ValidUsr(string Company, string Mobile, string PassWord);

        string UpdatePwd(string Company, string UserName, string OTP, string PassWord, string CPassWord);

        string OTPResult(string UserName, string Mobile, string Result, string TokenNumber);
    }
}
