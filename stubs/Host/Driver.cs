// Stands in for the phone's user: runs the app on a UI thread, takes commands, prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.DownloadManager;
using Plugin.Geolocator;
using Plugin.Media;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Solmedex.Host
{
    public class Driver : IDisposable
    {
        public const string Usage =
            "usage: dotnet run --project stubs/Host -- [API address, default http://127.0.0.1:5080]\n" +
            "then one command a line:\n" +
            "  tap <name or text>                    tap a button, or an element with a tap gesture\n" +
            "  type <name> <text...>                 set an entry's text (the rest of the line, may be empty)\n" +
            "  pick <name> <index>                   choose a picker's item\n" +
            "  toggle <name>                         flip a switch\n" +
            "  item <list> <index> [name or text]    tap a list's row, or an element inside its cell\n" +
            "  menu <text>                           choose an item of the side menu\n" +
            "  tab <title>                           choose a tab\n" +
            "  yes | no                              answer the pending alert (accept | cancel)\n" +
            "  back                                  close the popup, else the modal page, else go back a page\n" +
            "  open <class> [argument...] [property=argument...]\n" +
            "                                        create an app class and show it, or call its Show and print the result\n" +
            "  gps <latitude> <longitude>            the position that the GPS reports\n" +
            "  photo <file>                          the picture that the gallery returns next\n" +
            "  screen                                print the screen again\n" +
            "  help                                  this text";

        private readonly List<AlertArguments> alerts = new List<AlertArguments>();
        private readonly List<string> errors = new List<string>();

        public UiContext Ui { get; private set; }

        public App App { get; private set; }

        public TimeSpan QuietTime { get; set; } = TimeSpan.FromMilliseconds(200);

        public TimeSpan IdleLimit { get; set; } = TimeSpan.FromSeconds(20);

        public IReadOnlyList<AlertArguments> Alerts
        {
            get
            {
                lock (alerts)
                {
                    alerts.RemoveAll(a => a.Result.Task.IsCompleted);
                    return alerts.ToArray();
                }
            }
        }

        public AlertArguments Alert
        {
            get { return Alerts.FirstOrDefault(); }
        }

        public Page Page
        {
            get { return Invoke(() => Screen.Chain().LastOrDefault()); }
        }

        public string Start(string url = "http://127.0.0.1:5080")
        {
            url = url.TrimEnd('/');
            Helpers.Settings.API_URL = url;
            Helpers.Settings.Web_URL = url;
            _ = HttpWatch.InFlight;
            // Launcher.Opened exists only in this imitation; Xamarin.Essentials' Launcher keeps no
            // record of opened links.
            Launcher.Opened.Clear();
            HttpDownloadManager.Finished.Clear();
            MessageToast.Shown.Clear();
            Screen.Results.Clear();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                lock (alerts)
                {
                    alerts.Add(alert);
                }
            });
            Ui = new UiContext(AddError);
            Ui.Send(_ =>
            {
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    Fire(PopupNavigation.Instance.PopAllAsync(false));
                }
                App = new App();
            }, null);
            return Show();
        }

        public string Run(string line)
        {
            var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return null;
            }
            var rest = words.Length > 1 ? words[1].Trim() : "";
            try
            {
                switch (words[0])
                {
                    case "help":
                        return Usage;
                    case "screen":
                        break;
                    default:
                        Ui.Send(_ => Execute(words[0], rest), null);
                        break;
                }
            }
            catch (HostException ex)
            {
                return "error: " + ex.Message;
            }
            catch (Exception ex)
            {
                AddError(ex);
            }
            return Show();
        }

        public string Show()
        {
            var idle = WaitIdle();
            var text = Invoke(() => Screen.Render(Alerts, TakeErrors()));
            return idle ? text : "(not idle after " + IdleLimit.TotalSeconds + " s)\n" + text;
        }

        public bool WaitIdle()
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            var quietSince = TimeSpan.Zero;
            bool quiet = false;
            while (watch.Elapsed < IdleLimit)
            {
                if (Ui.IsBusy || HttpWatch.InFlight > 0 || CrossDownloadManager.Current.Queue.Any())
                {
                    quiet = false;
                }
                else if (!quiet)
                {
                    quiet = true;
                    quietSince = watch.Elapsed;
                }
                else if (watch.Elapsed - quietSince >= QuietTime)
                {
                    return true;
                }
                Thread.Sleep(10);
            }
            return false;
        }

        public T Invoke<T>(Func<T> func)
        {
            return Ui.Invoke(func);
        }

        public void Invoke(Action action)
        {
            Ui.Send(_ => action(), null);
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            Ui?.Dispose();
        }

        private void AddError(Exception ex)
        {
            lock (errors)
            {
                errors.Add(ex.GetType().Name + ": " + ex.Message);
            }
        }

        private List<string> TakeErrors()
        {
            lock (errors)
            {
                var taken = errors.ToList();
                errors.Clear();
                return taken;
            }
        }

        private void Execute(string command, string rest)
        {
            var chain = Screen.Chain();
            var page = chain.Last();
            var args = rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            switch (command)
            {
                case "tap":
                    Tap(Find<Element>(page, rest, true), null);
                    break;
                case "type":
                    var input = Find<InputView>(page, args.FirstOrDefault(), false);
                    input.Text = args.Length > 1 ? args[1] : "";
                    break;
                case "pick":
                    var picker = Find<Picker>(page, args.FirstOrDefault(), false);
                    var index = Number(args.Length > 1 ? args[1] : null);
                    if (index < -1 || picker.ItemsSource == null || index >= picker.ItemsSource.Count)
                    {
                        throw new HostException("no item " + index + " in " + args[0]);
                    }
                    picker.SelectedIndex = index;
                    break;
                case "toggle":
                    var toggle = Find<Switch>(page, rest, false);
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case "item":
                    Item(page, rest);
                    break;
                case "menu":
                    var master = chain.OfType<MasterDetailPage>().LastOrDefault() ?? throw new HostException("no menu");
                    var menu = Screen.Descendants(master.Master).OfType<ListView>().FirstOrDefault() ?? throw new HostException("no menu");
                    var row = Match(menu.TemplatedItems.Select(Screen.CellText).ToList(), rest);
                    menu.NotifyRowTapped(row, menu.TemplatedItems[row]);
                    break;
                case "tab":
                    var tabs = chain.OfType<TabbedPage>().LastOrDefault() ?? throw new HostException("no tabs");
                    tabs.CurrentPage = tabs.Children[Match(tabs.Children.Select(p => p.Title).ToList(), rest)];
                    break;
                case "yes":
                case "no":
                    var alert = Alert ?? throw new HostException("no alert");
                    alert.SetResult(command == "yes");
                    break;
                case "back":
                    Back(chain);
                    break;
                case "open":
                    Open(rest);
                    break;
                case "gps":
                    // SetPosition is not a member of Plugin.Geolocator's IGeolocator; this
                    // imitation lets a command fix the reported position.
                    CrossGeolocator.Current.SetPosition(Coordinate(args.FirstOrDefault()), Coordinate(args.Length > 1 ? args[1] : null));
                    break;
                case "photo":
                    // NextPicture is not a member of Plugin.Media's IMedia; here it sets the file
                    // the next gallery pick returns.
                    CrossMedia.Current.NextPicture = File.Exists(rest) ? Path.GetFullPath(rest) : throw new HostException("no file " + rest);
                    break;
                default:
                    throw new HostException("unknown command " + command + " (help lists them)");
            }
        }

        private void Item(Page page, string rest)
        {
            var args = rest.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var list = Find<ListView>(page, args.FirstOrDefault(), false);
            var cells = list.TemplatedItems;
            var index = Number(args.Length > 1 ? args[1] : null);
            if (index < 0 || index >= cells.Count)
            {
                throw new HostException("no item " + index + " in " + args[0]);
            }
            if (args.Length < 3)
            {
                list.NotifyRowTapped(index, cells[index]);
                return;
            }
            var root = cells[index] is ViewCell viewCell ? viewCell.View : null;
            if (root == null)
            {
                throw new HostException("item " + index + " of " + args[0] + " holds no views");
            }
            Tap(Find<Element>(root, args[2], true), () => list.NotifyRowTapped(index, cells[index]));
        }

        private void Open(string rest)
        {
            var words = Words(rest);
            var name = words.FirstOrDefault() ?? throw new HostException("name a class");
            var type = typeof(App).Assembly.GetTypes().FirstOrDefault(t => t.Name == name || t.FullName.EndsWith("." + name))
                ?? throw new HostException("no class " + name);
            var properties = words.Skip(1).Where(w => Regex.IsMatch(w, @"^\w+=")).ToList();
            var arguments = words.Skip(1).Where(w => !properties.Contains(w)).ToList();
            var show = type.GetMethod("Show");
            var navigation = Screen.Chain(false).Last().Navigation;
            var byShow = show != null && arguments.Count > 0 && show.GetParameters().Length == arguments.Count;
            var constructor = byShow ? type.GetConstructor(Type.EmptyTypes)
                : type.GetConstructors().FirstOrDefault(c => c.GetParameters().Count(p => p.ParameterType != typeof(INavigation)) == arguments.Count)
                ?? throw new HostException(name + " takes no " + arguments.Count + " arguments");
            var target = constructor.Invoke(Arguments(constructor.GetParameters(), byShow ? new List<string>() : arguments, navigation));
            foreach (var property in properties)
            {
                var pair = property.Split('=', 2);
                var member = type.GetProperty(pair[0]) ?? throw new HostException("no property " + pair[0]);
                member.SetValue(target, Argument(pair[1], member.PropertyType));
            }
            if (show != null)
            {
                var task = (Task)show.Invoke(target, Arguments(show.GetParameters(), byShow ? arguments : new List<string>(), navigation));
                task.ContinueWith(t =>
                {
                    var value = t.GetType().GetProperty("Result")?.GetValue(t);
                    lock (Screen.Results)
                    {
                        Screen.Results.Add(value as string ?? JsonConvert.SerializeObject(value));
                    }
                }, TaskContinuationOptions.OnlyOnRanToCompletion);
            }
            else if (target is PopupPage popup)
            {
                Fire(PopupNavigation.Instance.PushAsync(popup));
            }
            else
            {
                Fire(navigation.PushAsync((Page)target));
            }
        }

        private static object[] Arguments(ParameterInfo[] parameters, List<string> words, INavigation navigation)
        {
            var queue = new Queue<string>(words);
            return parameters.Select(p => p.ParameterType == typeof(INavigation) ? navigation : Argument(queue.Dequeue(), p.ParameterType)).ToArray();
        }

        private static object Argument(string word, Type type)
        {
            var brace = word.IndexOf('{');
            if (word == "null")
            {
                return null;
            }
            if (word == "[]")
            {
                return Activator.CreateInstance(type.IsInterface ? typeof(List<>).MakeGenericType(type.GetGenericArguments()) : type);
            }
            if (brace > 0)
            {
                var model = typeof(App).Assembly.GetTypes().FirstOrDefault(t => t.Name == word.Substring(0, brace)) ?? throw new HostException("no model " + word);
                return JsonConvert.DeserializeObject(word.Substring(brace), model);
            }
            return Convert.ChangeType(word, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }

        private static List<string> Words(string text)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            var depth = 0;
            foreach (var c in text + " ")
            {
                depth += c == '{' ? 1 : c == '}' ? -1 : 0;
                if (c == ' ' && depth == 0)
                {
                    if (word.Length > 0)
                    {
                        words.Add(word.ToString());
                    }
                    word.Clear();
                }
                else
                {
                    word.Append(c);
                }
            }
            return words;
        }

        private static double Coordinate(string text)
        {
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            {
                throw new HostException("give a latitude and a longitude");
            }
            return number;
        }

        private static void Back(List<Page> chain)
        {
            if (chain.Last().SendBackButtonPressed())
            {
                return;
            }
            var modals = Application.Current.MainPage.Navigation.ModalStack;
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                Fire(PopupNavigation.Instance.PopAsync());
            }
            else if (modals.Count > 0)
            {
                Fire(Application.Current.MainPage.Navigation.PopModalAsync());
            }
            else
            {
                var nav = chain.OfType<NavigationPage>().LastOrDefault(n => n.Navigation.NavigationStack.Count > 1);
                if (nav == null)
                {
                    throw new HostException("nothing to go back to");
                }
                Fire(nav.PopAsync());
            }
        }

        private static void Tap(Element element, Action otherwise)
        {
            if (element is VisualElement visual && !visual.IsEnabled)
            {
                throw new HostException(Screen.Name(element) + " is disabled");
            }
            if (element is Button button)
            {
                button.SendClicked();
                return;
            }
            for (var e = element; e is View view; e = e.Parent)
            {
                var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                {
                    tap.SendTapped(view);
                    return;
                }
            }
            if (otherwise == null)
            {
                throw new HostException("nothing to tap in " + Screen.Name(element));
            }
            otherwise();
        }

        private static T Find<T>(Element root, string key, bool byText) where T : Element
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new HostException("name what to act on");
            }
            var all = Screen.Descendants(root).Prepend(root).OfType<T>().ToList();
            var visible = all.Where(e => !Screen.IsHidden(e)).ToList();
            var texts = visible.Select(e => byText ? Screen.Text(e) : (e as InputView)?.Placeholder).ToList();
            var found = all.FirstOrDefault(e => e.StyleId == key)
                ?? visible.ElementAtOrDefault(Index(texts, key))
                ?? visible.FirstOrDefault(e => e.GetType().Name == key)
                ?? throw new HostException("no " + key + " here");
            if (Screen.IsHidden(found))
            {
                throw new HostException(key + " is hidden");
            }
            return found;
        }

        private static int Match(List<string> texts, string key)
        {
            if (key == "")
            {
                throw new HostException("name what to act on");
            }
            var index = Index(texts, key);
            if (index < 0)
            {
                throw new HostException("no " + key + " here");
            }
            return index;
        }

        private static int Index(List<string> texts, string key)
        {
            var index = texts.FindIndex(t => t != null && t.Trim() == key);
            return index >= 0 ? index : texts.FindIndex(t => t != null && t.Contains(key));
        }

        private static int Number(string text)
        {
            if (!int.TryParse(text, out var number))
            {
                throw new HostException("give an index");
            }
            return number;
        }

        private static async void Fire(Task task)
        {
            await task;
        }
    }

    public class HostException : Exception
    {
        public HostException(string message) : base(message)
        {
        }
    }
}
