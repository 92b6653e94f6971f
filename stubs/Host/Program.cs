// Stand-in for the phone host (the Android platform project) and its renderer, which can't be had
// here: it gives Xamarin.Forms the platform services that Forms.Init gives it on the phone, loads
// App, prints the current page and its alerts, and turns each line of standard input into typing
// (<Placeholder>=<value>) or a tap (a Label's text).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace dalrador.Host
{
    public class Phone : IPlatformServices, ISystemResourcesProvider
    {
        static void Main()
        {
            Init();
            MessagingCenter.Subscribe<Page, AlertArguments>(Device.PlatformServices, Page.AlertSignalName, (Sender, Alert) =>
            {
                Console.WriteLine($"{Alert.Title}: {Alert.Message}");
                Alert.SetResult(true);
            });
            var App = new App();
            Print(Show(App));
            string Line;
            while ((Line = Console.ReadLine()) != null)
            {
                Input(App, Line);
                Print(Show(App));
            }
        }

        // What Forms.Init does on the phone; after it, `new App()` can run.
        public static void Init()
        {
            Device.PlatformServices = new Phone();
            DependencyService.Register<ISystemResourcesProvider, Phone>();
        }

        // The page on screen; from now on its alerts reach the host.
        public static Page Show(App App)
        {
            var Page = ((NavigationPage)App.MainPage).CurrentPage;
            Page.IsPlatformEnabled = true;
            return Page;
        }

        public static void Input(App App, string Line)
        {
            var Views = Children(Show(App));
            var Typed = Views.OfType<Entry>().FirstOrDefault(E => Line.StartsWith(E.Placeholder + "="));
            var Tapped = Views.OfType<Label>().FirstOrDefault(L => L.Text == Line);
            if (Typed != null)
                Typed.Text = Line.Substring(Typed.Placeholder.Length + 1);
            else if (Tapped != null)
                ((TapGestureRecognizer)Tapped.GestureRecognizers[0]).SendTapped(Tapped);
            else
                Console.WriteLine($"No Entry or Label on this page for: {Line}");
        }

        static IList<View> Children(Page Page) => ((Layout<View>)((ContentPage)Page).Content).Children;

        static void Print(Page Page)
        {
            Console.WriteLine("== " + Page.Title);
            foreach (var View in Children(Page))
                Console.WriteLine(View is Entry E ? $"[{E.Placeholder}] {E.Text}" : $"<{((Label)View).Text}>");
        }

        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        public bool IsInvokeRequired => false;
        public void BeginInvokeOnMainThread(Action Action) => Action();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
        public Ticker CreateTicker() => null;
        public string GetHash(string Input) => null;
        public string GetMD5Hash(string Input) => null;
        public double GetNamedSize(NamedSize Size, Type TargetElementType, bool UseOldSizes) => 0;
        public Color GetNamedColor(string Name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri Uri, CancellationToken CancellationToken) => Task.FromResult<Stream>(null);
        public IIsolatedStorageFile GetUserStoreForApplication() => null;
        public SizeRequest GetNativeSize(VisualElement View, double WidthConstraint, double HeightConstraint) => new SizeRequest();
        public void OpenUriAction(Uri Uri) { }
        public void StartTimer(TimeSpan Interval, Func<bool> Callback) { }
        public void QuitApplication() { }
    }
}
