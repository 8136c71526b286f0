// Stands in for MAUI's binding engine (Binding, MultiBinding, RelativeBindingSource, converters, property paths watched through INotifyPropertyChanged).
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Microsoft.Maui.Controls;

/// <summary>
/// Binds bindable properties to sources. Each BindingBase makes a BindingExpression for each
/// target. The expression finds a source and walks the parsed path, subscribing to PropertyChanged
/// and CollectionChanged on the way. It then converts and formats the value and sets it on the
/// target's layer, or writes it back to the source.
/// </summary>
public interface IValueConverter
{
    object Convert(object value, Type targetType, object parameter, CultureInfo culture);
    object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
}

public interface IMultiValueConverter
{
    object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);
    object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture);
}

public delegate void CollectionSynchronizationCallback(IEnumerable collection, object context, Action accessMethod, bool writeAccess);

public abstract class BindingBase
{
    public BindingMode Mode { get; set; }
    public string StringFormat { get; set; }
    public object TargetNullValue { get; set; }
    public object FallbackValue { get; set; }
    internal abstract BindingExpression CreateExpression(BindableObject target, BindableProperty property, int layer);
    /// <summary>
    /// Both bodies are empty, so the callback is never stored or called; in MAUI the registered
    /// callback is invoked by controls whenever they access the collection.
    /// </summary>
    public static void EnableCollectionSynchronization(IEnumerable collection, object context, CollectionSynchronizationCallback callback) { }
    public static void DisableCollectionSynchronization(IEnumerable collection) { }
}

public sealed class Binding : BindingBase
{
    public const string SelfPath = ".";
    public Binding() { }

    public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
        string stringFormat = null, object source = null)
    {
        Path = path;
        Mode = mode;
        Converter = converter;
        ConverterParameter = converterParameter;
        StringFormat = stringFormat;
        Source = source;
    }

    public string Path { get; set; } = SelfPath;
    public IValueConverter Converter { get; set; }
    public object ConverterParameter { get; set; }
    public object Source { get; set; }
    public string UpdateSourceEventName { get; set; }

    internal override BindingExpression CreateExpression(BindableObject target, BindableProperty property, int layer) => new SingleExpression(this, target, property, layer);
}

[ContentProperty(nameof(Bindings))]
public sealed class MultiBinding : BindingBase
{
    public IList<BindingBase> Bindings { get; set; } = new List<BindingBase>();
    public IMultiValueConverter Converter { get; set; }
    public object ConverterParameter { get; set; }
    internal override BindingExpression CreateExpression(BindableObject target, BindableProperty property, int layer) => new MultiExpression(this, target, property, layer);
}

public enum RelativeBindingSourceMode { TemplatedParent, Self, FindAncestor, FindAncestorBindingContext }

public sealed class RelativeBindingSource
{
    public RelativeBindingSource(RelativeBindingSourceMode mode, Type ancestorType = null, int ancestorLevel = 1)
    {
        Mode = mode;
        AncestorType = ancestorType;
        AncestorLevel = ancestorLevel;
    }

    public RelativeBindingSourceMode Mode { get; }
    public Type AncestorType { get; }
    public int AncestorLevel { get; }
    public static RelativeBindingSource Self { get; } = new(RelativeBindingSourceMode.Self);
    public static RelativeBindingSource TemplatedParent { get; } = new(RelativeBindingSourceMode.TemplatedParent);

    internal bool TryResolve(BindableObject target, out object source)
    {
        source = null;
        if (Mode == RelativeBindingSourceMode.Self) { source = target; return true; }
        // TemplatedParent never resolves here, so such bindings leave the target untouched; MAUI
        // resolves it to the control whose ControlTemplate created the target.
        if (Mode == RelativeBindingSourceMode.TemplatedParent || AncestorType == null) return false;
        int level = 0;
        object lastContext = null;
        for (var e = (target as Element)?.Parent; e != null; e = e.Parent)
        {
            if (Mode == RelativeBindingSourceMode.FindAncestor)
            {
                if (AncestorType.IsInstanceOfType(e) && ++level >= AncestorLevel) { source = e; return true; }
            }
            else
            {
                var c = e.BindingContext;
                if (c == null || c == lastContext) continue;
                lastContext = c;
                if (AncestorType.IsInstanceOfType(c) && ++level >= AncestorLevel) { source = c; return true; }
            }
        }
        return false;
    }
}

