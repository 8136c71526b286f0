/*
 * Builds the driver transfer page in code: a tappable title bar, a scrolling row of six status
 * tabs with count badges, a search bar, two refreshable lists and a bar of action buttons. Almost
 * every control gets its visibility, data and commands by binding to property names on the page's
 * binding context. The converter is placed in the page resources first, so SetStaticResource can
 * find page resources, and every tab shares that one converter.
 */
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Pages.Controls;
using System.Diagnostics.CodeAnalysis;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class TransferPage : ContentPage
{
    Label PageTitle;
    SearchBar txtSearch;

    /// <summary>
    /// Tells the nullable analysis that both fields are assigned once this method returns.
    /// </summary>
    [MemberNotNull(nameof(PageTitle), nameof(txtSearch))]
    private void InitializeComponent()
    {
        var converter = new ButtonChangeColorConverter();
        Resources = new ResourceDictionary();
        Resources.Add("ButtonChangeColorConverter", converter);
        NavigationPage.SetHasNavigationBar(this, false);

        // Title view
        var titleGrid = new Grid { Padding = new Thickness(0, 0, 5, 0) };
        var headerTap = new TapGestureRecognizer();
        headerTap.Tapped += OnHeaderTapped;
        titleGrid.GestureRecognizers.Add(headerTap);

        PageTitle = new Label
        {
            Text = "Transfer",
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            FontAttributes = FontAttributes.Bold,
            FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label))
        };
        titleGrid.Children.Add(PageTitle);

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
        SetStaticResource(titleButton, VisualElement.BackgroundColorProperty, "ButtonSelected");
        titleGrid.Children.Add(titleButton);
        Shell.SetTitleView(this, titleGrid);

        // Page content
        var rootGrid = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star))
        };

        var statusTabs = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Spacing = 3
        };
        statusTabs.Children.Add(CreateStatusTab("1", "New", "\uEE7A", "FluentUI", Colors.Black, "TotalRecordsNew", converter));
        statusTabs.Children.Add(CreateStatusTab("2", "Checkout", "\uDB87\uDC26", "MaterialDesignIcons", Color.FromArgb("#1BC5BD"), "TotalRecordsAccepted", converter));
        statusTabs.Children.Add(CreateStatusTab("3", "Check in", "\uEDEB", "FluentUI", Color.FromArgb("#007BFF"), "TotalRecordsCheckOut", converter));
        statusTabs.Children.Add(CreateStatusTab("4", "Done", "\uDB83\uDF81", "MaterialDesignIcons", Color.FromArgb("#1BC5BD"), "TotalRecordsDone", converter));
        statusTabs.Children.Add(CreateStatusTab("5", "Rejected", "\uDB81\uDF3A", "MaterialDesignIcons", Colors.Red, "TotalRecordsRejected", converter));
        statusTabs.Children.Add(CreateStatusTab("6", "Failed", "\uDB83\uDCE6", "MaterialDesignIcons", Colors.Red, "TotalRecordsFailed", converter));

        var statusScroll = new ScrollView
        {
            Orientation = ScrollOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Padding = new Thickness(5, 5, 5, 0),
            Margin = new Thickness(5, 0, 5, 0),
            HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
            Content = statusTabs
        };
        Grid.SetRow(statusScroll, 0);
        rootGrid.Children.Add(statusScroll);

        var bodyGrid = new Grid { Padding = new Thickness(5) };
        Grid.SetRow(bodyGrid, 1);

        var listStack = new StackLayout();

        var searchGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto))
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
        backButton.SetBinding(VisualElement.IsVisibleProperty, "IsBackButtonVisible");
        backButton.SetBinding(Button.CommandProperty, "GoBackCommand");
        SetStaticResource(backButton, VisualElement.BackgroundColorProperty, "ButtonSelected");
        listStack.Children.Add(backButton);

        var groupList = new CollectionView
        {
            SelectionMode = SelectionMode.Single,
            VerticalScrollBarVisibility = ScrollBarVisibility.Default
        };
        groupList.SetBinding(ItemsView.ItemsSourceProperty, "ListGroup");
        groupList.SetBinding(SelectableItemsView.SelectedItemProperty, "SelectedItemGroup", BindingMode.TwoWay);

        var groupRefresh = new RefreshView { Content = groupList };
        groupRefresh.SetBinding(VisualElement.IsVisibleProperty, "IsItemsGroupVisible");
        groupRefresh.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshingGroup");
        groupRefresh.SetBinding(RefreshView.CommandProperty, "RefreshDataGroupCommand");
        listStack.Children.Add(groupRefresh);

        var itemList = new CollectionView
        {
            SelectionMode = SelectionMode.Single,
            VerticalScrollBarVisibility = ScrollBarVisibility.Default
        };
        itemList.SetBinding(ItemsView.ItemsSourceProperty, "ListItems");
        itemList.SetBinding(SelectableItemsView.SelectedItemProperty, "SelectedItem", BindingMode.TwoWay);

        var itemRefresh = new RefreshView { Content = itemList };
        itemRefresh.SetBinding(VisualElement.IsVisibleProperty, "IsItemsVisible");
        itemRefresh.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshing");
        itemRefresh.SetBinding(RefreshView.CommandProperty, "RefreshDataCommand");
        listStack.Children.Add(itemRefresh);

        bodyGrid.Children.Add(listStack);

        var actionBar = new HorizontalStackLayout
        {
            HorizontalOptions = LayoutOptions.Center,
            Spacing = 20
        };

        var acceptButton = new AcceptButton { CommandParameter = "2" };
        acceptButton.SetBinding(VisualElement.IsVisibleProperty, "ShowAccept");
        acceptButton.SetBinding(Button.CommandProperty, "UpdateAllRecordCommand");
        actionBar.Children.Add(acceptButton);

        var rejectButton = new RejectButton { CommandParameter = "5" };
        rejectButton.SetBinding(VisualElement.IsVisibleProperty, "ShowReject");
        rejectButton.SetBinding(Button.CommandProperty, "UpdateAllRecordCommand");
        actionBar.Children.Add(rejectButton);

        var failedButton = new FailedButton { CommandParameter = "3" };
        failedButton.SetBinding(VisualElement.IsVisibleProperty, "ShowFailed");
        failedButton.SetBinding(Button.CommandProperty, "UpdateRecordCommand");
        actionBar.Children.Add(failedButton);

        var scanButton = new ScanButton();
        scanButton.SetBinding(VisualElement.IsVisibleProperty, "ShowScan");
        scanButton.SetBinding(Button.CommandProperty, "ScanBarcodeBulkCommand");
        actionBar.Children.Add(scanButton);

        bodyGrid.Children.Add(actionBar);

        var loadingIndicator = new ActivityIndicator
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center
        };
        loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");
        loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
        SetStaticResource(loadingIndicator, ActivityIndicator.ColorProperty, "Primary");
        bodyGrid.Children.Add(loadingIndicator);

        rootGrid.Children.Add(bodyGrid);
        Content = rootGrid;
    }

    /// <summary>
    /// The status id is both the command parameter and the converter parameter's suffix. For
    /// example, "3" yields "Background-3" and "Text-3", so the converter can style the tab whose id
    /// matches SelectedStatusId.
    /// </summary>
    Border CreateStatusTab(string statusId, string text, string glyph, string fontFamily, Color iconColor, string countPath, ButtonChangeColorConverter converter)
    {
        var tabGrid = new Grid();

        var statusButton = new Button
        {
            CommandParameter = statusId,
            Text = text,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
            FontAttributes = FontAttributes.Bold,
            ImageSource = new FontImageSource
            {
                Glyph = glyph,
                Color = iconColor,
                Size = 20,
                FontFamily = fontFamily
            }
        };
        statusButton.SetBinding(Button.CommandProperty, "StatusChangedCommand");
        statusButton.SetBinding(VisualElement.BackgroundColorProperty,
            new Binding("SelectedStatusId", converter: converter, converterParameter: "Background-" + statusId));
        statusButton.SetBinding(Button.TextColorProperty,
            new Binding("SelectedStatusId", converter: converter, converterParameter: "Text-" + statusId));
        tabGrid.Children.Add(statusButton);

        var countLabel = new Label
        {
            TextColor = Colors.White,
            FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        countLabel.SetBinding(Label.TextProperty, countPath);

        // The badge shares the button's grid cell and is aligned top-end, so it overlays the
        // button's corner.
        var countBadge = new Border
        {
            Padding = new Thickness(2, 0, 2, 0),
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Start,
            Background = new SolidColorBrush(Colors.Red),
            StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = new CornerRadius(5) },
            Content = countLabel
        };
        tabGrid.Children.Add(countBadge);

        return new Border
        {
            Padding = new Thickness(0),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = new CornerRadius(5) },
            Content = tabGrid
        };
    }

    /// <summary>
    /// The page resources are checked before the application resources. If neither has the key, the
    /// property keeps its current value.
    /// </summary>
    void SetStaticResource(BindableObject target, BindableProperty property, string key)
    {
        if (Resources.TryGetValue(key, out var value)
            || (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value)))
        {
            target.SetValue(property, value);
        }
    }
}
