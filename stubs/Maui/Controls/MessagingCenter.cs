// Stands in for MAUI's MessagingCenter: messages sent by a sender reach the callbacks subscribed to that message and sender type.
namespace Microsoft.Maui.Controls;

public static class MessagingCenter
{
    static readonly List<(object Subscriber, string Message, Type Sender, Action<object> Callback)> subscriptions = new();

    public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
    {
        lock (subscriptions) subscriptions.Add((subscriber, message, typeof(TSender), s => { if (source == null || s == source) callback((TSender)s); }));
    }

    public static void Send<TSender>(TSender sender, string message) where TSender : class
    {
        List<Action<object>> callbacks;
        lock (subscriptions) callbacks = subscriptions.Where(s => s.Message == message && s.Sender.IsInstanceOfType(sender)).Select(s => s.Callback).ToList();
        foreach (var callback in callbacks) callback(sender);
    }
}