// Binding that follows the app theme (made by {AppThemeBinding}).
sealed class AppThemeBinding : BindingBase
{
    public object Light { get; set; }
    public object Dark { get; set; }
    public object Default { get; set; }
    static readonly List<WeakReference<BindingExpression>> live = new();

    internal object Current => Application.Current?.RequestedTheme == ApplicationModel.AppTheme.Dark ? Dark ?? Default : Light ?? Default;

    internal override BindingExpression CreateExpression(BindableObject target, BindableProperty property, int layer)
    {
        var e = new ThemeExpression(this, target, property, layer);
        lock (live) { live.RemoveAll(w => !w.TryGetTarget(out _)); live.Add(new WeakReference<BindingExpression>(e)); }
        return e;
    }

    internal static void Refresh()
    {
        List<BindingExpression> all;
        lock (live) all = live.Select(w => w.TryGetTarget(out var t) ? t : null).Where(t => t != null).ToList();
        foreach (var e in all) if (e.Active) e.Apply();
    }

    sealed class ThemeExpression(AppThemeBinding b, BindableObject target, BindableProperty property, int layer) : BindingExpression(b, target, property, layer)
    {
        public override bool UsesContext => false;
        protected override bool Evaluate(out object value) { value = b.Current; return true; }
    }
}

// One application of a binding to a property of a target.
abstract class BindingExpression
{
    public readonly BindableObject Target;
    public readonly BindableProperty Property;
    public readonly BindingMode Mode;
    protected readonly int Layer;
    readonly List<Action> unsubscribe = new();
    public bool Active = true;
    bool pushing;

    protected BindingExpression(BindingBase binding, BindableObject target, BindableProperty property, int layer)
    {
        Target = target;
        Property = property;
        Layer = layer;
        Mode = binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;
    }

    public virtual bool UsesContext => true;
    public virtual bool UsesRelative => false;

    // Computes the value for the target; false when the source can't be found (the target is left alone).
    protected abstract bool Evaluate(out object value);
    protected virtual void Push(object value) { }

    public void Apply()
    {
        if (!Active) return;
        Unsubscribe();
        if (!Evaluate(out var value)) return;
        if (Mode == BindingMode.OneWayToSource) { PushBack(Target.GetValue(Property)); return; }
        try { Target.SetLayer(Property, Layer, value, true, this); }
        catch (Exception ex) when (ex is FormatException or InvalidCastException or ArgumentException or OverflowException)
        {
            System.Diagnostics.Debug.WriteLine($"Binding: cannot set {Property} to '{value}': {ex.Message}");
        }
    }

    public void PushBack(object value)
    {
        if (!Active || pushing || Mode is not (BindingMode.TwoWay or BindingMode.OneWayToSource)) return;
        pushing = true;
        try { Push(value); }
        finally { pushing = false; }
    }

    public void Unapply()
    {
        Active = false;
        Unsubscribe();
    }

    void Unsubscribe()
    {
        Action[] list;
        lock (unsubscribe) { list = unsubscribe.ToArray(); unsubscribe.Clear(); }
        foreach (var u in list) u();
    }

    protected bool Watching => Mode != BindingMode.OneTime;

    // Subscribes to changes of the member 'part' of 'obj'.
    protected void Watch(object obj, BindingPath.Part part)
    {
        if (!Watching) return;
        if (obj is INotifyPropertyChanged npc)
        {
            PropertyChangedEventHandler h = (s, e) =>
            {
                var n = e.PropertyName;
                if (string.IsNullOrEmpty(n) || n == part.Name || (part.Index != null && (n == "Item[]" || n == "Item" || n == $"Item[{part.Index}]"))) Apply();
            };
            npc.PropertyChanged += h;
            lock (unsubscribe) unsubscribe.Add(() => npc.PropertyChanged -= h);
        }
        if (part.Index != null && obj is INotifyCollectionChanged ncc)
        {
            NotifyCollectionChangedEventHandler h = (s, e) => Apply();
            ncc.CollectionChanged += h;
            lock (unsubscribe) unsubscribe.Add(() => ncc.CollectionChanged -= h);
        }
    }

