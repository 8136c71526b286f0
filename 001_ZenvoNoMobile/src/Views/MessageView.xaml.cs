/*
 * Modal page that shows the title and subtitle given to its constructor, marks itself busy when it
 * appears, and clears that flag after its close handler pops it off the modal stack.
 */
using Timer = System.Timers.Timer;
using System;
using System.Timers;

namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageView : ContentPage
    {
        Timer timer = new Timer(1000);
        int intTimeToClose;

        public MessageView(string MessageTitle, string MessageSubtitle, int CloseAfterMins=0)
        {
            InitializeComponent();
            lblTitle.Text = MessageTitle;
            lblSubTitle.Text = MessageSubtitle;
            intTimeToClose = CloseAfterMins;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsBusy = true;
        }


        private async void Close_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PopModalAsync();
                // Reached only if the pop succeeds, so an exception from PopModalAsync leaves
                // IsBusy set.
                IsBusy = false;
            }
            catch(Exception ex)
            {
                var error = ex.Message;
            }
        }
    }
}
