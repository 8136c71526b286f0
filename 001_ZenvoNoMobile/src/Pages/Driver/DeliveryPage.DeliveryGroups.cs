/*
 * Holds the driver delivery page's delivery groups and a shared template that shows each group's
 * bins name, count and location as stacked labels.
 */
using ZenvoNo.Mobile.Models;
using ZenvoNo.Mobile.Services;
using System.Collections.ObjectModel;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class DeliveryPage : ContentPage
{
    public ObservableCollection<DeliveryGroup> DeliveryGroups { get; } = [];
    /// <summary>
    /// If the binding context is not a DeliveryGroup, this yields null despite the non-null type.
    /// </summary>
    public DeliveryGroup Payload => (BindingContext as DeliveryGroup)!;

    private List<Package>? _packages;

    /// <summary>
    /// Static, so all page instances share one template; its factory builds a fresh layout per
    /// item.
    /// </summary>
    private static readonly DataTemplate DeliveryGroupTemplate = new(() =>
    {
        var layout = new VerticalStackLayout();
        // Binds the layout's context to the group itself, so the labels below resolve against it.
        layout.SetBinding(BindableObject.BindingContextProperty, static (DeliveryGroup group) => group);

        var binsLabel = new Label();
        binsLabel.SetBinding(Label.TextProperty, static (DeliveryGroup group) => group.BinsName);

        var countLabel = new Label();
        countLabel.SetBinding(Label.TextProperty, static (DeliveryGroup group) => group.Count);

        var locationLabel = new Label();
        locationLabel.SetBinding(Label.TextProperty, static (DeliveryGroup group) => group.DeliveryLocationName);

        // Order of adding sets display order, top to bottom.
        layout.Children.Add(binsLabel);
        layout.Children.Add(countLabel);
        layout.Children.Add(locationLabel);
        return layout;
    });
}
