// Stands in for MAUI's styles, setters, triggers and behaviors.
using Microsoft.Maui.Controls.Internals;

namespace Microsoft.Maui.Controls;

/// <summary>
/// Styles copy their setters onto a bindable object at the style layer and attach their triggers
/// and behaviors, and UnApply undoes these steps in reverse order. A trigger applies its own
/// setters at the trigger layer while its watched value matches. A behavior only forwards attach
/// and detach to overridable hooks.
/// </summary>
[ContentProperty(nameof(Value))]
public sealed class Setter
{
    public BindableProperty Property { get; set; }
    public object Value { get; set; }
    public string TargetName { get; set; }

    /// <summary>
    /// TargetName is never read here, so setters always act on the target itself, unlike MAUI,
    /// where a setter with a TargetName acts on the element of that name.
    /// </summary>
    internal void Apply(BindableObject target, int layer)
    {
        if (Property == null) return;
        switch (Value)
        {
            case BindingBase b: target.SetBindingCore(Property, b, layer); break;
            case DynamicResource d when layer == BindableObject.StyleLayer: target.SetDynamic(Property, d.Key, true); break;
            default: target.SetLayer(Property, layer, Value, true, null); break;
        }
    }

    internal void UnApply(BindableObject target, int layer)
    {
        if (Property == null) return;
        if (layer == BindableObject.StyleLayer)
        {
            target.RemoveStyleBinding(Property);
            var s = target.GetSlot(Property, false);
            if (s is { DynamicFromStyle: true }) { s.DynamicKey = null; s.DynamicFromStyle = false; }
        }
        target.SetLayer(Property, layer, null, false, null);
    }
}

[ContentProperty(nameof(Setters))]
public sealed class Style
{
    public Style(Type targetType) => TargetType = targetType;
    public Style() { }

    public Type TargetType { get; set; }
    public Style BasedOn { get; set; }
    public string BaseResourceKey { get; set; }
    public bool ApplyToDerivedTypes { get; set; }
    public bool CanCascade { get; set; }
    public string Class { get; set; }
    public IList<Setter> Setters { get; } = new List<Setter>();
    public IList<TriggerBase> Triggers { get; } = new List<TriggerBase>();
    public IList<Behavior> Behaviors { get; } = new List<Behavior>();

    internal void Apply(BindableObject target)
    {
        BasedOn?.Apply(target);
        foreach (var s in Setters) s.Apply(target, BindableObject.StyleLayer);
        foreach (var t in Triggers) t.AttachTo(target);
        foreach (var b in Behaviors) b.AttachTo(target);
    }

    internal void UnApply(BindableObject target)
    {
        foreach (var b in Behaviors) b.DetachFrom(target);
        foreach (var t in Triggers) t.DetachFrom(target);
        foreach (var s in Setters) s.UnApply(target, BindableObject.StyleLayer);
        BasedOn?.UnApply(target);
    }
}

public interface IAttachedObject
{
    void AttachTo(BindableObject bindable);
    void DetachFrom(BindableObject bindable);
}

[ContentProperty(nameof(Setters))]
public abstract class TriggerBase : BindableObject, IAttachedObject
{
    readonly Dictionary<BindableObject, bool> active = new();
    public Type TargetType { get; set; }
    public IList<Setter> Setters { get; } = new List<Setter>();
    public bool IsSealed { get; set; }

    public void AttachTo(BindableObject bindable) { active[bindable] = false; OnAttached(bindable); }
    public void DetachFrom(BindableObject bindable) { OnDetached(bindable); Set(bindable, false); active.Remove(bindable); }
    internal abstract void OnAttached(BindableObject target);
    internal abstract void OnDetached(BindableObject target);

    internal void Set(BindableObject target, bool on)
    {
        if (!active.TryGetValue(target, out var was) || was == on) return;
        active[target] = on;
        foreach (var s in Setters)
            if (on) s.Apply(target, BindableObject.TriggerLayer);
            else s.UnApply(target, BindableObject.TriggerLayer);
    }

