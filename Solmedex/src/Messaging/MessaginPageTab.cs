/*
 * Tabbed messages page with two tabs. The same TrashPage instance is both handed to SentPage and
 * added as the second tab.
 */
using Xamarin.Forms;

namespace Solmedex.Messaging
{
    public class MessaginPageTab : TabbedPage
    {
        public MessaginPageTab()
        {
            Title = "پیام ها";
            var trashPage = new TrashPage();
            Children.Add(new SentPage(trashPage));
            Children.Add(trashPage);
        }
    }
}
