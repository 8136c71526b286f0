    /*
     * Builds the RTS driver page's view in code. It creates a tappable title bar, a horizontal row
     * of five status tabs with count badges, and a search bar. Below these sit a group list and a
     * record list, each in a pull-to-refresh view, then bulk action buttons and a loading spinner.
     * Most controls bind by property name to the page's binding context, which supplies commands,
     * visibility and selection. BuildStatusTab makes each tab and passes its status id both as the
     * command parameter and to the color converter.
     */
    using ZenvoNo.Mobile.PageModels;
    using Microsoft.Maui.Controls.Shapes;
    using Microsoft.Maui.Graphics;
    using ZenvoNo.Mobile.Classes;
    using ZenvoNo.Mobile.Pages.Controls;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class RTSPage : ContentPage
{
private void InitializeComponent()
{
    var buttonChangeColorConverter = new ButtonChangeColorConverter();
    Resources = new ResourceDictionary();
    Resources.Add("ButtonChangeColorConverter", buttonChangeColorConverter);
    NavigationPage.SetHasNavigationBar(this, false);

    // Title bar
    var titleView = new Grid { Padding = new Thickness(0, 0, 5, 0) };
    var headerTap = new TapGestureRecognizer();
    headerTap.Tapped += OnHeaderTapped;
    titleView.GestureRecognizers.Add(headerTap);

    PageTitle = new Label
    {
        Text = "RTS",
        HorizontalOptions = LayoutOptions.Center,
        VerticalOptions = LayoutOptions.Center,
        FontAttributes = FontAttributes.Bold
    };
    PageTitle.FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label));
    titleView.Children.Add(PageTitle);

    var titleButton = new Button
    {
        IsVisible = false,
        VerticalOptions = LayoutOptions.Center,
        HorizontalOptions = LayoutOptions.End,
        CornerRadius = 5,
        Padding = new Thickness(0),
        ImageSource = new FontImageSource
        {
            Glyph = "\uDB80\uDF49",
            Color = Colors.White,
            Size = 30,
            FontFamily = "MaterialDesignIcons"
        }
    };
    titleButton.SetValue(VisualElement.BackgroundColorProperty, Application.Current.Resources["ButtonSelected"]);
    titleView.Children.Add(titleButton);
    Shell.SetTitleView(this, titleView);

    var rootGrid = new Grid
    {
        RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star))
    };

    // Status tabs
    var statusScroll = new ScrollView
    {
        Orientation = ScrollOrientation.Horizontal,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        Padding = new Thickness(5, 5, 5, 0),
        Margin = new Thickness(5, 0, 5, 0),
        HorizontalScrollBarVisibility = ScrollBarVisibility.Never
    };
    Grid.SetRow(statusScroll, 0);

    var statusStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 3 };
    statusStack.Children.Add(BuildStatusTab("1", "New", "\uEE7A", "FluentUI", Colors.Black, "TotalRecordsNew", buttonChangeColorConverter));
    statusStack.Children.Add(BuildStatusTab("2", "Check Out", "\uDB87\uDC26", "MaterialDesignIcons", new Color(0.105882354f, 0.77254903f, 0.7411765f, 1f), "TotalRecordsAccepted", buttonChangeColorConverter));
    statusStack.Children.Add(BuildStatusTab("3", "Delivery", "\uEDEB", "FluentUI", new Color(0f, 0.48235294f, 1f, 1f), "TotalRecordsCheckOut", buttonChangeColorConverter));
    statusStack.Children.Add(BuildStatusTab("4", "RTS Done", "\uDB83\uDF81", "MaterialDesignIcons", new Color(0.105882354f, 0.77254903f, 0.7411765f, 1f), "TotalRecordsDone", buttonChangeColorConverter));
    statusStack.Children.Add(BuildStatusTab("5", "Rejected", "\uDB81\uDF3A", "MaterialDesignIcons", Colors.Red, "TotalRecordsRejected", buttonChangeColorConverter));
    statusScroll.Content = statusStack;
    rootGrid.Children.Add(statusScroll);

    // Body
    var bodyGrid = new Grid
    {
        Padding = new Thickness(5),
        RowDefinitions =
        {
            new RowDefinition(GridLength.Star),
            new RowDefinition(GridLength.Auto)
        }
    };
    Grid.SetRow(bodyGrid, 1);

    var listStack = new StackLayout();

    var searchGrid = new Grid
    {
        ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto))
    };
    txtSearch = new SearchBar
    {
        HorizontalOptions = LayoutOptions.Fill,
        Placeholder = "Search ...",
        BackgroundColor = Colors.White
    };
    Grid.SetColumn(txtSearch, 0);
    txtSearch.SetBinding(SearchBar.TextProperty, new Binding("SearchText"));
    txtSearch.SearchButtonPressed += OnSearchBarSearchButtonPressed;
    searchGrid.Children.Add(txtSearch);
    listStack.Children.Add(searchGrid);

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
    backButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBackButtonVisible"));
    backButton.SetBinding(Button.CommandProperty, new Binding("GoBackCommand"));
    backButton.SetValue(VisualElement.BackgroundColorProperty, Application.Current.Resources["ButtonSelected"]);
    listStack.Children.Add(backButton);

    var groupRefresh = new RefreshView();
    groupRefresh.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsItemsGroupVisible"));
    groupRefresh.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsRefreshingGroup"));
    groupRefresh.SetBinding(RefreshView.CommandProperty, new Binding("RefreshDataGroupCommand"));
    var groupList = new CollectionView
    {
        SelectionMode = SelectionMode.Single,
        VerticalScrollBarVisibility = ScrollBarVisibility.Default,
        ItemTemplate = new DataTemplate(new GroupItemTemplate { root = this }.LoadDataTemplate)
    };
    groupList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("ListGroup"));
    groupList.SetBinding(SelectableItemsView.SelectedItemProperty, new Binding("SelectedItemGroup", BindingMode.TwoWay));
    groupRefresh.Content = groupList;
    listStack.Children.Add(groupRefresh);

    var itemsRefresh = new RefreshView();
    itemsRefresh.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsItemsVisible"));
    itemsRefresh.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsRefreshing"));
    itemsRefresh.SetBinding(RefreshView.CommandProperty, new Binding("RefreshDataCommand"));
    var itemsList = new CollectionView
    {
        SelectionMode = SelectionMode.Single,
        VerticalScrollBarVisibility = ScrollBarVisibility.Default,
        ItemTemplate = new DataTemplate(new RecordItemTemplate { root = this }.LoadDataTemplate)
    };
    itemsList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("ListItems"));
    itemsList.SetBinding(SelectableItemsView.SelectedItemProperty, new Binding("SelectedItem", BindingMode.TwoWay));
    itemsRefresh.Content = itemsList;
    listStack.Children.Add(itemsRefresh);

    bodyGrid.Children.Add(listStack);

    // Bulk actions
    var actionStack = new HorizontalStackLayout { HorizontalOptions = LayoutOptions.Center, Spacing = 20 };

    var acceptButton = new AcceptButton { CommandParameter = "2" };
    acceptButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAccept"));
    acceptButton.SetBinding(Button.CommandProperty, new Binding("UpdateAllRecordCommand"));
    actionStack.Children.Add(acceptButton);

    var rejectButton = new RejectButton { CommandParameter = "5" };
    rejectButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowReject"));
    rejectButton.SetBinding(Button.CommandProperty, new Binding("UpdateAllRecordCommand"));
    actionStack.Children.Add(rejectButton);

    var failedButton = new FailedButton { CommandParameter = "3" };
    failedButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowFailed"));
    failedButton.SetBinding(Button.CommandProperty, new Binding("UpdateRecordCommand"));
    actionStack.Children.Add(failedButton);

    var scanButton = new ScanButton();
    scanButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowScan"));
    scanButton.SetBinding(Button.CommandProperty, new Binding("ScanBarcodeBulkCommand"));
    actionStack.Children.Add(scanButton);

    Grid.SetRow(actionStack, 1);
    bodyGrid.Children.Add(actionStack);

    var loadingIndicator = new ActivityIndicator
    {
        VerticalOptions = LayoutOptions.Center,
        HorizontalOptions = LayoutOptions.Center
    };
    loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsLoading"));
    loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading"));
    loadingIndicator.SetValue(ActivityIndicator.ColorProperty, Application.Current.Resources["Primary"]);
    bodyGrid.Children.Add(loadingIndicator);

    rootGrid.Children.Add(bodyGrid);
    Content = rootGrid;
}

