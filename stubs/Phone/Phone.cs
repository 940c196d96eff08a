// Stand-in for the phone: it installs the platform (Platform.cs), starts the app, prints the page
// on top as text and carries out the typed commands on it. A plain stand-in for a device and its
// renderer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using BralaVex;
using BralaVex.Contracts;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;

namespace Phone
{
    public class Phone
    {
        /// <summary>
        /// Uses a fixed 360 by 640 screen, on which every page is laid out, where a real device
        /// reports its own size.
        /// </summary>
        public const double ScreenWidth = 360;
        public const double ScreenHeight = 640;
        static readonly PropertyInfo IsPlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        static Phone current;
        readonly MainLoop loop = new MainLoop();
        readonly StringBuilder output = new StringBuilder();
        readonly List<Action<string>> actions = new List<Action<string>>();
        PlatformServices services;
        Page shown;
        StringBuilder screen;
        bool inHeader;

        public Application App { get; private set; }
        public bool Quit => services.Quit;

        /// <summary>
        /// Installs the platform, creates the app and starts it; returns what it printed.
        /// </summary>
        public string Start()
        {
            services = new PlatformServices(loop, Print);
            Device.PlatformServices = services;
            Device.Info = new ScreenInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IBaseUrl, BaseUrl>();
            if (current == null)
                MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Phone), Page.AlertSignalName, (page, alert) =>
                {
                    current.Print("alert: " + alert.Title + ": " + alert.Message + " [" + alert.Cancel + "]");
                    // Every alert is answered with false, as if cancelled, without waiting. A
                    // device instead keeps the dialog open until a button is pressed.
                    alert.SetResult(false);
                });
            current = this;
            global::BralaVex.App.DisplayScreenHeight = ScreenHeight;
            return Do(() =>
            {
                App = new App();
                App.SendStart();
            });
        }

        /// <summary>
        /// Carries out one typed command and returns what was printed, the screen last.
        /// </summary>
        public string Run(string line)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string command = words.Length > 0 ? words[0] : "show";
            switch (command)
            {
                case "offline":
                case "online":
                    return Do(() => CrossConnectivity.Current.IsConnected = command == "online");
                case "wait":
                    double.TryParse(words.Length > 1 ? words[1] : "1", System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double seconds);
                    return Do(() => { }, Math.Max(seconds, 0.1));
                case "show":
                    return Do(() => { });
                case "back":
                    return Do(Back);
                case "quit":
                    services.QuitApplication();
                    return "";
                case "tap":
                case "type":
                case "enter":
                case "pick":
                case "scroll":
                case "pinch":
                    if (words.Length < 2 || !int.TryParse(words[1], out int n) || n < 1 || n > actions.Count)
                        return "no such number\n";
                    var act = actions[n - 1];
                    return Do(() => act(command + " " + (words.Length > 2 ? words[2] : "")));
                default:
                    return "commands: tap N, type N TEXT, enter N, pick N I, scroll N, pinch N SCALE, back, offline, online, wait S, show, quit\n";
            }
        }

        void Print(string line)
        {
            lock (output)
                output.AppendLine(line);
        }

        /// <summary>
        /// Runs the action on the main thread, lets the app settle (or runs it for the given
        /// seconds), then prints the screen.
        /// </summary>
        public string Do(Action action, double seconds = 0)
        {
            loop.Post(_ => action(), null);
            loop.Pump(TimeSpan.FromSeconds(seconds > 0 ? seconds : 15), Show, seconds <= 0);
            Render();
            Print(screen.ToString());
            lock (output)
            {
                string text = output.ToString();
                output.Clear();
                return text;
            }
        }

        void Back()
        {
            // When no page handles back, this stub only prints a note. On Android, an unhandled
            // back press on the root finishes the activity.
            var modal = App.MainPage.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    App.MainPage.Navigation.PopModalAsync();
            }
            else if (!App.MainPage.SendBackButtonPressed())
                Print("(the app stays open)");
        }

        #region Rendering
        /// <summary>
        /// The renderer's part while the app runs: the pages and views on screen become
        /// platform-enabled, the page on top gets Appearing and the one it replaced Disappearing.
        /// </summary>
        void Show()
        {
            if (App?.MainPage == null)
                return;
            Page top = App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
            Enable(top);
            Page leaf = Leaf(top);
            if (leaf != shown)
            {
                shown?.SendDisappearing();
                shown = leaf;
                App.MainPage.SendAppearing();
                leaf.SendAppearing();
            }
        }

        /// <summary>
        /// Lays the page on top out and writes the screen anew, with a number for each thing a
        /// user can act on.
        /// </summary>
        void Render()
        {
            Show();
            Page top = App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
            top.Layout(new Rectangle(0, 0, ScreenWidth, ScreenHeight));
            screen = new StringBuilder();
            actions.Clear();
            screen.AppendLine("----------------------------------------");
            WritePage(top);
        }

        static Page Leaf(Page page)
        {
            if (page is NavigationPage nav) return Leaf(nav.CurrentPage);
            return page;
        }

        static void Enable(Element element)
        {
            if (element is VisualElement visual && !(bool)IsPlatformEnabled.GetValue(visual))
                IsPlatformEnabled.SetValue(visual, true);
            foreach (var child in Children(element))
                Enable(child);
        }

        static IEnumerable<Element> Children(Element element)
        {
            return Parts(element).Where(e => e != null);
        }

        static IEnumerable<Element> Parts(Element element)
        {
            switch (element)
            {
                case NavigationPage nav: return new[] { nav.CurrentPage };
                case MasterDetailPage md: return new[] { md.Detail };
                case TabbedPage tabs: return tabs.Children;
                case ContentPage page: return new[] { page.Content };
                case ScrollView scroll: return new[] { scroll.Content };
                case ContentView content: return new[] { content.Content };
                case Layout layout: return ((IElementController)layout).LogicalChildren;
                default: return new Element[0];
            }
        }

        void WritePage(Page page)
        {
            switch (page)
            {
                case NavigationPage nav:
                    WritePage(nav.CurrentPage);
                    return;
                case MasterDetailPage md:
                    Line("== " + md.Title + " ==");
                    WritePage(md.Detail);
                    return;
                case TabbedPage tabs:
                    Line("tabs: " + string.Join(" | ", tabs.Children.Select(tab =>
                        Act(_ => tabs.CurrentPage = tab) + tab.Title + (tab == tabs.CurrentPage ? " *" : ""))));
                    WritePage(tabs.CurrentPage);
                    return;
                default:
                    Line("== " + page.Title + " ==");
                    foreach (var child in Children(page))
                        Write(child, "");
                    return;
            }
        }

        /// <summary>
        /// Writes a visible view and what it holds, one line each; in a row (line == false) the
        /// parts are joined on the row's line.
        /// </summary>
        void Write(Element element, string indent, List<string> row = null)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            string text = Describe(element);
            if (text != null)
            {
                if (row != null) row.Add(text);
                else Line(indent + text);
            }
            if (element is ListView list)
                WriteList(list, indent + "  ");
            else if (element is WebView web)
                WriteWeb(web, indent + "  ");
            else
                foreach (var child in Children(element))
                    Write(child, indent, row);
        }

        string Describe(Element element)
        {
            switch (element)
            {
                case Entry entry:
                    return Act(c => TextInput(entry, c)) + "entry: " + entry.Text + (string.IsNullOrEmpty(entry.Text) ? "(" + entry.Placeholder + ")" : "");
                case SearchBar search:
                    return Act(c => TextInput(search, c)) + "search: " + search.Text + (string.IsNullOrEmpty(search.Text) ? "(" + search.Placeholder + ")" : "");
                case Button button:
                    return Act(_ => ((IButtonController)button).SendClicked()) + "button: " + button.Text;
                case Picker picker:
                    return Act(c =>
                    {
                        if (c.StartsWith("pick") && int.TryParse(c.Substring(5), out int index))
                            picker.SelectedIndex = index;
                    }) + "picker " + picker.Title + ": " +
                        string.Join(" / ", picker.Items.Select((item, i) => i + "=" + item + (i == picker.SelectedIndex ? " *" : "")));
                case ActivityIndicator indicator:
                    return indicator.IsRunning ? "(loading…)" : null;
                case Map map:
                    return "map: " + string.Join("; ", map.Pins.Select(p => "pin " + p.Label.Trim() + " at " + p.Position.Latitude + "," + p.Position.Longitude + " (" + p.Address + ")"));
                case Label label:
                    return Tappable(label) + (label.FormattedText?.ToString() ?? label.Text);
                case Image image:
                    string source = image.Source is FileImageSource file ? file.File : image.Source is UriImageSource uri ? uri.Uri?.OriginalString : "";
                    string scale = image.Scale != 1 ? " (zoom x" + image.Scale.ToString("0.##") + ")" : "";
                    return Tappable(image) + "image: " + source + scale;
                default:
                    return null;
            }
        }

        /// <summary>
        /// A number for a view with a tap gesture; a pinch goes to the nearest view that takes it.
        /// </summary>
        string Tappable(View view)
        {
            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            var pinchView = Ancestors(view).FirstOrDefault(v => v.GestureRecognizers.OfType<PinchGestureRecognizer>().Any());
            if (taps.Count == 0 && pinchView == null)
                return "";
            return Act(c =>
            {
                if (c.StartsWith("pinch"))
                {
                    if (pinchView != null && double.TryParse(c.Substring(6), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double scale))
                        Pinch(pinchView, scale);
                }
                else
                    taps.ForEach(t => t.SendTapped(view));
            });
        }

        static IEnumerable<View> Ancestors(Element element)
        {
            for (; element != null; element = element.Parent)
                if (element is View view)
                    yield return view;
        }

        static void Pinch(View view, double scale)
        {
            var controller = (IPinchGestureController)view.GestureRecognizers.OfType<PinchGestureRecognizer>().First();
            // A pinch here is a single update at the centre of the view. A device sends a stream
            // of updates from where the fingers are.
            var origin = new Point(0.5, 0.5);
            controller.SendPinchStarted(view, origin);
            controller.SendPinch(view, scale, origin);
            controller.SendPinchEnded(view);
        }

        static void TextInput(InputView input, string command)
        {
            if (command.StartsWith("type"))
                input.Text = command.Substring(5);
            else if (command.StartsWith("enter") && input is SearchBar search)
                ((ISearchBarController)search).OnSearchButtonPressed();
            else if (command.StartsWith("enter") && input is Entry entry)
                ((IEntryController)entry).SendCompleted();
        }

        void WriteList(ListView list, string indent)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.Header is View header)
                Write(header, indent);
            if (!list.IsGroupingEnabled)
            {
                for (int i = 0; i < items.Count; i++)
                    WriteRow(list, items[i], -1, i, indent);
                return;
            }
            for (int g = 0; g < items.Count; g++)
            {
                var group = items.GetGroup(g);
                var headerCell = group.HeaderContent;
                var headerTaps = headerCell is ViewCell viewCell ? new[] { viewCell.View }.Concat(viewCell.View.Descendants().OfType<View>()) : new View[0];
                string number = Act(_ =>
                {
                    foreach (var v in headerTaps.ToList())
                        foreach (var tap in v.GestureRecognizers.OfType<TapGestureRecognizer>())
                            tap.SendTapped(v);
                });
                // The header's own taps go with its number.
                var parts = new List<string>();
                inHeader = true;
                WriteCell(headerCell, parts);
                inHeader = false;
                Line(indent + number + "group: " + string.Join(" | ", parts.Where(p => p != "")));
                for (int i = 0; i < group.Count; i++)
                    WriteRow(list, group[i], g, i, indent + "  ");
            }
        }

        void WriteRow(ListView list, Cell cell, int group, int index, string indent)
        {
            string number = Act(command =>
            {
                if (command.StartsWith("scroll"))
                {
                    var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    var last = list.IsGroupingEnabled ? cells.GetGroup(cells.Count - 1).LastOrDefault() : cells.LastOrDefault();
                    if (last != null) list.SendCellAppearing(last);
                }
                else if (group < 0)
                    list.NotifyRowTapped(index, cell);
                else
                    list.NotifyRowTapped(group, index, cell);
            });
            var parts = new List<string>();
            WriteCell(cell, parts);
            Line(indent + number + "row: " + string.Join(" | ", parts.Where(p => p != "")));
        }

        void WriteCell(Cell cell, List<string> parts)
        {
            switch (cell)
            {
                case TextCell text:
                    parts.Add(text.Text);
                    if (!string.IsNullOrEmpty(text.Detail)) parts.Add(text.Detail);
                    break;
                case ViewCell view:
                    Enable(view.View);
                    Write(view.View, "", parts);
                    break;
            }
        }

        void WriteWeb(WebView web, string indent)
        {
            switch (web.Source)
            {
                case HtmlWebViewSource html:
                    // Only links, images and text blocks of the HTML are listed. No script runs
                    // and no style applies, unlike a browser-backed WebView.
                    string body = Regex.Replace(html.Html ?? "", "<(style|head)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foreach (Match link in Regex.Matches(body, "<a\\s[^>]*href=[\"']([^\"']*)[\"'][^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
                    {
                        string url = link.Groups[1].Value;
                        Line(indent + Act(_ => Navigate(web, url)) + "link: " + Plain(link.Groups[2].Value) + " -> " + url);
                    }
                    foreach (Match image in Regex.Matches(body, "<img\\s[^>]*src=[\"']([^\"']*)[\"']", RegexOptions.IgnoreCase))
                        Line(indent + "image: " + WebUtility.HtmlDecode(image.Groups[1].Value));
                    foreach (string block in Regex.Split(body, "</(?:p|h\\d|div|li)>|<br\\s*/?>", RegexOptions.IgnoreCase))
                    {
                        string text = Plain(block);
                        if (text != "") Line(indent + text);
                    }
                    break;
                case UrlWebViewSource url:
                    if (!string.IsNullOrEmpty(url.Url)) Line(indent + "web: " + url.Url);
                    break;
            }
        }

        void Navigate(WebView web, string url)
        {
            var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, url);
            ((IWebViewController)web).SendNavigating(args);
            // No page is loaded and Navigated is never raised, unlike a real WebView, which loads
            // the address and then raises Navigated.
            if (!args.Cancel)
                Print("navigated: " + url);
        }

        static string Plain(string html)
        {
            return Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]+>", " ")), "\\s+", " ").Trim();
        }

        string Act(Action<string> action)
        {
            if (inHeader)
                return "";
            actions.Add(action);
            return "[" + actions.Count + "] ";
        }

        void Line(string text) => screen.AppendLine(text);
        #endregion
    }
}
