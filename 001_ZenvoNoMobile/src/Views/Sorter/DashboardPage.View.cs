
/*
 * Builds the dashboard in code: hidden week selector above three order lists.
 */
namespace ZenvoNo.Mobile.Views.Sorter
{
    public partial class DashboardPage : ContentPage
    {
        /// <summary>
        /// Requires Primary and Background colors in the application resources.
        /// </summary>
        private void InitializeComponent()
        {
            Color Resource(string key) => (Color)Application.Current.Resources[key];

            Frame CreateWeekdayButton(int column, string dayText, out Label dayLabel, out Label countLabel)
            {
                dayLabel = new Label
                {
                    Text = dayText,
                    TextColor = Colors.Gray,
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    BackgroundColor = Colors.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                countLabel = new Label
                {
                    Text = "",
                    TextColor = Resource("Primary"),
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    FontAttributes = FontAttributes.Bold,
                    BackgroundColor = Colors.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                var frame = new Frame
                {
                    ClassId = "",
                    CornerRadius = 12,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 40,
                    HeightRequest = 40,
                    BackgroundColor = Colors.White,
                    Padding = new Thickness(0, 5, 0, 5),
                    Content = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Children = { dayLabel, countLabel }
                    }
                };
                Grid.SetColumn(frame, column);

                var tap = new TapGestureRecognizer();
                tap.Tapped += btnWeekday_Tapped;
                frame.GestureRecognizers.Add(tap);
                return frame;
            }

            Shell.SetNavBarIsVisible(this, false);
            SetValue(Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            // Week header
            WeekDays = new Grid { IsVisible = false };
            WeekDays.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            WeekDays.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            WeekDays.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });
            WeekDays.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

            lblSelectedDate = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Resource("Primary"),
                FontAttributes = FontAttributes.Bold,
                Text = ""
            };
            Grid.SetRow(lblSelectedDate, 0);
            Grid.SetColumn(lblSelectedDate, 0);
            WeekDays.Children.Add(lblSelectedDate);

            var navigationStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(navigationStack, 0);
            Grid.SetColumn(navigationStack, 1);

            PreviousWeek = new ImageButton
            {
                BackgroundColor = Colors.Transparent,
                Source = (ImageSource)((IMarkupExtension)new ImageResourceExtension { Source = "ZenvoNo.Mobile.Images.Previous.png" }).ProvideValue(null)
            };
            PreviousWeek.Clicked += PreviousWeek_Tapped;
            var previousFrame = new Frame
            {
                CornerRadius = 12,
                BackgroundColor = Resource("Primary"),
                Padding = new Thickness(4),
                WidthRequest = 25,
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = PreviousWeek
            };
            Grid.SetRow(previousFrame, 0);
            Grid.SetColumn(previousFrame, 1);
            var previousTap = new TapGestureRecognizer();
            previousTap.Tapped += PreviousWeek_Tapped;
            previousFrame.GestureRecognizers.Add(previousTap);
            navigationStack.Children.Add(previousFrame);

            NextWeek = new ImageButton
            {
                BackgroundColor = Colors.Transparent,
                Source = (ImageSource)((IMarkupExtension)new ImageResourceExtension { Source = "ZenvoNo.Mobile.Images.Next.png" }).ProvideValue(null)
            };
            NextWeek.Clicked += NextWeek_Tapped;
            var nextFrame = new Frame
            {
                CornerRadius = 12,
                BackgroundColor = Resource("Primary"),
                Padding = new Thickness(4),
                WidthRequest = 25,
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = NextWeek
            };
            Grid.SetRow(nextFrame, 0);
            Grid.SetColumn(nextFrame, 1);
            var nextTap = new TapGestureRecognizer();
            nextTap.Tapped += NextWeek_Tapped;
            nextFrame.GestureRecognizers.Add(nextTap);
            navigationStack.Children.Add(nextFrame);

            WeekDays.Children.Add(navigationStack);

            // Day buttons
            var daysGrid = new Grid
            {
                Margin = new Thickness(5, 0, 5, 0),
                BackgroundColor = Colors.Transparent
            };
            Grid.SetRow(daysGrid, 1);
            Grid.SetColumn(daysGrid, 0);
            Grid.SetColumnSpan(daysGrid, 2);

            Label dayLabel, countLabel;
            btnMonday = CreateWeekdayButton(0, "MO", out dayLabel, out countLabel);
            txtMonday = dayLabel;
            intMonday = countLabel;
            daysGrid.Children.Add(btnMonday);

            btnTuesday = CreateWeekdayButton(1, "TU", out dayLabel, out countLabel);
            txtTuesday = dayLabel;
            intTuesday = countLabel;
            daysGrid.Children.Add(btnTuesday);

