/*
 * Drives the app's pages end to end against a real HTTP service. The Service fixture starts the
 * server project once for the test class, reads its address from its output, exports it as
 * SENDSMS_URL, and keeps every printed line so tests can read each delivered SMS and its OTP. Each
 * Jobs instance builds a fresh App, types into entries and taps labels through Phone.Input, and
 * records alert messages in order. All tests share one server, so each uses mobile numbers of its
 * own.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using dalrador.Host;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace dalrador.Tests
{
    // Starts stubs/Server on a free loopback port, points SendSMS at it and keeps what it prints.
    public class Service : IDisposable
    {
        /// <summary>
        /// Written on the process's output thread and read by tests, so every access takes the
        /// lock.
        /// </summary>
        readonly List<string> Printed = new List<string>();
        readonly Process Server;

        public Service()
        {
            var Project = Path.Combine(Path.GetDirectoryName(Source()), "..", "stubs", "Server");
            // Port 0 lets the system pick a free port; the server prints the one it got.
            Server = Process.Start(new ProcessStartInfo("dotnet", $"run --project \"{Project}\" -- --urls http://127.0.0.1:0") { RedirectStandardOutput = true });
            // Data is null when the stream ends; it is kept as an empty line.
            Server.OutputDataReceived += (Sender, Line) => { lock (Printed) Printed.Add(Line.Data ?? ""); };
            Server.BeginOutputReadLine();
            // Waits for the "Now listening on:" line, so no test runs before the address is known.
            Environment.SetEnvironmentVariable("SENDSMS_URL", Last(@"Now listening on: (\S+)"));
        }

        /// <summary>
        /// CallerFilePath gives this source file's path at build time, so the server project is
        /// found relative to it wherever the tests run.
        /// </summary>
        static string Source([CallerFilePath] string Path = "") => Path;

        // The first group of the last printed line that matches, waiting for Count of them to come.
        public string Last(string Pattern, int Count = 1)
        {
            // Polls every 50 ms for up to three minutes before throwing TimeoutException with the
            // pattern.
            for (var Waited = Stopwatch.StartNew(); Waited.Elapsed.TotalMinutes < 3; Thread.Sleep(50))
                lock (Printed)
                {
                    var Found = Printed.Select(Line => Regex.Match(Line, Pattern)).Where(Match => Match.Success).ToList();
                    // Count lets a caller wait for a later match: with Count 3 it returns only
                    // once a third SMS to that mobile is printed.
                    if (Found.Count >= Count)
                        return Found.Last().Groups[1].Value;
                }
            throw new TimeoutException(Pattern);
        }

        /// <summary>
        /// Kill(true) ends the whole process tree, as dotnet run starts the server as a child.
        /// </summary>
        public void Dispose() => Server.Kill(true);
    }

    public class Jobs : IClassFixture<Service>
    {
        /// <summary>
        /// Static so the counter spans all Jobs instances.
        /// </summary>
        static int Mobiles;
        readonly Service Service;
        readonly List<string> Alerts = new List<string>();
        readonly App App;

        public Jobs(Service Service)
        {
            this.Service = Service;
            Phone.Init();
            App = new App();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (Sender, Alert) => Alerts.Add(Alert.Message));
        }

        void Type(params string[] Lines)
        {
            foreach (var Line in Lines)
                Phone.Input(App, Line);
        }

        /// <summary>
        /// Drops the shared title prefix so assertions compare short page names.
        /// </summary>
        string Title => ((NavigationPage)App.MainPage).CurrentPage.Title.Replace("Bravobex Testing - ", "");

        // The OTP in the Count-th SMS to Mobile.
        string OTP(string Mobile, int Count = 1) => Service.Last($@"SMS to {Mobile}: .*?(\d+)$", Count);

        /// <summary>
        /// Five-digit padding keeps the number at ten digits: the first call gives 9876500001.
        /// </summary>
        static string NewMobile() => "98765" + Interlocked.Increment(ref Mobiles).ToString("D5");

        // New User, Activate User and Update PassWord with the OTP from the SMS; the spaces around
        // the new password "secret" are trimmed, as Sign In trims them.
        string Register()
        {
            var Mobile = NewMobile();
            Type("New User");
            Assert.Equal("User Activation", Title);
            Type("Mobile=" + Mobile, "Activate User");
            Assert.Equal(new[] { "SMS message(s) sent", "Validate User" }, new[] { Alerts.Last(), Title });
            // OTP waits for the SMS the server printed; the first SMS to a new mobile holds the
            // activation OTP.
            Type("OTP=" + OTP(Mobile), "New PassWord= secret ", "Confirm PassWord=secret", "Update PassWord");
            Assert.Equal(new[] { "Password Updated...", "Login Page" }, new[] { Alerts.Last(), Title });
            return Mobile;
        }

        // Each new user gets a one-time password of their own.
        [Fact]
        public void NewUserActivatesAndSetsThePassWord() => Assert.NotEqual(OTP(Register()), OTP(Register()));

        [Fact]
        public void SignInGetsResultsAndLogsOut()
        {
            // "secrets" differs from the registered "secret", so sign-in must fail.
            Type("Mobile=" + Register(), "PassWord=secrets", "Sign In");
            Assert.Equal(new[] { "InValid User...", "Login Page" }, new[] { Alerts.Last(), Title });
            Type("PassWord=secret", "Sign In");
            Assert.Equal("Testing Results", Title);
            Type("Enter the Token No=CV1001", "Get Result");
            Assert.Equal("COVID-19 RT-PCR: Negative", Alerts.Last());
            // CV9 has no row in results.csv, so the service's fallback text comes back.
            Type("Enter the Token No=CV9", "Get Result");
            Assert.Equal("No Result Found...", Alerts.Last());
            Type("Logout");
            Assert.Equal("Login Page", Title);
        }

        [Fact]
        public void ForgotPasswordSendsAPassWordThatSignsIn()
        {
            var Mobile = Register();
            Type("Mobile=" + Mobile, "Forgot Password");
            Assert.Equal("SMS message(s) sent", Alerts.Last());
            // Register sent the first SMS to this mobile, so this Forgot Password sends the second
            // and the next one the third.
            var First = OTP(Mobile, 2);
            Type("Forgot Password");
            var Second = OTP(Mobile, 3);
            Assert.NotEqual(First, Second);
            // The server keeps the number ending the latest forgot SMS as the password, so only
            // Second signs in.
            Type("PassWord=" + Second, "Sign In");
            Assert.Equal("Testing Results", Title);
        }

        [Fact]
        public void MobileNotOfTenDigitsIsInvalid()
        {
            Type("Mobile=987654321", "Forgot Password", "New User", "Mobile=98765432101", "Activate User");
            // Comparing the whole list shows both lengths, 9 and 11 digits, were refused and no
            // other alert came.
            Assert.Equal(new[] { "Invalid Mobile Number...", "Invalid Mobile Number..." }, Alerts);
            Assert.Equal("User Activation", Title);
        }

        [Fact]
        public void ARegisteredMobileIsNotActivatedAgain()
        {
            Type("New User", "Mobile=" + Register(), "Activate User");
            Assert.Equal(new[] { "Your Mobile Number is Already Registered...", "Login Page" }, new[] { Alerts.Last(), Title });
        }

        [Fact]
        public void UpdatePassWordRefusesDifferentPassWordsAndAWrongOtp()
        {
            // The password mismatch is reported before the OTP is checked.
            Type("New User", "Mobile=" + NewMobile(), "Activate User", "OTP=111111", "New PassWord=secret", "Confirm PassWord=secrets", "Update PassWord");
            Assert.Equal("Enter a Valid Password", Alerts.Last());
            Type("Confirm PassWord=secret", "Update PassWord");
            Assert.Equal(new[] { "Invalid OTP...", "Validate User" }, new[] { Alerts.Last(), Title });
        }

        // Sign In and Forgot Password show the error of a service they can't reach.
        [Fact]
        public void AnUnreachableServiceIsShown()
        {
            var Url = Environment.GetEnvironmentVariable("SENDSMS_URL");
            // Port 1 makes both calls fail to connect.
            Environment.SetEnvironmentVariable("SENDSMS_URL", "http://localhost:1/");
            try
            {
                Type("Mobile=" + NewMobile(), "PassWord=secret", "Sign In", "Forgot Password");
            }
            finally
            {
                // Restored in finally so later tests in the class still reach the server if typing
                // throws.
                Environment.SetEnvironmentVariable("SENDSMS_URL", Url);
            }
            // The shown error names the address, so both Sign In and Forgot Password alerts
            // mention localhost:1.
            Assert.Equal(2, Alerts.Count(Alert => Alert.Contains("localhost:1")));
        }
    }
}
