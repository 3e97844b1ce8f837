// Stand-in for Android itself, the device that runs LanteTor.Droid's app: the start. As Android does, it
// creates the launcher activity, LanteTor.Droid.MainActivity, and runs its lifecycle (create,
// start, resume; pause on quit) on the main looper, and it is the phone's screen and touch: a
// screen of 2340x1080 pixels at density 2.75 (landscape; --portrait turns it, --screen WxHxD sets
// another), printed as a text tree of the page in view and the popups above it (Screen.cs), and
// commands read from standard input (see Help). Before the app starts, HOME is set to a folder
// under the host's data folder (--data, default ~/.local/share/LanteTor.AndroidHost) and the
// XDG folder variables are cleared, so the app's personal, documents and local data folders lie
// there; PNGs of the canvases go to its png folder. Tests and tries that open the app's pages
// themselves start the host inside their own process (Start) and give its commands (Command).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.OS;
using Xamarin.Essentials;

namespace AndroidHost
{
    public static class Program
    {
        private static Screen _screen;
        private static Activity _activity;

        public static int Main(string[] args)
        {
            // The launcher activity, as the app's manifest names it to Android.
            return Run(args, () => new LanteTor.Droid.MainActivity());
        }

        /// <summary>
        /// Starts the activity createActivity makes and serves the screen until quit, the end of
        /// the input or the activity's end.
        /// </summary>
        public static int Run(string[] args, Func<Activity> createActivity)
        {
            string strData = Setup(args);
            if (strData == null)
                return 2;

            Looper.MainLooper.Post(() => Create(createActivity, strData));
            new Thread(ReadCommands) { IsBackground = true, Name = "input" }.Start();
            Looper.MainLooper.Loop();
            return 0;
        }

        /// <summary>
        /// Host hook for tests and tries that open the app's pages themselves: sets the phone up
        /// as Run does (the same arguments), runs the main looper on a thread of its own, starts
        /// the activity createActivity makes on it and returns; commands are then given through
        /// Command. Once per process.
        /// </summary>
        public static void Start(string[] args, Func<Activity> createActivity)
        {
            string strData = Setup(args) ?? throw new ArgumentException("usage: [--portrait] [--screen WxHxDENSITY] [--data FOLDER]");
            new Thread(Looper.MainLooper.Loop) { IsBackground = true, Name = "main" }.Start();
            OnMain(() => Create(createActivity, strData));
        }

        /// <summary>
        /// Host hook: carries out strLine as if it were typed and returns what the host printed
        /// meanwhile.
        /// </summary>
        public static string Command(string strLine)
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                Do(strLine);
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        /// <summary>
        /// The phone before the app starts: the screen, HOME under the data folder, and what the
        /// launcher opens and the speaker plays printed; the data folder, or null for arguments it
        /// does not take.
        /// </summary>
        private static string Setup(string[] args)
        {
            double dblWidth = 2340, dblHeight = 1080, dblDensity = 2.75;
            string strData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LanteTor.AndroidHost");
            bool bPortrait = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--portrait":
                        bPortrait = true;
                        break;
                    case "--data" when i + 1 < args.Length:
                        strData = Path.GetFullPath(args[++i]);
                        break;
                    case "--screen" when i + 1 < args.Length:
                        double[] values = args[++i].Split('x').Select(e => double.Parse(e, CultureInfo.InvariantCulture)).ToArray();
                        (dblWidth, dblHeight, dblDensity) = (Math.Max(values[0], values[1]), Math.Min(values[0], values[1]), values[2]);
                        break;
                    default:
                        Console.Error.WriteLine("usage: AndroidHost [--portrait] [--screen WxHxDENSITY] [--data FOLDER]");
                        return null;
                }
            }