            btnWednesday = CreateWeekdayButton(2, "WE", out dayLabel, out countLabel);
            txtWednesday = dayLabel;
            intWednesday = countLabel;
            daysGrid.Children.Add(btnWednesday);

            btnThursday = CreateWeekdayButton(3, "TH", out dayLabel, out countLabel);
            txtThursday = dayLabel;
            intThursday = countLabel;
            daysGrid.Children.Add(btnThursday);

            btnFriday = CreateWeekdayButton(4, "FR", out dayLabel, out countLabel);
            txtFriday = dayLabel;
            intFriday = countLabel;
            daysGrid.Children.Add(btnFriday);

            btnSaturday = CreateWeekdayButton(5, "SA", out dayLabel, out countLabel);
            txtSaturday = dayLabel;
            intSaturday = countLabel;
            daysGrid.Children.Add(btnSaturday);

            btnSunday = CreateWeekdayButton(6, "SU", out dayLabel, out countLabel);
            txtSunday = dayLabel;
            intSunday = countLabel;
            daysGrid.Children.Add(btnSunday);

            WeekDays.Children.Add(daysGrid);

            var rootStack = new StackLayout();
            rootStack.Children.Add(WeekDays);

            // Order lists
            var listsGrid = new Grid();
            listsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            listsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            listsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var itemsStack = new StackLayout { Spacing = 0 };
            Grid.SetRow(itemsStack, 0);
            lblTitle = new Label
            {
                Text = "Orders To Be Transferred",
                TextColor = Colors.Blue,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            itemsStack.Children.Add(lblTitle);
            ListViewItems = new ListView
            {
                Margin = new Thickness(5, 5, 5, 5),
                BackgroundColor = Resource("Background"),
                SeparatorColor = Resource("Primary"),
                SelectionMode = ListViewSelectionMode.None,
                RowHeight = 50
            };
            ListViewItems.ItemTapped += ListViewItems_ItemTapped;
            var itemsLoader = new ItemsTemplate { root = this };
            var itemsTemplate = new DataTemplate(itemsLoader.LoadDataTemplate);
            itemsLoader.parentValues = new object[] { itemsTemplate, ListViewItems, itemsStack, listsGrid, rootStack, this };
            ListViewItems.ItemTemplate = itemsTemplate;
            itemsStack.Children.Add(ListViewItems);
            listsGrid.Children.Add(itemsStack);

            var transferredStack = new StackLayout { Spacing = 0 };
            Grid.SetRow(transferredStack, 1);
            lblTitleTransferred = new Label
            {
                Text = "Orders To Be Transferred",
                TextColor = Colors.Green,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            transferredStack.Children.Add(lblTitleTransferred);
            ListViewItemsTransferred = new ListView
            {
                Margin = new Thickness(5, 5, 5, 5),
                BackgroundColor = Resource("Background"),
                SeparatorColor = Resource("Primary"),
                SelectionMode = ListViewSelectionMode.None,
                RowHeight = 50
            };
            ListViewItemsTransferred.ItemTapped += ListViewItems_ItemTappedTransferred;
            var transferredLoader = new TransferredTemplate { root = this };
            var transferredTemplate = new DataTemplate(transferredLoader.LoadDataTemplate);
            transferredLoader.parentValues = new object[] { transferredTemplate, ListViewItemsTransferred, transferredStack, listsGrid, rootStack, this };
            ListViewItemsTransferred.ItemTemplate = transferredTemplate;
            transferredStack.Children.Add(ListViewItemsTransferred);
            listsGrid.Children.Add(transferredStack);

            var totalStack = new StackLayout { Spacing = 0 };
            Grid.SetRow(totalStack, 2);
            lblTitleTotalTransferred = new Label
            {
                Text = "Total Transfers",
                TextColor = Colors.Green,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            totalStack.Children.Add(lblTitleTotalTransferred);
            ListViewItemsTotalTransferred = new ListView
            {
                Margin = new Thickness(5, 5, 5, 5),
                BackgroundColor = Resource("Background"),
                SeparatorColor = Resource("Primary"),
                SelectionMode = ListViewSelectionMode.None,
                RowHeight = 30
            };
            ListViewItemsTotalTransferred.ItemTapped += ListViewItems_ItemTappedTotalTransferred;
            var totalLoader = new TotalTransferredTemplate { root = this };
            var totalTemplate = new DataTemplate(totalLoader.LoadDataTemplate);
            totalLoader.parentValues = new object[] { totalTemplate, ListViewItemsTotalTransferred, totalStack, listsGrid, rootStack, this };
            ListViewItemsTotalTransferred.ItemTemplate = totalTemplate;
            totalStack.Children.Add(ListViewItemsTotalTransferred);
            listsGrid.Children.Add(totalStack);

            rootStack.Children.Add(listsGrid);

            Content = rootStack;
        }
    }
}
