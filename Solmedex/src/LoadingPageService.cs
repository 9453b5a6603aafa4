/*
 * Registered through DependencyService as the ILodingPageService implementation. It only records
 * the given page and a shown flag, and displays nothing itself.
 */
using Xamarin.Forms;

[assembly: Dependency(typeof(Solmedex.LoadingPageService))]
namespace Solmedex
{
    public class LoadingPageService : ILodingPageService
    {
        public ContentPage LoadingPage { get; private set; }
        public bool IsShown { get; private set; }

        public void InitLoadingPage(ContentPage loadingIndicatorPage)
        {
            LoadingPage = loadingIndicatorPage;
        }

        public void ShowLoadingPage()
        {
            // Counts as shown only after InitLoadingPage has supplied a page.
            IsShown = LoadingPage != null;
        }

        public void HideLoadingPage()
        {
            IsShown = false;
        }
    }
}
