// Stands in for MAUI's element tree: Element, NavigableElement, name scopes, resource dictionaries and lookup, IVisualTreeElement.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Microsoft.Maui.Controls.Internals;

namespace Microsoft.Maui
{
    /// <summary>
    /// Builds the logical element tree. Setting Parent keeps each parent's Logical list in step and
    /// passes the binding context down. It also makes every element below reapply relative
    /// bindings, dynamic resources and styles. Resources are looked up from the element upward,
    /// then in the application.
    /// </summary>
    public interface IElement { }
    public interface IView : IElement { }
    public interface IApplication : IElement { }
    public interface IWindow : IElement { }
    public interface IActivationState { }

    public interface IVisualTreeElement
    {
        IReadOnlyList<IVisualTreeElement> GetVisualChildren();
        IVisualTreeElement GetVisualParent();
    }

    public static class VisualTreeElementExtensions
    {
        // The element and everything below it, depth first.
        public static IReadOnlyList<IVisualTreeElement> GetVisualTreeDescendants(this IVisualTreeElement visualTreeElement)
        {
            var list = new List<IVisualTreeElement>();
            void Walk(IVisualTreeElement e) { list.Add(e); foreach (var c in e.GetVisualChildren()) Walk(c); }
            Walk(visualTreeElement);
            return list;
        }
    }
}

namespace Microsoft.Maui.Controls.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
        void UnregisterName(string name);
    }

    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), null);
        readonly Dictionary<string, object> names = new();

        public object FindByName(string name) => names.TryGetValue(name, out var o) ? o : null;

        public void RegisterName(string name, object scopedElement)
        {
            if (!names.TryAdd(name, scopedElement)) throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope");
        }

        public void UnregisterName(string name) => names.Remove(name);
        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);
        public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.SetValue(NameScopeProperty, value);
    }

    public class DynamicResource(string key)
    {
        public string Key { get; } = key;
    }
}

