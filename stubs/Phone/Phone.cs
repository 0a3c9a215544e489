// Stand-in for the phone: an Android phone with its Xamarin.Forms platform and its touch screen, in
// text. The app's head (an activity) starts on it; the user types commands, one a line (see Help),
// and gets back what the screen shows. Alerts and action sheets wait for the user's next tap; toasts,
// the browser and the launcher print a line ("[toast] ...", "[browser] url", "[launcher] url"). Tests
// use the same calls: new Phone(folder), Start(activity), Do(command).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Phone
{
    /// <summary>The app's start on the phone, as an Android activity is: OnCreate initialises Forms and loads the app.</summary>
    public abstract class FormsActivity
    {
        internal Phone Phone { get; set; }

        /// <summary>
        /// Unlike an Android activity's OnCreate, which receives the saved instance state as a
        /// Bundle, this one takes no argument. Phone.Start sets Phone and then calls it on the
        /// phone's main thread.
        /// </summary>
        protected internal abstract void OnCreate();

        /// <summary>Shows the app's MainPage on the phone's screen and starts the app.</summary>
        protected void LoadApplication(Application application) => Phone.Load(application);
    }

    /// <summary>Forms.Init of the phone's platform.</summary>
    public static class Forms
    {
        /// <summary>
        /// On Android, Forms.Init takes the activity as a Context together with a Bundle. This one
        /// takes only the activity and hands the work to Phone.InitForms, which fills in Device's
        /// services and routes alerts and action sheets to the phone's text dialogs. It relies on
        /// activity.Phone, which Start sets before OnCreate runs; if it is called on an activity
        /// that was never started, Phone is null and the call throws.
        /// </summary>
        public static void Init(FormsActivity activity) => activity.Phone.InitForms();
    }

    public sealed class Phone : IDisposable
    {
        public const string Help =
@"commands, one a line:
  show                  the page: title, toolbar items, each view that has a name or a text with its
                        value, list rows numbered [n]; the Shell's flyout; an open alert
  tap NAME|TEXT [ROW]   tap a button, image button, tappable view or toolbar item by its name or text
                        (one in list row ROW: tap Cumpără 2); with an alert or action sheet open,
                        tap one of its buttons: tap OK, tap Anulează
  type NAME TEXT        type TEXT into an entry or editor (by name or placeholder), in one change
  pick NAME ITEM        pick ITEM in a picker
  date NAME yyyy-MM-dd  set a date picker
  time NAME HH:mm       set a time picker
  toggle NAME           flip a switch or check box
  item LIST ROW         tap row ROW of a list (LIST: its name, or ListView for the first list)
  refresh LIST          pull the list down to refresh it
  scroll LIST           scroll to the end of the list (its last row appears)
  menu ROUTE            open the Shell's flyout and pick the item with that route or title
  back                  the back button (closes an alert, a popup, a modal page, a pushed page)
  push TITLE|BODY       a push notification arrives and the user opens it
  network on|off        switch the phone's network
  help                  this text
  quit                  close the app";

        readonly Output output;
        readonly TextWriter console;
        readonly MainThread main;
        readonly Screen screen = new Screen();
        readonly List<Dialog> dialogs = new List<Dialog>();
        readonly object subscriber = new object();
        float brightness = 0.4f;

        /// <summary>The phone that was made last (the app's head reaches its screen through it).</summary>
        public static Phone Current { get; private set; }

        /// <param name="dataFolder">the phone's data folder: storage, cache, device id (GMA_PHONE_DATA)</param>
        public Phone(string dataFolder)
        {
            Directory.CreateDirectory(dataFolder);
            Environment.SetEnvironmentVariable("GMA_PHONE_DATA", Path.GetFullPath(dataFolder));
            Current = this;
            console = Console.Out;
            output = new Output();
            Console.SetOut(output);
            Network.Set(true);
            Application.Current = null;
            PopupNavigation.Reset();
            OneSignalSDK.Xamarin.OneSignal.Reset();
            typeof(Routing).GetMethod("Clear", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, null);
            CultureInfo.DefaultThreadCurrentCulture = null;
            CultureInfo.DefaultThreadCurrentUICulture = null;
            main = new MainThread(screen.Render, e => Console.WriteLine("[crash] " + e));
        }

        /// <summary>How long a command may keep the app busy before the phone answers anyway.</summary>
        static readonly TimeSpan IdleLimit = TimeSpan.FromSeconds(20);

        /// <summary>True once the user has typed quit.</summary>
        bool Quit { get; set; }

        /// <summary>The screen's brightness, 0 to 1.</summary>
        public float Brightness
        {
            get => brightness;
            set
            {
                if (value == brightness)
                    return;
                brightness = value;
                Console.WriteLine("[brightness] " + value.ToString("0.##", CultureInfo.InvariantCulture));
            }
        }

        /// <summary>Starts the activity on the phone's main thread; returns what the phone printed until the app was idle.</summary>
        public string Start(FormsActivity activity)
        {
            activity.Phone = this;
            return Run(activity.OnCreate);
        }

        /// <summary>Does one typed command; returns what the phone printed for it, until the app was idle.</summary>
        public string Do(string command) => Run(() => Execute(command.Trim()));

        /// <summary>Starts the activity, then reads commands until quit or the end of input, printing on the console as the phone prints.</summary>
        public void Run(FormsActivity activity, TextReader input)
        {
            output.Echo = console;
            try
            {
                Start(activity);
                string line;
                while (!Quit && (line = input.ReadLine()) != null)
                    if (line.Trim().Length > 0)
                        Do(line);
            }
            finally
            {
                output.Echo = null;
            }
        }

        public void Dispose()
        {
            main.Stop();
            Network.Set(true);
            MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
            Application.Current = null;
            Console.SetOut(console);
            if (Current == this)
                Current = null;
        }

        string Run(Action action)
        {
            main.Send(_ =>
            {
                try { action(); }
                catch (Exception e) { Console.WriteLine("[crash] " + e); }
            }, null);
            if (!main.WaitIdle(IdleLimit, () => dialogs.Count > 0))
                Console.WriteLine("[phone] still busy after " + IdleLimit.TotalSeconds + " s");
            return output.Take();
        }

        internal void InitForms()
        {
            Device.PlatformServices = new PlatformServices(main);
            Device.Info = new ScreenInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new string[0]);
            Ticker.SetDefault(null);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, alert) =>
                Open(new Dialog("alert", alert.Title, alert.Message, new[] { alert.Accept, alert.Cancel },
                    answer => alert.SetResult(answer != null && answer == alert.Accept))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, sheet) =>
                Open(new Dialog("sheet", sheet.Title, null, new[] { sheet.Destruction }.Concat(sheet.Buttons ?? new string[0]).Concat(new[] { sheet.Cancel }),
                    answer => sheet.SetResult(answer))));
        }

        internal void Load(Application application)
        {
            screen.App = application;
            application.SendStart();
        }

        void Open(Dialog dialog)
        {
            dialogs.Add(dialog);
            Console.WriteLine(dialog);
        }

        void Execute(string command)
        {
            var space = command.IndexOf(' ');
            var verb = space < 0 ? command : command.Substring(0, space);
            var rest = space < 0 ? "" : command.Substring(space + 1).Trim();
            if (verb == "help")
            {
                Console.WriteLine(Help);
                return;
            }
            if (verb == "quit" || verb == "exit")
            {
                Quit = true;
                return;
            }
            if (verb == "network" && (rest == "on" || rest == "off"))
            {
                Network.Set(rest == "on");
                Console.WriteLine("[network] " + rest);
                return;
            }
            if (verb == "push")
            {
                var bar = rest.IndexOf('|');
                OneSignalSDK.Xamarin.OneSignal.Default.Open(bar < 0 ? rest : rest.Substring(0, bar), bar < 0 ? "" : rest.Substring(bar + 1));
                return;
            }
            if (screen.App == null)
            {
                Console.WriteLine("[phone] no app is running");
                return;
            }
            screen.Render();
            if (dialogs.Count > 0 && verb != "show" && verb != "tap" && verb != "back")
            {
                Console.WriteLine(dialogs[dialogs.Count - 1].Waiting);
                return;
            }
            switch (verb)
            {
                case "show": Show(); break;
                case "tap": Tap(rest); break;
                case "type": TypeText(rest); break;
                case "pick": Pick(rest); break;
                case "date": Date(rest); break;
                case "time": Time(rest); break;
                case "toggle": Toggle(rest); break;
                case "item": Item(rest); break;
                case "refresh": Refresh(rest); break;
                case "scroll": Scroll(rest); break;
                case "menu": Menu(rest); break;
                case "back": Back(); break;
                default: Console.WriteLine("[phone] unknown command: " + command + " (help lists the commands)"); break;
            }
        }

        void Show()
        {
            var top = screen.Top;
            var under = screen.BaseChain[screen.BaseChain.Count - 1];
            Console.WriteLine("[page] " + Screen.Describe(under));
            if (top == under)
            {
                foreach (var seen in screen.Look(under, true))
                    if (seen.Name != null || !string.IsNullOrEmpty(seen.Value))
                        Console.WriteLine(seen);
                if (screen.BaseChain[0] is Shell shell && screen.App.MainPage == shell && shell.CurrentItem.CurrentItem.Stack.Count < 2)
                {
                    Console.WriteLine("[flyout]");
                    foreach (var seen in screen.LookFlyout(shell))
                        if (seen.Name != null || !string.IsNullOrEmpty(seen.Value))
                            Console.WriteLine(seen);
                    foreach (var item in Screen.FlyoutItems(shell))
                        Console.WriteLine("[menu] " + Screen.FlyoutTitle(item) + " (" + Screen.FlyoutRoutes(item).Last() + ")");
                }
            }
            else
            {
                Console.WriteLine("[popup] " + Screen.Describe(top));
                foreach (var seen in screen.Look(top, false))
                    if (seen.Name != null || !string.IsNullOrEmpty(seen.Value))
                        Console.WriteLine(seen);
            }
            foreach (var dialog in dialogs)
                Console.WriteLine(dialog);
        }

        /// <summary>What the user can touch: the top page's views and toolbar, rows included.</summary>
        List<Seen> Touchable() => screen.Look(screen.Top, screen.Top == screen.BaseChain[screen.BaseChain.Count - 1]);

        /// <summary>The view named so, else the one whose text or placeholder this is; in list row row when row > 0.</summary>
        Seen Find(string nameOrText, int row, Func<Seen, bool> fits = null)
        {
            var all = Touchable().Where(s => (row == 0 || s.Row == row) && (fits == null || fits(s))).ToList();
            bool Text(Seen s, StringComparison comparison) =>
                string.Equals(s.Value, nameOrText, comparison)
                || s.Element is Entry entry && string.Equals(entry.Placeholder, nameOrText, comparison)
                || s.Element is Editor editor && string.Equals(editor.Placeholder, nameOrText, comparison);
            return all.FirstOrDefault(s => s.Name == nameOrText)
                ?? all.FirstOrDefault(s => Text(s, StringComparison.Ordinal))
                ?? all.FirstOrDefault(s => string.Equals(s.Name, nameOrText, StringComparison.OrdinalIgnoreCase))
                ?? all.FirstOrDefault(s => Text(s, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>NAME with its ROW when the last word is a number and NAME alone names nothing outside the rows.</summary>
        Seen FindWithRow(string target, out string what)
        {
            what = target;
            var found = Find(target, 0);
            if (found != null && found.Row == 0)
                return found;
            var last = target.LastIndexOf(' ');
            if (last > 0 && int.TryParse(target.Substring(last + 1), out int row) && row > 0)
            {
                var inRow = Find(target.Substring(0, last), row);
                if (inRow != null)
                {
                    what = target.Substring(0, last) + " in row " + row;
                    return inRow;
                }
            }
            return found;
        }

        Seen Need(string target, Func<Seen, bool> fits, string kind)
        {
            var found = Find(target, 0, fits);
            if (found == null)
                Console.WriteLine("[phone] no " + kind + " \"" + target + "\" on the screen");
            return found;
        }

        static (string first, string rest) Split(string text)
        {
            var space = text.IndexOf(' ');
            return space < 0 ? (text, "") : (text.Substring(0, space), text.Substring(space + 1));
        }

        void Tap(string target)
        {
            if (dialogs.Count > 0)
            {
                var dialog = dialogs[dialogs.Count - 1];
                var button = dialog.Buttons.FirstOrDefault(b => b == target)
                    ?? dialog.Buttons.FirstOrDefault(b => string.Equals(b, target, StringComparison.OrdinalIgnoreCase));
                if (button == null)
                {
                    Console.WriteLine(dialog.Waiting);
                    return;
                }
                Answer(dialog, button);
                return;
            }
            var seen = FindWithRow(target, out var what);
            if (seen == null)
            {
                Console.WriteLine("[phone] nothing \"" + target + "\" on the screen");
                return;
            }
            if (seen.Row > 0 && !what.Contains(" in row "))
            {
                Console.WriteLine("[phone] \"" + target + "\" is in list rows: tap " + target + " ROW");
                return;
            }
            for (var element = seen.Element; element != null && !(element is Page); element = element.Parent)
            {
                if (element is VisualElement visual && !visual.IsEnabled)
                {
                    Console.WriteLine("[phone] " + what + " is disabled");
                    return;
                }
                switch (element)
                {
                    case ToolbarItem item:
                        if (item.IsEnabled)
                            ((IMenuItemController)item).Activate();
                        return;
                    case Button button:
                        button.SendPressed();
                        button.SendReleased();
                        button.SendClicked();
                        return;
                    case ImageButton imageButton:
                        imageButton.SendPressed();
                        imageButton.SendReleased();
                        imageButton.SendClicked();
                        return;
                    case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                        foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                            tap.SendTapped(view);
                        return;
                    case Cell cell when cell.Parent is ListView list:
                        TapRow(list, screen.Rows(list).FindIndex(r => r.View == cell) + 1);
                        return;
                    case View view when view.Parent is ItemsView items:
                        TapRow(items, screen.Rows(items).FindIndex(r => r.View == view) + 1);
                        return;
                }
            }
            Console.WriteLine("[phone] " + what + " does nothing when tapped");
        }

        void Answer(Dialog dialog, string button)
        {
            dialogs.Remove(dialog);
            dialog.Answer(button);
        }

        void TypeText(string args)
        {
            var (name, text) = Split(args);
            var seen = Need(name, s => s.Element is InputView || s.Element is SearchBar, "entry");
            if (seen == null)
                return;
            ((IElementController)seen.Element).SetValueFromRenderer(seen.Element is SearchBar ? SearchBar.TextProperty : InputView.TextProperty, text);
        }

        void Pick(string args)
        {
            var (name, text) = Split(args);
            if (!(Need(name, s => s.Element is Picker, "picker")?.Element is Picker picker))
                return;
            var index = picker.Items.IndexOf(text);
            if (index < 0)
                index = picker.Items.ToList().FindIndex(i => string.Equals(i, text, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                Console.WriteLine("[phone] " + name + " has no \"" + text + "\": " + string.Join(" | ", picker.Items));
            else
                ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, index);
        }

        void Date(string args)
        {
            var (name, text) = Split(args);
            if (!(Need(name, s => s.Element is DatePicker, "date picker")?.Element is DatePicker picker))
                return;
            if (DateTime.TryParseExact(text.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                ((IElementController)picker).SetValueFromRenderer(DatePicker.DateProperty, date);
            else
                Console.WriteLine("[phone] a date is yyyy-MM-dd");
        }

        void Time(string args)
        {
            var (name, text) = Split(args);
            if (!(Need(name, s => s.Element is TimePicker, "time picker")?.Element is TimePicker picker))
                return;
            if (TimeSpan.TryParseExact(text.Trim(), "hh\\:mm", CultureInfo.InvariantCulture, out var time))
                ((IElementController)picker).SetValueFromRenderer(TimePicker.TimeProperty, time);
            else
                Console.WriteLine("[phone] a time is HH:mm");
        }

        void Toggle(string name)
        {
            switch (Need(name, s => s.Element is Switch || s.Element is CheckBox, "switch")?.Element)
            {
                case Switch toggle:
                    ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                    break;
                case CheckBox box:
                    ((IElementController)box).SetValueFromRenderer(CheckBox.IsCheckedProperty, !box.IsChecked);
                    break;
            }
        }

        /// <summary>A list by its name, or by its kind (ListView, CollectionView) for the first one.</summary>
        Element FindList(string name)
        {
            bool IsList(Element e) => e is ListView || e is ItemsView || e is Layout layout && BindableLayout.GetItemsSource(layout) != null;
            var lists = Touchable().Where(s => IsList(s.Element)).ToList();
            var list = lists.FirstOrDefault(s => s.Name == name) ?? lists.FirstOrDefault(s => s.Type == name);
            if (list == null)
                Console.WriteLine("[phone] no list \"" + name + "\" on the screen");
            return list?.Element;
        }

        void Item(string args)
        {
            var (name, number) = Split(args);
            var list = FindList(name);
            if (list != null)
                TapRow(list, int.TryParse(number, out int row) ? row : 0);
        }

        void TapRow(Element list, int row)
        {
            var rows = screen.Rows(list);
            if (row < 1 || row > rows.Count)
            {
                Console.WriteLine("[phone] the list has rows 1 to " + rows.Count);
                return;
            }
            var picked = rows[row - 1];
            var cover = Cover(picked.View is ViewCell viewCell ? viewCell.View : picked.View as View);
            if (cover != null)
            {
                Tap(cover);
                return;
            }
            switch (list)
            {
                case ListView listView:
                    listView.NotifyRowTapped(picked.Group, picked.Index, (Cell)picked.View);
                    break;
                case SelectableItemsView items:
                    items.SelectedItem = picked.Item;
                    break;
                default:
                    Tap(picked.View);
                    break;
            }
        }

        /// <summary>The view with a tap gesture that covers the whole row, if any: the finger lands on it rather than on the row.</summary>
        static View Cover(View view)
        {
            while (view != null && view.IsVisible)
            {
                if (view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    return view;
                var children = view is ContentView content ? new[] { content.Content }
                    : view is Layout layout ? ((ILayoutController)layout).Children.OfType<View>().Where(v => v.IsVisible).ToArray() : new View[0];
                view = children.Length == 1 ? children[0] : null;
            }
            return null;
        }

        void Tap(Element view)
        {
            if (view is View tappable)
                foreach (var tap in tappable.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    tap.SendTapped(tappable);
        }

        void Refresh(string name)
        {
            var list = FindList(name);
            var refreshView = list == null ? null : Ancestor<RefreshView>(list);
            if (list is ListView listView && listView.IsPullToRefreshEnabled)
            {
                if (!listView.RefreshAllowed)
                    return;
                ((IElementController)listView).SetValueFromRenderer(ListView.IsRefreshingProperty, true);
                ((IListViewController)listView).SendRefreshing();
            }
            else if (refreshView != null)
            {
                if (refreshView.IsEnabled)
                    ((IElementController)refreshView).SetValueFromRenderer(RefreshView.IsRefreshingProperty, true);
            }
            else if (list != null)
                Console.WriteLine("[phone] " + name + " can't be pulled to refresh");
        }

        static T Ancestor<T>(Element element) where T : Element
        {
            for (var e = element; e != null; e = e.Parent)
                if (e is T found)
                    return found;
            return null;
        }

        void Scroll(string name)
        {
            switch (FindList(name))
            {
                case ListView listView:
                    var rows = screen.Rows(listView);
                    if (rows.Count > 0)
                        listView.SendCellAppearing((Cell)rows[rows.Count - 1].View);
                    break;
                case ItemsView items:
                    items.SendRemainingItemsThresholdReached();
                    break;
            }
        }

        void Menu(string route)
        {
            if (!(screen.App.MainPage is Shell shell))
            {
                Console.WriteLine("[phone] this page has no flyout menu");
                return;
            }
            var items = Screen.FlyoutItems(shell).ToList();
            var item = items.FirstOrDefault(i => Screen.FlyoutRoutes(i).Contains(route))
                ?? items.FirstOrDefault(i => string.Equals(Screen.FlyoutTitle(i), route, StringComparison.OrdinalIgnoreCase));
            if (item == null)
                Console.WriteLine("[phone] the menu has no \"" + route + "\": "
                    + string.Join(" | ", items.Select(i => Screen.FlyoutRoutes(i).Last())));
            else
                ((IShellController)shell).OnFlyoutItemSelected(item);
        }

        void Back()
        {
            if (dialogs.Count > 0)
            {
                Answer(dialogs[dialogs.Count - 1], null);
                return;
            }
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                var popup = PopupNavigation.Instance.PopupStack[PopupNavigation.Instance.PopupStack.Count - 1];
                if (!popup.SendBackButtonPressed())
                    PopupNavigation.Instance.PopAsync();
                return;
            }
            var root = screen.BaseChain[0];
            if (root.SendBackButtonPressed())
                return;
            if (root != screen.App.MainPage)
                screen.App.MainPage.Navigation.PopModalAsync();
            else
                Console.WriteLine("[phone] back leaves the app (it stays in the background)");
        }

        /// <summary>An alert or action sheet on the screen, waiting for a tap on one of its buttons.</summary>
        sealed class Dialog
        {
            public Dialog(string kind, string title, string message, IEnumerable<string> buttons, Action<string> answer)
            {
                Kind = kind;
                Title = title;
                Message = message;
                Buttons = buttons.Where(b => b != null).ToList();
                Answer = answer;
            }

            public string Kind { get; }
            public string Title { get; }
            public string Message { get; }
            public List<string> Buttons { get; }
            public Action<string> Answer { get; }

            public string Waiting => "[phone] the " + Kind + " is open: " + string.Join(" or ", Buttons.Select(b => "tap " + b));

            public override string ToString() =>
                "[" + Kind + "] " + string.Join(": ", new[] { Title, Message }.Where(t => !string.IsNullOrEmpty(t)))
                + " " + string.Join(" ", Buttons.Select(b => "[" + b + "]"));
        }

        /// <summary>The console while the phone runs: what is printed is kept for the command's answer, and shown at once in a terminal.</summary>
        sealed class Output : TextWriter
        {
            readonly StringBuilder kept = new StringBuilder();

            public TextWriter Echo { get; set; }

            public override Encoding Encoding => Encoding.UTF8;

            public override void Write(char value)
            {
                lock (kept)
                {
                    kept.Append(value);
                    Echo?.Write(value);
                }
            }

            public override void Write(string value)
            {
                lock (kept)
                {
                    kept.Append(value);
                    Echo?.Write(value);
                }
            }

            public override void Flush()
            {
                lock (kept)
                    Echo?.Flush();
            }

            public string Take()
            {
                lock (kept)
                {
                    Echo?.Flush();
                    var text = kept.ToString();
                    kept.Clear();
                    return text;
                }
            }
        }
    }
}