            string strHome = Path.Combine(strData, "home");
            Environment.SetEnvironmentVariable("HOME", strHome);
            foreach (string strVariable in new[] { "XDG_DATA_HOME", "XDG_CONFIG_HOME", "XDG_CACHE_HOME", "XDG_DOCUMENTS_DIR" })
                Environment.SetEnvironmentVariable(strVariable, null);
            // An Android app's personal and data folders exist before it starts.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify));
            Directory.SetCurrentDirectory(strHome);
            Console.WriteLine($"[host] data folder {strData} (HOME {strHome})");

            DeviceDisplay.MainDisplayInfo = bPortrait
                ? new DisplayInfo(dblHeight, dblWidth, dblDensity, DisplayOrientation.Portrait)
                : new DisplayInfo(dblWidth, dblHeight, dblDensity, DisplayOrientation.Landscape);
            Launcher.UriOpened += (sender, uri) => Console.WriteLine($"[launcher] open {uri}");
            Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Played += (sender, duration) => Console.WriteLine($"[speaker] plays a sound of {duration.TotalSeconds:0.###} s");
            return strData;
        }

        /// <summary>
        /// On the main thread: creates the activity, its screen, and runs its lifecycle to the
        /// front.
        /// </summary>
        private static void Create(Func<Activity> createActivity, string strData)
        {
            _activity = createActivity();
            _screen = new Screen(_activity, Path.Combine(strData, "png"));
            _activity.PerformCreate(null);
            _activity.PerformStart();
            _activity.PerformResume();
            Looper.MainLooper.PostDelayed(Watch, TimeSpan.FromMilliseconds(250));
        }

        /// <summary>
        /// Every quarter second on the main thread: lays out popups, prints the screen when another
        /// page or popup has come into view, and ends the run once the activity has finished.
        /// </summary>
        private static void Watch()
        {
            if (_activity.IsFinishing)
            {
                Console.WriteLine("[host] the activity finished");
                Looper.MainLooper.Quit();
                return;
            }
            if (_screen.Refresh())
                _screen.Print(Console.Out);
            Looper.MainLooper.PostDelayed(Watch, TimeSpan.FromMilliseconds(250));
        }

        private static void ReadCommands()
        {
            string strLine;
            while ((strLine = Console.ReadLine()) != null)
            {
                if (!Do(strLine))
                    return;
            }
            Quit();
        }

        /// <summary>
        /// Carries out one command line; false once it has quit.
        /// </summary>
        private static bool Do(string strLine)
        {
            strLine = strLine.Trim();
            if (strLine.Length == 0 || strLine.StartsWith("#"))
                return true;
            Console.WriteLine("> " + strLine);

            string[] words = strLine.Split(' ', 2);
            string strArgs = words.Length > 1 ? words[1].Trim() : string.Empty;
            switch (words[0].ToLowerInvariant())
            {
                case "show":
                    OnMain(() => { _screen.Refresh(); _screen.Print(Console.Out); });
                    break;
                case "tap":
                    OnMain(() => _screen.Tap(strArgs));
                    break;
                case "type":
                    OnMain(() => _screen.Type(strArgs));
                    break;
                case "touch":
                    // A finger lands on what the display last refreshed: canvases that paint at
                    // every refresh are painted first, as for save.
                    OnMain(() => _screen.PaintRenderLoops());
                    OnMain(() => _screen.Touch(strArgs));
                    break;
                case "swipe":
                    OnMain(() => _screen.PaintRenderLoops());
                    OnMain(() => _screen.Swipe(strArgs));
                    break;
                case "back":
                    OnMain(() => _activity.OnBackPressed());
                    break;
                case "save":
                    // Canvases that paint at every refresh are painted first, on the main
                    // looper; the save comes after those paints in its queue.
                    OnMain(() => _screen.PaintRenderLoops());
                    OnMain(() => _screen.Save(strArgs));
                    break;
                case "wait":
                    string[] waitArgs = strArgs.Split(' ', 2);
                    if (double.TryParse(waitArgs[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double dblSeconds))
                        Wait(dblSeconds, waitArgs.Length > 1 ? waitArgs[1].Trim() : null);
                    else
                        Console.WriteLine("[host] wait SECONDS [TEXT]");
                    break;
                case "rotate":
                    OnMain(() => Rotate(strArgs));
                    break;
                case "quit":
                    Quit();
                    return false;
                default:
                    Console.WriteLine(Help);
                    break;
            }
            return true;
        }

        private const string Help = @"[host] commands:
  show                         print the page in view and the popups and alerts above it
  tap TEXT|NAME|TYPE           tap the control with that text, name or type (button, tap gesture, switch,
                               check box, radio button, list or collection item, alert button),
                               or the field a label captions
  tap item N [LIST]            tap item N of the list LIST (or the first list in view)
  tap TYPE:N                   tap the control N (from 0) of that type in view (Switch:1); type
                               takes TYPE:N for a field too
  type NAME TEXT               type TEXT into the field NAME (entry, editor, search bar), set a
                               slider or stepper to a number, or pick a picker's item
  touch [NAME] X Y             touch the view NAME (or the only canvas) at pixel X,Y
  swipe [NAME] X1 Y1 X2 Y2     move a finger on the view NAME (or the only canvas) from X1,Y1 to X2,Y2
  back                         press back
  save [FOLDER]                save what each canvas in view last drew as PNG
  wait SECONDS [TEXT]          let the app run (until TEXT, a page, control or alert, shows)
  rotate [portrait|landscape]  turn the screen
  quit                         leave the app and end";

        /// <summary>
        /// Runs action on the main thread and waits for it.
        /// </summary>
        private static void OnMain(Action action)
        {
            using (var done = new ManualResetEventSlim())
            {
                Looper.MainLooper.Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (HostException exception)
                    {
                        Console.WriteLine("[host] " + exception.Message);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
        }

        /// <summary>
        /// Lets the app run for the seconds given, or until strTarget (a page's type, a control's
        /// name or text, an alert's text) comes into view; the screen is printed when it does.
        /// </summary>
        private static void Wait(double dblSeconds, string strTarget)
        {
            DateTime until = DateTime.UtcNow.AddSeconds(dblSeconds);
            bool bShown = false;
            while (strTarget != null && !bShown && DateTime.UtcNow < until)
            {
                OnMain(() => bShown = _screen.Shows(strTarget));
                if (!bShown)
                    Thread.Sleep(100);
            }
            if (strTarget == null)
                Thread.Sleep(TimeSpan.FromSeconds(dblSeconds));
            else if (bShown)
                OnMain(() => { _screen.Refresh(); _screen.Print(Console.Out); });
            else
                Console.WriteLine($"[host] \"{strTarget}\" did not come into view in {dblSeconds} s");
        }

        private static void Rotate(string strTo)
        {
            DisplayInfo display = DeviceDisplay.MainDisplayInfo;
            bool bPortrait = strTo.Length == 0 ? display.Orientation == DisplayOrientation.Landscape : strTo.Equals("portrait", StringComparison.OrdinalIgnoreCase);
            double dblLong = Math.Max(display.Width, display.Height), dblShort = Math.Min(display.Width, display.Height);
            DeviceDisplay.MainDisplayInfo = bPortrait
                ? new DisplayInfo(dblShort, dblLong, display.Density, DisplayOrientation.Portrait)
                : new DisplayInfo(dblLong, dblShort, display.Density, DisplayOrientation.Landscape);
            Console.WriteLine($"[host] screen {(bPortrait ? "portrait" : "landscape")}");
        }

        private static void Quit()
        {
            OnMain(() =>
            {
                if (!_activity.IsFinishing)
                    _activity.PerformPause();
                Looper.MainLooper.Quit();
            });
        }
    }

    /// <summary>
    /// A command the host cannot carry out (no such control...); printed, the app runs on.
    /// </summary>
    internal sealed class HostException : Exception
    {
        public HostException(string strMessage) : base(strMessage)
        {
        }
    }
}
