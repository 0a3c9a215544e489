// Stand-in for the phone's screen, as Xamarin.Forms' Android renderers keep it: the page on top
// (a popup over a modal page over the navigation or Shell page) and the pages under it have their
// renderers (IsPlatformEnabled), Shell content is created from its template, and pages get
// Appearing and Disappearing as they come into view and leave it; a web view on the page in view
// loads its URL (Navigating, Navigated; the page itself is not fetched). What a page shows is read from
// its visual tree; list rows are made from their item templates, as the platform makes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Services;

namespace Xamarin.Forms.Platform.Phone
{
    /// <summary>One thing the screen shows.</summary>
    sealed class Seen
    {
        public Element Element;
        public string Name;
        public string Value;
        /// <summary>The list row it is in, from 1; 0 outside list rows.</summary>
        public int Row;
        public string Indent;

        public string Type => Element.GetType().Name;

        public bool CanTap => Element is Button || Element is ImageButton || Element is ToolbarItem
            || Element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        public override string ToString()
        {
            var line = Indent + Type + (Name == null ? "" : " " + Name) + ": " + Value;
            if (CanTap && !(Element is Button) && !(Element is ToolbarItem))
                line += " [tap]";
            if (Element is VisualElement visual && !visual.IsEnabled)
                line += " (disabled)";
            return line;
        }
    }

    /// <summary>A list row: its item, its group and place in the group, and the cell or view made for it.</summary>
    sealed class Row
    {
        public object Item;
        public int Group;
        public int Index;
        public Element View;
    }

    sealed class Screen
    {
        readonly HashSet<Page> enabled = new HashSet<Page>();
        readonly ConditionalWeakTable<Element, List<Row>> made = new ConditionalWeakTable<Element, List<Row>>();
        readonly ConditionalWeakTable<WebView, string> loaded = new ConditionalWeakTable<WebView, string>();
        List<Page> shown = new List<Page>();
        Page main;

        public Application App { get; set; }

        /// <summary>The page the user sees: the last popup, else the page at the end of the top chain.</summary>
        public Page Top { get; private set; }

        /// <summary>The chain of the top modal page, else of the main page: from its root to the page shown.</summary>
        public List<Page> BaseChain { get; private set; } = new List<Page>();

        /// <summary>Brings the screen up to date with the app, as the renderers would.</summary>
        public void Render()
        {
            for (int i = 0; i < 10 && RenderOnce(); i++) { }
        }

        bool RenderOnce()
        {
            if (App == null || App.MainPage == null)
                return false;
            // A new main page takes the whole screen, modal pages included, as the platform's SetPage does.
            if (main != null && main != App.MainPage)
                while (App.MainPage.Navigation.ModalStack.Count > 0)
                    App.MainPage.Navigation.PopModalAsync(false);
            main = App.MainPage;
            var rendered = new List<Page>();
            var chain = Chain(App.MainPage, rendered);
            foreach (var modal in App.MainPage.Navigation.ModalStack.ToList())
                chain = Chain(modal, rendered);
            BaseChain = chain;
            var now = new List<Page>(chain);
            foreach (var popup in PopupNavigation.Instance.PopupStack.ToList())
                now.AddRange(Chain(popup, rendered));

            foreach (var page in rendered)
                if (enabled.Add(page))
                    page.IsPlatformEnabled = true;
            foreach (var page in enabled.Where(p => !rendered.Contains(p)).ToList())
            {
                enabled.Remove(page);
                page.IsPlatformEnabled = false;
            }

            var before = shown;
            shown = now;
            var top = now[now.Count - 1];
            bool changed = top != Top || !before.SequenceEqual(now);
            if (top != Top)
                Console.WriteLine("[page] " + Describe(top));
            Top = top;
            foreach (var page in Enumerable.Reverse(before).Where(p => !now.Contains(p)).ToList())
                page.SendDisappearing();
            foreach (var page in now.Where(p => !before.Contains(p)).ToList())
                page.SendAppearing();
            foreach (var page in PopupNavigation.Instance.PopupStack.Prepend(chain[chain.Count - 1]).ToList())
                changed |= Load(page);
            return changed;
        }

