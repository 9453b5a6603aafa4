/*
 * Groups the info and payment pages for one waiting-list entry as two children, places the Android
 * toolbar at the bottom, and optionally opens on the payments child. The title follows the
 * selected child.
 */
using System;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitinglistInfo
    {
        #region Private

        /// <summary>
        /// Defaults to "0" and is replaced by the id given to the second constructor.
        /// </summary>
        private string WaitID = "0";

        #endregion

        #region Constructor

        public WaitinglistInfo()
        {
            InitializeComponent();
        }

        public WaitinglistInfo(string waitID, bool goPayment = false) : this()
        {
            WaitID = waitID;

            Children.Add(new WaitInfoPage(waitID));
            Children.Add(new WaitPaymentsPage(waitID));

            // This setting affects Android only; other platforms keep their default toolbar
            // placement.
            On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);

            if (goPayment)
            {
                // Index 1 is the WaitPaymentsPage, because it was added second above.
                CurrentPage = Children[1];
            }
        }

        #endregion

        #region MyEvents


        private void Handle_CurrentPageChanged(object sender, EventArgs e)
        {
            Title = CurrentPage.Title;
        }

        #endregion

    }
}
