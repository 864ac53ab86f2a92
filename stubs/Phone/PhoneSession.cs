// The phone: launches the app's main activity, runs its main thread, sends pages their
// Appearing/Disappearing as the Android renderers do, shows the screen as text and acts on commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace DorraNor.Phone
{
    /// <summary>
    /// A phone running the app. Each call runs on the calling thread, which is the main thread
    /// while it runs; before it answers, it runs the main-thread queue until the app is idle.
    /// </summary>
    public sealed class PhoneSession
    {
        readonly Type activityType;
        List<Page> shown = new List<Page>();
        int longLived;

        public PhoneSession(Type mainActivity)
        {
            activityType = mainActivity;
        }

        /// <summary>
        /// How long the app must stay idle (nothing queued, no HTTP request out) before the screen is read.
        /// </summary>
        public TimeSpan QuietTime { get; set; } = TimeSpan.FromMilliseconds(300);

        /// <summary>
        /// The longest wait for the app to become idle.
        /// </summary>
        public TimeSpan SettleTimeout { get; set; } = TimeSpan.FromSeconds(10);

        public Activity Activity { get; private set; }

        /// <summary>
        /// The error of the last command (null when it worked).
        /// </summary>
        public string LastError { get; private set; }

        public PendingDialog Dialog => PendingDialog.Current;

        public IReadOnlyList<Intent> Intents => Context.StartedIntents;

        public IReadOnlyList<Exception> Exceptions => MainQueue.Exceptions;

        /// <summary>
        /// The page on the screen (the innermost displayed page).
        /// </summary>
        public Page CurrentPage => OnPhoneThread(() => Displayed().LastOrDefault());

        /// <summary>
        /// Starts the main activity (OnCreate with no saved state) and returns the first screen.
        /// </summary>
        public string Launch() => OnPhoneThread(() =>
        {
            HttpWatch.Start();
            try
            {
                Activity = (Activity)Activator.CreateInstance(activityType);
                Activity.PerformCreate(null);
            }
            catch (Exception e)
            {
                MainQueue.Report(e is TargetInvocationException t ? t.InnerException : e);
            }
            return Render();
        });

        /// <summary>
        /// Closes the app as the device does when its activity is destroyed: the pages on the
        /// screen get Disappearing, innermost first.
        /// </summary>
        public void Close() => OnPhoneThread(() =>
        {
            foreach (var page in Enumerable.Reverse(shown))
                Guard(page.SendDisappearing);
            shown.Clear();
            return (string)null;
        });

        /// <summary>
        /// Waits until the app is idle and returns the screen.
        /// </summary>
        public string Screen() => OnPhoneThread(Render);

        /// <summary>
        /// Runs one command (tap, type, pick, sign, draw, tab, back, answer, refresh, push, show) and returns the new
        /// screen, with an "[error] ..." line first when the command could not be done.
        /// </summary>
        public string Do(string command) => OnPhoneThread(() =>
        {
            LastError = null;
            try
            {
                LastError = Run(command.Trim());
            }
            catch (Exception e)
            {
                MainQueue.Report(e);
            }
            var screen = Render();
            return LastError == null ? screen : "[error] " + LastError + "\n" + screen;
        });

        static T OnPhoneThread<T>(Func<T> action)
        {
            var previous = MainQueue.Attach();
            try
            {
                return action();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        string Run(string command)
        {
            var space = command.IndexOf(' ');
            var verb = (space < 0 ? command : command.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? "" : command.Substring(space + 1).Trim();
            while (MainQueue.RunPending() > 0 | SyncAppearing())
            {
            }
            var dialog = PendingDialog.Current;
            if (verb == "show")
                return null;
            if (verb == "answer")
                return dialog == null ? "no alert is open" : dialog.Answer(rest) ? null : $"the alert has no button \"{rest}\"";
            if (verb == "type" && dialog?.Kind == "PROMPT")
            {
                dialog.Text = rest;
                return null;
            }
            if (dialog != null && new[] { "tap", "type", "pick", "tab", "back", "refresh", "sign", "draw" }.Contains(verb))
                return $"an alert is open: answer it first ({string.Join(", ", dialog.Buttons)})";
            if (Displayed().Count == 0)
                return "the app shows no page";
            switch (verb)
            {
                case "tap": return Tap(rest);
                case "type": return Type(rest);
                case "pick": return Pick(rest);
                case "sign": return Sign(rest);
                case "tab": return Tab(rest);
                case "back": return Back();
                case "refresh": return Refresh();
                case "draw": return Draw();
                case "push": return Push();
                default: return $"unknown command \"{verb}\" (tap, type, pick, tab, back, answer, refresh, sign, draw, push, show, quit)";
            }
        }

        /// <summary>
        /// Runs the main-thread queue and sends Appearing/Disappearing until nothing happened for
        /// QuietTime: nothing queued, no HTTP request out, no async void method of the app still
        /// running (unless it waits for an alert). Waits at most SettleTimeout; async void methods
        /// still running then are taken as long-lived and not waited for again.
        /// </summary>
        void Settle()
        {
            var clock = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (clock.Elapsed < SettleTimeout)
            {
                var ran = MainQueue.RunPending();
                var changed = SyncAppearing();
                longLived = Math.Min(longLived, MainQueue.PendingOperations);
                if (ran > 0 || changed)
                    quiet.Restart();
                else if (!MainQueue.IsIdle || HttpWatch.InFlight > 0 || MainQueue.PendingOperations > longLived && PendingDialog.Current == null)
                {
                    quiet.Restart();
                    Thread.Sleep(5);
                }
                else if (quiet.Elapsed >= QuietTime)
                    return;
                else
                    Thread.Sleep(10);
            }
            longLived = MainQueue.PendingOperations;
        }

        /// <summary>
        /// What the renderers do: a page that leaves the screen gets Disappearing (innermost
        /// first), then one that comes on it is attached to the platform and gets Appearing.
        /// </summary>
        bool SyncAppearing()
        {
            var gone = shown.Except(Displayed(false)).Reverse().ToList();
            foreach (var page in gone)
                Guard(page.SendDisappearing);
            var now = Displayed(true);
            var added = now.Except(shown).ToList();
            shown = now;
            foreach (var page in added)
            {
                // Alerts of a page wait until it has a renderer (Forms keeps them pending till then).
                page.IsPlatformEnabled = true;
                Guard(page.SendAppearing);
            }
            return gone.Count + added.Count > 0;
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                MainQueue.Report(e);
            }
        }

        /// <summary>
        /// The displayed pages, outermost first: the main page (or the top modal page) and, through
        /// Shell, NavigationPage, TabbedPage and FlyoutPage, the page each shows.
        /// </summary>
        static List<Page> Displayed(bool create = true)
        {
            var list = new List<Page>();
            var root = Application.Current?.MainPage;
            if (root != null)
                AddDisplayed(list, root.Navigation.ModalStack.LastOrDefault() ?? root, create);
            return list;
        }

        static void AddDisplayed(List<Page> list, Page page, bool create)
        {
            if (page == null || list.Contains(page))
                return;
            list.Add(page);
            switch (page)
            {
                case Shell shell:
                    // The renderer of the current ShellContent makes its page (ContentTemplate).
                    if (create && shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content)
                        content.GetOrCreateContent();
                    AddDisplayed(list, shell.CurrentPage, create);
                    break;
                case NavigationPage navigation:
                    AddDisplayed(list, navigation.CurrentPage, create);
                    break;
                case MultiPage<Page> multi:
                    AddDisplayed(list, multi.CurrentPage, create);
                    break;
                case FlyoutPage flyout:
                    AddDisplayed(list, flyout.IsPresented ? flyout.Flyout : flyout.Detail, create);
                    break;
            }
        }

        string Render()
        {
            Settle();
            var chain = Displayed();
            if (chain.Count == 0)
                return "(no page)";
            var page = chain.Last();
            var title = Enumerable.Reverse(chain).Select(p => p.Title).FirstOrDefault(t => !string.IsNullOrEmpty(t));
            var lines = new List<string> { "# " + (title ?? page.GetType().Name) };
            lines.AddRange(chain.SelectMany(Bars));
            lines.AddRange(chain.SelectMany(p => p.ToolbarItems).Select(t => $"[Toolbar {t.Text}]{(t.IsEnabled ? "" : " (disabled)")}"));
            lines.AddRange(ScreenReader.Read(page).Select(i => i.Line).Where(l => l != null));
            if (PendingDialog.Current is PendingDialog dialog)
                lines.Add(dialog.ToString());
            return string.Join("\n", lines);
        }

        /// <summary>
        /// The tab bars and the flyout menu of a container page, the current entry marked with *.
        /// </summary>
        static IEnumerable<string> Bars(Page page)
        {
            string bar(string name, IEnumerable<Element> entries, Func<Element, bool> current) =>
                $"{name}: {string.Join(" | ", entries.Select(e => TitleOf(e) + (current(e) ? "*" : "")))}";
            if (page is Shell shell)
            {
                if (shell.FlyoutBehavior == FlyoutBehavior.Flyout && FlyoutEntries(shell).Count > 0)
                    yield return bar("Menu", FlyoutEntries(shell), e => e == shell.CurrentItem || e == shell.CurrentItem?.CurrentItem || e == shell.CurrentItem?.CurrentItem?.CurrentItem);
                var item = shell.CurrentItem;
                var sections = item == null ? new List<ShellSection>() : ((IShellItemController)item).GetItems().ToList();
                if (sections.Count > 1 && Shell.GetTabBarIsVisible(shell.CurrentPage ?? (BindableObject)shell))
                    yield return bar("Tabs", sections, e => e == item.CurrentItem);
                var contents = item?.CurrentItem == null ? new List<ShellContent>() : ((IShellSectionController)item.CurrentItem).GetItems().ToList();
                if (contents.Count > 1)
                    yield return bar("Top tabs", contents, e => e == item.CurrentItem.CurrentItem);
            }
            else if (page is TabbedPage tabbed)
                yield return bar("Tabs", tabbed.Children, e => e == tabbed.CurrentPage);
        }

        static List<Element> FlyoutEntries(Shell shell) => ((IShellController)shell).GenerateFlyoutGrouping().SelectMany(g => g).ToList();

        static string TitleOf(Element e) => e is BaseShellItem item ? item.Title : e is MenuItem menu ? menu.Text : e is Page page ? page.Title : e.ToString();

        static bool Eq(string a, string b) => a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        List<ScreenItem> Read() => ScreenReader.Read(Displayed().Last());

        /// <summary>
        /// Splits "TEXT #N" into the text and N (1 when there is no suffix).
        /// </summary>
        static (string text, int n) Nth(string target)
        {
            var hash = target.LastIndexOf(" #", StringComparison.Ordinal);
            if (hash > 0 && int.TryParse(target.Substring(hash + 2), out var n) && n > 0)
                return (target.Substring(0, hash).Trim(), n);
            return (target, 1);
        }

        string Tap(string target)
        {
            var (text, n) = Nth(target);
            var items = Read();
            IEnumerable<string> textsIn(int k) => items.Skip(k).Take(items[k].End - k).Select(i => i.Text);
            var rowItems = items.Where(i => i.Row != null && i.Text != null);
            var rows = rowItems.Where(i => Eq(i.Text, text)).Select(i => i.Row).Distinct().ToList();
            if (rows.Count == 0)
                rows = rowItems.Where(i => i.Text.Contains(text.Trim(), StringComparison.OrdinalIgnoreCase)).Select(i => i.Row).Distinct().ToList();
            var kinds = new List<List<Func<string>>>
            {
                items.Where(i => i.Element is Button && Eq(i.Text, text)).Select(i => (Func<string>)(() => Click((VisualElement)i.Element))).ToList(),
                Displayed().SelectMany(p => p.ToolbarItems).Where(t => Eq(t.Text, text)).Select(t => (Func<string>)(() => Activate(t))).ToList(),
                items.Where(i => (i.Element is Switch || i.Element is CheckBox || i.Element is RadioButton) && i.Names.Any(name => Eq(name, text)))
                    .Select(i => (Func<string>)(() => Toggle((VisualElement)i.Element))).ToList(),
                items.Select((i, k) => (i, k)).Where(x => x.i.Element is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && textsIn(x.k).Any(t => Eq(t, text)))
                    .Select(x => (Func<string>)(() => Tapped((View)x.i.Element))).ToList(),
                rows.Select(r => (Func<string>)(() => TapRow(r))).ToList(),
                items.Where(i => (i.Element is Image || i.Element is ImageButton) && (Eq(i.Text, text) || Eq(i.Element.AutomationId, text) || Eq(i.Element.StyleId, text)))
                    .Select(i => (Func<string>)(() => i.Element is ImageButton ? Click((VisualElement)i.Element) : Tapped((View)i.Element))).ToList()
            };
            var found = kinds.FirstOrDefault(k => k.Count > 0);
            if (found == null)
                return $"nothing to tap called \"{text}\"";
            if (n > found.Count)
                return $"only {found.Count} match \"{text}\"";
            return found[n - 1]();
        }

        static string Click(VisualElement element)
        {
            if (!element.IsEnabled)
                return "it is disabled";
            var button = (IButtonController)element;
            button.SendPressed();
            button.SendReleased();
            button.SendClicked();
            return null;
        }

        static string Activate(ToolbarItem item)
        {
            if (!item.IsEnabled)
                return "it is disabled";
            ((IMenuItemController)item).Activate();
            return null;
        }

        static string Tapped(View view)
        {
            if (!view.IsEnabled)
                return "it is disabled";
            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (taps.Count == 0)
                return "it does not react to taps";
            foreach (var tap in taps.Any(t => t.NumberOfTapsRequired <= 1) ? taps.Where(t => t.NumberOfTapsRequired <= 1) : taps)
                tap.SendTapped(view);
            return null;
        }

        static string Toggle(VisualElement element)
        {
            if (!element.IsEnabled)
                return "it is disabled";
            var controller = (IElementController)element;
            if (element is Switch sw)
                controller.SetValueFromRenderer(Switch.IsToggledProperty, !sw.IsToggled);
            else if (element is CheckBox cb)
                controller.SetValueFromRenderer(CheckBox.IsCheckedProperty, !cb.IsChecked);
            else
                controller.SetValueFromRenderer(RadioButton.IsCheckedProperty, true);
            return null;
        }

        static string TapRow(Row row)
        {
            if (row.List != null)
            {
                if (!row.List.IsEnabled || !row.Cell.IsEnabled)
                    return "the row is disabled";
                if (row.Group >= 0)
                    row.List.NotifyRowTapped(row.Group, row.Index, row.Cell);
                else
                    row.List.NotifyRowTapped(row.Index, row.Cell);
                return null;
            }
            if (!(row.Items is SelectableItemsView selectable) || selectable.SelectionMode == SelectionMode.None || !selectable.IsEnabled)
                return "the rows of this list cannot be selected: tap something in the row";
            if (selectable.SelectionMode == SelectionMode.Single)
                selectable.SelectedItem = row.Item;
            else if (!selectable.SelectedItems.Remove(row.Item))
                selectable.SelectedItems.Add(row.Item);
            return null;
        }

        /// <summary>
        /// Finds the field named by the longest leading words of rest (or a quoted name); the
        /// remaining words are the value.
        /// </summary>
        static (ScreenItem field, string value) FindField(string rest, List<ScreenItem> fields)
        {
            if (rest.StartsWith("\"") && rest.IndexOf('"', 1) is var close && close > 0)
            {
                var name = rest.Substring(1, close - 1);
                return (fields.FirstOrDefault(f => f.Names.Any(x => Eq(x, name))), rest.Substring(close + 1).Trim());
            }
            var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            for (var i = words.Length; i > 0; i--)
            {
                var name = string.Join(" ", words.Take(i));
                var field = fields.FirstOrDefault(f => f.Names.Any(x => Eq(x, name)));
                if (field != null)
                    return (field, string.Join(" ", words.Skip(i)));
            }
            return (null, null);
        }

        static string NoField(string rest, List<ScreenItem> fields) =>
            $"no field at the start of \"{rest}\" (fields: {string.Join(", ", fields.Select(f => f.Names.FirstOrDefault() ?? "(unnamed)"))})";

        string Type(string rest)
        {
            var fields = Read().Where(i => i.Element is InputView && i.Line != null).ToList();
            var (field, value) = FindField(rest, fields);
            if (field == null)
                return NoField(rest, fields);
            var input = (InputView)field.Element;
            if (!input.IsEnabled || input.IsReadOnly)
                return "the field cannot be edited";
            if (value.Length > input.MaxLength)
                value = value.Substring(0, input.MaxLength);
            var property = input is Entry ? Entry.TextProperty : input is Editor ? Editor.TextProperty : SearchBar.TextProperty;
            ((IElementController)input).SetValueFromRenderer(property, value);
            return null;
        }

        string Pick(string rest)
        {
            var fields = Read().Where(i => i.Element is Picker || i.Element is DatePicker || i.Element is TimePicker).ToList();
            var (field, value) = FindField(rest, fields);
            if (field == null)
                return NoField(rest, fields);
            var element = (VisualElement)field.Element;
            if (!element.IsEnabled)
                return "it is disabled";
            var controller = (IElementController)element;
            switch (element)
            {
                case Picker picker:
                    var index = picker.Items.ToList().FindIndex(x => Eq(x, value));
                    if (index < 0)
                        return $"no item \"{value}\" (items: {string.Join(", ", picker.Items)})";
                    controller.SetValueFromRenderer(Picker.SelectedIndexProperty, index);
                    return null;
                case DatePicker datePicker:
                    if (!DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                        return "a date is written yyyy-MM-dd";
                    if (date < datePicker.MinimumDate.Date || date > datePicker.MaximumDate)
                        return $"the date must be from {datePicker.MinimumDate:yyyy-MM-dd} to {datePicker.MaximumDate:yyyy-MM-dd}";
                    return PickerDialog(controller, DatePicker.DateProperty, date);
                default:
                    if (!TimeSpan.TryParseExact(value, @"hh\:mm", CultureInfo.InvariantCulture, out var time))
                        return "a time is written HH:mm";
                    return PickerDialog(controller, TimePicker.TimeProperty, time);
            }
        }

        /// <summary>
        /// What a date or time picker's dialog does: it focuses the picker, sets the value picked and
        /// unfocuses the picker when it closes.
        /// </summary>
        static string PickerDialog(IElementController controller, BindableProperty property, object value)
        {
            controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            controller.SetValueFromRenderer(property, value);
            controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            return null;
        }

        /// <summary>
        /// A finger's short stroke on the signature pad named by its AutomationId, StyleId or the label above it.
        /// The pad is laid out first, as the screen has done by the time a finger is on it.
        /// </summary>
        string Sign(string name)
        {
            var items = Read();
            var pad = items.Select((i, k) => (i, k)).Where(x => x.i.Element is SignaturePad.Forms.SignaturePadView v && (Eq(v.AutomationId, name) || Eq(v.StyleId, name)
                || items.Take(x.k).LastOrDefault(l => l.Element is Label && l.Text != null) is ScreenItem l && Eq(l.Text.TrimEnd(':', '*'), name))).Select(x => x.i.Element).FirstOrDefault();
            if (pad == null)
                return $"no signature pad called \"{name}\"";
            if (((View)pad).Width <= 0)
                ((View)pad).Layout(new Rectangle(0, 0, 300, 150));
            return ((SignaturePad.Forms.SignaturePadView)pad).AddStroke(new[] { new Point(10, 40), new Point(40, 10), new Point(70, 40), new Point(100, 10) }) ? null : "it is disabled";
        }

        /// <summary>
        /// Draws one stroke with a finger across the drawing canvas on the screen.
        /// </summary>
        string Draw()
        {
            var canvas = Read().Select(i => i.Element).OfType<SkiaSharp.Views.Forms.SKCanvasView>().FirstOrDefault();
            if (canvas == null)
                return "no drawing canvas on the screen";
            var points = new[] { new SkiaSharp.SKPoint(40, 40), new SkiaSharp.SKPoint(120, 90), new SkiaSharp.SKPoint(200, 60) };
            for (var k = 0; k < points.Length; k++)
                canvas.SendTouch(new SkiaSharp.Views.Forms.SKTouchEventArgs(1, k == 0 ? SkiaSharp.Views.Forms.SKTouchAction.Pressed : SkiaSharp.Views.Forms.SKTouchAction.Moved, points[k], true));
            canvas.SendTouch(new SkiaSharp.Views.Forms.SKTouchEventArgs(1, SkiaSharp.Views.Forms.SKTouchAction.Released, points[points.Length - 1], false));
            return null;
        }

        /// <summary>
        /// What the device does when a push message reaches the app: each service that the app
        /// registers for Firebase's messaging event gets it, on a worker thread.
        /// </summary>
        string Push()
        {
            var services = activityType.Assembly.GetTypes()
                .Where(t => typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(t) && t.IsDefined(typeof(ServiceAttribute), false)
                    && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains("com.google.firebase.MESSAGING_EVENT")))
                .ToList();
            if (services.Count == 0)
                return "the app registers no messaging service";
            MainQueue.Track(System.Threading.Tasks.Task.Run(() =>
            {
                foreach (var type in services)
                    ((Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(type)).OnMessageReceived(new Firebase.Messaging.RemoteMessage());
            }));
            return null;
        }

        string Tab(string title)
        {
            foreach (var page in Enumerable.Reverse(Displayed()))
            {
                if (page is Shell shell && shell.CurrentItem is ShellItem item)
                {
                    var section = item.CurrentItem;
                    var contents = section == null ? new List<ShellContent>() : ((IShellSectionController)section).GetItems().ToList();
                    var content = contents.FirstOrDefault(c => Eq(c.Title, title));
                    if (content != null && contents.Count > 1)
                    {
                        section.CurrentItem = content;
                        return null;
                    }
                    var tab = ((IShellItemController)item).GetItems().FirstOrDefault(s => Eq(s.Title, title));
                    if (tab != null)
                    {
                        ((IShellItemController)item).ProposeSection(tab, true);
                        return null;
                    }
                    var entry = FlyoutEntries(shell).FirstOrDefault(e => Eq(TitleOf(e), title));
                    if (entry != null && shell.FlyoutBehavior == FlyoutBehavior.Flyout)
                    {
                        ((IShellController)shell).OnFlyoutItemSelected(entry);
                        return null;
                    }
                }
                if (page is TabbedPage tabbed && tabbed.Children.FirstOrDefault(c => Eq(c.Title, title)) is Page child)
                {
                    tabbed.CurrentPage = child;
                    return null;
                }
            }
            return $"no tab \"{title}\"";
        }

        /// <summary>
        /// The Android back button: the page (and Shell or NavigationPage) first, then the modal stack.
        /// </summary>
        static string Back()
        {
            var root = Application.Current.MainPage;
            var modal = root.Navigation.ModalStack.LastOrDefault();
            if ((modal ?? root).SendBackButtonPressed())
                return null;
            if (modal != null)
            {
                root.Navigation.PopModalAsync();
                return null;
            }
            return "nothing to go back to (the app would close)";
        }

        string Refresh()
        {
            foreach (var item in Read())
            {
                if (item.Element is ListView list && list.IsPullToRefreshEnabled && list.IsEnabled && ((IListViewController)list).RefreshAllowed)
                {
                    ((IListViewController)list).SendRefreshing();
                    return null;
                }
                if (item.Element is RefreshView refresh && refresh.IsEnabled)
                {
                    ((IElementController)refresh).SetValueFromRenderer(RefreshView.IsRefreshingProperty, true);
                    return null;
                }
            }
            return "nothing on this screen can be pulled to refresh";
        }
    }
}
