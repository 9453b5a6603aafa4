/*
 * Drives the messaging screens of a logged-in user through scripted commands to Run, checking the
 * screen text it returns and the Pub_MessageUser rows in Data. One test deletes the same message
 * twice: the first delete moves it to the trash tab and sets its Sender_State to 1, and the
 * second, from the trash, sets it to 2 while the row stays in Data. The other test opens a message
 * and checks the sender, recipient and body shown.
 */
using SolmedexServer;
using System.Linq;
using Xunit;

namespace Solmedex.Tests
{
    public class MessageTests : AppTest
    {
        public MessageTests()
        {
            // xUnit builds a new instance for each test, so this log-in runs again before every
            // test.
            LogIn("1000000001");
        }

        [Fact]
        public void DeletingMovesToTrashAndTrashDeletesForGood()
        {
            // The list starts at 15 items, which gives the counts checked after the delete.
            Assert.Contains("MsgListView: 15 items", Run("tap btnMessage"));
            Assert.Contains("alert: اخطار: آیا این پیام به حذف شده ها منتقل شود؟", Run("item MsgListView 0 Button"));
            // Confirming the alert performs the delete: the sent list drops from 15 to 14 and the
            // trash tab count shows 1.
            var screen = Run("yes");
            Assert.Contains("tabs: *ارسالی (15) | سطل زباله (1)", screen);
            Assert.Contains("MsgListView: 14 items", screen);
            Assert.Equal(1, Data["Pub_MessageUser"].Single(m => m.S("Message_Title") == "اطلاعیه شماره 18").L("Sender_State"));

            Assert.Contains("[0] اطلاعیه شماره 18", Run("tab سطل زباله"));
            // Deleting from the trash does not remove the row, because Single still finds it; only
            // its state moves on to 2.
            Assert.Contains("MsgListView: 3 items", Run("item MsgListView 0 Button", "yes"));
            Assert.Equal(2, Data["Pub_MessageUser"].Single(m => m.S("Message_Title") == "اطلاعیه شماره 18").L("Sender_State"));
        }

        [Fact]
        public void TappingAMessageShowsIt()
        {
            // Picks row 1 by index together with its text, which opens the message page rather
            // than the row's delete button.
            var screen = Run("tap btnMessage", "item MsgListView 1 اطلاعیه شماره 17");
            Assert.Contains("== Solmedex.Messaging.ViewMessagePage", screen);
            Assert.Contains("از: مهدی رضایی", screen);
            Assert.Contains("به: حسین موسوی", screen);
            Assert.Contains("متن اطلاعیه شماره 17 آموزشگاه", screen);
        }
    }
}
