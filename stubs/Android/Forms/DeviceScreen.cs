// Stands in for the phone's display and touch screen: it shows the live Xamarin.Forms page as text and takes
// taps, typing, picks, toggles, dialog answers and the back button. It also does the platform's page lifecycle
// (Appearing/Disappearing) and shows alerts and action sheets, as Xamarin.Forms.Platform.Android does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Activity = global::Android.App.Activity;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The device's screen as text. Every command runs on the device's main thread and returns the screen once the
    /// app has settled (no work queued, no request in flight, no animation running and the screen unchanged for 250 ms;
    /// at most 15 s).
    /// A command that finds nothing to act on throws InvalidOperationException; an exception thrown by the app
    /// is a crash: it is kept in <see cref="Crashes"/> and shown on the screen as a "!! crash" line.
    /// </summary>
    public static class DeviceScreen
    {
        const int SettleMs = 250, MaxSettleMs = 15000;

        static readonly object subscriber = new object();
        static readonly List<object> dialogs = new List<object>();
        static readonly SortedDictionary<int, string> notifications = new SortedDictionary<int, string>();
        static readonly List<string> crashes = new List<string>();
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        static readonly Dictionary<Type, FieldInfo[]> nameFields = new Dictionary<Type, FieldInfo[]>();
        static List<Page> shownPages = new List<Page>();
        static string browser, activity;
        static int crashesSeen;

        /// <summary>
        /// The activity the device started last.
        /// </summary>
        public static Activity Activity { get; private set; }

        /// <summary>
        /// The page on top (the innermost shown page).
        /// </summary>
        public static Page CurrentPage => MainLooper.Instance.Invoke(() => VisiblePages().LastOrDefault());

        /// <summary>
        /// Every crash (unhandled app exception) since the device started, as "Type: Message".
        /// </summary>
        public static IReadOnlyList<string> Crashes
        {
            get
            {
                lock (crashes)
                {
                    CollectCrashes();
                    return crashes.ToList();
                }
            }
        }

        /// <summary>
        /// Starts the app as Android does: creates the application context and the activity on the main thread
        /// and calls its OnCreate with no saved state. Returns the screen once the app has settled.
        /// </summary>
        public static string Launch<TActivity>() where TActivity : Activity, new()
        {
            HttpWatch.Start();
            MainLooper.Instance.Invoke(() =>
            {
                // A new process: no app yet, until the activity loads it, and no messages subscribed.
                Application.Current = null;
                typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.NonPublic)?.Invoke(null, null);
                global::Android.App.Application.Context = new global::Android.App.Application(typeof(TActivity).Assembly.GetName().Name);
                Run(() => global::Firebase.Messaging.FirebaseMessaging.Instance.Start(typeof(TActivity).Assembly));
                Activity = new TActivity();
                Activity.PerformCreate(null);
            });
            return Settle();
        }

        /// <summary>
        /// Delivers an intent to the running activity (Android's OnNewIntent), e.g. a tapped link or notification.
        /// </summary>
        public static string NewIntent(global::Android.Content.Intent intent) => Command(_ => Activity.PerformNewIntent(intent));

        public static string Show() => Settle();

        /// <summary>
        /// A push message with a notification part (TITLE and BODY) reaches the phone: Firebase hands it to the app's
        /// messaging service. What the app posts shows as "notification:" lines.
        /// </summary>
        public static string Push(string title, string body) => Command(_ => Run(() =>
            global::Firebase.Messaging.FirebaseMessaging.Instance.Deliver(Activity.GetType().Assembly,
                new global::Firebase.Messaging.RemoteMessage(new global::Firebase.Messaging.RemoteMessage.Notification(title, body), null))));

        /// <summary>
        /// Taps a button, tappable label/image/frame, toolbar item, tab or list row whose text is TEXT (else holds
        /// it); "N" (a number) taps row N. With a dialog shown, answers it.
        /// </summary>
        public static string Tap(string text) => Command(screen =>
        {
            if (dialogs.Count > 0)
            {
                AnswerDialog(text);
                return;
            }
            var target = int.TryParse(text.Trim(), out var row) ? screen.Targets.FirstOrDefault(t => t.Row == row && t.Kind == "row") : null;
            target ??= Find(screen, text, "tap", "row");
            Run(target.Tap);
        });

        /// <summary>
        /// Types TEXT into the entry, editor or search bar found by placeholder, name or the label before it, then
        /// presses the keyboard's Done (Completed, or Search for a search bar). A search bar with no search command
        /// only takes the text and keeps the focus, as the user picks from what the page suggests while typing.
        /// </summary>
        public static string Type(string field, string text) => Command(screen => Run(Find(screen, field, "field").Set(text)));

        /// <summary>
        /// Picks ITEM in the picker (or a date/time in a date/time picker) found by title, name or the label before it.
        /// </summary>
        public static string Pick(string field, string item) => Command(screen => Run(Find(screen, field, "pick").Set(item)));

        /// <summary>
        /// Flips the switch or check box found by name or the label before it.
        /// </summary>
        public static string Toggle(string field) => Command(screen => Run(Find(screen, field, "toggle").Tap));

        /// <summary>
        /// Pulls down the page's refreshable list as a finger does: it shows refreshing and runs its command.
        /// </summary>
        public static string Refresh() => Command(screen => Run(Find(screen, "refresh", "refresh").Tap));

        /// <summary>
        /// Answers the alert or action sheet shown with the button TEXT.
        /// </summary>
        public static string Answer(string text) => Command(_ => AnswerDialog(text));

        /// <summary>
        /// Presses the back button: dismisses a dialog, else asks the top modal page (or the main page) to handle
        /// it, which pops the modal page or the navigation stack as Xamarin.Forms does.
        /// </summary>
        public static string Back() => Command(_ =>
        {
            if (dialogs.Count > 0)
            {
                SetDialogResult(dialogs[0], null);
                return;
            }
            var app = Application.Current;
            var page = app.NavigationProxy.ModalStack.LastOrDefault() ?? app.MainPage;
            Run(() => page?.SendBackButtonPressed());
        });

        /// <summary>
        /// Waits until the screen shows TEXT and returns the screen; throws TimeoutException after MS milliseconds.
        /// </summary>
        public static string WaitFor(string text, int ms = MaxSettleMs)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                var screen = Render();
                if (screen.Contains(text, StringComparison.OrdinalIgnoreCase))
                    return Settle();
                if (watch.ElapsedMilliseconds > ms)
                    throw new TimeoutException($"'{text}' did not appear on the screen:\n{screen}");
                Thread.Sleep(50);
            }
        }

        #region The platform's side

        internal static void Attach(Application application)
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (_, args) => dialogs.Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (_, args) => dialogs.Add(args));
            dialogs.Clear();
            shownPages = new List<Page>();
            lock (notifications)
                notifications.Clear();
            browser = activity = null;
        }

        internal static void PostNotification(int id, string title, string text)
        {
            lock (notifications)
                notifications[id] = $"{title}: {text}";
        }

        internal static void OpenBrowser(Uri uri) => browser = uri.ToString();

        /// <summary>
        /// Another app's screen (e.g. a settings page) started by the app: its action and extras.
        /// </summary>
        internal static void OpenActivity(global::Android.Content.Intent intent) =>
            activity = string.Join(" ", new[] { intent.Action ?? intent.Component?.Name }.Concat(intent.Extras?.KeySet().Select(intent.Extras.GetString) ?? new string[0]));

        static void AnswerDialog(string text)
        {
            if (dialogs.Count == 0)
                throw new InvalidOperationException("No alert or action sheet is shown.");
            var choice = DialogButtons(dialogs[0]).FirstOrDefault(b => Same(b, text)) ?? DialogButtons(dialogs[0]).FirstOrDefault(b => Holds(b, text))
                ?? throw new InvalidOperationException($"The dialog has no button '{text}'.");
            SetDialogResult(dialogs[0], choice);
        }

        static IEnumerable<string> DialogButtons(object dialog)
        {
            var buttons = dialog is AlertArguments alert ? new[] { alert.Accept, alert.Cancel }
                : new[] { ((ActionSheetArguments)dialog).Destruction }.Concat(((ActionSheetArguments)dialog).Buttons).Concat(new[] { ((ActionSheetArguments)dialog).Cancel });
            return buttons.Where(b => !string.IsNullOrEmpty(b));
        }

        /// <summary>
        /// Closes the dialog with the button chosen; null is the back button (an alert answers its cancel, an
        /// action sheet its cancel button or null).
        /// </summary>
        static void SetDialogResult(object dialog, string choice)
        {
            dialogs.Remove(dialog);
            Run(() =>
            {
                if (dialog is AlertArguments alert)
                    alert.SetResult(choice != null && choice == alert.Accept);
                else
                    ((ActionSheetArguments)dialog).SetResult(choice ?? ((ActionSheetArguments)dialog).Cancel);
            });
        }

        /// <summary>
        /// The pages shown, outermost first: the top modal page (else the main page) and its current pages.
        /// </summary>
        static List<Page> VisiblePages()
        {
            var pages = new List<Page>();
            var app = Application.Current;
            var page = app?.NavigationProxy.ModalStack.LastOrDefault() ?? app?.MainPage;
            while (page != null)
            {
                pages.Add(page);
                page = page is IPageContainer<Page> container ? container.CurrentPage : page is FlyoutPage flyout ? flyout.Detail : null;
            }
            return pages;
        }

        /// <summary>
        /// What a platform renderer does for shown pages: marks them platform-enabled (which delivers their pending
        /// alerts) and sends Disappearing to pages no longer shown and Appearing to newly shown ones.
        /// </summary>
        static List<Page> UpdateLifecycle()
        {
            var pages = VisiblePages();
            var app = Application.Current;
            foreach (var page in pages.Concat(app?.NavigationProxy.ModalStack ?? new Page[0]).Concat(pages.SelectMany(p => p.Navigation.NavigationStack)))
                page.IsPlatformEnabled = true;
            var gone = shownPages.Where(p => !pages.Contains(p)).Reverse().ToList();
            var added = pages.Where(p => !shownPages.Contains(p)).ToList();
            shownPages = pages;
            foreach (var page in gone)
                Run(page.SendDisappearing);
            foreach (var page in added)
                Run(page.SendAppearing);
            return VisiblePages();
        }

        #endregion

        #region Commands and settling

        static string Command(Action<Screen> act)
        {
            lock (crashes)
            {
                CollectCrashes();
                crashesSeen = crashes.Count;
            }
            browser = activity = null;
            MainLooper.Instance.Invoke(() => act(Draw()));
            return Settle();
        }

        /// <summary>
        /// Runs the app's code; what it throws is a crash of the app, not of the command.
        /// </summary>
        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                MainLooper.Instance.Crashes.Enqueue(ex);
            }
        }

        static void CollectCrashes()
        {
            while (MainLooper.Instance.Crashes.TryDequeue(out var ex))
                crashes.Add($"{ex.GetType().Name}: {ex.Message}");
        }

        static string Render() => MainLooper.Instance.Invoke(() => Draw().Text.ToString());

        static string Settle()
        {
            if (MainLooper.Instance.IsMainThread)
                return Draw().Text.ToString();
            var watch = Stopwatch.StartNew();
            string last = null;
            long stableSince = 0;
            while (true)
            {
                var idle = MainLooper.Instance.IsIdle && HttpWatch.InFlight == 0 && !AndroidTicker.Running;
                var text = Render();
                if (!idle || text != last)
                {
                    last = text;
                    stableSince = watch.ElapsedMilliseconds;
                }
                else if (watch.ElapsedMilliseconds - stableSince >= SettleMs)
                {
                    return text;
                }
                if (watch.ElapsedMilliseconds > MaxSettleMs)
                    return text;
                Thread.Sleep(50);
            }
        }

        static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        static bool Holds(string a, string b) => a != null && b != null && a.IndexOf(b.Trim(), StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>
        /// The target of one of the kinds whose name is TEXT, else whose name holds it; the first on the screen.
        /// </summary>
        static Target Find(Screen screen, string text, params string[] kinds)
        {
            var candidates = screen.Targets.Where(t => kinds.Contains(t.Kind)).ToList();
            var target = candidates.FirstOrDefault(t => t.Names.Any(n => Same(n, text))) ?? candidates.FirstOrDefault(t => t.Names.Any(n => Holds(n, text)))
                ?? throw new InvalidOperationException($"No {string.Join("/", kinds)} '{text}' on the screen:\n{screen.Text}");
            if (!target.Enabled)
                throw new InvalidOperationException($"'{text}' is disabled.");
            return target;
        }

        #endregion

        #region Drawing

        sealed class Target
        {
            public string Kind;
            public string[] Names;
            public int Row;
            public bool Enabled = true;
            public Action Tap;
            /// <summary>
            /// Checks a value for the field and gives the action that enters it.
            /// </summary>
            public Func<string, Action> Set;
        }

        sealed class Screen
        {
            public readonly StringBuilder Text = new StringBuilder();
            public readonly List<Target> Targets = new List<Target>();
            public readonly Dictionary<Element, string> Names = new Dictionary<Element, string>();
            public List<string> RowParts;
            public int Rows;
            public int CurrentRow;
            public string LastLabel;

            public void Emit(string line)
            {
                if (string.IsNullOrWhiteSpace(line))
                    return;
                if (RowParts != null)
                    RowParts.Add(line.Trim());
                else
                    Text.AppendLine(line);
            }

            public Target Add(string kind, Element element, Action tap, params string[] names)
            {
                var target = new Target
                {
                    Kind = kind,
                    Names = names.Concat(new[] { NameOf(element), (element as VisualElement)?.AutomationId }).Where(n => !string.IsNullOrWhiteSpace(n)).ToArray(),
                    Row = CurrentRow,
                    Enabled = !(element is VisualElement ve) || ve.IsEnabled,
                    Tap = tap,
                };
                Targets.Add(target);
                return target;
            }

            public string NameOf(Element element) => element != null && Names.TryGetValue(element, out var name) ? name : null;
        }

        static Screen Draw()
        {
            var screen = new Screen();
            lock (notifications)
                foreach (var notification in notifications.Values)
                    screen.Emit("notification: " + notification);
            if (browser != null)
                screen.Emit("browser: " + browser);
            if (activity != null)
                screen.Emit("activity: " + activity);
            // Reader mode (set while a ticket is shown) keeps the phone from paying contactlessly.
            if (global::Android.Nfc.NfcAdapter.GetDefaultAdapter(null).ReaderModeActivity != null)
                screen.Emit("nfc: reader mode, contactless payment blocked");
            var pages = UpdateLifecycle();
            if (pages.Count == 0)
                screen.Emit(Application.Current == null ? "(no app)" : "(no page)");
            foreach (var page in pages)
                HarvestNames(screen, page);
            var top = pages.LastOrDefault();
            if (top != null)
            {
                screen.Emit("# " + (string.IsNullOrWhiteSpace(top.Title) ? $"({top.GetType().Name})" : top.Title));
                if (NavigationPage.GetTitleView(top) is View titleView)
                    Visit(screen, titleView);
                foreach (var tabbed in pages.OfType<TabbedPage>())
                {
                    screen.Emit("tabs: " + string.Join(" | ", tabbed.Children.Select(c => c == tabbed.CurrentPage ? $"*{c.Title}*" : c.Title)));
                    foreach (var child in tabbed.Children)
                        screen.Add("tap", null, () => tabbed.CurrentPage = child, child.Title);
                }
                var items = pages.SelectMany(p => p.ToolbarItems).ToList();
                if (items.Count > 0)
                    screen.Emit("toolbar: " + string.Join(" ", items.Select(i => $"[{ItemText(i)}]")));
                foreach (var item in items)
                    screen.Add("tap", item, ((IMenuItemController)item).Activate, ItemText(item)).Enabled = item.IsEnabled;
                try
                {
                    if (top is ContentPage)
                        foreach (var child in ((IElementController)top).LogicalChildren)
                            Visit(screen, child);
                    Platform.Update(top);
                }
                catch (Exception ex)
                {
                    screen.RowParts = null;
                    screen.Emit($"!! screen: {ex.GetBaseException().GetType().Name}: {ex.GetBaseException().Message}");
                    Console.Error.WriteLine(ex);
                }
            }
            if (dialogs.Count > 0)
                DrawDialog(screen, dialogs[0]);
            lock (crashes)
            {
                CollectCrashes();
                foreach (var crash in crashes.Skip(crashesSeen))
                    screen.Emit("!! crash: " + crash);
            }
            return screen;
        }

        static void DrawDialog(Screen screen, object dialog)
        {
            screen.Targets.Clear();
            if (dialog is AlertArguments alert)
                screen.Emit($"*** alert: {alert.Title}\n{alert.Message}".TrimEnd());
            else
                screen.Emit($"*** choose: {((ActionSheetArguments)dialog).Title}");
            screen.Emit(string.Join(" ", DialogButtons(dialog).Select(b => $"[{b}]")));
        }

        /// <summary>
        /// Learns the x:Name of the elements of a page or custom view (XAML makes a field for each).
        /// </summary>
        static void HarvestNames(Screen screen, Element owner)
        {
            var type = owner.GetType();
            if (type.Assembly == typeof(Element).Assembly)
                return;
            if (!nameFields.TryGetValue(type, out var fields))
            {
                nameFields[type] = fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => typeof(Element).IsAssignableFrom(f.FieldType)).ToArray();
            }
            foreach (var field in fields)
            {
                if (field.GetValue(owner) is Element element && !screen.Names.ContainsKey(element))
                    screen.Names[element] = field.Name;
            }
        }

        static IEnumerable<TapGestureRecognizer> Taps(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>();

        static string ImageName(ImageSource source) =>
            source is FileImageSource file ? file.File : source is UriImageSource uri ? uri.Uri?.ToString() : source is FontImageSource font ? font.Glyph : null;

        /// <summary>
        /// A menu or toolbar item's text; an item with only an icon font glyph shows the icon's name (its "fa-" key).
        /// </summary>
        static string ItemText(MenuItem item) => !string.IsNullOrEmpty(item.Text) || !(item.IconImageSource is FontImageSource font) ? item.Text
            : Application.Current.Resources.MergedDictionaries.SelectMany(d => d).FirstOrDefault(kv => kv.Key.StartsWith("fa-") && Equals(kv.Value, font.Glyph)).Key?.Substring(3);

        /// <summary>
        /// An icon font glyph's name (its "fa-" key), or null.
        /// </summary>
        static string IconName(ImageSource source) => source is FontImageSource font
            ? Application.Current.Resources.MergedDictionaries.SelectMany(d => d).FirstOrDefault(kv => kv.Key.StartsWith("fa-") && Equals(kv.Value, font.Glyph)).Key?.Substring(3) : null;

        static string LabelText(Label label) => label.FormattedText != null ? label.FormattedText.ToString() : label.Text;

        /// <summary>
        /// All the text inside an element, joined; for a tappable card.
        /// </summary>
        static string InnerText(Element element)
        {
            var texts = new List<string>();
            void Walk(Element e)
            {
                if (e is VisualElement ve && !ve.IsVisible)
                    return;
                if (e is Label label)
                    texts.Add(LabelText(label));
                else if (e is Image image)
                    texts.Add(ImageName(image.Source));
                foreach (var child in ((IElementController)e).LogicalChildren)
                    Walk(child);
            }
            Walk(element);
            return string.Join(" ", texts.Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => t.Trim()));
        }

        static bool HasControls(Element element) => ((IElementController)element).LogicalChildren.Any(c =>
            c is Button || c is ImageButton || c is InputView || c is Picker || c is Switch || c is CheckBox || c is ListView || c is ItemsView
            || (c is View v && !(c is Label) && Taps(v).Any()) || HasControls(c));

        static void Visit(Screen screen, Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            HarvestNames(screen, element);
            var name = screen.NameOf(element) ?? (element as VisualElement)?.AutomationId;
            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    if (string.IsNullOrWhiteSpace(text))
                        return;
                    var tappable = Taps(label).Any();
                    screen.Emit(tappable ? $"[{text}]" : text);
                    if (tappable)
                        screen.Add("tap", label, () => Taps(label).First().SendTapped(label), text);
                    foreach (var span in label.FormattedText?.Spans ?? Enumerable.Empty<Span>())
                    {
                        var spanTap = span.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                        if (spanTap != null)
                            screen.Add("tap", label, () => spanTap.SendTapped(label), span.Text);
                    }
                    screen.LastLabel = text;
                    return;
                case Button button:
                    screen.Emit(button.IsEnabled ? $"[{button.Text}]" : $"[{button.Text}] (disabled)");
                    screen.Add("tap", button, button.SendClicked, button.Text);
                    return;
                case ImageButton imageButton:
                    var imageName = name ?? IconName(imageButton.Source) ?? ImageName(imageButton.Source);
                    screen.Emit($"[image {imageName}]");
                    // An icon button is also found by its glyph and by the label before it (e.g. a section heading's toggle).
                    screen.Add("tap", imageButton, imageButton.SendClicked, imageName, ImageName(imageButton.Source), screen.LastLabel);
                    return;
                case InputView input when input is Entry || input is Editor || input is SearchBar:
                    var placeholder = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder ?? (input as SearchBar)?.Placeholder;
                    var label2 = placeholder ?? name ?? screen.LastLabel ?? "text";
                    var shown = string.IsNullOrEmpty(input.Text) ? "____" : input is Entry entry && entry.IsPassword ? new string('*', input.Text.Length) : input.Text;
                    screen.Emit($"{label2}: [{shown}]");
                    screen.Add("field", input, null, placeholder, screen.LastLabel).Set = value => () => TypeInto(input, value);
                    return;
                case Picker picker:
                    var pickerName = picker.Title ?? name ?? screen.LastLabel ?? "pick";
                    var options = picker.Items.Count > 10 ? string.Join(" | ", picker.Items.Take(10)) + " | ..." : string.Join(" | ", picker.Items);
                    screen.Emit($"{pickerName}: <{(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "choose")}> ({options})");
                    screen.Add("pick", picker, null, picker.Title, screen.LastLabel).Set = value =>
                    {
                        var index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => Same(i, value)) ?? picker.Items.FirstOrDefault(i => Holds(i, value)));
                        return index >= 0 ? () => picker.SelectedIndex = index : throw new InvalidOperationException($"'{value}' is not in the picker.");
                    };
                    return;
                case DatePicker datePicker:
                    screen.Emit($"{name ?? screen.LastLabel ?? "date"}: <{datePicker.Date:yyyy-MM-dd}>");
                    screen.Add("pick", datePicker, null, screen.LastLabel).Set = value =>
                    {
                        var date = DateTime.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var d) ? d.Date : throw new InvalidOperationException($"'{value}' is not a date.");
                        return () => datePicker.Date = date;
                    };
                    return;
                case TimePicker timePicker:
                    screen.Emit($"{name ?? screen.LastLabel ?? "time"}: <{timePicker.Time:hh\\:mm}>");
                    screen.Add("pick", timePicker, null, screen.LastLabel).Set = value =>
                    {
                        var time = TimeSpan.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, out var t) ? t : throw new InvalidOperationException($"'{value}' is not a time.");
                        return () => timePicker.Time = time;
                    };
                    return;
                case Switch toggle:
                    screen.Emit($"{name ?? screen.LastLabel ?? "switch"}: ({(toggle.IsToggled ? "on" : "off")})");
                    screen.Add("toggle", toggle, () => toggle.IsToggled = !toggle.IsToggled, screen.LastLabel);
                    return;
                case CheckBox check:
                    screen.Emit($"[{(check.IsChecked ? "x" : " ")}] {name ?? screen.LastLabel}");
                    screen.Add("toggle", check, () => check.IsChecked = !check.IsChecked, screen.LastLabel);
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        screen.Emit("(loading)");
                    return;
                case WebView web:
                    screen.Emit($"(web page {(web.Source as UrlWebViewSource)?.Url ?? (Platform.GetRenderer(web) as WebViewRenderer)?.PageText})");
                    return;
                case ListView list:
                    DrawListView(screen, list);
                    return;
                case Xamarin.Forms.Maps.Map map:
                    DrawMap(screen, map);
                    return;
                case ItemsView items:
                    DrawItemsView(screen, items);
                    return;
                case Layout layout when BindableLayout.GetItemsSource(layout) != null:
                    foreach (var child in layout.Children.OfType<View>())
                        DrawRow(screen, child, child, () => TapInside(child));
                    return;
                case RefreshView refresh:
                    screen.Add("refresh", refresh, () => refresh.IsRefreshing = true, "refresh");
                    break;
                case View view when Taps(view).Any():
                    // A tappable icon alone (e.g. a bell) shows its icon's name.
                    var inner = view is Image icon && icon.Source is FontImageSource ? IconName(icon.Source) : InnerText(view);
                    screen.Add("tap", view, () => Taps(view).First().SendTapped(view), inner, name);
                    if (!HasControls(view))
                    {
                        screen.Emit($"[{(string.IsNullOrEmpty(inner) ? name ?? "tap" : inner)}]");
                        return;
                    }
                    break;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Visit(screen, child);
        }

        /// <summary>
        /// A map as its renderer drew it on the Google map: the route lines and each marker (its title, else its icon's
        /// name, and position). Tap "marker N" (or the icon's name) to touch a marker.
        /// </summary>
        static void DrawMap(Screen screen, Xamarin.Forms.Maps.Map map)
        {
            var native = (Platform.GetRenderer(map) as Xamarin.Forms.Maps.Android.MapRenderer)?.Control?.Map;
            if (native == null)
                return;
            screen.Emit($"map: {native.Polylines.Count} route lines, {native.Markers.Count} markers");
            var number = 0;
            foreach (var marker in native.Markers.ToList())
            {
                var icon = marker.Options.Icon == null ? null : Activity.Resources.GetResourceEntryName(marker.Options.Icon.ResourceId);
                var text = $"marker {++number}: {marker.Title ?? icon} {marker.Position.Latitude:0.00000},{marker.Position.Longitude:0.00000}";
                screen.Emit($"[{text}]");
                screen.Add("tap", null, () => native.ClickMarker(marker), $"marker {number}", marker.Title, icon);
            }
        }

        static void TypeInto(InputView input, string value)
        {
            ((IElementController)input).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            input.Text = value;
            if (input is SearchBar suggesting && suggesting.SearchCommand == null)
                return;
            if (input is Entry entry)
                entry.SendCompleted();
            else if (input is Editor editor)
                editor.SendCompleted();
            else if (input is SearchBar search)
                search.OnSearchButtonPressed();
            ((IElementController)input).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        /// <summary>
        /// Taps the first tappable thing inside a row: a gesture, then a button.
        /// </summary>
        static void TapInside(Element element)
        {
            var stack = new Stack<Element>(new[] { element });
            while (stack.Count > 0)
            {
                var e = stack.Pop();
                if (e is View view && Taps(view).FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return;
                }
                if (e is Button button)
                {
                    button.SendClicked();
                    return;
                }
                foreach (var child in ((IElementController)e).LogicalChildren.Reverse())
                    stack.Push(child);
            }
            throw new InvalidOperationException("Nothing to tap in this row.");
        }

        /// <summary>
        /// Draws a numbered list row: the texts of its view on one line.
        /// </summary>
        static void DrawRow(Screen screen, Element owner, Element content, Action tap)
        {
            if (content is VisualElement visual && !visual.IsVisible)
                return;
            var number = ++screen.Rows;
            var outer = screen.RowParts;
            screen.RowParts = new List<string>();
            screen.CurrentRow = number;
            if (content is TextCell textCell)
                screen.RowParts.AddRange(new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrWhiteSpace(t)));
            else if (content != null)
                Visit(screen, content);
            var line = string.Join(" | ", screen.RowParts);
            screen.RowParts = outer;
            screen.CurrentRow = 0;
            screen.Emit($"{number}. {line}");
            screen.Add("row", null, tap, line).Row = number;
        }

        static void DrawHeader(Screen screen, object header)
        {
            if (header is View view)
                Visit(screen, view);
            else if (header != null)
                screen.Emit(header.ToString());
        }

        static void DrawListView(Screen screen, ListView list)
        {
            if (list.IsPullToRefreshEnabled)
                screen.Add("refresh", list, ((IListViewController)list).SendRefreshing, "refresh");
            DrawHeader(screen, list.Header);
            var cells = list.TemplatedItems;
            Element CellContent(Cell cell) => cell is ViewCell viewCell ? viewCell.View : cell;
            for (var i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                var index = i;
                if (!list.IsGroupingEnabled)
                {
                    DrawRow(screen, list, CellContent(cell), () => list.NotifyRowTapped(index, cell));
                    // A row's long-press menu: tap "TEXT N" (N the row's number).
                    foreach (var action in cell.ContextActions)
                    {
                        screen.Emit($"   hold: [{action.Text} {screen.Rows}]");
                        screen.Add("tap", action, ((IMenuItemController)action).Activate, $"{action.Text} {screen.Rows}");
                    }
                    continue;
                }
                screen.Emit("-- " + InnerText(CellContent(cell)) + (cell is TextCell header ? header.Text : "") + " --");
                var group = ((ITemplatedItemsList<Cell>)cells).GetGroup(i);
                for (var j = 0; j < group.Count; j++)
                {
                    var inGroup = j;
                    var groupCell = group[j];
                    DrawRow(screen, list, CellContent(groupCell), () => list.NotifyRowTapped(index, inGroup, groupCell));
                }
            }
            DrawHeader(screen, list.Footer);
        }

        static void DrawItemsView(Screen screen, ItemsView items)
        {
            var structured = items as StructuredItemsView;
            DrawHeader(screen, structured?.Header);
            var views = itemViews.GetOrCreateValue(items);
            var source = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            foreach (var item in source)
            {
                if (!views.TryGetValue(item, out var view))
                {
                    var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                    view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                    view.BindingContext = item;
                    items.AddLogicalChild(view);
                    views[item] = view;
                }
                DrawRow(screen, items, view, () => SelectItem(items, item, view));
            }
            if (source.Count == 0)
                DrawHeader(screen, items.EmptyView);
            DrawHeader(screen, structured?.Footer);
        }

        /// <summary>
        /// A tap on a CollectionView row selects its item (which runs SelectionChanged and its command); with no
        /// selection, the tap goes to what is tappable inside the row.
        /// </summary>
        static void SelectItem(ItemsView items, object item, View view)
        {
            if (items is SelectableItemsView selectable && selectable.SelectionMode == SelectionMode.Single)
                selectable.SelectedItem = item;
            else if (items is SelectableItemsView multiple && multiple.SelectionMode == SelectionMode.Multiple)
            {
                if (!multiple.SelectedItems.Remove(item))
                    multiple.SelectedItems.Add(item);
            }
            else
                TapInside(view);
        }

        #endregion
    }
}
