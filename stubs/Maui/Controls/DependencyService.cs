// Stands in for MAUI's DependencyService: the implementation an assembly names with [assembly: Dependency], else the app's registered service; one instance each.
using System.Collections.Concurrent;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Maui.Controls;

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class DependencyAttribute(Type implementorType) : Attribute
{
    public Type Implementor { get; } = implementorType;
}

public static class DependencyService
{
    static readonly ConcurrentDictionary<Type, object> instances = new();

    public static T Get<T>() where T : class => (T)instances.GetOrAdd(typeof(T), t =>
        AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetCustomAttributes<DependencyAttribute>()).Select(d => d.Implementor)
            .FirstOrDefault(t.IsAssignableFrom) is { } impl ? Activator.CreateInstance(impl) : Microsoft.Maui.Hosting.MauiApp.CurrentServices?.GetService(t));
}
