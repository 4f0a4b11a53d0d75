// The phone's stand-in: what the app calls of Android, AndroidX, Glide and Plugin.InAppBilling
// (nothing is drawn or downloaded), and the console host that runs the app and the site's stand-in.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using Stubs;

namespace Android.App
{
    public class ActivityAttribute : Attribute
    {
        public string Label;
        public bool MainLauncher;
    }

    public class ActionBar { }

    public class Application
    {
        public static Context Context { get; } = new();
    }

    public class Activity : Context
    {
        internal View ContentView = new ViewGroup();
        public Resources Resources { get; } = new();

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        internal void Create() { OnCreate(null); OnStart(); }
        /// <summary>
        /// Going back calls only OnStart here, while Android also runs OnRestart and OnResume.
        /// </summary>
        internal void Start() => OnStart();

        public void SetContentView(int layoutResID) => ContentView = new LayoutInflater().Inflate(layoutResID, null, false);
        public T FindViewById<T>(int id) where T : View => ContentView.FindViewById<T>(id);
        public void StartActivity(Type type) => Phone.Post(() => Phone.Open(type));
        /// <summary>
        /// The action is always queued for the host's loop, even when called from the UI thread,
        /// where Android would run it at once.
        /// </summary>
        public void RunOnUiThread(Action action) => Phone.Post(action);
    }

    public class ProgressDialog
    {
        internal static int Showing;

        /// <summary>
        /// Nothing is drawn; the message goes to the log, and the count keeps the host waiting
        /// until Dismiss.
        /// </summary>
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
        {
            Phone.Log.Add("loading: " + message);
            Interlocked.Increment(ref Showing);
            return new();
        }

        public void Dismiss() => Interlocked.Decrement(ref Showing);
    }
}

namespace Android.Content
{
    public enum FileCreationMode { Private }

    public class Context
    {
        /// <summary>
        /// The mode is ignored, and values live only in memory until Phone.Start clears them,
        /// whereas Android keeps them in a file across runs.
        /// </summary>
        public SharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.All.GetOrAdd(name, _ => new());
    }

    public class SharedPreferences
    {
        internal static readonly ConcurrentDictionary<string, SharedPreferences> All = new();
        readonly ConcurrentDictionary<string, string> values = new();

        public string GetString(string key, string defValue) => values.GetValueOrDefault(key, defValue);
        public SharedPreferences Edit() => this;
        public SharedPreferences PutString(string key, string value) { values[key] = value; return this; }
        /// <summary>
        /// Empty here because PutString has already written the value; on Android an editor's
        /// changes reach the preferences only on Apply or Commit.
        /// </summary>
        public void Apply() { }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public string GetText(int id) => XDocument.Load(File("values", "strings")).Root.Elements().First(s => (string)s.Attribute("name") == Name("String", id)).Value;

        internal static string File(string folder, string name) => Path.Combine(AppContext.BaseDirectory, "Resources", folder, name + ".xml");

        internal static string Name(string kind, int id) =>
            typeof(TiktokTakipci.Resource).GetNestedType(kind).GetFields().First(f => (int)f.GetValue(null) == id).Name;
    }
}

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Views
{
    public class View
    {
        internal string Name;
        internal readonly List<View> Views = new();
        public event EventHandler Click;

        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
        public T FindViewById<T>(int id) where T : View => (T)Views.FirstOrDefault(v => v.Name == Resources.Name("Id", id));
    }

    public class ViewGroup : View { }

    public class LayoutInflater
    {
        // One view per element with an android:id, of the widget class it names.
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var layout = new ViewGroup();
            foreach (var element in XDocument.Load(Resources.File("layout", Resources.Name("Layout", resource))).Descendants())
            {
                var id = (string)element.Attribute(android + "id");
                if (id == null) continue;
                var view = (View)Activator.CreateInstance(Type.GetType("Android.Widget." + element.Name.LocalName, true));
                view.Name = id.Split('/')[1];
                if (view is TextView text) text.Text = (string)element.Attribute(android + "text") ?? "";
                layout.Views.Add(view);
            }
            return layout;
        }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public string Text { get; set; }
    }

    public class EditText : TextView { }

    public class Button : TextView { }

    public class ImageView : View
    {
        internal string Image = "";
    }

    public enum ToastLength { Long }

    public class Toast
    {
        string text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new() { text = text };
        public void Show() => Phone.Log.Add("toast: " + text);
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
        public Fragment.App.FragmentManager SupportFragmentManager { get; } = new();
    }
}

