// Stands in for MAUI's typed bindings (SetBinding with a getter lambda instead of a path): the getter reads the binding context.
namespace Microsoft.Maui.Controls;

public static class TypedBindingExtensions
{
    public static void SetBinding<TSource, TProperty>(this BindableObject self, BindableProperty targetProperty, Func<TSource, TProperty> getter)
        => self.SetBinding(targetProperty, new TypedBinding<TSource, TProperty>(getter));
}

sealed class TypedBinding<TSource, TProperty>(Func<TSource, TProperty> getter) : BindingBase
{
    internal override BindingExpression CreateExpression(BindableObject target, BindableProperty property, int layer) => new Expression(getter, this, target, property, layer);

    sealed class Expression(Func<TSource, TProperty> getter, BindingBase b, BindableObject target, BindableProperty property, int layer) : BindingExpression(b, target, property, layer)
    {
        // A binding of BindingContext itself reads the context the element inherits; a source of another type leaves the target alone.
        protected override bool Evaluate(out object value)
        {
            var source = Property == BindableObject.BindingContextProperty ? Target.GetLayer(Property, BindableObject.InheritedLayer) : Target.BindingContext;
            value = source is TSource s ? getter(s) : null;
            return source is TSource;
        }
    }
}
