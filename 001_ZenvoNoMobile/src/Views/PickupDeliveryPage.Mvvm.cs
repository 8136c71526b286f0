/*
 * Lists pickup and delivery items from PickupDeliveryPageViewModel, switches the shown collection
 * with the status buttons, and can group items by shipper. OnAppearing builds the shipper group
 * header, subscribes the button, radio and WeekDays handlers, has the view model load dates and
 * status totals, and tints the status buttons from a stored language group preference.
 * OnDisappearing removes the same subscriptions, so handlers do not pile up when the page appears
 * again. Day frames added to WeekDays get a tap handler as they arrive, and a tap moves the white
 * highlight to that frame and reloads items for the date the frame carries.
 */
using ZenvoNo.Mobile.Models;
using ZenvoNo.Mobile.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickupDeliveryPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor; it is both the binding context and the source of every
        /// collection the handlers assign to the lists.
        /// </summary>
        PickupDeliveryPageViewModel _viewModel;
        /// <summary>
        /// Holds the time the page was constructed and is only read by the LoadDatesAsync call in
        /// OnAppearing.
        /// </summary>
        private DateTime _SelectedDate = DateTime.Now;
        /// <summary>
        /// Set in OnAppearing from the LanguageGroup preference and applied to the New, Jobs and
        /// OnMyWay buttons and their icons.
        /// </summary>
        private string _LanguageGroupColor;
        public PickupDeliveryPage()
        {
            InitializeComponent();
            _viewModel = new PickupDeliveryPageViewModel();
            BindingContext = _viewModel;
        }

        /// <summary>
        /// Runs on every appearance; because it is async void, the code after the await finishes a
        /// second later, after the page is already shown.
        /// </summary>
        protected override async void OnAppearing()
        {
            // Reads the stored title, or shows an empty label when no "title" preference exists.
            lblTitle.Text = Preferences.Get("title", string.Empty);

            ListViewPickupDeliveryGroup.SetBinding(ItemsView.ItemTemplateProperty, new Binding("ShipperId"));
            ListViewPickupDeliveryGroup.GroupDisplayBinding = new Binding("ShipperId");
            // Each group is a List of items produced by the GroupBy in
            // RbtnPickpuDelivery_CheckedChanged, so "[0].ShipperName" reads the group's first item
            // and "Count" is the list length; three items with the same ShipperId give one header
            // with the first item's name and a count of 3.
            ListViewPickupDeliveryGroup.GroupHeaderTemplate = new DataTemplate(() =>
            {
                Label lblShipperName = new Label()
                {
                    FontAttributes = FontAttributes.Bold
                };
                lblShipperName.SetBinding(Label.TextProperty, "[0].ShipperName");
                Label lblShipperAddressCity = new Label()
                {
                    FontAttributes = FontAttributes.Bold
                };
                lblShipperAddressCity.SetBinding(Label.TextProperty, "[0].ShipperAddressCity");
                Label lblCount = new Label
                {
                    TextColor = Color.Red,
                    FontAttributes = FontAttributes.Bold
                };
                lblCount.SetBinding(Label.TextProperty, "Count");

                Frame frame = new Frame()
                {
                    CornerRadius = 8,
                    BackgroundColor = new Color(1, 1, 1, 1),
                    Margin = new Thickness(2),
                    Padding = new Thickness(5),
                    Content = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Children =
                        {
                            lblShipperName,
                            lblShipperAddressCity,
                            lblCount,
                            new Label
                            {
                                Text = "Orders",
                                FontAttributes = FontAttributes.Bold
                            }
                        }
                    }
                };
                ViewCell viewCell = new ViewCell()
                {
                    View = frame
                };
                // The cell's ClassId carries the ShipperId of the group's first item, which
                // identifies the header's shipper.
                viewCell.SetBinding(Element.ClassIdProperty, "[0].ShipperId");
                return viewCell;
            });

            // Each += here has a matching -= in OnDisappearing; adding a subscription without its
            // removal would attach the handler again on every appearance.
            btnNew.Clicked += BtnNew_Tapped;
            btnJobs.Clicked += BtnJobs_Tapped;
            btnOnMyWay.Clicked += BtnOnMyWay_Tapped;
            btnMore.Clicked += BtnMore_Clicked;

            // Keeps the internal menu collapsed until BtnMore_Clicked scales it up to 1.
            InternalMenu.Scale = 0;

            rbtnPickpuDelivery.CheckedChanged += RbtnPickpuDelivery_CheckedChanged;

            // Starts date loading for _SelectedDate and asks the view model for each status total.
            _viewModel.LoadDatesAsync(_SelectedDate);
            _viewModel.PUDeliveriesNewTotal();
            _viewModel.PUDeliveriesAcceptedTotal();
            _viewModel.PUDeliveriesOnMyWayTotal();
            _viewModel.PUDeliveriesDoneTotal();
            _viewModel.PUDeliveriesRejectedTotal();
            _viewModel.PUDeliveriesFailedTotal();
            _viewModel.PUDeliveriesWithDriverTotal();
            _viewModel.PUDeliveriesCODTotal();

            // The preference is read as an int that defaults to 0; the three listed values select
            // blue, and every other value, including the unset 0, selects yellow.
            switch ((int)Preferences.Get("LanguageGroup", 0))
            {
                case 6846:
                case 6864:
                case 6854:
                    _LanguageGroupColor = "#0092CD";
                    break;
                default:
                    _LanguageGroupColor = "#FFD900";
                    break;
            }

            btnNew.BackgroundColor = Color.FromHex(_LanguageGroupColor);
            iconNew.Color = Color.FromHex(_LanguageGroupColor);
            btnJobs.BackgroundColor = Color.FromHex(_LanguageGroupColor);
            iconJobs.Color = Color.FromHex(_LanguageGroupColor);
            btnOnMyWay.BackgroundColor = Color.FromHex(_LanguageGroupColor);
            iconOnMyWay.Color = Color.FromHex(_LanguageGroupColor);

            base.OnAppearing();

            // ChildAdded only reports frames added after this subscription, so frames already in
            // WeekDays before this line are not wired to Frame_Tapped by it.
            WeekDays.ChildAdded += WeekDays_ChildAdded;

            // The status collections are checked one second later, and only non-empty collections
            // trigger their notification method.
            await Task.Delay(1000);
            if (_viewModel.PUDeliveriesNewItems.Count > 0)
                NotificationNewTasks();
            if (_viewModel.PUDeliveriesAcceptedItems.Count > 0)
                NotificationAcceptedTasks();
            if (_viewModel.PUDeliveriesOnMyWayItems.Count > 0)
                NotificationOnMyWayTasks();
        }

        /// <summary>
        /// Every added child is cast to Frame, so another element type throws; a frame without a
        /// TapGestureRecognizer is left untapped, and only the first recognizer gets the handler.
        /// </summary>
        private void WeekDays_ChildAdded(object sender, ElementEventArgs e)
        {
            if (e.Element != null)
            {
                Frame frame = (Frame)e.Element;
                TapGestureRecognizer tapGestureRecognizer = frame.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tapGestureRecognizer != null)
                    tapGestureRecognizer.Tapped += Frame_Tapped;
            }
        }

        private async void NotificationNewTasks()
        {
        }
        private async void NotificationAcceptedTasks()
        {
        }
        private async void NotificationOnMyWayTasks()
        {
        }
        /// <summary>
        /// Mirrors the subscriptions made in OnAppearing, so every handler is attached at most once
        /// while the page is visible.
        /// </summary>
        protected override void OnDisappearing()
        {
            btnNew.Clicked -= BtnNew_Tapped;
            btnJobs.Clicked -= BtnJobs_Tapped;
            btnOnMyWay.Clicked -= BtnOnMyWay_Tapped;
            btnMore.Clicked -= BtnMore_Clicked;

            rbtnPickpuDelivery.CheckedChanged -= RbtnPickpuDelivery_CheckedChanged;
            WeekDays.ChildAdded -= WeekDays_ChildAdded;

            base.OnDisappearing();
        }
        /// <summary>
        /// Each status button sets PUDeliveriesType (true only for Jobs, the accepted items) and
        /// points ListViewItems at that status's collection.
        /// </summary>
        private void BtnNew_Tapped(object sender, EventArgs e)
        {
            _viewModel.PUDeliveriesType = false;
            ListViewItems.ItemsSource = _viewModel.PUDeliveriesNewItems;
        }
        private void BtnJobs_Tapped(object sender, EventArgs e)
        {
            _viewModel.PUDeliveriesType = true;
            ListViewItems.ItemsSource = _viewModel.PUDeliveriesAcceptedItems;
        }
        private void BtnOnMyWay_Tapped(object sender, EventArgs e)
        {
            _viewModel.PUDeliveriesType = false;
            ListViewItems.ItemsSource = _viewModel.PUDeliveriesOnMyWayItems;
        }
        private async void BtnMore_Clicked(object sender, EventArgs e)
        {
            // The COD and Collected buttons are hidden only after the 500 ms bounce animation
            // completes.
            await InternalMenu.ScaleTo(1, 500, Easing.BounceIn);
            btnCOD.IsVisible = false;
            btnCollected.IsVisible = false;
        }

        /// <summary>
        /// Runs on any checked change and ignores e.Value, so the same flags are set when the
        /// button is unchecked.
        /// </summary>
        private void RbtnPickpuDelivery_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            _viewModel.PUDeliveryShowTypes.PickupDelivery = true;
            _viewModel.PUDeliveryShowTypes.Pickup = false;
            _viewModel.PUDeliveryShowTypes.Delivery = false;
            // Both lists are cleared first, so only the list that matches Grouping shows data;
            // Grouping 0 fills the flat list, 1 fills the grouped list, and any other value leaves
            // both empty.
            ListViewItems.ItemsSource = null;
            ListViewPickupDeliveryGroup.ItemsSource = null;
            switch (_viewModel.Grouping)
            {
                case 0:
                    ListViewItems.ItemsSource = _viewModel.PUDeliveriesPickupDeliveryItems;
                    break;
                case 1:
                    // Turning each ShipperId group into a List provides the "[0]" indexer and
                    // Count that the header template binds to.
                    ListViewPickupDeliveryGroup.ItemsSource = _viewModel.PUDeliveriesPickupDeliveryItems.GroupBy(x => x.ShipperId).Select(x => x.ToList());
                    break;
            }
        }
        private async void Frame_Tapped(object sender, TappedEventArgs e)
        {
            // The frame with a white background is treated as the current selection; its content
            // must be a layout whose first two children are Labels, which are reset to white text
            // on a transparent background.
            Xamarin.Forms.Frame frameSelected = (Xamarin.Forms.Frame)WeekDays.Children.Where(x => ((Xamarin.Forms.Frame)x).BackgroundColor == Xamarin.Forms.Color.White).FirstOrDefault();
            if (frameSelected != null)
            {
                frameSelected.BackgroundColor = Color.Transparent;
                ((Xamarin.Forms.Label)((Layout<View>)frameSelected.Content).Children[0]).TextColor = Xamarin.Forms.Color.White;
                ((Xamarin.Forms.Label)((Layout<View>)frameSelected.Content).Children[1]).TextColor = Xamarin.Forms.Color.White;
            }

            Xamarin.Forms.Frame frame = (Xamarin.Forms.Frame)sender;
            frame.BackgroundColor = Xamarin.Forms.Color.White;
            // The CommandParameter is expected to be a Tuple<string, string>, with Item1 as the
            // hex colour for the selected day's text and Item2 as the date text shown and
            // reloaded.
            Tuple<String, String> tupleTextColorDate2 = ((TapGestureRecognizer)frame.GestureRecognizers[0]).CommandParameter as Tuple<String, String>;
            ((Xamarin.Forms.Label)((Layout<View>)frame.Content).Children[0]).TextColor = Color.FromHex(tupleTextColorDate2.Item1);
            ((Xamarin.Forms.Label)((Layout<View>)frame.Content).Children[1]).TextColor = Color.FromHex(tupleTextColorDate2.Item1);
            lblSelectedDate.Text = tupleTextColorDate2.Item2;
            // An empty date string falls back to the current time; any other text goes through
            // DateTime.Parse with the current culture and throws when it cannot be parsed.
            _viewModel.ReloadPUDeliveries(!string.IsNullOrEmpty(tupleTextColorDate2.Item2) ? DateTime.Parse(tupleTextColorDate2.Item2) : DateTime.Now);
        }
    }
}