    internal static bool Matches(object actual, object wanted)
    {
        if (Equals(actual, wanted)) return true;
        if (actual == null || wanted == null) return false;
        try { return Equals(actual, Xaml.TypeConversion.Convert(wanted, actual.GetType())); }
        catch (Exception) { return string.Equals(actual.ToString(), wanted.ToString(), StringComparison.OrdinalIgnoreCase); }
    }
}

public sealed class Trigger : TriggerBase
{
    public Trigger() { }
    public Trigger(Type targetType) => TargetType = targetType;
    public BindableProperty Property { get; set; }
    public object Value { get; set; }
    readonly Dictionary<BindableObject, System.ComponentModel.PropertyChangedEventHandler> handlers = new();

    internal override void OnAttached(BindableObject target)
    {
        System.ComponentModel.PropertyChangedEventHandler h = (s, e) => { if (e.PropertyName == Property?.PropertyName) Check(target); };
        handlers[target] = h;
        target.PropertyChanged += h;
        Check(target);
    }

    internal override void OnDetached(BindableObject target)
    {
        if (handlers.Remove(target, out var h)) target.PropertyChanged -= h;
    }

    // Reads through the CLR property when there is one (IsEnabled there includes a command's CanExecute).
    void Check(BindableObject target)
    {
        if (Property == null) return;
        var clr = BindingPath.Property(target.GetType(), Property.PropertyName);
        Set(target, Matches(clr != null ? clr.GetValue(target) : target.GetValue(Property), Value));
    }
}

public sealed class DataTrigger : TriggerBase
{
    public DataTrigger() { }
    public DataTrigger(Type targetType) => TargetType = targetType;
    public BindingBase Binding { get; set; }
    public object Value { get; set; }
    BindableProperty watched;

    BindableProperty Watched => watched ??= BindableProperty.CreateAttached("DataTriggerValue", typeof(object), typeof(DataTrigger), null,
        propertyChanged: (b, o, n) => Set(b, Matches(n, Value)));

    internal override void OnAttached(BindableObject target)
    {
        if (Binding == null) return;
        target.SetBinding(Watched, Binding);
        Set(target, Matches(target.GetValue(Watched), Value));
    }

    internal override void OnDetached(BindableObject target) => target.RemoveBinding(Watched);
}

public abstract class Behavior : BindableObject, IAttachedObject
{
    protected Behavior() : this(typeof(BindableObject)) { }
    internal Behavior(Type associatedType) => AssociatedType = associatedType;
    protected Type AssociatedType { get; }

    void IAttachedObject.AttachTo(BindableObject bindable) => AttachTo(bindable);
    void IAttachedObject.DetachFrom(BindableObject bindable) => DetachFrom(bindable);
    /// <summary>
    /// Nothing checks the object against AssociatedType here, unlike MAUI, which throws
    /// InvalidOperationException for an incompatible object; in this stub a mismatched
    /// Behavior&lt;T&gt; fails instead with an InvalidCastException from its cast.
    /// </summary>
    internal void AttachTo(BindableObject bindable) => OnAttachedTo(bindable);
    internal void DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);
    protected virtual void OnAttachedTo(BindableObject bindable) { }
    protected virtual void OnDetachingFrom(BindableObject bindable) { }
}

public abstract class Behavior<T> : Behavior where T : BindableObject
{
    protected Behavior() : base(typeof(T)) { }
    protected override void OnAttachedTo(BindableObject bindable) { base.OnAttachedTo(bindable); OnAttachedTo((T)bindable); }
    protected override void OnDetachingFrom(BindableObject bindable) { OnDetachingFrom((T)bindable); base.OnDetachingFrom(bindable); }
    protected virtual void OnAttachedTo(T bindable) { }
    protected virtual void OnDetachingFrom(T bindable) { }
}
