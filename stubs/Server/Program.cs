// Stand-in for the app's web service and its SMS gateway, which can't be had here. It keeps each
// registered mobile's password and the last SMS delivered to each mobile in memory, "delivers" an
// SMS by printing it, and looks test results up in results.csv (letters,number,result).
// It listens on http://localhost:5000 unless --urls says otherwise.
using System.Collections.Concurrent;
using System.Text.RegularExpressions;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();
var Passwords = new ConcurrentDictionary<string, string>();
var LastSMS = new ConcurrentDictionary<string, string>();
var Results = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "results.csv"))
    .Select(Line => Line.Split(',', 3)).ToDictionary(Row => Row[0] + Row[1], Row => Row[2]);

string Deliver(string Mobile, string Message)
{
    LastSMS[Mobile] = Message;
    Console.WriteLine($"SMS to {Mobile}: {Message}");
    return "SMS message(s) sent";
}

string EndingNumber(string Message) => Regex.Match(Message, @"\d+$").Value;

app.MapGet("/SMS", (string Mobile, string Message) =>
    Passwords.ContainsKey(Mobile) ? "Mobile Number Already Registered" : Deliver(Mobile, Message));

app.MapGet("/ForgotSMS", (string Mobile, string Message) =>
{
    if (!Passwords.ContainsKey(Mobile))
        return "Mobile Number Not Registered";
    Passwords[Mobile] = EndingNumber(Message);
    return Deliver(Mobile, Message);
});

app.MapGet("/ValidUsr", (string Mobile, string PassWord) =>
    Passwords.TryGetValue(Mobile, out var Stored) && Stored == PassWord ? "Done" : "Invalid User");

app.MapGet("/UpdatePwd", (string UserName, string OTP, string PassWord) =>
{
    if (!LastSMS.TryGetValue(UserName, out var Message) || EndingNumber(Message) != OTP)
        return "Invalid OTP...";
    Passwords[UserName] = PassWord;
    return "Password Updated...";
});

app.MapGet("/OTPResult", (string Result, string TokenNumber) =>
    Results.GetValueOrDefault(Result + TokenNumber, "No Result Found..."));

app.Run();