namespace Microsoft.Maui.Controls
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute(string name) : Attribute
    {
        public string Name { get; } = name;
    }

    public class ElementEventArgs(Element element) : EventArgs
    {
        public Element Element { get; } = element;
    }

    public interface IResourcesProvider
    {
        bool IsResourcesCreated { get; }
        ResourceDictionary Resources { get; set; }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            try { return (T)element.FindByName(name); }
            catch (InvalidCastException) { return default; }
        }
    }

    // A collection that tells its owner about each item added or removed.
    public class ElementCollection<T> : ObservableCollection<T>
    {
        readonly Action<T> added, removed;
        internal ElementCollection(Action<T> added, Action<T> removed) { this.added = added; this.removed = removed; }
        internal ElementCollection(Element owner) : this(i => { if (i is Element e) e.Parent = owner; }, i => { if (i is Element e && e.Parent == owner) e.Parent = null; }) { }

        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); added?.Invoke(item); }
        protected override void RemoveItem(int index) { var item = this[index]; base.RemoveItem(index); removed?.Invoke(item); }
        protected override void SetItem(int index, T item) { var old = this[index]; base.SetItem(index, item); removed?.Invoke(old); added?.Invoke(item); }

        protected override void ClearItems()
        {
            var old = this.ToList();
            base.ClearItems();
            foreach (var i in old) removed?.Invoke(i);
        }
    }

    public abstract class Element : BindableObject, IElement, IVisualTreeElement
    {
        public static readonly BindableProperty AutomationIdProperty = BindableProperty.Create(nameof(AutomationId), typeof(string), typeof(Element));
        public static readonly BindableProperty ClassIdProperty = BindableProperty.Create(nameof(ClassId), typeof(string), typeof(Element));

        Element parent;
        string styleId;
        internal readonly List<Element> Logical = new();

        public string AutomationId { get => (string)GetValue(AutomationIdProperty); set => SetValue(AutomationIdProperty, value); }
        public string ClassId { get => (string)GetValue(ClassIdProperty); set => SetValue(ClassIdProperty, value); }
        public string StyleId { get => styleId; set { if (styleId == value) return; styleId = value; OnPropertyChanged(); } }
        public Guid Id { get; } = Guid.NewGuid();

        public event EventHandler<ElementEventArgs> ChildAdded, ChildRemoved;
        public event EventHandler ParentChanged;

        public Element Parent
        {
            get => parent;
            set
            {
                if (parent == value) return;
                // The old index is always passed as -1, whereas MAUI passes the child's former
                // position among the logical children.
                if (parent != null) { parent.Logical.Remove(this); parent.OnChildRemoved(this, -1); }
                parent = value;
                if (value != null)
                {
                    if (!value.Logical.Contains(this)) value.Logical.Add(this);
                    SetInheritedContext(value.BindingContext);
                }
                OnPropertyChanged(nameof(Parent));
                OnParentSet();
                value?.OnChildAdded(this);
                ParentChanged?.Invoke(this, EventArgs.Empty);
                foreach (var e in SelfAndDescendants()) e.OnTreeChanged();
            }
        }

        public IReadOnlyList<Element> LogicalChildren => Logical.ToList();

        internal IEnumerable<Element> SelfAndDescendants()
        {
            yield return this;
            foreach (var c in Logical.ToList())
                foreach (var d in c.SelfAndDescendants()) yield return d;
        }

        // The tree above this element changed: relative bindings, dynamic resources and implicit styles follow.
        internal virtual void OnTreeChanged()
        {
            ReapplyBindings(e => e.UsesRelative);
            ApplyDynamicResources();
        }

        protected virtual void OnParentSet() { }
        protected virtual void OnChildAdded(Element child) => ChildAdded?.Invoke(this, new ElementEventArgs(child));
        protected virtual void OnChildRemoved(Element child, int oldLogicalIndex) => ChildRemoved?.Invoke(this, new ElementEventArgs(child));

        internal override IEnumerable<BindableObject> InheritingChildren => Logical;

        public object FindByName(string name)
        {
            for (var e = this; e != null; e = e.Parent)
                if (NameScope.GetNameScope(e) is { } ns) return ns.FindByName(name);
            throw new InvalidOperationException("this element is not in a namescope");
        }

        // What a person would see inside this element (containers override).
        internal virtual IEnumerable<Element> VisualChildren => Enumerable.Empty<Element>();

        IReadOnlyList<IVisualTreeElement> IVisualTreeElement.GetVisualChildren() => VisualChildren.Where(e => e != null).Cast<IVisualTreeElement>().ToList();
        IVisualTreeElement IVisualTreeElement.GetVisualParent() => Parent;

        public override string ToString() => StyleId != null ? $"{GetType().Name} {StyleId}" : GetType().Name;
    }

    public class NavigableElement : Element
    {
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(NavigableElement), null,
            propertyChanged: (b, o, n) => ((NavigableElement)b).UpdateStyle());

        Style applied;
        IList<string> styleClass;

        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        /// <summary>
        /// Only stored; UpdateStyle never reads it, so class styles are not applied here, unlike
        /// MAUI, where StyleClass applies the matching Class styles.
        /// </summary>
        public IList<string> StyleClass { get => styleClass ??= new List<string>(); set => styleClass = value; }
        public INavigation Navigation => new PageNavigation(this);

        internal override void OnTreeChanged()
        {
            base.OnTreeChanged();
            UpdateStyle();
        }

        void UpdateStyle()
        {
            var want = Style ?? ImplicitStyle();
            if (want == applied) return;
            applied?.UnApply(this);
            applied = want;
            want?.Apply(this);
        }

        Style ImplicitStyle()
        {
            for (var t = GetType(); t != null && t != typeof(Element); t = t.BaseType)
                if (ResourceLookup.TryFind(this, t.FullName, out var v) && v is Style s && s.TargetType.IsInstanceOfType(this) && (t == GetType() || s.ApplyToDerivedTypes))
                    return s;
            return null;
        }
    }

    static class ResourceLookup
    {
        public static bool TryFind(BindableObject start, string key, out object value)
        {
            for (var e = start as Element; e != null; e = e.Parent)
                if (e is IResourcesProvider { IsResourcesCreated: true } rp && rp.Resources.TryGetValue(key, out value)) return true;
            value = null;
            return Application.Current is { } app && app.Resources.TryGetValue(key, out value);
        }
    }

    public class ResourceDictionary : IDictionary<string, object>
    {
        readonly Dictionary<string, object> inner = new();
        readonly ObservableCollection<ResourceDictionary> merged = new();

        public ResourceDictionary() => merged.CollectionChanged += (s, e) => Changed();

        public ICollection<ResourceDictionary> MergedDictionaries => merged;
        /// <summary>
        /// Only stored; setting it loads nothing, unlike MAUI, where Source names a XAML resource
        /// dictionary to load.
        /// </summary>
        public Uri Source { get; set; }

        static void Changed() { if (DynamicResources.Any) DynamicResources.Refresh(); }

        public void Add(string key, object value) { inner.Add(key, value); Changed(); }
        public void Add(Style style) => Add(style.Class ?? style.TargetType.FullName, style);
        public void Add(ResourceDictionary mergedResourceDictionary) => merged.Add(mergedResourceDictionary);

        public object this[string index]
        {
            get => TryGetValue(index, out var v) ? v : throw new KeyNotFoundException($"The resource '{index}' is not present in the dictionary.");
            set { inner[index] = value; Changed(); }
        }

        public bool TryGetValue(string key, out object value)
        {
            if (inner.TryGetValue(key, out value)) return true;
            for (int i = merged.Count - 1; i >= 0; i--) if (merged[i].TryGetValue(key, out value)) return true;
            return false;
        }

        public bool ContainsKey(string key) => inner.ContainsKey(key);
        public bool Remove(string key) { var r = inner.Remove(key); Changed(); return r; }
        public void Clear() { inner.Clear(); Changed(); }
        public int Count => inner.Count;
        public ICollection<string> Keys => inner.Keys;
        public ICollection<object> Values => inner.Values;
        public bool IsReadOnly => false;
        public void Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        public bool Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)inner).Contains(item);
        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)inner).CopyTo(array, arrayIndex);
        public bool Remove(KeyValuePair<string, object> item) => Remove(item.Key);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
