/*
 * Builds the driver delivery screen in code, with status tiles, search, grouped and flat lists and
 * action buttons, all bound by property name to the DeliveryPageModel set as BindingContext.
 */
using Microsoft.Maui.Controls.Shapes;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.PageModels;
using ZenvoNo.Mobile.Pages.Controls;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class DeliveryPage : ContentPage
{
    private DateTime _lastBackAction = DateTime.MinValue;
    private Label PageTitle;
    private SearchBar txtSearch;

    public DeliveryPage(DeliveryPageModel viewModel)
	{
		InitializeComponent();
        BindingContext = viewModel;
    }

    /// <summary>
    /// Each status tile sends its id to StatusChangedCommand and gets its colors from
    /// SelectedStatusId through the converter, whose parameter is the id prefixed with Background-
    /// or Text-.
    /// </summary>
    private void InitializeComponent()
    {
        var buttonChangeColorConverter = new ButtonChangeColorConverter();
        Resources = new ResourceDictionary();
        Resources.Add("ButtonChangeColorConverter", buttonChangeColorConverter);
        NavigationPage.SetHasNavigationBar(this, false);

        // Title bar: page title and quick scan button
        var titleGrid = new Grid
        {
            Padding = new Thickness(0, 0, 5, 0),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };

        PageTitle = new Label
        {
            Text = "Delivery",
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            FontAttributes = FontAttributes.Bold
        };
        PageTitle.FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label));
        Grid.SetColumn(PageTitle, 0);
        titleGrid.Children.Add(PageTitle);

        var quickScanButton = new Button
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End,
            BackgroundColor = Colors.Transparent,
            Padding = new Thickness(6),
            ImageSource = new FontImageSource
            {
                Glyph = "\uDB80\uDC72",
                Color = Colors.Black,
                Size = 26,
                FontFamily = "MaterialDesignIcons"
            }
        };
        quickScanButton.Clicked += OnQuickScanClicked;
        Grid.SetColumn(quickScanButton, 1);
        titleGrid.Children.Add(quickScanButton);

        Shell.SetTitleView(this, titleGrid);

        FontImageSource CreateIcon(string glyph, string fontFamily, Color color) => new FontImageSource
        {
            Glyph = glyph,
            Color = color,
            Size = 20,
            FontFamily = fontFamily
        };

        Border CreateStatusTile(string statusId, string text, FontImageSource icon, string countPath)
        {
            var statusButton = new Button
            {
                CommandParameter = statusId,
                Text = text,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold
            };
            statusButton.SetBinding(Button.CommandProperty, "StatusChangedCommand");
            statusButton.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
            if (icon != null)
            {
                statusButton.ImageSource = icon;
            }
            statusButton.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("SelectedStatusId", converter: buttonChangeColorConverter, converterParameter: "Background-" + statusId));
            statusButton.SetBinding(Button.TextColorProperty,
                new Binding("SelectedStatusId", converter: buttonChangeColorConverter, converterParameter: "Text-" + statusId));

            var countLabel = new Label
            {
                TextColor = Colors.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            countLabel.SetBinding(Label.TextProperty, countPath);
            countLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));

            var badge = new Border
            {
                Padding = new Thickness(2, 0, 2, 0),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Background = new SolidColorBrush(Colors.Red),
                StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5) },
                Content = countLabel
            };

            var tileGrid = new Grid();
            tileGrid.Children.Add(statusButton);
            tileGrid.Children.Add(badge);

            return new Border
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5) },
                Content = tileGrid
            };
        }

        // Status tabs
        var statusStack = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Spacing = 3
        };
        statusStack.Children.Add(CreateStatusTile("1", "New", CreateIcon("\uEE7A", "FluentUI", Colors.Black), "TotalRecordsNew"));
        statusStack.Children.Add(CreateStatusTile("2", "Check Out", CreateIcon("\uDB87\uDC26", "MaterialDesignIcons", Color.FromArgb("#1BC5BD")), "TotalRecordsAccepted"));
        statusStack.Children.Add(CreateStatusTile("3", "Delivery", CreateIcon("\uEDEB", "FluentUI", Color.FromArgb("#007BFF")), "TotalRecordsCheckOut"));
        statusStack.Children.Add(CreateStatusTile("4", "Done", CreateIcon("\uDB83\uDF81", "MaterialDesignIcons", Color.FromArgb("#1BC5BD")), "TotalRecordsDone"));
        statusStack.Children.Add(CreateStatusTile("103", "Check In", CreateIcon("\uDB83\uDCE6", "MaterialDesignIcons", Colors.Red), "TotalRecordsCheckIn"));
        statusStack.Children.Add(CreateStatusTile("5", "Rejected", CreateIcon("\uDB81\uDF3A", "MaterialDesignIcons", Colors.Red), "TotalRecordsRejected"));
        statusStack.Children.Add(CreateStatusTile("6", "Failed", CreateIcon("\uDB83\uDCE6", "MaterialDesignIcons", Colors.Red), "TotalRecordsFailed"));
        statusStack.Children.Add(CreateStatusTile("50", "Missing Pieces", null, "TotalRecordsMissing"));

        var statusScroll = new ScrollView
        {
            Orientation = ScrollOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Padding = new Thickness(5, 5, 5, 0),
            Margin = new Thickness(5, 0, 5, 0),
            HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
            Content = statusStack
        };
        Grid.SetRow(statusScroll, 0);

        // Search bar
        var searchGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        txtSearch = new SearchBar
        {
            HorizontalOptions = LayoutOptions.Fill,
            Placeholder = "Search ...",
            BackgroundColor = Colors.White
        };
        Grid.SetColumn(txtSearch, 0);
        txtSearch.SetBinding(SearchBar.TextProperty, "SearchText");
        txtSearch.SearchButtonPressed += OnSearchBarSearchButtonPressed;
        searchGrid.Children.Add(txtSearch);

        var listStack = new StackLayout();
        listStack.Children.Add(searchGrid);

        // Back button
        var backButton = new Button
        {
            Text = "Back",
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(5),
            ImageSource = new FontImageSource
            {
                Glyph = "\uDB80\uDC4D",
                Color = Colors.White,
                Size = 20,
                FontFamily = "MaterialDesignIcons"
            }
        };
        backButton.SetBinding(VisualElement.IsVisibleProperty, "IsBackButtonVisible");
        backButton.SetBinding(Button.CommandProperty, "GoBackCommand");
        if (Application.Current?.Resources.TryGetValue("ButtonSelected", out var buttonSelected) == true)
        {
            backButton.SetValue(VisualElement.BackgroundColorProperty, buttonSelected);
        }
        listStack.Children.Add(backButton);

        // Grouped list
        var groupCollection = new CollectionView
        {
            SelectionMode = SelectionMode.Single,
            VerticalScrollBarVisibility = ScrollBarVisibility.Default
        };
        groupCollection.ItemTemplate = DeliveryGroupTemplate;
        groupCollection.SetBinding(ItemsView.ItemsSourceProperty, "ListGroup");
        groupCollection.SetBinding(SelectableItemsView.SelectedItemProperty, "SelectedItemGroup", BindingMode.TwoWay);

        var groupRefresh = new RefreshView { Content = groupCollection };
        groupRefresh.SetBinding(VisualElement.IsVisibleProperty, "IsItemsGroupVisible");
        groupRefresh.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshingGroup");
        groupRefresh.SetBinding(RefreshView.CommandProperty, "RefreshDataGroupCommand");
        listStack.Children.Add(groupRefresh);

        // Item list
        var itemsCollection = new CollectionView
        {
            SelectionMode = SelectionMode.Single,
            VerticalScrollBarVisibility = ScrollBarVisibility.Default
        };
        itemsCollection.SetBinding(ItemsView.ItemsSourceProperty, "ListItems");
        itemsCollection.SetBinding(SelectableItemsView.SelectedItemProperty, "SelectedItem", BindingMode.TwoWay);

        var itemsRefresh = new RefreshView { Content = itemsCollection };
        itemsRefresh.SetBinding(VisualElement.IsVisibleProperty, "IsItemsVisible");
        itemsRefresh.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshing");
        itemsRefresh.SetBinding(RefreshView.CommandProperty, "RefreshDataCommand");
        listStack.Children.Add(itemsRefresh);

        var contentGrid = new Grid
        {
            Padding = new Thickness(5),
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };
        Grid.SetRow(contentGrid, 1);
        contentGrid.Children.Add(listStack);

        // Action buttons
        var actionStack = new HorizontalStackLayout
        {
            HorizontalOptions = LayoutOptions.Center,
            Spacing = 20
        };

        var acceptButton = new AcceptButton { CommandParameter = "2" };
        acceptButton.SetBinding(VisualElement.IsVisibleProperty, "ShowAccept");
        acceptButton.SetBinding(Button.CommandProperty, "UpdateAllRecordCommand");
        actionStack.Children.Add(acceptButton);

        var rejectButton = new RejectButton { CommandParameter = "5" };
        rejectButton.SetBinding(VisualElement.IsVisibleProperty, "ShowReject");
        rejectButton.SetBinding(Button.CommandProperty, "UpdateAllRecordCommand");
        actionStack.Children.Add(rejectButton);

        var failedButton = new FailedButton { CommandParameter = "3" };
        failedButton.SetBinding(VisualElement.IsVisibleProperty, "ShowFailed");
        failedButton.SetBinding(Button.CommandProperty, "UpdateRecordCommand");
        actionStack.Children.Add(failedButton);

        var scanButton = new ScanButton();
        scanButton.SetBinding(VisualElement.IsVisibleProperty, "ShowScan");
        scanButton.SetBinding(Button.CommandProperty, "ScanBarcodeBulkCommand");
        actionStack.Children.Add(scanButton);

        var returnButton = new ReturnButton();
        returnButton.SetBinding(VisualElement.IsVisibleProperty, "ShowReturn");
        actionStack.Children.Add(returnButton);

        Grid.SetRow(actionStack, 1);
        contentGrid.Children.Add(actionStack);

        // Loading indicator
        var loadingIndicator = new ActivityIndicator
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center
        };
        loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");
        loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
        if (Application.Current?.Resources.TryGetValue("Primary", out var primary) == true)
        {
            loadingIndicator.SetValue(ActivityIndicator.ColorProperty, primary);
        }
        contentGrid.Children.Add(loadingIndicator);

        var pageGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            }
        };
        pageGrid.Children.Add(statusScroll);
        pageGrid.Children.Add(contentGrid);

        Content = pageGrid;
    }

    private async void OnSearchBarSearchButtonPressed(object sender, EventArgs e)
    {
        if (BindingContext is DeliveryPageModel viewModel)
        {
            // Hide the keyboard after pressing the search button
            txtSearch?.Unfocus();
            await viewModel.PerformSearchAsync();
        }
    }

    private async void OnQuickScanClicked(object sender, EventArgs e)
    {
        if (BindingContext is DeliveryPageModel viewModel)
        {
            await viewModel.QuickScanCommand.ExecuteAsync(true);
        }
    }
}