namespace AndroidX.Fragment.App
{
    public class FragmentManager
    {
        internal DialogFragment Dialog;
    }

    public class DialogFragment
    {
        FragmentManager manager;
        internal View View;

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public void Show(FragmentManager manager, string tag)
        {
            // The view is built at once inside Show, whereas Android creates it later, when the
            // fragment transaction runs.
            View = OnCreateView(new LayoutInflater(), null, null);
            (this.manager = manager).Dialog = this;
        }

        public void Dismiss() => manager.Dialog = null;
    }
}

namespace Bumptech.Glide
{
    public class Glide
    {
        string url, options = "";

        public static Glide With(Context context) => new();
        public Glide Load(string url) { this.url = url; return this; }
        public Glide Apply(Request.RequestOptions options) { this.options = options.Name; return this; }
        public void Into(ImageView view) => view.Image = url + options;
    }
}

namespace Bumptech.Glide.Request
{
    public class RequestOptions
    {
        internal string Name;

        public static RequestOptions CircleCropTransform() => new() { Name = " (circle-cropped)" };
    }
}

namespace Plugin.InAppBilling { }

namespace Stubs
{
    public static class Phone
    {
        internal static readonly List<string> Log = new();
        static readonly BlockingCollection<Action> UiWork = new();
        static readonly Stack<Activity> Activities = new();

        static void Main()
        {
            Console.Write(Start());
            for (string line; (line = Console.ReadLine()) != null;) Console.Write(Run(line));
        }

        public static string Start()
        {
            if (Environment.GetEnvironmentVariable("TIKTOK_URL") == null) ServeSite();
            SharedPreferences.All.Clear();
            Activities.Clear();
            Open(Assembly.GetExecutingAssembly().GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
            return Screen();
        }

        public static string Run(string line)
        {
            var words = line.Split(' ', 3);
            var view = Windows().SelectMany(w => w.Root.Views).FirstOrDefault(v => v.Name == words.ElementAtOrDefault(1));
            if (words[0] == "click" && view != null) view.PerformClick();
            else if (words[0] == "type" && view is TextView text) text.Text = words.ElementAtOrDefault(2) ?? "";
            else if (line == "back" && Activities.Count > 1) { Activities.Pop(); Activities.Peek().Start(); }
            else if (line != "back") return "commands: click ID | type ID TEXT | back\n";
            return Screen();
        }

        internal static void Post(Action work) => UiWork.Add(work);

        internal static void Open(Type type)
        {
            Activities.Push((Activity)Activator.CreateInstance(type));
            Activities.Peek().Create();
        }

        static IEnumerable<(string Name, View Root)> Windows()
        {
            var activity = Activities.Peek();
            yield return (activity.GetType().Name, activity.ContentView);
            var dialog = (activity as AndroidX.AppCompat.App.AppCompatActivity)?.SupportFragmentManager.Dialog;
            if (dialog != null) yield return (dialog.GetType().Name, dialog.View);
        }

        // Runs the UI work until no loading dialog shows and none is left.
        static string Screen()
        {
            while (UiWork.TryTake(out var work, 10) || Volatile.Read(ref ProgressDialog.Showing) > 0 || UiWork.Count > 0) work?.Invoke();
            var screen = string.Concat(Log.Select(line => line + "\n"));
            Log.Clear();
            foreach (var (name, root) in Windows())
                screen += $"[{name}]\n" + string.Concat(root.Views.Select(v => $"  {v.Name}: {(v as TextView)?.Text ?? (v as ImageView)?.Image}\n"));
            return screen;
        }

        static void ServeSite()
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            var site = new HttpListener();
            site.Prefixes.Add($"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/");
            port.Stop();
            site.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var context = site.GetContext();
                    var page = Path.Combine(AppContext.BaseDirectory, "tiktok", Path.GetFileName(context.Request.Url.AbsolutePath));
                    context.Response.StatusCode = File.Exists(page) ? 200 : 404;
                    context.Response.ContentType = "text/html";
                    context.Response.Close(File.Exists(page) ? File.ReadAllBytes(page) : [], false);
                }
            }) { IsBackground = true }.Start();
            Environment.SetEnvironmentVariable("TIKTOK_URL", site.Prefixes.First());
        }
    }
}