private Border BuildStatusTab(string statusId, string text, string glyph, string fontFamily, Color iconColor, string countPath, IValueConverter colorConverter)
{
    var statusButton = new Button
    {
        CommandParameter = statusId,
        Text = text,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        FontAttributes = FontAttributes.Bold,
        ImageSource = new FontImageSource
        {
            Glyph = glyph,
            Color = iconColor,
            Size = 20,
            FontFamily = fontFamily
        }
    };
    statusButton.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
    statusButton.SetBinding(Button.CommandProperty, new Binding("StatusChangedCommand"));
    // The converter gets SelectedStatusId plus a parameter such as "Background-3" for Delivery, so
    // each tab recolors whenever the selected status changes.
    statusButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("SelectedStatusId", converter: colorConverter, converterParameter: "Background-" + statusId));
    statusButton.SetBinding(Button.TextColorProperty, new Binding("SelectedStatusId", converter: colorConverter, converterParameter: "Text-" + statusId));

    var countLabel = new Label
    {
        TextColor = Colors.White,
        HorizontalOptions = LayoutOptions.Center,
        VerticalOptions = LayoutOptions.Center
    };
    countLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
    countLabel.SetBinding(Label.TextProperty, new Binding(countPath));

    var countBadge = new Border
    {
        Padding = new Thickness(2, 0, 2, 0),
        HorizontalOptions = LayoutOptions.End,
        VerticalOptions = LayoutOptions.Start,
        Background = new SolidColorBrush(Colors.Red),
        StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5) },
        Content = countLabel
    };

    var tabGrid = new Grid();
    // The badge is added after the button so it draws on top, in the grid's single cell, pinned
    // top-right.
    tabGrid.Children.Add(statusButton);
    tabGrid.Children.Add(countBadge);

    return new Border
    {
        Padding = new Thickness(0),
        HorizontalOptions = LayoutOptions.FillAndExpand,
        StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5) },
        Content = tabGrid
    };
}
}
