// Part of the stand-in Android phone (stubs/Device), for running the app on Linux: what a renderer
// would do, in plain text. It puts the pages on screen (IsPlatformEnabled, Appearing,
// Disappearing), draws the current page as lines, numbering what can be acted on, and performs
// the user's actions on those numbers. Main thread only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Selvenor.Smartscan.Device
{
    sealed class Screen
    {
        readonly List<object> targets = new List<object>();
        List<Page> shown = new List<Page>();

        /// <summary>True when the last drawing showed work in progress (a busy page or indicator).</summary>
        public bool Busy { get; private set; }

        // ---- pages on screen ----

        /// <summary>
        /// Every page of the app is given to the platform; the pages on screen appear, the ones
        /// that left the screen disappear.
        /// </summary>
        public void SyncPages()
        {
            var app = Application.Current;
            if (app?.MainPage == null)
            {
                return;
            }

            foreach (var page in AllPages(app))
            {
                if (!page.IsPlatformEnabled)
                {
                    page.IsPlatformEnabled = true;
                }
            }

            var now = OnScreen(app);
            var before = shown;
            shown = now;
            foreach (var page in before.Where(p => !now.Contains(p)).Reverse())
            {
                page.SendDisappearing();
            }

            foreach (var page in now.Where(p => !before.Contains(p)))
            {
                page.SendAppearing();
            }
        }

        static IEnumerable<Page> AllPages(Application app)
        {
            var roots = new List<Page> { app.MainPage };
            roots.AddRange(app.MainPage.Navigation.ModalStack);
            var stack = new Stack<Page>(roots);
            var seen = new HashSet<Page>();
            while (stack.Count > 0)
            {
                var page = stack.Pop();
                if (page == null || !seen.Add(page))
                {
                    continue;
                }

                yield return page;
                switch (page)
                {
                    case NavigationPage navigation:
                        foreach (var child in navigation.Pages)
                        {
                            stack.Push(child);
                        }

                        break;
                    case FlyoutPage flyout:
                        stack.Push(flyout.Flyout);
                        stack.Push(flyout.Detail);
                        break;
                    case MultiPage<Page> multi:
                        foreach (var child in multi.Children)
                        {
                            stack.Push(child);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// The pages on screen, outermost first: the top modal page or the main page, down to the
        /// content; a flyout page shows both its menu (in the drawer) and its detail.
        /// </summary>
        static List<Page> OnScreen(Application app)
        {
            var pages = new List<Page>();
            var modal = app.MainPage.Navigation.ModalStack;
            var pending = new Stack<Page>();
            pending.Push(modal.Count > 0 ? modal[modal.Count - 1] : app.MainPage);
            while (pending.Count > 0)
            {
                var page = pending.Pop();
                if (page == null || pages.Contains(page))
                {
                    continue;
                }

                pages.Add(page);
                switch (page)
                {
                    case FlyoutPage flyout:
                        pending.Push(flyout.Detail);
                        pending.Push(flyout.Flyout);
                        break;
                    case NavigationPage navigation:
                        pending.Push(navigation.CurrentPage);
                        break;
                    case MultiPage<Page> multi:
                        pending.Push(multi.CurrentPage);
                        break;
                }
            }

            return pages;
        }

        /// <summary>The pages drawn, outermost first: the top modal page or the main page, down to the content.</summary>
        static List<Page> ShownChain(Application app)
        {
            var chain = new List<Page>();
            var modal = app.MainPage.Navigation.ModalStack;
            var page = modal.Count > 0 ? modal[modal.Count - 1] : app.MainPage;
            while (page != null && !chain.Contains(page))
            {
                chain.Add(page);
                switch (page)
                {
                    case FlyoutPage flyout:
                        page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                        break;
                    case NavigationPage navigation:
                        page = navigation.CurrentPage;
                        break;
                    case MultiPage<Page> multi:
                        page = multi.CurrentPage;
                        break;
                    default:
                        page = null;
                        break;
                }
            }

            return chain;
        }

        // ---- drawing ----

        public string Render()
        {
            targets.Clear();
            Busy = false;
            var app = Application.Current;
            if (app?.MainPage == null)
            {
                return "(no app on screen)";
            }

            var chain = ShownChain(app);
            var output = new Output();
            output.Line($"== {Title(chain)} ==");
            var flyout = chain.OfType<FlyoutPage>().FirstOrDefault();
            if (flyout != null)
            {
                output.Line(flyout.IsPresented ? "menu: open" : "menu: closed");
            }

            foreach (var item in chain.SelectMany(p => p.ToolbarItems))
            {
                var text = string.IsNullOrEmpty(item.Text) ? ImageName(item.IconImageSource) : item.Text;
                output.Line($"[{Number(item)}] Toolbar \"{text}\"{(item.IsEnabled ? string.Empty : " (disabled)")}");
            }

            foreach (var multi in chain.OfType<MultiPage<Page>>())
            {
                foreach (var tab in multi.Children)
                {
                    output.Line($"[{Number(tab)}] Tab \"{tab.Title}\"{(tab == multi.CurrentPage ? " (shown)" : string.Empty)}");
                }
            }

            var leaf = chain[chain.Count - 1];
            if (chain.Any(p => p.IsBusy))
            {
                Busy = true;
                output.Line("(busy)");
            }

            switch (leaf)
            {
                case ContentPage content when content.Content != null:
                    Draw(content.Content, output);
                    break;
                case TemplatedPage templated:
                    foreach (var child in ((IElementController)templated).LogicalChildren)
                    {
                        Draw(child, output);
                    }

                    break;
            }

            return output.ToString();
        }

        static string Title(List<Page> chain)
        {
            var navigation = chain.FindLastIndex(p => p is NavigationPage);
            if (navigation >= 0 && navigation + 1 < chain.Count && !string.IsNullOrEmpty(chain[navigation + 1].Title))
            {
                return chain[navigation + 1].Title;
            }

            for (var i = chain.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(chain[i].Title))
                {
                    return chain[i].Title;
                }
            }

            return string.Empty;
        }

        int Number(object target)
        {
            targets.Add(target);
            return targets.Count;
        }

        void Draw(Element element, Output output)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }

            var disabled = element is VisualElement v && !v.IsEnabled ? " (disabled)" : string.Empty;
            switch (element)
            {
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        Busy = true;
                        output.Add("(busy)");
                    }

                    return;
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (Tappable(label))
                    {
                        output.Add($"[{Number(label)}] Label \"{text}\"{disabled}");
                    }
                    else if (!string.IsNullOrEmpty(text))
                    {
                        output.Add(text);
                    }

                    return;
                case Button button:
                    var caption = string.IsNullOrEmpty(button.Text) ? ImageName(button.ImageSource) : button.Text;
                    output.Add($"[{Number(button)}] Button \"{caption}\"{disabled}");
                    return;
                case Entry entry:
                    var value = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                    output.Add($"[{Number(entry)}] Entry \"{entry.Placeholder}\": {value}{disabled}");
                    return;
                case Editor editor:
                    output.Add($"[{Number(editor)}] Editor \"{editor.Placeholder}\": {editor.Text}{disabled}");
                    return;
                case Picker picker:
                    var items = PickerItems(picker);
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? items[picker.SelectedIndex] : "(none)";
                    output.Add($"[{Number(picker)}] Picker \"{picker.Title}\": {selected} ({string.Join(" | ", items)}){disabled}");
                    return;
                case DatePicker date:
                    output.Add($"[{Number(date)}] Date: {date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}{disabled}");
                    return;
                case Switch toggle:
                    output.Add($"[{Number(toggle)}] Switch: {(toggle.IsToggled ? "on" : "off")}{disabled}");
                    return;
                case Image image:
                    var name = ImageName(image.Source);
                    if (Tappable(image))
                    {
                        output.Add($"[{Number(image)}] Image \"{name}\"{disabled}");
                    }
                    else if (!string.IsNullOrEmpty(name))
                    {
                        output.Add($"Image {name}");
                    }

                    return;
                case ListView list:
                    DrawList(list, output);
                    return;
                case TableView table:
                    DrawTable(table, output);
                    return;
            }

            if (element is View view && Tappable(view))
            {
                output.Add($"[{Number(view)}] Tap area{disabled}:");
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Draw(child, output);
            }
        }

        void DrawList(ListView list, Output output)
        {
            var refresh = list.IsPullToRefreshEnabled && list.RefreshAllowed ? ", tap to refresh" : string.Empty;
            output.Add($"[{Number(list)}] List{refresh}{(list.IsRefreshing ? " (refreshing)" : string.Empty)}:");
            if (list.IsRefreshing)
            {
                Busy = true;
            }

            DrawListPart(list.Header, list.HeaderTemplate, list.HeaderElement, output);
            var index = 0;
            foreach (var row in Rows(list))
            {
                if (row.Cell == null)
                {
                    output.Add($"  {row.Title}:");
                    continue;
                }

                output.BeginRow();
                DrawCell(row.Cell, output);
                output.EndRow($"  {index}: ");
                index++;
            }

            if (index == 0)
            {
                output.Add("  (no rows)");
            }

            DrawListPart(list.Footer, list.FooterTemplate, list.FooterElement, output);
        }

        void DrawListPart(object value, DataTemplate template, Element element, Output output)
        {
            if (element != null)
            {
                Draw(element, output);
            }
            else if (value != null && template == null)
            {
                output.Add(value.ToString());
            }
        }

        /// <summary>
        /// Sections and cells are drawn without numbers, so a table cell cannot be tapped here,
        /// unlike Android, where tapping a cell raises its Tapped event.
        /// </summary>
        void DrawTable(TableView table, Output output)
        {
            if (table.Root == null)
            {
                return;
            }

            foreach (var section in table.Root)
            {
                if (!string.IsNullOrEmpty(section.Title))
                {
                    output.Add($"-- {section.Title} --");
                }

                foreach (var cell in section)
                {
                    DrawCell(cell, output);
                }
            }
        }

        void DrawCell(Cell cell, Output output)
        {
            switch (cell)
            {
                case ViewCell viewCell when viewCell.View != null:
                    Draw(viewCell.View, output);
                    break;
                case TextCell textCell:
                    if (!string.IsNullOrEmpty(textCell.Text))
                    {
                        output.Add(textCell.Text);
                    }

                    if (!string.IsNullOrEmpty(textCell.Detail))
                    {
                        output.Add(textCell.Detail);
                    }

                    break;
            }
        }

        /// <summary>The list's rows in screen order; in a grouped list, each group's heading first (Cell null).</summary>
        IEnumerable<Row> Rows(ListView list)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (!list.IsGroupingEnabled)
            {
                for (var i = 0; i < items.Count; i++)
                {
                    yield return new Row(null, -1, i, items[i]);
                }

                yield break;
            }

            for (var g = 0; g < items.Count; g++)
            {
                var group = items.GetGroup(g);
                yield return new Row(GroupTitle(group), g, -1, null);
                for (var i = 0; i < group.Count; i++)
                {
                    yield return new Row(null, g, i, group[i]);
                }
            }
        }

        string GroupTitle(ITemplatedItemsList<Cell> group)
        {
            if (group.HeaderContent is TextCell text && !string.IsNullOrEmpty(text.Text))
            {
                return text.Text;
            }

            if (group.HeaderContent is ViewCell viewCell && viewCell.View != null)
            {
                var output = new Output();
                output.BeginRow();
                Draw(viewCell.View, output);
                output.EndRow(string.Empty);
                return output.ToString().TrimEnd();
            }

            return group.Name ?? group.BindingContext?.ToString();
        }

        static IList<string> PickerItems(Picker picker)
        {
            if (picker.Items.Count > 0 || picker.ItemsSource == null)
            {
                return picker.Items;
            }

            return picker.ItemsSource.Cast<object>().Select(i => i?.ToString()).ToList();
        }

        static bool Tappable(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                default:
                    return null;
            }
        }

        // ---- acting ----

        /// <summary>The element drawn with number n, or null.</summary>
        public object Target(int n) => n >= 1 && n <= targets.Count ? targets[n - 1] : null;

        /// <summary>Performs a command on a numbered element; returns an error message, or null.</summary>
        public string Act(string verb, int n, string text)
        {
            var target = Target(n);
            if (target == null)
            {
                return $"Nothing is numbered {n} on this screen.";
            }

            if (target is VisualElement visual && !visual.IsEnabled)
            {
                return $"[{n}] is disabled.";
            }

            switch (verb)
            {
                case "tap":
                    return Tap(target, n);
                case "type":
                    return Type(target, n, text);
                case "pick":
                    return Pick(target, n, text);
                case "row":
                    return TapRow(target, n, text);
                case "toggle":
                    if (target is Switch toggle)
                    {
                        ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                        return null;
                    }

                    return $"[{n}] is not a switch.";
                case "tab":
                    return target is Page tab && tab.Parent is MultiPage<Page> ? SelectTab(tab) : $"[{n}] is not a tab.";
                default:
                    return $"Unknown command {verb}.";
            }
        }

        static string Tap(object target, int n)
        {
            switch (target)
            {
                // Only Clicked is raised; a real Android touch also raises the button's Pressed
                // and Released events, which never fire here.
                case Button button:
                    ((IButtonController)button).SendClicked();
                    return null;
                case ToolbarItem item:
                    if (!item.IsEnabled)
                    {
                        return $"[{n}] is disabled.";
                    }

                    ((IMenuItemController)item).Activate();
                    return null;
                case Page tab when tab.Parent is MultiPage<Page>:
                    return SelectTab(tab);
                case Switch toggle:
                    ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                    return null;
                case ListView list:
                    if (!list.IsPullToRefreshEnabled || !list.RefreshAllowed)
                    {
                        return $"[{n}] cannot be refreshed; pick a row with row {n} <i>.";
                    }

                    ((IListViewController)list).SendRefreshing();
                    return null;
                case View view when Tappable(view):
                    // Every tap recognizer fires once, whatever its NumberOfTapsRequired, unlike
                    // Android, where a recognizer that needs two taps ignores a single one.
                    foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    {
                        recognizer.SendTapped(view);
                    }

                    return null;
                case Entry _:
                case Editor _:
                case DatePicker _:
                    return $"[{n}] takes text: type {n} <text>.";
                case Picker _:
                    return $"[{n}] is a picker: pick {n} <item>.";
                default:
                    return $"[{n}] cannot be tapped.";
            }
        }

        static string Type(object target, int n, string text)
        {
            switch (target)
            {
                // Entry and Editor take the whole text even past MaxLength, unlike Android, whose
                // field cuts the text at MaxLength.
                case Entry entry:
                    ((IElementController)entry).SetValueFromRenderer(Entry.TextProperty, text);
                    return null;
                case Editor editor:
                    ((IElementController)editor).SetValueFromRenderer(Editor.TextProperty, text);
                    return null;
                case DatePicker date:
                    if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var value))
                    {
                        return $"\"{text}\" is not a date (yyyy-MM-dd).";
                    }

                    ((IElementController)date).SetValueFromRenderer(DatePicker.DateProperty, value.Date);
                    return null;
                default:
                    return $"[{n}] does not take text.";
            }
        }

        static string Pick(object target, int n, string text)
        {
            if (!(target is Picker picker))
            {
                return $"[{n}] is not a picker.";
            }

            var items = PickerItems(picker);
            var index = items.IndexOf(text);
            if (index < 0)
            {
                index = items.ToList().FindIndex(i => string.Equals(i, text, StringComparison.OrdinalIgnoreCase));
            }

            if (index < 0)
            {
                return $"[{n}] has no item \"{text}\".";
            }

            ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, index);
            return null;
        }

        string TapRow(object target, int n, string text)
        {
            if (!(target is ListView list))
            {
                return $"[{n}] is not a list.";
            }

            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var index))
            {
                return $"row {n} needs a row number.";
            }

            var row = Rows(list).Where(r => r.Cell != null).Skip(index).FirstOrDefault();
            if (index < 0 || row.Cell == null)
            {
                return $"[{n}] has no row {index}.";
            }

            // A row whose cell has IsEnabled false is tapped like any other, unlike Android, whose
            // list does not click a disabled row.
            if (list.IsGroupingEnabled)
            {
                list.NotifyRowTapped(row.Group, row.Index, row.Cell);
            }
            else
            {
                list.NotifyRowTapped(row.Index, row.Cell);
            }

            return null;
        }

        static string SelectTab(Page tab)
        {
            ((MultiPage<Page>)tab.Parent).CurrentPage = tab;
            return null;
        }

        /// <summary>The hardware back button; returns a message when nothing took it.</summary>
        public static string Back()
        {
            var app = Application.Current;
            if (app?.MainPage == null)
            {
                return "Nothing to go back to.";
            }

            // An open side menu closes first, as the drawer takes the back button.
            var flyout = ShownChain(app).OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented);
            if (flyout != null)
            {
                ((IElementController)flyout).SetValueFromRenderer(FlyoutPage.IsPresentedProperty, false);
                return null;
            }

            var modal = app.MainPage.Navigation.ModalStack;
            if (modal.Count > 0)
            {
                if (!modal[modal.Count - 1].SendBackButtonPressed())
                {
                    app.MainPage.Navigation.PopModalAsync();
                }

                return null;
            }

            // When the main page does not handle back, Android would finish the activity and leave
            // the app; here the app stays on screen and only this message comes back.
            return app.MainPage.SendBackButtonPressed() ? null : "Nothing to go back to.";
        }

        /// <summary>Opens or closes the side menu of the page on screen.</summary>
        public static string ToggleMenu()
        {
            var app = Application.Current;
            var flyout = app?.MainPage == null ? null : ShownChain(app).OfType<FlyoutPage>().FirstOrDefault();
            if (flyout == null)
            {
                return "This screen has no menu.";
            }

            ((IElementController)flyout).SetValueFromRenderer(FlyoutPage.IsPresentedProperty, !flyout.IsPresented);
            return null;
        }

        readonly struct Row
        {
            public Row(string title, int group, int index, Cell cell)
            {
                Title = title;
                Group = group;
                Index = index;
                Cell = cell;
            }

            public string Title { get; }

            public int Group { get; }

            public int Index { get; }

            public Cell Cell { get; }
        }

        /// <summary>Lines of text; inside a list row, the parts of one line.</summary>
        sealed class Output
        {
            readonly StringBuilder text = new StringBuilder();
            List<string> row;

            public void Line(string line) => text.AppendLine(line);

            public void Add(string part)
            {
                if (row != null)
                {
                    row.Add(part);
                }
                else
                {
                    text.AppendLine(part);
                }
            }

            public void BeginRow() => row = new List<string>();

            public void EndRow(string prefix)
            {
                var parts = row;
                row = null;
                text.AppendLine(prefix + (parts.Count == 0 ? "(empty)" : string.Join(" | ", parts)));
            }

            public override string ToString() => text.ToString().TrimEnd();
        }
    }
}
