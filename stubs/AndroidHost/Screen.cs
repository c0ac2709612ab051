// Stand-in for what Xamarin.Forms' Android renderers put on the phone's screen: prints the page the user sees as text
// and numbers what can be used; shows alerts, action sheets, prompts and the UserDialogs loading dialog; and, as the
// renderers do, raises page and list-row appearing, enables the shown pages, reports scroll requests finished and
// starts WebView loads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PriroBex.Core.Presentation.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PriroBex.Droid
{
    // Something on the screen that can be used: a view, toolbar item, or a list or table row (Item is the cell).
    public class Usable
    {
        public object Item;
        public ListView List;
        public TableView Table;
        public int Section, Row;
    }

    public static class Screen
    {
        public static readonly List<Usable> Usables = new List<Usable>();
        public static readonly List<object> Dialogs = new List<object>();
        public static volatile string Loading;
        public static bool InBackground;
        static readonly ConditionalWeakTable<ListView, HashSet<object>> AppearedItems = new ConditionalWeakTable<ListView, HashSet<object>>();
        static readonly ConditionalWeakTable<WebView, WebViewLoader.State> WebViews = new ConditionalWeakTable<WebView, WebViewLoader.State>();
        static readonly List<Action> Appearing = new List<Action>();
        static readonly ConditionalWeakTable<NavigationPage, object> Popping = new ConditionalWeakTable<NavigationPage, object>();
        static readonly ConditionalWeakTable<ScrollView, object> Scrolling = new ConditionalWeakTable<ScrollView, object>();
        static List<Page> _Shown = new List<Page>();
        static bool _Changed;

        public static void Init()
        {
            // Alerts, action sheets and prompts are only recorded in Dialogs for the text screen
            // to show; Xamarin.Forms on Android subscribes to these same signals and opens a
            // native dialog for each.
            MessagingCenter.Subscribe<Page, AlertArguments>(Dialogs, Page.AlertSignalName, (page, args) => Dialogs.Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Dialogs, Page.ActionSheetSignalName, (page, args) => Dialogs.Add(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(Dialogs, Page.PromptSignalName, (page, args) => Dialogs.Add(args));
        }

        // The pages from the top modal (or the main page) down to the one shown: the menu when the flyout is open.
        public static List<Page> Path()
        {
            var path = new List<Page>();
            for (var page = Host.App.NavigationProxy.ModalStack.LastOrDefault() ?? Host.App.MainPage; page != null;
                 page = page is FlyoutPage flyout ? (flyout.IsPresented ? flyout.Flyout : flyout.Detail) : (page as IPageContainer<Page>)?.CurrentPage)
                path.Add(page);
            return path;
        }

        // The screen's text, and whether building it changed the app (then the caller settles and builds again).
        public static (string Text, bool Changed) Build()
        {
            _Changed = false;
            Usables.Clear();
            Maps.DisposeLeft();
            var path = Path();
            UpdateShown(path.FirstOrDefault());
            var o = new List<string> { new string('=', 72) };
            if (path.Count == 0)
                o.Add("(no page)");
            else
            {
                var page = path.Last();
                var flyout = path.OfType<FlyoutPage>().FirstOrDefault();
                o.Add("# " + page.Title
                    + (flyout == null ? "" : flyout.IsPresented ? "   (menu open)" : "   [menu]")
                    + (path.OfType<NavigationPage>().Any(n => n.StackDepth > 1) ? "   [back]" : "")
                    + (Host.App.NavigationProxy.ModalStack.Count > 0 ? "   (modal)" : ""));
                // A toolbar item shows its icon on the phone where it has one: its file name follows the text.
                var tools = path.SelectMany(p => p.ToolbarItems).ToList();
                if (tools.Count > 0)
                    o.Add("toolbar: " + string.Join("   ", tools.Select(t => (t.IsEnabled ? Number(new Usable { Item = t }) + t.Text : t.Text + " (disabled)")
                        + (t.IconImageSource is FileImageSource icon && !string.IsNullOrEmpty(icon.File) ? " (" + icon.File + ")" : ""))));
                o.Add(new string('-', 72));
                Walk(page, o);
            }
            if (Loading != null)
                o.Add("(( loading: " + Loading + " ))");
            ShowDialog(o);
            if (InBackground)
                o.Add("(the app is in the background: the next command resumes it)");
            _Changed |= Appearing.Count > 0;
            foreach (var appearing in Appearing)
                appearing();
            Appearing.Clear();
            return (string.Join("\n", o) + "\n", _Changed);
        }

        // As Android's navigation renderer, a pop shows the page below (Appearing) before the pop's task completes.
        static void Pop(object sender, NavigationRequestedEventArgs args)
        {
            var stack = ((NavigationPage)sender).Navigation.NavigationStack;
            async Task<bool> Shown()
            {
                await Task.Yield();
                args.Page.SendDisappearing();
                stack[stack.Count - 2].SendAppearing();
                return true;
            }
            if (stack.Count > 1 && stack.Last() == args.Page)
                args.Task = Shown();
        }

        // Pages that stop or start being shown get Disappearing/Appearing, as the renderers send them.
        static void UpdateShown(Page top)
        {
            var shown = new List<Page>();
            void Add(Page page)
            {
                if (page == null || shown.Contains(page))
                    return;
                shown.Add(page);
                if (page is NavigationPage navigation && Popping.TryAdd(navigation, null))
                    ((INavigationPageController)navigation).PopRequested += Pop;
                if (page is FlyoutPage flyout)
                {
                    Add(flyout.Flyout);
                    Add(flyout.Detail);
                }
                else
                    Add((page as IPageContainer<Page>)?.CurrentPage);
            }
            Add(top);
            foreach (var page in Enumerable.Reverse(_Shown).Where(p => !shown.Contains(p)).ToList())
            {
                page.SendDisappearing();
                _Changed = true;
            }
            foreach (var page in shown.Where(p => !_Shown.Contains(p)))
            {
                page.IsPlatformEnabled = true;
                page.SendAppearing();
                _Changed = true;
            }
            _Shown = shown;
        }

        static void Walk(Element element, List<string> o)
        {
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity == 0))
                return;
            // A grid child covered by a later one in the same cell is not seen.
            if (element.Parent is Grid grid && grid.Children.Skip(grid.Children.IndexOf((View)element) + 1)
                .Any(c => c.IsVisible && Grid.GetRow(c) == Grid.GetRow((View)element) && Grid.GetColumn(c) == Grid.GetColumn((View)element)))
                return;
            if (element is View view && view.IsEnabled && (view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() || view is NControl.Abstractions.NControlView)
                && !(view is Button || view is InputView || view is Switch || view is Picker || view is DatePicker))
                Block(o, new Usable { Item = view }, inner => Show(element, inner));
            else
                Show(element, o);
        }

        static void Show(Element element, List<string> o)
        {
            switch (element)
            {
                case Label x: Text(o, x.FormattedText?.ToString() ?? x.Text); break;
                case ListButton x: Text(o, x.Text); break; // not clickable on Android: the row gets the tap
                case Button x: Control(o, x, "button: " + x.Text + ((x.ImageSource as FileImageSource)?.File is string image ? " (" + image + ")" : "")); break;
                case Entry x: Control(o, x, "entry: " + Quote(x.IsPassword ? new string('*', x.Text?.Length ?? 0) : x.Text, x.Placeholder)); break;
                case Editor x: Control(o, x, "editor: " + Quote(x.Text, x.Placeholder)); break;
                case SearchBar x: Control(o, x, "search: " + Quote(x.Text, x.Placeholder)); break;
                case Switch x: Control(o, x, "switch: " + (x.IsToggled ? "on" : "off")); break;
                case Picker x:
                    Control(o, x, "picker" + (string.IsNullOrEmpty(x.Title) ? "" : " " + x.Title) + ": "
                        + (x.SelectedIndex >= 0 && x.SelectedIndex < x.Items.Count ? x.Items[x.SelectedIndex] : "-")
                        + "   {" + string.Join(" | ", x.Items.Select((item, i) => i + " " + item)) + "}");
                    break;
                case DatePicker x: Control(o, x, "date: " + x.Date.ToString("yyyy-MM-dd")); break;
                case Image x:
                    if (x.Source != null)
                        o.Add("image: " + ((x.Source as FileImageSource)?.File ?? (x.Source as UriImageSource)?.Uri?.ToString() ?? x.Source.GetType().Name));
                    break;
                case ActivityIndicator x:
                    if (x.IsRunning)
                        o.Add("(loading...)");
                    break;
                case PdfReaderView x:
                    o.Add("pdf: " + x.PdfDocumentFilePath);
                    // The text a simple PDF shows: its (string) Tj operators.
                    if (File.Exists(x.PdfDocumentFilePath))
                        foreach (Match text in Regex.Matches(File.ReadAllText(x.PdfDocumentFilePath, Encoding.Latin1), @"\(((?:\\.|[^\\)])*)\)\s*Tj"))
                            o.Add("  " + Regex.Replace(text.Groups[1].Value, @"\\(.)", "$1"));
                    break;
                case WebView x:
                    var state = WebViews.GetValue(x, key => new WebViewLoader.State());
                    _Changed |= WebViewLoader.Update(x, state);
                    o.Add("web: " + (state.Loading == null ? state.Address : state.Loading + " (loading)"));
                    Text(o, state.Text, "  ");
                    break;
                case ListView x: List(x, o); break;
                case TableView x:
                    for (int s = 0; s < x.Model.GetSectionCount(); s++)
                    {
                        Text(o, x.Model.GetSectionTitle(s), "== ");
                        for (int r = 0; r < x.Model.GetRowCount(s); r++)
                            Row(o, new Usable { Item = x.Model.GetCell(s, r), Table = x, Section = s, Row = r });
                    }
                    break;
                case Xamarin.Forms.Maps.Map x: _Changed |= Maps.Show(x, o); break;
                case ScrollView x:
                    // As Android's scroll view renderer, a scroll request is done at once and reported finished.
                    if (Scrolling.TryAdd(x, null))
                        x.ScrollToRequested += (sender, args) => ((IScrollViewController)sender).SendScrollFinished();
                    goto default;
                default:
                    foreach (var child in ((IElementController)element).LogicalChildren)
                        Walk(child, o);
                    break;
            }
        }

        static void List(ListView list, List<string> o)
        {
            var controller = (IListViewController)list;
            if (controller.HeaderElement != null)
                Walk(controller.HeaderElement, o);
            var items = list.TemplatedItems;
            if (list.IsGroupingEnabled)
                for (int g = 0; g < items.Count; g++)
                {
                    var group = ((ITemplatedItemsList<Cell>)items).GetGroup(g);
                    var header = new List<string>();
                    if (group.HeaderContent != null)
                        ShowCell(group.HeaderContent, header);
                    o.AddRange(header.Select(line => "== " + line));
                    Rows(list, g, (IReadOnlyList<Cell>)group, o);
                }
            else
                Rows(list, -1, items, o);
            if (controller.FooterElement != null)
                Walk(controller.FooterElement, o);
        }

        static void Rows(ListView list, int group, IReadOnlyList<Cell> cells, List<string> o)
        {
            var appeared = AppearedItems.GetOrCreateValue(list);
            for (int i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                // Each item raises ItemAppearing once per list, keyed by its binding context, the
                // first time it is listed, and the calls run only after the screen's text is
                // built. Android's list adapter raises it each time a row is bound as it scrolls
                // into view, and only for rows on screen. Here every row counts as shown at once,
                // not just those in view.
                if (appeared.Add(cell.BindingContext ?? cell))
                    Appearing.Add(() => ((IListViewController)list).SendCellAppearing(cell));
                Row(o, new Usable { Item = cell, List = list, Section = group, Row = i });
            }
        }

        static void Row(List<string> o, Usable row)
        {
            var cell = (Cell)row.Item;
            if (cell.IsEnabled)
                Block(o, row, inner => ShowCell(cell, inner));
            else
                ShowCell(cell, o);
        }

        static void ShowCell(Cell cell, List<string> o)
        {
            switch (cell)
            {
                case SwitchCell x: o.Add(x.Text + ": " + (x.On ? "on" : "off")); break;
                case EntryCell x: o.Add(x.Label + ": " + Quote(x.Text, x.Placeholder)); break;
                case TextCell x:
                    Text(o, x.Text);
                    Text(o, x.Detail);
                    break;
                case ViewCell x:
                    if (x.View != null)
                        Walk(x.View, o);
                    break;
            }
        }

        static void ShowDialog(List<string> o)
        {
            switch (Dialogs.LastOrDefault())
            {
                case AlertArguments x:
                    o.Add("!! alert: " + x.Title);
                    Text(o, x.Message, "   ");
                    o.Add("   answer: " + Choices(AlertChoices(x)));
                    break;
                case ActionSheetArguments x:
                    o.Add("!! choose: " + x.Title);
                    o.Add("   answer: " + Choices(SheetChoices(x)));
                    break;
                case PromptArguments x:
                    o.Add("!! prompt: " + x.Title);
                    Text(o, x.Message, "   ");
                    o.Add("   answer <text> (" + x.Accept + "), or back (" + x.Cancel + ")" + (string.IsNullOrEmpty(x.Placeholder) ? "" : "; hint: " + x.Placeholder));
                    break;
            }
        }

        public static List<string> AlertChoices(AlertArguments alert) => new[] { alert.Accept, alert.Cancel }.Where(c => c != null).ToList();

        public static List<string> SheetChoices(ActionSheetArguments sheet) =>
            (sheet.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(c => c != null).ToList();

        static string Choices(List<string> choices) => string.Join("   ", choices.Select((c, i) => (i + 1) + "=" + c));

        static string Number(Usable usable)
        {
            Usables.Add(usable);
            return "[" + Usables.Count + "] ";
        }

        // A usable thing: its number, then what it shows, indented under the number.
        public static void Block(List<string> o, Usable usable, Action<List<string>> show)
        {
            var number = Number(usable);
            var inner = new List<string>();
            show(inner);
            if (inner.Count == 0)
                inner.Add("(tap)");
            for (int i = 0; i < inner.Count; i++)
                o.Add((i == 0 ? number : new string(' ', number.Length)) + inner[i]);
        }

        static void Control(List<string> o, VisualElement view, string text)
        {
            if (view.IsEnabled)
                Block(o, new Usable { Item = view }, inner => inner.Add(text));
            else
                o.Add(text + " (disabled)");
        }

        static void Text(List<string> o, string text, string indent = "")
        {
            if (!string.IsNullOrWhiteSpace(text))
                o.AddRange(text.Trim().Split('\n').Select(line => indent + line.TrimEnd()));
        }

        static string Quote(string text, string placeholder) => "\"" + text + "\"" + (string.IsNullOrEmpty(placeholder) ? "" : " (" + placeholder + ")");
    }

    sealed class UserDialogs_Android : IUserDialogs
    {
        /// <summary>
        /// Only the title is kept, with null turned into an empty string so that Loading stays
        /// non-null while the dialog is up; the Acr.UserDialogs Android implementation opens a
        /// progress dialog instead.
        /// </summary>
        public void ShowLoading(string title = null) => Screen.Loading = title ?? "";

        public void HideLoading() => Screen.Loading = null;
    }
}
