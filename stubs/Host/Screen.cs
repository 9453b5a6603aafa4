// Prints what the phone shows: the page, its elements and lists, the alert, toasts, opened addresses and finished downloads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Plugin.Badge.Abstractions;
using Plugin.DownloadManager;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Solmedex.Host
{
    public static class Screen
    {
        public static List<string> Results { get; } = new List<string>();

        public static List<Page> Chain(bool popups = true)
        {
            var chain = new List<Page>();
            var main = Application.Current?.MainPage;
            var page = (popups ? PopupNavigation.Instance.PopupStack.LastOrDefault() : null)
                ?? main?.Navigation.ModalStack.LastOrDefault()
                ?? main;
            while (page != null)
            {
                chain.Add(page);
                page = page is NavigationPage nav ? nav.CurrentPage
                    : page is MasterDetailPage md ? md.Detail
                    : page is TabbedPage tabs ? tabs.CurrentPage
                    : null;
            }
            return chain;
        }

        public static string Render(IReadOnlyList<AlertArguments> alerts, List<string> errors)
        {
            var sb = new StringBuilder();
            var chain = Chain();
            var page = chain.LastOrDefault();
            if (page == null)
            {
                sb.AppendLine("(no page)");
            }
            else
            {
                sb.AppendLine("== " + page.GetType().FullName + (string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title));
            }
            foreach (var p in chain)
            {
                if (p is MasterDetailPage md && md.Master != null)
                {
                    var menu = Descendants(md.Master).OfType<ListView>().FirstOrDefault();
                    var items = menu == null ? new List<string>() : menu.TemplatedItems.Select(CellText).ToList();
                    sb.AppendLine("menu of " + md.GetType().Name + (md.IsPresented ? " (open)" : "") + ": " + string.Join(" | ", items));
                }
                if (p is TabbedPage tabs)
                {
                    sb.AppendLine("tabs: " + string.Join(" | ", tabs.Children.Select(t => Tab(t, t == tabs.CurrentPage))));
                }
            }
            if (page != null)
            {
                Walk(page, false, sb);
            }
            if (DependencyService.Get<ILodingPageService>() is LoadingPageService loading && loading.IsShown)
            {
                sb.AppendLine("(loading)");
            }
            if (alerts.Count > 0)
            {
                var a = alerts[0];
                sb.AppendLine("alert: " + a.Title + ": " + a.Message + " [" + string.Join("] [", new[] { a.Accept, a.Cancel }.Where(b => b != null)) + "]"
                    + (alerts.Count > 1 ? " (+" + (alerts.Count - 1) + " more)" : ""));
            }
            foreach (var toast in Take(MessageToast.Shown))
            {
                sb.AppendLine("toast: " + toast);
            }
            foreach (var opened in Take(Launcher.Opened))
            {
                sb.AppendLine("opened: " + opened);
            }
            foreach (var file in Take(HttpDownloadManager.Finished))
            {
                sb.AppendLine("downloaded: " + file);
            }
            foreach (var result in Take(Results))
            {
                sb.AppendLine("result: " + result);
            }
            foreach (var error in errors)
            {
                sb.AppendLine("error: " + error);
            }
            return sb.ToString().TrimEnd();
        }

        public static IEnumerable<Element> Descendants(Element root)
        {
            foreach (var child in root.LogicalChildren)
            {
                if (child is Cell)
                {
                    continue;
                }
                yield return child;
                foreach (var e in Descendants(child))
                {
                    yield return e;
                }
            }
        }

        public static bool IsHidden(Element element)
        {
            for (var e = element; e != null && !(e is Page); e = e.Parent)
            {
                if (e is VisualElement v && !v.IsVisible)
                {
                    return true;
                }
            }
            return false;
        }

        public static string Text(Element element)
        {
            switch (element)
            {
                case Label label:
                    if (label.FormattedText != null && string.IsNullOrEmpty(label.Text))
                    {
                        return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
                    }
                    return label.Text;
                case Button button:
                    return button.Text;
                default:
                    return null;
            }
        }

        public static string Name(Element element)
        {
            return element.GetType().Name + (string.IsNullOrEmpty(element.StyleId) ? "" : " " + element.StyleId);
        }

        public static string CellText(Cell cell)
        {
            if (cell is TextCell textCell)
            {
                return string.IsNullOrEmpty(textCell.Detail) ? textCell.Text : textCell.Text + " | " + textCell.Detail;
            }
            var view = (cell as ViewCell)?.View;
            if (view == null)
            {
                return "";
            }
            var parts = new List<string>();
            foreach (var e in Descendants(view).Prepend(view))
            {
                if (IsHidden(e))
                {
                    continue;
                }
                var value = Value(e);
                if (e is Button)
                {
                    parts.Add("[" + (string.IsNullOrEmpty(value) ? e.StyleId ?? "Button" : value) + "]");
                }
                else if (value != null)
                {
                    parts.Add(value);
                }
                else if (!string.IsNullOrEmpty(e.StyleId) && IsTappable(e))
                {
                    parts.Add("{" + e.StyleId + "}");
                }
            }
            return string.Join(" | ", parts);
        }

        private static void Walk(Element parent, bool hidden, StringBuilder sb)
        {
            foreach (var e in parent.LogicalChildren)
            {
                if (e is Cell)
                {
                    continue;
                }
                var isHidden = hidden || (e is VisualElement v && !v.IsVisible);
                var value = Value(e);
                if (value != null || !string.IsNullOrEmpty(e.StyleId) || IsTappable(e))
                {
                    sb.Append("  ").Append(isHidden ? "(hidden) " : "").Append(Name(e));
                    sb.Append(value == null ? "" : ": " + value).Append(IsTappable(e) ? " (tap)" : "");
                    sb.AppendLine(e is VisualElement { IsEnabled: false } ? " (disabled)" : "");
                }
                if (e is ListView list)
                {
                    Items(list, sb);
                }
                Walk(e, isHidden, sb);
            }
        }

        private static void Items(ListView list, StringBuilder sb)
        {
            var cells = list.TemplatedItems;
            var selected = -1;
            for (int i = 0; i < cells.Count && list.SelectedItem != null; i++)
            {
                if (Equals(cells[i].BindingContext, list.SelectedItem))
                {
                    selected = i;
                    break;
                }
            }
            int from = 0, to = cells.Count;
            if (cells.Count > 15)
            {
                from = Math.Max(0, selected - 5);
                to = Math.Min(cells.Count, from + 11);
            }
            sb.Append(from > 0 ? "    ...\n" : "");
            for (int i = from; i < to; i++)
            {
                sb.AppendLine("    [" + i + "] " + (i == selected ? "* " : "") + CellText(cells[i]));
            }
            sb.Append(to < cells.Count ? "    ...\n" : "");
        }

        private static string Value(Element e)
        {
            switch (e)
            {
                case Label _:
                    return Text(e);
                case Button button:
                    return button.Text ?? "";
                case InputView input:
                    return "\"" + input.Text + "\"" + (string.IsNullOrEmpty(input.Placeholder) ? "" : " (" + input.Placeholder + ")");
                case Switch toggle:
                    return toggle.IsToggled ? "on" : "off";
                case Picker picker:
                    var items = picker.ItemsDisplay;
                    var chosen = picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? items[picker.SelectedIndex] : "-";
                    return chosen + (string.IsNullOrEmpty(picker.Title) ? "" : " (" + picker.Title + ")") + "  {" + string.Join(", ", items.Select((t, i) => i + ": " + t)) + "}";
                case ListView list:
                    return list.TemplatedItems.Count + " items";
                case BadgeView badge:
                    return badge.BadgeText ?? "";
                case Image { Source: StreamImageSource }:
                    return "(picture)";
                case ActivityIndicator indicator:
                    return indicator.IsRunning ? "running" : null;
                default:
                    return null;
            }
        }

        private static bool IsTappable(Element e)
        {
            return e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
        }

        private static string Tab(Page page, bool current)
        {
            var badge = TabBadge.GetBadgeText(page);
            return (current ? "*" : "") + page.Title + (string.IsNullOrEmpty(badge) ? "" : " (" + badge + ")");
        }

        private static List<string> Take(List<string> list)
        {
            lock (list)
            {
                var taken = list.ToList();
                list.Clear();
                return taken;
            }
        }
    }
}
