// Stands in for MAUI's bindable property system (BindableObject, BindableProperty, value layers, bindings and dynamic resources on an object).
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Dispatching;

namespace Microsoft.Maui.Controls;

public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
public delegate object CoerceValueDelegate(BindableObject bindable, object value);
public delegate object CreateDefaultValueDelegate(BindableObject bindable);

public sealed class BindableProperty
{
    public static readonly object UnsetValue = new();
    public string PropertyName { get; private init; }
    public Type ReturnType { get; private init; }
    public Type DeclaringType { get; private init; }
    public object DefaultValue { get; private init; }
    public BindingMode DefaultBindingMode { get; private init; }
    public bool IsReadOnly { get; private init; }
    internal bool IsAttached;
    internal BindingPropertyChangedDelegate Changed;
    internal BindingPropertyChangingDelegate Changing;
    internal ValidateValueDelegate Validate;
    internal CoerceValueDelegate Coerce;
    internal CreateDefaultValueDelegate DefaultCreator;

    static BindableProperty Make(string name, Type type, Type owner, object def, BindingMode mode, ValidateValueDelegate validate,
        BindingPropertyChangedDelegate changed, BindingPropertyChangingDelegate changing, CoerceValueDelegate coerce,
        CreateDefaultValueDelegate creator, bool attached, bool readOnly)
    {
        // When a default value's type differs from the return type, it is converted through the
        // XAML type conversion; MAUI instead throws an ArgumentException when the default does not
        // match the return type.
        if (def == null && type.IsValueType && Nullable.GetUnderlyingType(type) == null) def = Activator.CreateInstance(type);
        else if (def != null && !type.IsInstanceOfType(def)) def = Xaml.TypeConversion.Convert(def, type);
        return new BindableProperty
        {
            PropertyName = name, ReturnType = type, DeclaringType = owner, DefaultValue = def,
            DefaultBindingMode = mode == BindingMode.Default ? BindingMode.OneWay : mode, Validate = validate, Changed = changed,
            Changing = changing, Coerce = coerce, DefaultCreator = creator, IsAttached = attached, IsReadOnly = readOnly,
        };
    }

    public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
        BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
        BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
        CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        => Make(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false, false);

    public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
        BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
        BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
        CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        => Make(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, true, false);

    public static BindablePropertyKey CreateReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
        BindingMode defaultBindingMode = BindingMode.OneWayToSource, ValidateValueDelegate validateValue = null,
        BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
        CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        => new(Make(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false, true));

    public override string ToString() => $"{DeclaringType?.Name}.{PropertyName}";
}

public sealed class BindablePropertyKey
{
    internal BindablePropertyKey(BindableProperty property) => BindableProperty = property;
    public BindableProperty BindableProperty { get; }
}

public abstract class BindableObject : INotifyPropertyChanged
{
    // Value layers, highest priority first.
    internal const int TriggerLayer = 0, LocalLayer = 1, StyleLayer = 2, InheritedLayer = 3;

    internal sealed class Slot
    {
        public readonly object[] Values = new object[4];
        public readonly bool[] Has = new bool[4];
        public object Created;
        public bool HasCreated;
        public BindingExpression Binding, StyleBinding;
        public string DynamicKey;
        public bool DynamicFromStyle;
    }

    internal readonly Dictionary<BindableProperty, Slot> Slots = new();

