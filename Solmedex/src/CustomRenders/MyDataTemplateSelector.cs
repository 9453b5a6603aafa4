/*
 * Chooses the cell template for each message item. It returns the incoming cell when a
 * Req_RequestComment has IsIncoming set, and the outgoing cell otherwise. The two templates are
 * created once in the constructor and handed out on every call.
 */
using Solmedex.Messaging;
using Solmedex.Model.Tables;
using Xamarin.Forms;

namespace Solmedex.CustomRenders
{
    public class MyDataTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate incomingDataTemplate;
        private readonly DataTemplate outgoingDataTemplate;

        public MyDataTemplateSelector()
        {
            // Retain instances!
            incomingDataTemplate = new DataTemplate(typeof(IncomingViewCell));
            outgoingDataTemplate = new DataTemplate(typeof(OutgoingViewCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var messageVm = item as Req_RequestComment;
            // Null and items that are not Req_RequestComment get a null template.
            if (messageVm == null)
                return null;

            // Returns an item's IsIncoming value, which picks between the two stored templates.
            return messageVm.IsIncoming ? incomingDataTemplate : outgoingDataTemplate;
        }
    }
}
