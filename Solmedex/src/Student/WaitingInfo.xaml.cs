/*
 * Keeps the container's title matched to its selected child page by copying that child's title
 * whenever the current page changes.
 */
using System;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitingInfo
    {

        #region Constructor

        public WaitingInfo()
        {
            InitializeComponent();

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
