// Stand-in for the Android device itself: it starts the app as Android does (MainApplication, then the
// launcher activity, all on one main thread), shows the current screen as text and takes the user's
// touches and typing as text commands. Program (stdin/stdout) and tests drive the app through it alike.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Acr.UserDialogs;
using Android.OS;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using DroidPlatform = Xamarin.Forms.Platform.Android.Platform;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace AndroidHost
{
    public class HostDevice
    {
        public const string Usage = "commands: tap N [icon], type N text, done N, toggle N, pick N value, hold N, back, answer text, home, open, wait S, quit";

        // How long the main thread must stay without messages before a command counts as done.
        const int SettleMillis = 500;

        /// <summary>A list row: a ListView cell or a CollectionView item's view.</summary>
        sealed class Row
        {
            public Element List;
            public Cell Cell;
            public View View;
            public int Group = -1;
            public int Index;
        }

        // What each number of the last printed screen stands for.
        readonly List<object> _spots = new List<object>();
        // The pages on the screen (appeared), root first.
        readonly List<Page> _shown = new List<Page>();
        // The views created for a CollectionView's items, as its renderer keeps them.
        readonly ConditionalWeakTable<CollectionView, Dictionary<object, View>> _itemViews = new ConditionalWeakTable<CollectionView, Dictionary<object, View>>();
        // The context actions of a held row, shown until the next command.
        List<MenuItem> _actions;
        bool _printed;
        readonly Android.App.Instrumentation _instrumentation;
        readonly Android.App.Activity _activity;
        // Home was pressed: the activity is stopped until "open".
        bool _background;

        HostDevice(Android.App.Instrumentation instrumentation, Android.App.Activity activity)
        {
            _instrumentation = instrumentation;
            _activity = activity;
        }

        /// <summary>
        /// Starts the app as Android does: the main thread, MainApplication through its JNI constructor and
        /// OnCreate, then the launcher activity's OnCreate; returns once the main thread is idle.
        /// </summary>
        public static HostDevice Start()
        {
            Looper.MainLooper.Bind();

            // Xamarin.Android loads the app's assemblies at start; Forms.Init registers the renderers and
            // effects of the loaded ones.
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    Assembly.Load(AssemblyName.GetAssemblyName(file));
                }
                catch (BadImageFormatException)
                {
                }
            }

            var head = typeof(LeistungApp.Droid.MainApplication).Assembly;
            var instrumentation = new Android.App.Instrumentation();
            var application = (Android.App.Application)Activator.CreateInstance(typeof(LeistungApp.Droid.MainApplication),
                IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            instrumentation.CallApplicationOnCreate(application);

            var launcher = head.GetTypes().Single(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true);
            var activity = (Android.App.Activity)Activator.CreateInstance(launcher);
            // Only OnCreate runs here. On a device Android follows it with OnStart and OnResume
            // before the launcher activity is shown, so code in those two callbacks does not run
            // at start.
            instrumentation.CallActivityOnCreate(activity, null);

            var device = new HostDevice(instrumentation, activity);
            device.Pump(TimeSpan.Zero);
            return device;
        }

        /// <summary>Executes one command, lets the main thread run until idle and returns the new screen.</summary>
        public string Run(string line)
        {
            if (!_printed)
            {
                Screen();
            }

            var held = _actions;
            _actions = null;
            var note = Execute(line, held);
            Pump(TimeSpan.Zero);
            var screen = Screen();
            return note == null ? screen : note + Environment.NewLine + screen;
        }

        #region screen

        /// <summary>
        /// The screen as text: per shown page (the top modal first) its title, menu button, tabs, toolbar
        /// items and visible elements, numbered; then a held row's actions and the open dialogs.
        /// </summary>
        public string Screen()
        {
            _spots.Clear();
            _printed = true;
            var screen = new StringBuilder();
            if (_background)
            {
                return screen.AppendLine("== Home screen: the app is in the background (open brings it back) ==").ToString();
            }

            foreach (var layer in Layers())
            {
                ShowPage(screen, layer);
            }

            if (_actions != null)
            {
                screen.AppendLine("-- actions --");
                foreach (var action in _actions)
                {
                    Add(screen, 0, action, "[action] " + ItemText(action) + Disabled(action.IsEnabled));
                }
            }

            var dialog = DeviceDialogs.Describe();
            if (dialog.Length > 0)
            {
                screen.AppendLine("-- dialog --").AppendLine(dialog.TrimEnd());
            }

            return screen.ToString();
        }

        /// <summary>The visible page roots, top first: modal pages down to the first one that is not a popup, else the main page.</summary>
        static List<Page> Layers()
        {
            var layers = new List<Page>();
            var main = Xamarin.Forms.Application.Current?.MainPage;
            if (main == null)
            {
                return layers;
            }

            foreach (var modal in main.Navigation.ModalStack.Reverse())
            {
                layers.Add(modal);
                if (!(modal is PopupPage))
                {
                    return layers;
                }
            }

            layers.Add(main);
            return layers;
        }

        /// <summary>
        /// The pages from a root to the shown one. With <paramref name="attached"/> all pages whose views are
        /// attached (a flyout's menu always is), else the path the user sees (the menu only when presented).
        /// </summary>
        static List<Page> Chain(Page page, bool attached)
        {
            var chain = new List<Page>();
            while (page != null)
            {
                chain.Add(page);
                if (page is FlyoutPage flyout)
                {
                    if (attached)
                    {
                        chain.Add(flyout.Flyout);
                    }

                    page = flyout.IsPresented && !attached ? flyout.Flyout : flyout.Detail;
                }
                else
                {
                    page = (page as IPageContainer<Page>)?.CurrentPage;
                }
            }

            return chain;
        }

        void ShowPage(StringBuilder screen, Page root)
        {
            var chain = Chain(root, false);
            var page = chain.Last();
            DroidPlatform.EnsureRenderers(page);
            screen.AppendLine($"== {page.Title} ==");

            var flyout = chain.OfType<FlyoutPage>().FirstOrDefault();
            if (flyout != null && !flyout.IsPresented)
            {
                Add(screen, 0, flyout, "[menu]");
            }

            foreach (var tabs in chain.OfType<TabbedPage>())
            {
                foreach (var tab in tabs.Children)
                {
                    Add(screen, 0, tab, "[tab] " + tab.Title + (tab == tabs.CurrentPage ? " *" : ""));
                }
            }

            if (flyout == null || !flyout.IsPresented)
            {
                foreach (var item in chain.SelectMany(p => p.ToolbarItems))
                {
                    Add(screen, 0, item, "[tool] " + ItemText(item) + Disabled(item.IsEnabled));
                }
            }

            Show(screen, (page as ContentPage)?.Content, 0, false);
        }

        /// <summary>The visible elements in reading order; in a row, plain labels go to the row's line instead.</summary>
        void Show(StringBuilder screen, View view, int indent, bool inRow)
        {
            foreach (var leaf in Leaves(view))
            {
                if (leaf is ListView list)
                {
                    ShowRows(screen, list, indent);
                }
                else if (leaf is CollectionView items)
                {
                    ShowRows(screen, items, indent);
                }
                else if (Describe(leaf, inRow) is string text)
                {
                    Add(screen, indent, leaf, text);
                }
            }
        }

        /// <summary>The visible views that are not layouts, in reading order (a grid's by row and column).</summary>
        static IEnumerable<View> Leaves(View view)
        {
            if (view == null || !view.IsVisible)
            {
                yield break;
            }

            IEnumerable<View> children;
            switch (view)
            {
                // The whole content of a scroll view is listed, with no scroll position, as are
                // every row of a ListView and every item of a CollectionView. A device shows only
                // the part that is scrolled into view.
                case ScrollView scroll:
                    children = new[] { scroll.Content };
                    break;
                case ContentView content: // Frame, SwipeView
                    children = new[] { content.Content };
                    break;
                case Grid grid:
                    children = grid.Children.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn);
                    break;
                case Layout<View> layout:
                    children = layout.Children;
                    break;
                default:
                    yield return view;
                    yield break;
            }

            foreach (var leaf in children.SelectMany(Leaves))
            {
                yield return leaf;
            }
        }

        static string Describe(View view, bool inRow)
        {
            switch (view)
            {
                case Button button:
                    return "[button] " + button.Text?.Trim() + Disabled(button.IsEnabled);
                case Entry entry:
                    var drawable = (DroidPlatform.GetRenderer(entry)?.View as Android.Widget.TextView)?.GetCompoundDrawables()[2];
                    var icon = drawable == null ? "" : (drawable as Android.Graphics.Drawables.BitmapDrawable)?.Bitmap.Glyph is string glyph ? $" [icon {Glyphs(glyph)}]" : " [icon]";
                    return (entry.IsPassword ? "[password] " : "[entry] ") + Value(entry.Text, entry.Placeholder, entry.IsPassword) + icon + Disabled(entry.IsEnabled);
                case Editor editor:
                    return "[editor] " + Value(editor.Text, editor.Placeholder, false) + Disabled(editor.IsEnabled);
                case SearchBar search:
                    return "[search] " + Value(search.Text, search.Placeholder, false) + Disabled(search.IsEnabled);
                case Switch toggle:
                    return "[switch] " + (toggle.IsToggled ? "on" : "off") + Disabled(toggle.IsEnabled);
                case Picker picker:
                    return "[picker] " + (picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "(" + picker.Title + ")") + Disabled(picker.IsEnabled);
                case DatePicker date:
                    return "[date] " + date.Date.ToString(date.Format) + Disabled(date.IsEnabled);
                case TimePicker time:
                    return "[time] " + DateTime.Today.Add(time.Time).ToString(time.Format) + Disabled(time.IsEnabled);
                case Label label when string.IsNullOrEmpty(label.Text) && label.FormattedText == null:
                    return null;
                case Label label when Tappable(label):
                    return "[tap] " + LabelText(label) + Disabled(label.IsEnabled);
                case Label label when !inRow:
                    return LabelText(label);
                case Image image when !inRow:
                    return "[image" + (image.Source is FileImageSource file ? " " + file.File : "") + "]";
                case ActivityIndicator busy when busy.IsRunning && !inRow:
                    return "[busy]";
            }

            return null;
        }

        void ShowRows(StringBuilder screen, ListView list, int indent)
        {
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (var i = 0; i < cells.Count; i++)
            {
                if (!list.IsGroupingEnabled)
                {
                    ShowRow(screen, indent, new Row { List = list, Cell = cells[i], Index = i });
                    continue;
                }

                var group = cells.GetGroup(i);
                ShowRow(screen, indent, new Row { List = list, Cell = group.HeaderContent, Group = i, Index = -1 });
                for (var j = 0; j < group.Count; j++)
                {
                    ShowRow(screen, indent, new Row { List = list, Cell = group[j], Group = i, Index = j });
                }
            }
        }

        /// <summary>The items' views, created from the item template (or its selector) as the platform does.</summary>
        void ShowRows(StringBuilder screen, CollectionView list, int indent)
        {
            var views = _itemViews.GetOrCreateValue(list);
            var items = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            foreach (var gone in views.Keys.Except(items).ToList())
            {
                list.RemoveLogicalChild(views[gone]);
                views.Remove(gone);
            }

            if (items.Count == 0)
            {
                if (list.EmptyView is View empty)
                {
                    Show(screen, empty, indent, false);
                }
                else if (list.EmptyView != null)
                {
                    Add(screen, indent, null, list.EmptyView.ToString());
                }
            }

            // A view is made for every item and kept until the item leaves ItemsSource, and a view
            // is never reused for another item. On Android, the CollectionView renderer builds
            // views through a RecyclerView only for items near the visible range and recycles
            // them. Here the templates and their bindings run for all items at once.
            for (var i = 0; i < items.Count; i++)
            {
                if (!views.TryGetValue(items[i], out var view))
                {
                    var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(items[i], list) : list.ItemTemplate;
                    view = template?.CreateContent() as View ?? new Label { Text = items[i].ToString() };
                    view.BindingContext = items[i];
                    list.AddLogicalChild(view);
                    views[items[i]] = view;
                }

                ShowRow(screen, indent, new Row { List = list, View = view, Index = i });
            }
        }

        /// <summary>A row's line (its texts), then its own tappable or editable elements below it.</summary>
        void ShowRow(StringBuilder screen, int indent, Row row)
        {
            DroidPlatform.EnsureRenderers((Element)row.Cell ?? row.View);
            var view = (row.Cell as ViewCell)?.View ?? row.View;
            var texts = row.Cell is TextCell text
                ? new[] { text.Text, text.Detail }
                : Leaves(view).Select(v => v is Label label && !Tappable(label) ? LabelText(label) : (v as Image)?.Source is FileImageSource file ? "[" + file.File + "]" : null);
            var marks = (Actions(row).Count > 0 ? " [hold]" : "") + Disabled(row.Cell?.IsEnabled != false);

            var line = string.Join(" | ", texts.Where(t => !string.IsNullOrEmpty(t)));
            Add(screen, indent, row, ((row.Index < 0 ? "[group] " : "[row] ") + line).TrimEnd() + marks);
            Show(screen, view, indent + 1, true);
        }

        void Add(StringBuilder screen, int indent, object spot, string text)
        {
            _spots.Add(spot);
            screen.Append(' ', indent * 3).AppendLine($"{_spots.Count,2} {text}");
        }

        static bool Tappable(Label label) =>
            label.GestureRecognizers.OfType<TapGestureRecognizer>().Any() || DroidPlatform.GetRenderer(label) != null;

        static string LabelText(Label label) => Glyphs(label.FormattedText?.ToString() ?? label.Text);

        static string ItemText(MenuItem item) =>
            item.Text ?? (item.IconImageSource as FileImageSource)?.File ?? Glyphs((item.IconImageSource as FontImageSource)?.Glyph) ?? "(icon)";

        /// <summary>An icon font's glyphs (private use characters) as their code, e.g. U+F144.</summary>
        static string Glyphs(string text) =>
            text == null ? null : string.Concat(text.Select(c => c >= '\uE000' && c <= '\uF8FF' ? $"U+{(int)c:X4}" : c.ToString()));

        static string Value(string text, string placeholder, bool password) =>
            string.IsNullOrEmpty(text) ? (placeholder == null ? "\"\"" : "(" + placeholder + ")") : password ? new string('•', text.Length) : text;

        static string Disabled(bool enabled) => enabled ? "" : " (disabled)";

        /// <summary>A row's context actions (ListView) or swipe items (a CollectionView row in a SwipeView).</summary>
        static List<MenuItem> Actions(Row row)
        {
            if (row.Cell != null)
            {
                return row.Cell.ContextActions.ToList();
            }

            var swipe = row.View as SwipeView;
            return swipe == null
                ? new List<MenuItem>()
                : swipe.LeftItems.Concat(swipe.RightItems).Concat(swipe.TopItems).Concat(swipe.BottomItems).OfType<MenuItem>().ToList();
        }

        #endregion

        #region commands

        string Execute(string line, List<MenuItem> held)
        {
            var parts = line.Trim().Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return null;
            }

            switch (parts[0])
            {
                case "home" when !_background:
                    // Android pauses and stops the activity that leaves the screen.
                    _instrumentation.CallActivityOnPause(_activity);
                    _instrumentation.CallActivityOnStop(_activity);
                    _background = true;
                    return null;
                case "open" when _background:
                    _background = false;
                    // When a stopped activity comes back, Android calls OnRestart, then OnStart,
                    // then OnResume. Here OnStart is left out, so only OnRestart and OnResume run.
                    _instrumentation.CallActivityOnRestart(_activity);
                    _instrumentation.CallActivityOnResume(_activity);
                    return null;
                case "open":
                    return "? the app is already open";
                case var command when _background && command != "wait":
                    return "? the app is in the background (open brings it back)";
                case "back":
                    return held != null ? null : Back();
                case "answer":
                    var answer = line.Trim().Substring("answer".Length).Trim();
                    return DeviceDialogs.Answer(answer) ? null : $"? no open dialog offers '{answer}'";
                case "wait":
                    if (parts.Length < 2 || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
                    {
                        return "? " + Usage;
                    }

                    Pump(TimeSpan.FromSeconds(Math.Min(Math.Max(seconds, 0), 60)));
                    return null;
            }

            if (parts.Length < 2 || !int.TryParse(parts[1], out var number))
            {
                return "? " + Usage;
            }

            if (number < 1 || number > _spots.Count)
            {
                return $"? {number} is not on the screen";
            }

            var spot = _spots[number - 1];
            var argument = parts.Length > 2 ? parts[2] : "";
            if ((spot as VisualElement)?.IsEnabled == false || (spot as MenuItem)?.IsEnabled == false)
            {
                return $"? {number} is disabled";
            }

            switch (parts[0])
            {
                case "tap":
                    return Tap(spot, argument == "icon");
                case "type":
                    return Type(spot, argument);
                case "done":
                    return Done(spot);
                case "toggle":
                    return Toggle(spot);
                case "pick":
                    return Pick(spot, argument);
                case "hold":
                    if (!(spot is Row row) || Actions(row).Count == 0)
                    {
                        return "? not a row with actions";
                    }

                    _actions = Actions(row);
                    return null;
            }

            return "? " + Usage;
        }

        string Tap(object spot, bool icon)
        {
            switch (spot)
            {
                case FlyoutPage flyout: // the menu button
                    flyout.IsPresented = true;
                    return null;
                case Page tab:
                    ((TabbedPage)tab.Parent).CurrentPage = tab;
                    return null;
                case SwipeItem swipe:
                    swipe.OnInvoked();
                    return null;
                case MenuItem item: // toolbar item, context action
                    ((IMenuItemController)item).Activate();
                    return null;
                case Row row:
                    return TapRow(row);
                case VisualElement element:
                    return TapElement(element, icon);
            }

            return "? nothing to tap";
        }

        static string TapRow(Row row)
        {
            if (row.Index < 0)
            {
                return null; // a group header
            }

            if (row.List is ListView list)
            {
                if (!row.Cell.IsEnabled)
                {
                    return "? the row is disabled";
                }

                if (row.Group < 0)
                {
                    list.NotifyRowTapped(row.Index, row.Cell);
                }
                else
                {
                    list.NotifyRowTapped(row.Group, row.Index, row.Cell);
                }

                return null;
            }

            var items = (CollectionView)row.List;
            foreach (var gesture in row.View.GestureRecognizers.OfType<TapGestureRecognizer>())
            {
                gesture.SendTapped(row.View);
            }

            if (items.SelectionMode == SelectionMode.Single)
            {
                items.SelectedItem = row.View.BindingContext;
            }

            return null;
        }

        static string TapElement(VisualElement element, bool icon)
        {
            var native = DroidPlatform.GetRenderer(element)?.View;
            if (native is Android.Widget.EditText field)
            {
                // A finger on the field: at its right end for the icon, else in the middle. A touch the
                // field's handlers leave unhandled focuses it.
                var x = icon ? field.Width - 10 : field.Width / 2;
                var time = Environment.TickCount64;
                field.DispatchTouchEvent(Android.Views.MotionEvent.Obtain(time, time, Android.Views.MotionEventActions.Down, x, 10));
                if (!field.DispatchTouchEvent(Android.Views.MotionEvent.Obtain(time, time + 60, Android.Views.MotionEventActions.Up, x, 10)))
                {
                    field.RequestFocus();
                }

                return null;
            }

            if (icon)
            {
                return "? no icon there";
            }

            if (native != null)
            {
                native.PerformClick();
                return null;
            }

            switch (element)
            {
                case Button button:
                    button.SendClicked();
                    return null;
                case Switch _:
                    return Toggle(element);
                case InputView _:
                    element.Focus();
                    return null;
            }

            // The touch goes to the innermost view with a tap gesture.
            for (var view = element as View; view != null; view = view.Parent as View)
            {
                var gestures = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (gestures.Count > 0)
                {
                    gestures.ForEach(g => g.SendTapped(view));
                    return null;
                }
            }

            return "? nothing to tap";
        }

        /// <summary>Typing replaces the field's text: on the native field when it has a renderer, so its events flow.</summary>
        static string Type(object spot, string text)
        {
            if (!(spot is InputView input))
            {
                return "? not a text field";
            }

            if (DroidPlatform.GetRenderer(input)?.View is Android.Widget.TextView field)
            {
                field.RequestFocus();
                // The new text replaces the old text in one assignment, so the field's change
                // listeners see a single change. Typing on a device inserts characters one at a
                // time and raises a change for each one.
                field.Text = text;
            }
            else
            {
                input.Text = text;
            }

            return null;
        }

        /// <summary>The keyboard's action key (Next/Done).</summary>
        static string Done(object spot)
        {
            if (spot is VisualElement element && DroidPlatform.GetRenderer(element)?.View is Android.Widget.TextView field)
            {
                var action = field.ImeOptions == Android.Views.InputMethods.ImeAction.Unspecified ? Android.Views.InputMethods.ImeAction.Done : field.ImeOptions;
                field.OnEditorAction(action);
                return null;
            }

            switch (spot)
            {
                case Entry entry:
                    entry.SendCompleted();
                    return null;
                case SearchBar search:
                    search.OnSearchButtonPressed();
                    return null;
            }

            return "? not a text field";
        }

        static string Toggle(object spot)
        {
            if (!(spot is Switch toggle))
            {
                return "? not a switch";
            }

            toggle.IsToggled = !toggle.IsToggled;
            return null;
        }

        static string Pick(object spot, string value)
        {
            switch (spot)
            {
                // Date, time and list pickers get the value set directly. On a device, tapping
                // such a picker first opens the platform's picker dialog, and the value changes
                // only when the user confirms it there.
                case DatePicker date when DateTime.TryParseExact(value, new[] { "yyyy-MM-dd", "dd.MM.yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var day):
                    date.Date = day;
                    return null;
                case TimePicker time when TimeSpan.TryParseExact(value, @"hh\:mm", CultureInfo.InvariantCulture, out var clock):
                    time.Time = clock;
                    return null;
                case Picker picker when picker.Items.ToList().FindIndex(i => string.Equals(i, value, StringComparison.OrdinalIgnoreCase)) is var index && index >= 0:
                    picker.SelectedIndex = index;
                    return null;
            }

            return "? pick takes a date (yyyy-MM-dd or dd.MM.yyyy), a time (HH:mm) or one of the picker's items";
        }

        /// <summary>
        /// Android's back key: an open flyout menu (its drawer) takes it and closes, else the top page handles
        /// it (a modal page pops itself, a navigation page pops).
        /// </summary>
        static string Back()
        {
            var top = Layers().FirstOrDefault();
            var flyout = top == null ? null : Chain(top, false).OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented);
            if (flyout != null)
            {
                flyout.IsPresented = false;
                return null;
            }

            // If no page handles back, this note is the only result. The activity is neither
            // finished nor moved to the background, and the app stays on screen, unlike Android.
            return top != null && top.SendBackButtonPressed() ? null : "(back not handled: Android closes the app)";
        }

        #endregion

        #region main thread

        /// <summary>
        /// Runs the main thread's messages and shows the pages that came up, until nothing has run for
        /// SettleMillis after <paramref name="least"/> has passed (at most 10 s more: timers keep it busy).
        /// </summary>
        void Pump(TimeSpan least)
        {
            var clock = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            // The main thread's messages run only inside this loop. Between commands, posted work
            // and timers wait until the next Pump, whereas a device runs its main thread the whole
            // time.
            while (clock.Elapsed < least + TimeSpan.FromSeconds(10))
            {
                if (Looper.MainLooper.RunPending() || ShowPages())
                {
                    quiet.Restart();
                }
                else if (clock.Elapsed >= least && quiet.ElapsedMilliseconds >= SettleMillis)
                {
                    return;
                }
                else
                {
                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>
        /// As the platform attaches and detaches the pages' views: pages that left the screen get
        /// Disappearing, pages that came up get their renderers and Appearing. True if any changed.
        /// </summary>
        bool ShowPages()
        {
            var pages = Layers().SelectMany(p => Chain(p, true)).ToList();
            var gone = _shown.Where(p => !pages.Contains(p)).Reverse().ToList();
            var come = pages.Where(p => !_shown.Contains(p)).ToList();
            foreach (var page in gone)
            {
                _shown.Remove(page);
                page.SendDisappearing();
            }

            foreach (var page in come)
            {
                _shown.Add(page);
                DroidPlatform.EnsureRenderers(page);
                page.SendAppearing();
            }

            return gone.Count + come.Count > 0;
        }

        #endregion
    }
}
