/*
 * Resolves T from the current MauiApplication's service provider, throwing
 * InvalidOperationException when T is unregistered.
 */
using Microsoft.Extensions.DependencyInjection;

namespace ZenvoNo.Mobile.Helpers;

public static class ServiceHelper
{
    public static T GetService<T>()
    {
        var res = MauiApplication.Current.Services.GetService<T>()  ?? throw new InvalidOperationException($"Service {typeof(T)} not registered.");
        return res;
    }
}
