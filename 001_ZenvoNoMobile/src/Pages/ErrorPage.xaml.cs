/*
 * Shows an error message on a modal page, beeping when created and popping itself when closed.
 */
using Microsoft.Maui.Controls;
using System;

namespace ZenvoNo.Mobile.Pages;

public partial class ErrorPage : ContentPage
{
    public string Message { get; }
    public ErrorPage(string _Message)
    {
        InitializeComponent();
        Classes.SharedClass.PlayBeepError();
        Message = _Message;
        // The raw string becomes the binding context, so XAML binds to it directly.
        this.BindingContext = Message;
    }
    private void btnClose(object sender, System.EventArgs e)
    {
        Navigation.PopModalAsync();
    }
}