    // Finds the source object of a Binding for this target.
    protected bool ResolveSource(Binding b, out object source)
    {
        if (b.Source is RelativeBindingSource r) return r.TryResolve(Target, out source);
        if (b.Source != null) { source = b.Source; return true; }
        source = Property == BindableObject.BindingContextProperty && Layer == BindableObject.LocalLayer
            ? Target.GetLayer(BindableObject.BindingContextProperty, BindableObject.InheritedLayer)
            : Target.BindingContext;
        return true;
    }

    // Reads a Binding's value (converter applied); false when the path can't be followed.
    protected bool Read(Binding b, object source, Type targetType, out object value)
    {
        var parts = BindingPath.Parse(b.Path);
        if (!BindingPath.TryGet(source, parts, parts.Length, Watch, out value)) return false;
        if (b.Converter != null) value = b.Converter.Convert(value, targetType, b.ConverterParameter, CultureInfo.CurrentUICulture);
        return true;
    }

    protected object Finish(BindingBase b, bool ok, object value)
    {
        if (!ok || value == BindableProperty.UnsetValue) return b.FallbackValue ?? Property.DefaultCreator?.Invoke(Target) ?? Property.DefaultValue;
        if (value == null) return b.TargetNullValue;
        return value;
    }
}

sealed class SingleExpression(Binding b, BindableObject target, BindableProperty property, int layer) : BindingExpression(b, target, property, layer)
{
    public override bool UsesContext => b.Source == null;
    public override bool UsesRelative => b.Source is RelativeBindingSource;

    protected override bool Evaluate(out object value)
    {
        value = null;
        if (!ResolveSource(b, out var source)) return false;
        bool ok = Read(b, source, Property.ReturnType, out var v);
        value = Finish(b, ok, v);
        if (ok && value != null && b.StringFormat != null) value = string.Format(CultureInfo.CurrentCulture, b.StringFormat, value);
        return true;
    }

    protected override void Push(object value)
    {
        var parts = BindingPath.Parse(b.Path);
        if (parts.Length == 0 || !ResolveSource(b, out var source)) return;
        if (!BindingPath.TryGet(source, parts, parts.Length - 1, null, out var owner) || owner == null) return;
        var type = BindingPath.MemberType(owner, parts[^1]) ?? typeof(object);
        if (b.Converter != null) value = b.Converter.ConvertBack(value, type, b.ConverterParameter, CultureInfo.CurrentUICulture);
        if (value == BindableProperty.UnsetValue) return;
        BindingPath.TrySet(owner, parts[^1], value);
    }
}

/// <summary>
/// With no Push override, TwoWay and OneWayToSource multi-bindings never write back here and
/// IMultiValueConverter.ConvertBack is never called, unlike MAUI.
/// </summary>
sealed class MultiExpression(MultiBinding mb, BindableObject target, BindableProperty property, int layer) : BindingExpression(mb, target, property, layer)
{
    public override bool UsesRelative => mb.Bindings.OfType<Binding>().Any(b => b.Source is RelativeBindingSource);

    protected override bool Evaluate(out object value)
    {
        var values = new object[mb.Bindings.Count];
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = BindableProperty.UnsetValue;
            // Only plain Binding children are read here; a nested MultiBinding stays UnsetValue,
            // whereas MAUI evaluates nested multi-bindings.
            if (mb.Bindings[i] is Binding b && ResolveSource(b, out var src))
                values[i] = Read(b, src, typeof(object), out var v) ? v ?? b.TargetNullValue : b.FallbackValue ?? BindableProperty.UnsetValue;
        }
        object result;
        if (mb.Converter != null) result = mb.Converter.Convert(values, Property.ReturnType, mb.ConverterParameter, CultureInfo.CurrentUICulture);
        else if (mb.StringFormat != null) result = values;
        else result = BindableProperty.UnsetValue;
        value = Finish(mb, true, result);
        if (value != null && value != BindableProperty.UnsetValue && mb.StringFormat != null)
        {
            var args = value as object[] ?? new[] { value };
            value = string.Format(CultureInfo.CurrentCulture, mb.StringFormat, args.Select(a => a == BindableProperty.UnsetValue ? null : a).ToArray());
        }
        return true;
    }
}

