// Stand-in for the device's screen and touch: a text console over the app. It keeps the main thread's queue (Forms'
// BeginInvokeOnMainThread and the SynchronizationContext post to it; it is drained after every command), answers
// alerts and action sheets, records opened URIs, prints the visible page or top popup, and takes the user's actions
// as commands. Tests use the same calls in process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    // An alert or action sheet as the device showed it; Answer is the button chosen, null while an action sheet waits.
    public class DeviceDialog
    {
        public string Kind { get; internal set; }
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        public IReadOnlyList<string> Buttons { get; internal set; }
        public string Answer { get; internal set; }
        internal ActionSheetArguments Sheet;

        public override string ToString()
        {
            string text = string.IsNullOrEmpty(Message) ? Title : Title + ": " + Message;
            string buttons = string.Join(" ", Buttons.Select(b => "[" + b + "]"));
            string answer = Sheet != null && Answer == null ? "(waiting: answer BUTTON)" : "-> " + (Answer ?? "(none)");
            return $"[{Kind}] {text} {buttons} {answer}";
        }
    }

    public static partial class DeviceScreen
    {
        static readonly object gate = new object();
        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly MainThreadContext context = new MainThreadContext();
        static readonly StringBuilder events = new StringBuilder();
        static readonly List<DeviceDialog> dialogs = new List<DeviceDialog>();
        static readonly List<Uri> uris = new List<Uri>();
        static readonly object subscriber = new object();
        static bool nextAlertAccepts = true;
        static string nextSheetAnswer;

        public static IReadOnlyList<DeviceDialog> Dialogs => dialogs;

        public static DeviceDialog LastDialog => dialogs.LastOrDefault();

        public static IReadOnlyList<Uri> OpenedUris => uris;

        // The last exception the app's code threw on the main thread (printed as its type and message).
        public static Exception LastError { get; private set; }

        // The page under any popup (see Platform.VisiblePage).
        public static Page CurrentPage => Platform.VisiblePage;

        // What the user sees: the top popup, else the current page.
        public static Page VisiblePage => (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Platform.VisiblePage;

        public static bool AppClosed => (Forms.Context as global::Android.App.Activity)?.IsFinishing == true;

        static DeviceDialog WaitingSheet => dialogs.FirstOrDefault(d => d.Sheet != null && d.Answer == null);

        // Called by Forms.Init: a fresh screen for a fresh activity.
        internal static void Start()
        {
            lock (gate)
            {
                queue.Clear();
            }
            events.Clear();
            dialogs.Clear();
            uris.Clear();
            nextAlertAccepts = true;
            nextSheetAnswer = null;
            LastError = null;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, OnAlert);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, OnActionSheet);
        }

        public static void Post(Action action)
        {
            lock (gate)
            {
                queue.Enqueue(action);
            }
        }

        // Runs work as the main thread does, then everything it queued, until the queue is empty.
        public static void RunOnMainThread(Action action)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                Guard(action);
                while (true)
                {
                    Action next;
                    lock (gate)
                    {
                        if (queue.Count == 0)
                        {
                            break;
                        }
                        next = queue.Dequeue();
                    }
                    Guard(next);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (CommandException e)
            {
                events.AppendLine("! " + e.Message);
            }
            catch (Exception e)
            {
                // An exception from the app's code is recorded here and the commands go on; on a
                // device, one left unhandled on the main thread ends the process.
                while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                LastError = e;
                events.AppendLine($"! the app threw {e.GetType().FullName}: {e.Message}");
            }
        }

        internal static void OpenUri(Uri uri)
        {
            uris.Add(uri);
            events.AppendLine("[open uri] " + uri);
        }

        static void OnAlert(Page sender, AlertArguments args)
        {
            // The alert is answered at once from the preset, which one alert uses up: Accept
            // unless "answer no" came first, and Cancel when there is no Accept. A device's alert
            // waits for a tap.
            bool accept = args.Accept != null && nextAlertAccepts;
            nextAlertAccepts = true;
            var dialog = new DeviceDialog
            {
                Kind = "alert",
                Title = args.Title,
                Message = args.Message,
                Buttons = new[] { args.Accept, args.Cancel }.Where(b => b != null).ToList(),
                Answer = accept ? args.Accept : args.Cancel
            };
            dialogs.Add(dialog);
            events.AppendLine(dialog.ToString());
            args.SetResult(accept);
        }

        static void OnActionSheet(Page sender, ActionSheetArguments args)
        {
            var buttons = new List<string>();
            if (args.Destruction != null)
            {
                buttons.Add(args.Destruction);
            }
            buttons.AddRange((args.Buttons ?? Enumerable.Empty<string>()).Where(b => b != null));
            if (args.Cancel != null)
            {
                buttons.Add(args.Cancel);
            }
            var dialog = new DeviceDialog { Kind = "action sheet", Title = args.Title, Buttons = buttons, Sheet = args };
            dialogs.Add(dialog);
            string preset = nextSheetAnswer;
            nextSheetAnswer = null;
            if (preset != null)
            {
                Answer(dialog, preset);
            }
        }

        static void Answer(DeviceDialog sheet, string choice)
        {
            string answer = choice == "no" ? sheet.Sheet.Cancel : sheet.Buttons.FirstOrDefault(b => string.Equals(b, choice, StringComparison.OrdinalIgnoreCase));
            if (answer == null && choice != "no")
            {
                throw new CommandException($"the action sheet has no button '{choice}'");
            }
            sheet.Answer = answer;
            events.AppendLine(sheet.ToString());
            sheet.Sheet.SetResult(answer);
        }

        // Runs one command and returns what the screen prints after it.
        public static string Execute(string command)
        {
            command = (command ?? "").Trim();
            RunOnMainThread(() => Perform(command));
            return TakeEvents() + Screen();
        }

        // The console: prints the screen, then runs one command a line until quit, the end of the input or the app
        // closing.
        public static void Run(TextReader input, TextWriter output)
        {
            bool echo = input != Console.In || Console.IsInputRedirected;
            output.Write(TakeEvents() + Screen());
            while (!AppClosed)
            {
                if (!echo)
                {
                    output.Write("> ");
                }
                output.Flush();
                string line = input.ReadLine();
                if (line == null || line.Trim() == "quit")
                {
                    break;
                }
                if (echo)
                {
                    output.WriteLine("> " + line);
                }
                output.Write(Execute(line));
            }
            if (AppClosed)
            {
                output.WriteLine("(the app is closed)");
            }
            output.Flush();
        }

        static string TakeEvents()
        {
            string text = events.ToString();
            events.Clear();
            return text;
        }

        static void Perform(string command)
        {
            string verb = Word(ref command);
            switch (verb)
            {
                case "":
                case "screen":
                    break;
                case "tap":
                    Tap(command.Trim());
                    break;
                case "type":
                    {
                        var view = Find<View>(Word(ref command));
                        if (view is InputView input)
                        {
                            // Sets the whole text in one change, with no Focused or Unfocused
                            // events; typing on a device changes it a key at a time.
                            input.Text = command;
                        }
                        else if (view is Stepper stepper)
                        {
                            stepper.Value = Number(command);
                        }
                        else
                        {
                            throw Cannot(view, "type into");
                        }
                        break;
                    }
                case "toggle":
                    {
                        var view = Find<View>(Word(ref command));
                        if (view is Switch toggle)
                        {
                            toggle.IsToggled = !toggle.IsToggled;
                        }
                        else
                        {
                            throw Cannot(view, "toggle");
                        }
                        break;
                    }
                case "pick":
                    {
                        var picker = Find<Picker>(Word(ref command));
                        int index = int.TryParse(command, out int n) ? n : picker.Items.IndexOf(command);
                        if (index < 0 || index >= picker.Items.Count)
                        {
                            throw new CommandException($"no item '{command}' in the picker ({picker.Items.Count} items)");
                        }
                        picker.SelectedIndex = index;
                        break;
                    }
                case "date":
                    {
                        var picker = Find<DatePicker>(Word(ref command));
                        if (!DateTime.TryParseExact(command, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out DateTime date))
                        {
                            throw new CommandException("the date must be YYYY-MM-DD");
                        }
                        picker.Date = date;
                        break;
                    }
                case "time":
                    {
                        var picker = Find<TimePicker>(Word(ref command));
                        if (!TimeSpan.TryParseExact(command, "hh\\:mm", null, out TimeSpan time))
                        {
                            throw new CommandException("the time must be HH:MM");
                        }
                        picker.Time = time;
                        break;
                    }
                case "select":
                    Select(Find<View>(Word(ref command)), Number(command));
                    break;
                case "segment":
                    {
                        var control = Find<SegmentedControl.FormsPlugin.Abstractions.SegmentedControl>(Word(ref command));
                        int index = Number(command);
                        if (index < 0 || index >= control.Children.Count)
                        {
                            throw new CommandException($"no segment {index} ({control.Children.Count} segments)");
                        }
                        control.SelectedSegment = index;
                        break;
                    }
                case "refresh":
                    {
                        // A finger's pull: Android's list takes it while pull to refresh is on and allowed and the list
                        // is not refreshing already, and has the list send Refreshing (its event, then its command).
                        var list = Find<ListView>(command.Trim());
                        if (!list.IsPullToRefreshEnabled || !list.RefreshAllowed || list.IsRefreshing)
                        {
                            throw new CommandException($"{command.Trim()} cannot be pulled to refresh now");
                        }
                        ((IListViewController)list).SendRefreshing();
                        break;
                    }
                case "back":
                    Back();
                    break;
                case "answer":
                    {
                        var sheet = WaitingSheet;
                        if (sheet != null)
                        {
                            Answer(sheet, command);
                        }
                        else if (command == "yes" || command == "no")
                        {
                            nextAlertAccepts = command == "yes";
                            events.AppendLine($"(the next alert is answered {command})");
                        }
                        else if (command.Length > 0)
                        {
                            nextSheetAnswer = command;
                            events.AppendLine($"(the next action sheet is answered {command})");
                        }
                        else
                        {
                            throw new CommandException("answer yes|no|BUTTON");
                        }
                        break;
                    }
                case "menu":
                    {
                        var flyout = Platform.ShownPages.OfType<FlyoutPage>().LastOrDefault() ?? throw new CommandException("this page has no menu");
                        flyout.IsPresented = true;
                        break;
                    }
                case "scan":
                    {
                        var scanner = CurrentPage as ZXing.Net.Mobile.Forms.ZXingScannerPage ?? throw new CommandException("no scanner is on screen");
                        scanner.CodeSeen(command);
                        break;
                    }
                default:
                    throw new CommandException($"unknown command '{verb}' (tap, type, toggle, pick, date, time, select, segment, refresh, back, answer, menu, scan, screen, quit)");
            }
        }

        static void Tap(string name)
        {
            var item = ToolbarItems().FirstOrDefault(t => ToolbarName(t) == name) ?? FindView(name) as ToolbarItem;
            if (item != null)
            {
                ((IMenuItemController)item).Activate();
                return;
            }
            var view = Find<View>(name);
            if (!view.IsEnabled)
            {
                throw new CommandException($"{name} is disabled");
            }
            if (view is Button button)
            {
                // Raises Clicked only; a finger on a device also raises Pressed and Released.
                button.SendClicked();
                return;
            }
            if (view is ImageButton imageButton)
            {
                imageButton.SendClicked();
                return;
            }
            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (taps.Count == 0)
            {
                throw Cannot(view, "tap");
            }
            // Every tap recognizer fires on one tap, whatever its NumberOfTapsRequired; on a
            // device a double-tap recognizer needs two.
            foreach (var tap in taps)
            {
                tap.SendTapped(view);
            }
        }

        static void Select(View view, int index)
        {
            if (view is ListView list)
            {
                var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                if (index < 0 || index >= rows.Count)
                {
                    throw new CommandException($"no row {index} ({rows.Count} rows)");
                }
                list.NotifyRowTapped(index, rows[index]);
            }
            else if (view is CarouselView carousel)
            {
                var items = Items(carousel.ItemsSource);
                if (index < 0 || index >= items.Count)
                {
                    throw new CommandException($"no item {index} ({items.Count} items)");
                }
                // A swipe moves both, as the platform's carousel does.
                carousel.Position = index;
                carousel.CurrentItem = items[index];
            }
            else
            {
                throw Cannot(view, "select a row of");
            }
        }

        // The hardware back button.
        static void Back()
        {
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            var sheet = WaitingSheet;
            if (sheet != null)
            {
                Answer(sheet, "no");
            }
            else if (popup != null)
            {
                if (!popup.SendBackButtonPressed())
                {
                    popup.Navigation.PopPopupAsync();
                }
            }
            else if (Platform.ShownPages.OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented) is FlyoutPage drawer)
            {
                // An open drawer takes the back press and closes.
                drawer.IsPresented = false;
            }
            else if (Platform.ModalStack.Count > 0)
            {
                var modal = Platform.ModalStack[Platform.ModalStack.Count - 1];
                if (!modal.SendBackButtonPressed())
                {
                    Application.Current.MainPage.Navigation.PopModalAsync();
                }
            }
            else if (Application.Current?.MainPage?.SendBackButtonPressed() != true)
            {
                // Nothing handled it: Android closes the activity.
                (Forms.Context as global::Android.App.Activity)?.Finish();
            }
        }

        static string Word(ref string text)
        {
            text = text.TrimStart();
            int space = text.IndexOf(' ');
            string word = space < 0 ? text : text.Substring(0, space);
            text = space < 0 ? "" : text.Substring(space + 1);
            return word;
        }

        static int Number(string text)
        {
            if (!int.TryParse(text.Trim(), out int n))
            {
                throw new CommandException($"'{text}' is not a number");
            }
            return n;
        }

        static CommandException Cannot(Element view, string action) => new CommandException($"cannot {action} a {view.GetType().Name}");

        class CommandException : Exception
        {
            public CommandException(string message) : base(message)
            {
            }
        }

        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => DeviceScreen.Post(() => d(state));

            /// <summary>
            /// Runs the callback at once on the calling thread, whichever it is; Android's
            /// main-thread context runs it on the main thread.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