    public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object),
        typeof(BindableObject), null, propertyChanged: (b, o, n) => b.BindingContextChangedCore());

    public object BindingContext { get => GetValue(BindingContextProperty); set => SetValue(BindingContextProperty, value); }

    /// <summary>
    /// Looks up the current thread's dispatcher on every read; MAUI resolves a dispatcher for the
    /// object and keeps it.
    /// </summary>
    public IDispatcher Dispatcher => Maui.Dispatching.Dispatcher.GetForCurrentThread();

    public event PropertyChangedEventHandler PropertyChanged;
    public event PropertyChangingEventHandler PropertyChanging;
    public event EventHandler BindingContextChanged;

    internal Slot GetSlot(BindableProperty p, bool create)
    {
        lock (Slots)
        {
            if (!Slots.TryGetValue(p, out var s) && create) Slots[p] = s = new Slot();
            return s;
        }
    }

    object Effective(BindableProperty p, Slot s)
    {
        if (s != null)
        {
            for (int i = 0; i < 4; i++) if (s.Has[i]) return s.Values[i];
            if (s.HasCreated) return s.Created;
        }
        if (p.DefaultCreator != null)
        {
            s ??= GetSlot(p, true);
            s.Created = p.DefaultCreator(this);
            s.HasCreated = true;
            return s.Created;
        }
        return p.DefaultValue;
    }

    public object GetValue(BindableProperty property) => Effective(property, GetSlot(property, false));

    internal object GetLayer(BindableProperty p, int layer) { var s = GetSlot(p, false); return s != null && s.Has[layer] ? s.Values[layer] : null; }
    internal bool HasLayer(BindableProperty p, int layer) => GetSlot(p, false)?.Has[layer] == true;

    public bool IsSet(BindableProperty targetProperty)
    {
        var s = GetSlot(targetProperty, false);
        return s != null && (s.Has[TriggerLayer] || s.Has[LocalLayer] || s.Has[StyleLayer]);
    }

    public void SetValue(BindableProperty property, object value)
    {
        if (property.IsReadOnly) throw new InvalidOperationException($"The BindableProperty \"{property.PropertyName}\" is readonly.");
        SetValueCore(property, value);
    }

    public void SetValue(BindablePropertyKey propertyKey, object value) => SetValueCore(propertyKey.BindableProperty, value);

    void SetValueCore(BindableProperty property, object value)
    {
        var s = GetSlot(property, true);
        if (!s.DynamicFromStyle) s.DynamicKey = null;
        if (s.Binding != null && s.Binding.Mode is BindingMode.OneWay or BindingMode.OneTime) RemoveBinding(property);
        SetLayer(property, LocalLayer, value, true, null);
    }

    // A change made by the user (the platform in MAUI): bindings stay, TwoWay ones get the value.
    internal void SetValueFromRenderer(BindableProperty property, object value) => SetLayer(property, LocalLayer, value, true, null);

    public void ClearValue(BindableProperty property)
    {
        if (property.IsReadOnly) throw new InvalidOperationException($"The BindableProperty \"{property.PropertyName}\" is readonly.");
        SetLayer(property, LocalLayer, null, false, null);
    }

    public void ClearValue(BindablePropertyKey propertyKey) => SetLayer(propertyKey.BindableProperty, LocalLayer, null, false, null);

    public void CoerceValue(BindableProperty property) => SetLayer(property, LocalLayer, GetValue(property), IsSet(property), null);

    // Sets one layer and raises change notifications when the effective value changes; 'from' is the binding that produced the value.
    internal void SetLayer(BindableProperty p, int layer, object value, bool has, BindingExpression from)
    {
        var s = GetSlot(p, true);
        if (has)
        {
            // A null set on a non-nullable value type is stored here as that type's default; MAUI
            // instead logs a conversion warning and leaves the property unchanged.
            if (value != null && !p.ReturnType.IsInstanceOfType(value)) value = Xaml.TypeConversion.Convert(value, p.ReturnType);
            else if (value == null && p.ReturnType.IsValueType && Nullable.GetUnderlyingType(p.ReturnType) == null) value = Activator.CreateInstance(p.ReturnType);
            if (p.Coerce != null) value = p.Coerce(this, value);
            if (p.Validate != null && !p.Validate(this, value)) throw new ArgumentException($"Value is an invalid value for {p.PropertyName}", nameof(value));
        }
        var old = Effective(p, s);
        bool hadLayer = s.Has[layer];
        object oldLayer = s.Values[layer];
        s.Values[layer] = has ? value : null;
        s.Has[layer] = has;
        var now = Effective(p, s);
        if (Equals(old, now)) return;
        s.Values[layer] = oldLayer;
        s.Has[layer] = hadLayer;
        p.Changing?.Invoke(this, old, now);
        OnPropertyChanging(p.PropertyName);
        s.Values[layer] = has ? value : null;
        s.Has[layer] = has;
        p.Changed?.Invoke(this, old, now);
        OnPropertyChanged(p.PropertyName);
        if (s.Binding != null && s.Binding != from && layer == LocalLayer) s.Binding.PushBack(now);
    }

    public void SetBinding(BindableProperty targetProperty, BindingBase binding) => SetBindingCore(targetProperty, binding, LocalLayer);

    internal void SetBindingCore(BindableProperty p, BindingBase binding, int layer)
    {
        ArgumentNullException.ThrowIfNull(binding);
        var s = GetSlot(p, true);
        if (layer == LocalLayer) { s.Binding?.Unapply(); s.DynamicKey = null; }
        else s.StyleBinding?.Unapply();
        var e = binding.CreateExpression(this, p, layer);
        if (layer == LocalLayer) s.Binding = e; else s.StyleBinding = e;
        e.Apply();
    }

    public void RemoveBinding(BindableProperty property)
    {
        var s = GetSlot(property, false);
        if (s?.Binding == null) return;
        s.Binding.Unapply();
        s.Binding = null;
    }

    internal void RemoveStyleBinding(BindableProperty p)
    {
        var s = GetSlot(p, false);
        if (s?.StyleBinding == null) return;
        s.StyleBinding.Unapply();
        s.StyleBinding = null;
    }

    internal IEnumerable<BindingExpression> Expressions()
    {
        List<Slot> slots;
        lock (Slots) slots = Slots.Values.ToList();
        foreach (var s in slots)
        {
            if (s.Binding != null) yield return s.Binding;
            if (s.StyleBinding != null) yield return s.StyleBinding;
        }
    }

    public void ApplyBindings() { foreach (var e in Expressions().ToList()) e.Apply(); }

    internal void ReapplyBindings(Func<BindingExpression, bool> which)
    {
        foreach (var e in Expressions().ToList()) if (which(e)) e.Apply();
    }

    // Children that inherit this object's BindingContext.
    internal virtual IEnumerable<BindableObject> InheritingChildren => Enumerable.Empty<BindableObject>();

    internal void SetInheritedContext(object context)
    {
        SetLayer(BindingContextProperty, InheritedLayer, context, true, null);
        GetSlot(BindingContextProperty, false)?.Binding?.Apply();
    }

    public static void SetInheritedBindingContext(BindableObject bindable, object value) => bindable.SetInheritedContext(value);

    void BindingContextChangedCore()
    {
        ReapplyBindings(e => e.UsesContext && e.Property != BindingContextProperty);
        var ctx = BindingContext;
        foreach (var child in InheritingChildren.ToList()) child.SetInheritedContext(ctx);
        OnBindingContextChanged();
    }

    protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
        => PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));

    // Dynamic resources: the value follows the resource with that key up the element tree.
    public void SetDynamicResource(BindableProperty property, string key) => SetDynamic(property, key, false);

    internal void SetDynamic(BindableProperty property, string key, bool fromStyle)
    {
        var s = GetSlot(property, true);
        if (!fromStyle) RemoveBinding(property);
        s.DynamicKey = key;
        s.DynamicFromStyle = fromStyle;
        DynamicResources.Track(this);
        ApplyDynamicResources();
    }

    internal void ApplyDynamicResources()
    {
        List<(BindableProperty, Slot)> list;
        lock (Slots) list = Slots.Where(kv => kv.Value.DynamicKey != null).Select(kv => (kv.Key, kv.Value)).ToList();
        foreach (var (p, s) in list)
            if (ResourceLookup.TryFind(this, s.DynamicKey, out var v))
                SetLayer(p, s.DynamicFromStyle ? StyleLayer : LocalLayer, v, true, null);
    }
}

// Keeps track of the objects that hold dynamic resources, so a change of a resource reaches them.
static class DynamicResources
{
    static readonly List<WeakReference<BindableObject>> holders = new();

    public static void Track(BindableObject o)
    {
        lock (holders)
        {
            if (holders.Any(w => w.TryGetTarget(out var t) && t == o)) return;
            holders.RemoveAll(w => !w.TryGetTarget(out _));
            holders.Add(new WeakReference<BindableObject>(o));
        }
    }

    public static void Refresh()
    {
        List<BindableObject> all;
        lock (holders) all = holders.Select(w => w.TryGetTarget(out var t) ? t : null).Where(t => t != null).ToList();
        foreach (var o in all) o.ApplyDynamicResources();
    }

    public static bool Any { get { lock (holders) return holders.Count > 0; } }
}

public static class BindableObjectExtensions
{
    public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
        IValueConverter converter = null, string stringFormat = null)
        => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));

    public static T GetPropertyIfSet<T>(this BindableObject bindableObject, BindableProperty bindableProperty, T returnIfNotSet)
        => bindableObject.IsSet(bindableProperty) ? (T)bindableObject.GetValue(bindableProperty) : returnIfNotSet;
}