// Property paths: "A.B", "Items[0].Name", "[Key]", ".".
static class BindingPath
{
    public sealed record Part(string Name, string Index);
    static readonly Dictionary<string, Part[]> cache = new();

    public static Part[] Parse(string path)
    {
        path = path?.Trim() ?? "";
        lock (cache)
        {
            if (cache.TryGetValue(path, out var c)) return c;
            var parts = new List<Part>();
            foreach (var raw in path.Split('.', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var seg = raw;
                int lb = seg.IndexOf('[');
                if (lb != 0) parts.Add(new Part(lb < 0 ? seg : seg[..lb], null));
                while (lb >= 0)
                {
                    int rb = seg.IndexOf(']', lb);
                    parts.Add(new Part(null, seg[(lb + 1)..rb].Trim()));
                    lb = seg.IndexOf('[', rb);
                }
            }
            return cache[path] = parts.ToArray();
        }
    }

    public static bool TryGet(object source, Part[] parts, int count, Action<object, Part> watch, out object value)
    {
        value = source;
        for (int i = 0; i < count; i++)
        {
            if (value == null) return false;
            watch?.Invoke(value, parts[i]);
            if (!TryGetMember(value, parts[i], out value)) return false;
        }
        return true;
    }

    static readonly Dictionary<(Type, string), PropertyInfo> props = new();

    public static PropertyInfo Property(Type type, string name)
    {
        lock (props)
        {
            if (props.TryGetValue((type, name), out var p)) return p;
            for (var t = type; t != null && p == null; t = t.BaseType)
                p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) is { } q && q.GetIndexParameters().Length == 0 ? q : null;
            if (p == null && type.IsInterface)
                p = type.GetInterfaces().Select(i => i.GetProperty(name)).FirstOrDefault(q => q != null);
            return props[(type, name)] = p;
        }
    }

    static PropertyInfo Indexer(Type type) => type.GetProperties().FirstOrDefault(p => p.GetIndexParameters().Length == 1 && p.Name == "Item");

    public static Type MemberType(object owner, Part part)
    {
        if (part.Name != null) return Property(owner.GetType(), part.Name)?.PropertyType;
        return Indexer(owner.GetType())?.PropertyType;
    }

    static bool TryGetMember(object obj, Part part, out object value)
    {
        value = null;
        if (part.Name != null)
        {
            var p = Property(obj.GetType(), part.Name);
            if (p != null && p.CanRead) { value = p.GetValue(obj); return true; }
            if (obj is IDictionary<string, object> d) return d.TryGetValue(part.Name, out value);
            return false;
        }
        if (obj is IList list && int.TryParse(part.Index, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
        {
            if (i < 0 || i >= list.Count) return false;
            value = list[i];
            return true;
        }
        var ix = Indexer(obj.GetType());
        if (ix == null) return false;
        try
        {
            value = ix.GetValue(obj, new[] { Xaml.TypeConversion.Convert(part.Index, ix.GetIndexParameters()[0].ParameterType) });
            return true;
        }
        catch (TargetInvocationException) { return false; }
    }

    public static void TrySet(object obj, Part part, object value)
    {
        if (part.Name != null)
        {
            var p = Property(obj.GetType(), part.Name);
            if (p?.CanWrite == true) p.SetValue(obj, Xaml.TypeConversion.Convert(value, p.PropertyType));
            return;
        }
        var ix = Indexer(obj.GetType());
        if (ix?.CanWrite == true)
            ix.SetValue(obj, Xaml.TypeConversion.Convert(value, ix.PropertyType),
                new[] { Xaml.TypeConversion.Convert(part.Index, ix.GetIndexParameters()[0].ParameterType) });
    }
}
