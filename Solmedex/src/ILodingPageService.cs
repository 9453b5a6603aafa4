/*
 * Contract the pages use for a loading indicator. They call InitLoadingPage with a page first,
 * then ShowLoadingPage, then HideLoadingPage.
 */
using Xamarin.Forms;

namespace Solmedex
{
    public interface ILodingPageService
    {
        void InitLoadingPage(ContentPage loadingIndicatorPage);
        void ShowLoadingPage();
        void HideLoadingPage();
    }
}
