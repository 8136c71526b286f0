using ZenvoNo.Mobile.Models;
using ZenvoNo.Mobile.ViewModels;
using Microsoft.Maui.Controls;

namespace ZenvoNo.Mobile.Pages;

/// <summary>
/// Page de détail d'une commande.
/// </summary>
public partial class OrderDetailPage : ContentPage
{
    /// <summary>
    /// Private and sealed: reachable only inside OrderDetailPage, and it carries no state.
    /// </summary>
    private sealed class Marker
    {
        public Marker()
        {
        }
    }
}