        /// <summary>Web views on the page load their URL, as far as the page's events go: Navigating, then Navigated.</summary>
        bool Load(Page page)
        {
            bool any = false;
            foreach (var web in ((IElementController)page).Descendants().OfType<WebView>().ToList())
                if (web.IsVisible && web.Source is UrlWebViewSource source && (!loaded.TryGetValue(web, out var url) || url != source.Url))
                {
                    any = true;
                    loaded.AddOrUpdate(web, source.Url);
                    var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, source.Url);
                    ((IWebViewController)web).SendNavigating(navigating);
                    if (!navigating.Cancel)
                        ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, source.Url, WebNavigationResult.Success));
                }
            return any;
        }

        /// <summary>A page and the pages it shows, down to the one in view; every page with a renderer goes to rendered.</summary>
        static List<Page> Chain(Page page, List<Page> rendered)
        {
            var chain = new List<Page>();
            while (page != null)
            {
                chain.Add(page);
                rendered.Add(page);
                switch (page)
                {
                    case NavigationPage navigation:
                        rendered.AddRange(navigation.Navigation.NavigationStack);
                        page = navigation.CurrentPage;
                        break;
                    case Shell shell:
                        page = ShellPage(shell, rendered);
                        break;
                    case FlyoutPage flyout:
                        rendered.Add(flyout.Flyout);
                        page = flyout.Detail;
                        break;
                    case IPageContainer<Page> container:
                        page = container.CurrentPage;
                        break;
                    default:
                        page = null;
                        break;
                }
            }
            return chain;
        }

        /// <summary>The Shell's current content, made from its template, or the page pushed over it.</summary>
        static Page ShellPage(Shell shell, List<Page> rendered)
        {
            var section = shell.CurrentItem?.CurrentItem;
            var content = section?.CurrentItem;
            if (content == null)
                return null;
            var page = ((IShellContentController)content).GetOrCreateContent();
            var pushed = section.Stack.Where(p => p != null).ToList();
            if (pushed.Count == 0)
                return page;
            rendered.Add(page);
            rendered.AddRange(pushed);
            return pushed[pushed.Count - 1];
        }

        public static string Describe(Page page)
        {
            var title = page.Title;
            if (string.IsNullOrEmpty(title) && page.Parent is ShellContent content)
                title = content.Title;
            return page.GetType().Name + (string.IsNullOrEmpty(title) ? "" : ": " + title);
        }

        /// <summary>What a page shows, in order: the toolbar of its chain (when asked), then its views, list rows numbered.</summary>
        public List<Seen> Look(Page page, bool toolbar)
        {
            var names = FieldNames(page);
            var seen = new List<Seen>();
            if (toolbar)
                foreach (var owner in BaseChain)
                    foreach (var item in owner.ToolbarItems)
                        seen.Add(new Seen { Element = item, Name = NameOf(item, names), Value = item.Text, Indent = "" });
            Walk(page, seen, names, 0, "");
            return seen;
        }

        /// <summary>The Shell's flyout: its header's views and its items.</summary>
        public List<Seen> LookFlyout(Shell shell)
        {
            var names = FieldNames(shell);
            var seen = new List<Seen>();
            var header = ((IShellController)shell).FlyoutHeader;
            if (header != null)
                Walk(header, seen, names, 0, "");
            return seen;
        }

        public static IEnumerable<Element> FlyoutItems(Shell shell) =>
            ((IShellController)shell).GenerateFlyoutGrouping().SelectMany(group => group);

        public static string FlyoutTitle(Element item) =>
            item is BaseShellItem shellItem ? shellItem.Title : item is MenuItem menuItem ? menuItem.Text : null;

        /// <summary>The routes an item of the flyout answers to: its own and its current section's and content's.</summary>
        public static IEnumerable<string> FlyoutRoutes(Element item)
        {
            yield return Routing.GetRoute(item);
            if (item is ShellItem shellItem && shellItem.CurrentItem != null)
            {
                yield return Routing.GetRoute(shellItem.CurrentItem);
                if (shellItem.CurrentItem.CurrentItem != null)
                    yield return Routing.GetRoute(shellItem.CurrentItem.CurrentItem);
            }
        }

        void Walk(Element element, List<Seen> seen, Dictionary<Element, string> names, int row, string indent)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                return;
            if (!(element is VisualElement) && !(element is Cell))
                return;
            Seen here = null;
            if (!(element is Page))
            {
                here = new Seen { Element = element, Name = NameOf(element, names), Value = ValueOf(element), Row = row, Indent = indent };
                seen.Add(here);
            }
            switch (element)
            {
                case ListView list:
                    Walk(list.HeaderElement, seen, names, row, indent);
                    WalkRows(Rows(list), here, seen, names, indent);
                    Walk(list.FooterElement, seen, names, row, indent);
                    break;
                case ItemsView items:
                    WalkRows(Rows(items), here, seen, names, indent);
                    break;
                case Layout layout when BindableLayout.GetItemsSource(layout) != null:
                    var children = ((ILayoutController)layout).Children;
                    WalkRows(children.Select(child => new Row { Item = child.BindingContext, View = child }).ToList(), here, seen, names, indent);
                    break;
                default:
                    foreach (var child in element.LogicalChildren.ToList())
                        Walk(child, seen, names, row, indent);
                    break;
            }
        }

        void WalkRows(List<Row> rows, Seen list, List<Seen> seen, Dictionary<Element, string> names, string indent)
        {
            list.Value = rows.Count + (rows.Count == 1 ? " row" : " rows");
            for (int i = 0; i < rows.Count; i++)
                Walk(rows[i].View, seen, names, i + 1, indent + "  [" + (i + 1) + "] ");
        }

        /// <summary>The rows of a list, each made once from the item template and kept while its item stays in place.</summary>
        public List<Row> Rows(Element list)
        {
            var rows = new List<Row>();
            if (list is Layout layout)
            {
                foreach (var child in ((ILayoutController)layout).Children)
                    rows.Add(new Row { Item = child.BindingContext, View = child });
                return rows;
            }
            var source = list is ListView listView ? listView.ItemsSource : ((ItemsView)list).ItemsSource;
            bool grouped = list is ListView lv && lv.IsGroupingEnabled || list is GroupableItemsView gv && gv.IsGrouped;
            if (source != null)
            {
                int g = 0;
                foreach (var entry in source)
                {
                    if (grouped)
                    {
                        int i = 0;
                        if (entry is IEnumerable group)
                            foreach (var item in group)
                                rows.Add(new Row { Item = item, Group = g, Index = i++ });
                        g++;
                    }
                    else
                        rows.Add(new Row { Item = entry, Index = rows.Count });
                }
            }
            var old = made.GetValue(list, _ => new List<Row>());
            for (int i = 0; i < rows.Count; i++)
                rows[i].View = i < old.Count && Equals(old[i].Item, rows[i].Item) ? old[i].View : Make(list, rows[i].Item);
            made.AddOrUpdate(list, rows);
            return rows;
        }

        static Element Make(Element list, object item)
        {
            var template = list is ListView listView ? listView.ItemTemplate : ((ItemsView)list).ItemTemplate;
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, list);
            Element view;
            if (template != null)
                view = (Element)template.CreateContent();
            else if (list is ListView defaultList)
                view = defaultList.CreateDefaultCell(item);
            else
                view = new Label { Text = item?.ToString() };
            view.BindingContext = item;
            view.Parent = list;
            return view;
        }

        static string NameOf(Element element, Dictionary<Element, string> names) =>
            !string.IsNullOrEmpty(element.StyleId) ? element.StyleId : names.TryGetValue(element, out var name) ? name : null;

        /// <summary>Names of the views a page of the app keeps in fields (x:Name makes such fields; code-built pages have their own).</summary>
        static Dictionary<Element, string> FieldNames(Page page)
        {
            var names = new Dictionary<Element, string>();
            for (var type = page.GetType(); type.Assembly != typeof(Page).Assembly; type = type.BaseType)
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                    | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    if (typeof(Element).IsAssignableFrom(field.FieldType) && field.GetValue(page) is Element element && !names.ContainsKey(element))
                        names[element] = field.Name;
            return names;
        }

        static string ValueOf(Element element)
        {
            switch (element)
            {
                case Entry entry:
                    if (string.IsNullOrEmpty(entry.Text))
                        return string.IsNullOrEmpty(entry.Placeholder) ? "" : "(" + entry.Placeholder + ")";
                    return entry.IsPassword ? new string('•', entry.Text.Length) : entry.Text;
                case Editor editor:
                    return string.IsNullOrEmpty(editor.Text) && !string.IsNullOrEmpty(editor.Placeholder) ? "(" + editor.Placeholder + ")" : editor.Text;
                case SearchBar bar:
                    return string.IsNullOrEmpty(bar.Text) && !string.IsNullOrEmpty(bar.Placeholder) ? "(" + bar.Placeholder + ")" : bar.Text;
                case Label label:
                    return label.FormattedText != null ? label.FormattedText.ToString() : label.Text;
                case Button button:
                    return button.Text;
                case ImageButton imageButton:
                    return Source(imageButton.Source);
                case Image image:
                    return Source(image.Source);
                case Switch toggle:
                    return toggle.IsToggled ? "on" : "off";
                case CheckBox box:
                    return box.IsChecked ? "on" : "off";
                case Picker picker:
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count
                        ? picker.Items[picker.SelectedIndex] : "(" + picker.Title + ")";
                    return picker.Items.Count == 0 ? selected : selected + " [" + string.Join(" | ", picker.Items) + "]";
                case DatePicker date:
                    return date.Date.ToString("yyyy-MM-dd");
                case TimePicker time:
                    return time.Time.ToString(@"hh\:mm");
                case WebView web:
                    return web.Source is UrlWebViewSource url ? url.Url : web.Source is HtmlWebViewSource html ? "(html) " + html.Html : null;
                case ActivityIndicator activity:
                    return activity.IsRunning ? "running" : "stopped";
                case TextCell cell:
                    return cell.Text + (string.IsNullOrEmpty(cell.Detail) ? "" : " / " + cell.Detail);
                default:
                    return null;
            }
        }

        static string Source(ImageSource source)
        {
            switch (source)
            {
                case null:
                    return null;
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case FontImageSource font:
                    return "glyph " + string.Join(" ", (font.Glyph ?? "").Select(c => "U+" + ((int)c).ToString("X4")));
                case StreamImageSource _:
                    return "(image)";
                default:
                    return source.ToString();
            }
        }
    }
}
