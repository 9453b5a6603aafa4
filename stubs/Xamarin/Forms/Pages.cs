// Stands in for the Xamarin.Forms application, pages and navigation (stacks, modals, appearing, alerts).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>
    /// Imitates Xamarin.Forms navigation with lists kept in memory. Pushes and pops complete
    /// synchronously, the animated flag is ignored, and appearing and disappearing are sent
    /// directly as pages change. INavigation here lacks the PopToRootAsync, InsertPageBefore and
    /// RemovePage members of Xamarin.Forms, and NavigationPage raises no Pushed or Popped events.
    /// </summary>
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }

        IReadOnlyList<Page> ModalStack { get; }

        Task PushAsync(Page page, bool animated = true);

        Task<Page> PopAsync(bool animated = true);

        Task PushModalAsync(Page page, bool animated = true);

        Task<Page> PopModalAsync(bool animated = true);
    }

    internal sealed class NavigationProxy : INavigation
    {
        public static readonly NavigationProxy Modal = new NavigationProxy(null);
        private readonly NavigationPage owner;

        public NavigationProxy(NavigationPage owner)
        {
            this.owner = owner;
        }

        public IReadOnlyList<Page> NavigationStack
        {
            get { return owner?.Stack ?? new List<Page>(); }
        }

        public IReadOnlyList<Page> ModalStack
        {
            get { return Application.Current.ModalStack; }
        }

        public Task PushAsync(Page page, bool animated = true)
        {
            return owner == null ? PushModalAsync(page) : owner.PushAsync(page);
        }

        public Task<Page> PopAsync(bool animated = true)
        {
            return owner == null ? PopModalAsync() : owner.PopAsync();
        }

        public Task PushModalAsync(Page page, bool animated = true)
        {
            Application.Current.PushModal(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync(bool animated = true)
        {
            return Task.FromResult(Application.Current.PopModal());
        }
    }

    public class AlertArguments
    {
        public AlertArguments(string title, string message, string accept, string cancel)
        {
            Title = title;
            Message = message;
            Accept = accept;
            Cancel = cancel;
        }

        public string Title { get; }

        public string Message { get; }

        public string Accept { get; }

        public string Cancel { get; }

        public TaskCompletionSource<bool> Result { get; } = new TaskCompletionSource<bool>();

        public void SetResult(bool result)
        {
            Result.TrySetResult(result);
        }
    }

    public class Page : VisualElement
    {
        public const string AlertSignalName = "Xamarin.SendAlert";
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page));
        /// <summary>
        /// No change callback is attached, so setting IsBusy sends no busy message through
        /// MessagingCenter, unlike Xamarin.Forms.
        /// </summary>
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(Page), false);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public Thickness Padding { get; set; }

        public FileImageSource Icon { get; set; }

        internal bool Appeared { get; private set; }

        internal virtual IEnumerable<Page> ShownPages
        {
            get { return new Page[0]; }
        }

        public void SendAppearing()
        {
            if (Appeared)
            {
                return;
            }
            Appeared = true;
            OnAppearing();
            foreach (var page in ShownPages.ToList())
            {
                page.SendAppearing();
            }
        }

        public void SendDisappearing()
        {
            if (!Appeared)
            {
                return;
            }
            Appeared = false;
            foreach (var page in ShownPages.ToList())
            {
                page.SendDisappearing();
            }
            OnDisappearing();
        }

        public bool SendBackButtonPressed()
        {
            return OnBackButtonPressed();
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return DisplayAlert(title, message, null, cancel);
        }

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var args = new AlertArguments(title, message, accept, cancel);
            MessagingCenter.Send<Page, AlertArguments>(this, AlertSignalName, args);
            return args.Result.Task;
        }

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        protected virtual bool OnBackButtonPressed()
        {
            return false;
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        private View content;

        public View Content
        {
            get { return content; }
            set
            {
                content = value;
                if (value != null)
                {
                    value.Parent = this;
                }
            }
        }

        public override IReadOnlyList<Element> LogicalChildren
        {
            get { return Of(content); }
        }
    }

    /// <summary>
    /// NavigationPage does not override OnBackButtonPressed here, so a back press on it returns
    /// false and pops nothing, whereas Xamarin.Forms pops the current page when the stack holds
    /// more than one.
    /// </summary>
    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        private readonly List<Page> stack = new List<Page>();

        public NavigationPage()
        {
            Proxy = new NavigationProxy(this);
        }

        public NavigationPage(Page root) : this()
        {
            Push(root);
        }

        public Page CurrentPage
        {
            get { return stack.LastOrDefault(); }
        }

        public Page RootPage
        {
            get { return stack.FirstOrDefault(); }
        }

        internal NavigationProxy Proxy { get; }

        internal IReadOnlyList<Page> Stack
        {
            get { return stack; }
        }

        internal override IEnumerable<Page> ShownPages
        {
            get { return stack.Skip(stack.Count - 1); }
        }

        public static bool GetHasNavigationBar(BindableObject page)
        {
            return (bool)page.GetValue(HasNavigationBarProperty);
        }

        public static void SetHasNavigationBar(BindableObject page, bool value)
        {
            page.SetValue(HasNavigationBarProperty, value);
        }

        public Task PushAsync(Page page, bool animated = true)
        {
            Push(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync(bool animated = true)
        {
            return Task.FromResult(Pop());
        }

        internal void Push(Page page)
        {
            var old = CurrentPage;
            page.Parent = this;
            stack.Add(page);
            if (Appeared)
            {
                old?.SendDisappearing();
                page.SendAppearing();
            }
        }

        internal Page Pop()
        {
            if (stack.Count < 2)
            {
                return null;
            }
            var page = CurrentPage;
            stack.RemoveAt(stack.Count - 1);
            if (Appeared)
            {
                page.SendDisappearing();
                CurrentPage.SendAppearing();
            }
            return page;
        }
    }

    public class MasterDetailPage : Page
    {
        private Page master;
        private Page detail;

        /// <summary>
        /// Any page, including one without a Title, is accepted as Master here, whereas
        /// Xamarin.Forms throws InvalidOperationException when the master page has no Title.
        /// </summary>
        public Page Master
        {
            get { return master; }
            set { Show(ref master, value); }
        }

        public Page Detail
        {
            get { return detail; }
            set { Show(ref detail, value); }
        }

        public bool IsPresented { get; set; }

        internal override IEnumerable<Page> ShownPages
        {
            get { return new[] { master, detail }.Where(p => p != null); }
        }

        private void Show(ref Page field, Page value)
        {
            var old = field;
            field = value;
            if (value != null)
            {
                value.Parent = this;
            }
            if (Appeared && old != value)
            {
                old?.SendDisappearing();
                value?.SendAppearing();
            }
        }
    }

    [ContentProperty("Children")]
    public class TabbedPage : Page
    {
        private Page current;

        public TabbedPage()
        {
            Children = new ElementCollection<Page>(this, p => CurrentPage = CurrentPage ?? p);
        }

        public event EventHandler CurrentPageChanged;

        public IList<Page> Children { get; }

        public Page CurrentPage
        {
            get { return current; }
            set
            {
                if (current == value)
                {
                    return;
                }
                var old = current;
                current = value;
                if (Appeared)
                {
                    old?.SendDisappearing();
                    value?.SendAppearing();
                }
                CurrentPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal override IEnumerable<Page> ShownPages
        {
            get { return Of(current).Cast<Page>(); }
        }

        public TabbedPage On<T>()
        {
            return this;
        }
    }

    public class Application : Element
    {
        private readonly List<Page> modals = new List<Page>();
        private Page mainPage;

        public Application()
        {
            Current = this;
            Device.Context = SynchronizationContext.Current;
        }

        public static Application Current { get; set; }

        public Page MainPage
        {
            get { return mainPage; }
            set
            {
                foreach (var page in modals.Append(mainPage).Where(p => p != null).ToList())
                {
                    page.SendDisappearing();
                }
                modals.Clear();
                mainPage = value;
                if (value != null)
                {
                    value.Parent = this;
                    value.SendAppearing();
                }
            }
        }

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        internal IReadOnlyList<Page> ModalStack
        {
            get { return modals; }
        }

        private Page Top
        {
            get { return modals.Count > 0 ? modals[modals.Count - 1] : mainPage; }
        }

        /// <summary>
        /// Nothing in this stub calls OnStart, OnSleep or OnResume, so these lifecycle hooks never
        /// run.
        /// </summary>
        protected virtual void OnStart()
        {
        }

        protected virtual void OnSleep()
        {
        }

        protected virtual void OnResume()
        {
        }

        internal void PushModal(Page page)
        {
            var below = Top;
            page.Parent = this;
            modals.Add(page);
            below?.SendDisappearing();
            page.SendAppearing();
        }

        internal Page PopModal()
        {
            if (modals.Count == 0)
            {
                return null;
            }
            var page = Top;
            modals.Remove(page);
            page.SendDisappearing();
            Top?.SendAppearing();
            return page;
        }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class Android
    {
    }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public enum ToolbarPlacement
    {
        Default,
        Top,
        Bottom
    }

    public static class AndroidTabbedPage
    {
        /// <summary>
        /// Returns the page unchanged and ignores the placement.
        /// </summary>
        public static Xamarin.Forms.TabbedPage SetToolbarPlacement(this Xamarin.Forms.TabbedPage page, ToolbarPlacement value)
        {
            return page;
        }
    }
}
