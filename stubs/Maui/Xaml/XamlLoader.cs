// Stands in for MAUI's XAML loading (Microsoft.Maui.Controls.Xaml.Extensions.LoadFromXaml): the embedded .xaml is read at run time and applied by reflection.
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Maui.Controls.Internals;

namespace Microsoft.Maui.Controls.Xaml
{
    public static class Extensions
    {
        static readonly ConcurrentDictionary<Assembly, Dictionary<string, List<string>>> classes = new();

        // Applies the embedded XAML whose x:Class is callingType to view.
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var asm = callingType.Assembly;
            // This stub finds the XAML for callingType by reading every embedded .xaml resource
            // once per assembly and matching its root x:Class attribute, unlike MAUI, which looks
            // the resource up through the assembly's XamlResourceId attributes.
            var map = classes.GetOrAdd(asm, Scan);
            if (!map.TryGetValue(callingType.FullName, out var names))
                throw new XamlParseException($"No embedded .xaml resource of {asm.GetName().Name} has x:Class=\"{callingType.FullName}\".");
            if (names.Count > 1) throw new XamlParseException($"Several embedded .xaml resources have x:Class=\"{callingType.FullName}\": {string.Join(", ", names)}.");
            using var stream = asm.GetManifestResourceStream(names[0]);
            XamlLoader.Load(view, XDocument.Load(stream, LoadOptions.SetLineInfo).Root, asm);
            return view;
        }

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            XamlLoader.Load(view, XDocument.Parse(xaml, LoadOptions.SetLineInfo).Root, view.GetType().Assembly);
            return view;
        }

        static Dictionary<string, List<string>> Scan(Assembly asm)
        {
            var map = new Dictionary<string, List<string>>();
            foreach (var name in asm.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
            {
                using var s = asm.GetManifestResourceStream(name);
                using var r = XmlReader.Create(s);
                if (r.MoveToContent() != XmlNodeType.Element) continue;
                var cls = r.GetAttribute("Class", XamlLoader.X);
                if (cls == null) continue;
                if (!map.TryGetValue(cls, out var list)) map[cls] = list = new List<string>();
                list.Add(name);
            }
            return map;
        }

        internal static XElement Resource(Assembly asm, string path)
        {
            var suffix = "." + path.TrimStart('/').Replace('/', '.').Replace('\\', '.');
            var name = asm.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(suffix, StringComparison.OrdinalIgnoreCase) || n == suffix[1..])
                ?? throw new XamlParseException($"No embedded resource for {path}.");
            using var s = asm.GetManifestResourceStream(name);
            return XDocument.Load(s, LoadOptions.SetLineInfo).Root;
        }
    }

    sealed class XamlLoader : IServiceProvider
    {
        public const string X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string Maui = "http://schemas.microsoft.com/dotnet/2021/maui", Forms = "http://xamarin.com/schemas/2014/forms";
        const string Mc = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        static readonly string[] ControlsNs = { "Microsoft.Maui.Controls", "Microsoft.Maui.Controls.Shapes", "Microsoft.Maui.Controls.Xaml", "Microsoft.Maui.Graphics", "Microsoft.Maui" };
        /// <summary>
        /// XML namespace URIs map to CLR namespaces only through this fixed table or the
        /// clr-namespace: and using: forms handled below, unlike MAUI, which also reads the
        /// XmlnsDefinition attributes of loaded assemblies, so a custom URI that MAUI would resolve
        /// finds no type here.
        /// </summary>
        static readonly Dictionary<string, string[]> known = new()
        {
            [Maui] = ControlsNs,
            [Forms] = ControlsNs,
            [X] = new[] { "Microsoft.Maui.Controls.Xaml", "System" },
            ["http://schemas.microsoft.com/dotnet/2021/maui/maps"] = new[] { "Microsoft.Maui.Controls.Maps", "Microsoft.Maui.Maps" },
            ["http://schemas.microsoft.com/dotnet/2022/maui/toolkit"] = new[] { "CommunityToolkit.Maui.Views", "CommunityToolkit.Maui.Behaviors", "CommunityToolkit.Maui.Converters",
                "CommunityToolkit.Maui.Layouts", "CommunityToolkit.Maui.Core", "CommunityToolkit.Maui" },
        };
        static readonly ConcurrentDictionary<string, Type> types = new();

        readonly object root;
        readonly Assembly asm;
        readonly INameScope scope;
        readonly List<object> parents;
        readonly HashSet<XNamespace> ignored;
        XElement current;
        object target;
        object targetProperty;

        XamlLoader(object root, Assembly asm, INameScope scope, List<object> parents, HashSet<XNamespace> ignored)
        {
            this.root = root;
            this.asm = asm;
            this.scope = scope;
            this.parents = parents;
            this.ignored = ignored;
        }

        public static void Load(object view, XElement e, Assembly asm)
        {
            var ignored = new HashSet<XNamespace> { Mc, "http://xamarin.com/schemas/2014/forms/design", "http://schemas.microsoft.com/dotnet/2021/maui/design" };
            foreach (var p in (e.Attribute(XName.Get("Ignorable", Mc))?.Value ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
                if (e.GetNamespaceOfPrefix(p) is { } ns) ignored.Add(ns);
            var scope = new NameScope();
            if (view is BindableObject b) NameScope.SetNameScope(b, scope);
            new XamlLoader(view, asm, scope, new List<object>(), ignored).Fill(view, e);
        }

        Exception Error(XElement e, string message, Exception inner = null) => inner is XamlParseException ? inner : new XamlParseException(message, e, inner);

        // ---- types ----

        IEnumerable<string> Namespaces(XNamespace ns)
        {
            var uri = ns.NamespaceName;
            if (known.TryGetValue(uri, out var list)) return list;
            var clr = uri.StartsWith("clr-namespace:") ? uri["clr-namespace:".Length..] : uri.StartsWith("using:") ? uri["using:".Length..] : null;
            if (clr == null) return Array.Empty<string>();
            // The part after the first semicolon, such as assembly=..., is dropped, unlike MAUI,
            // which loads the type from the named assembly; here the first match across the
            // assemblies FindType searches wins.
            clr = clr.Split(';')[0].Trim();
            return clr.StartsWith("Xamarin.Forms") ? new[] { clr, "Microsoft.Maui.Controls" + clr["Xamarin.Forms".Length..] } : new[] { clr };
        }

        // This assembly, Graphics, the app and what it references, then everything loaded.
        Type FindType(string fullName) => types.GetOrAdd(fullName, n =>
            new[] { typeof(XamlLoader).Assembly, typeof(Graphics.Color).Assembly, asm }.Concat(asm.GetReferencedAssemblies().Select(Load))
                .Concat(AppDomain.CurrentDomain.GetAssemblies()).Where(a => a != null).Select(a => a.GetType(n)).FirstOrDefault(t => t != null)
            ?? (n.StartsWith("System.") ? Type.GetType(n) : null));

        static Assembly Load(AssemblyName name)
        {
            try { return Assembly.Load(name); }
            catch (IOException) { return null; }
        }

        // Markup extensions: "NameExtension" first; elements that make objects skip abstract types (x:Array is ArrayExtension, not System.Array).
        Type ResolveType(XNamespace ns, string name, bool extension = false, bool creating = false)
        {
            var names = extension ? new[] { name + "Extension", name } : new[] { name, name + "Extension" };
            foreach (var n in names)
                foreach (var space in Namespaces(ns))
                    if (FindType(space + "." + n) is { } t && (!creating || !t.IsAbstract)) return t;
            return null;
        }

        // "prefix:Name" or "Name" in the scope of element e.
        Type ResolveTypeName(string qualified, XElement e, bool extension = false)
        {
            var i = qualified.IndexOf(':');
            var ns = i < 0 ? e.GetDefaultNamespace() : e.GetNamespaceOfPrefix(qualified[..i]) ?? throw Error(e, $"Undeclared xmlns prefix in {qualified}.");
            return ResolveType(ns, i < 0 ? qualified : qualified[(i + 1)..], extension);
        }

        sealed class Resolver(XamlLoader l, XElement e) : IXamlTypeResolver
        {
            public Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null)
                => TryResolve(qualifiedTypeName, out var t) ? t : throw l.Error(e, $"Type {qualifiedTypeName} not found.");

            public bool TryResolve(string qualifiedTypeName, out Type type) => (type = l.ResolveTypeName(qualifiedTypeName, e)) != null;
        }

        sealed class Target(object o, object p) : IProvideValueTarget
        {
            public object TargetObject => o;
            public object TargetProperty => p;
        }

        sealed class Root(object r) : IRootObjectProvider
        {
            public object RootObject => r;
        }

        sealed class Names(XamlLoader l) : IReferenceProvider
        {
            // A template's own names, then those of the page it stands in (x:Reference from an item template to the page).
            public object FindByName(string name) => l.scope.FindByName(name) ?? (l.root is BindableObject r ? NameScope.GetNameScope(r)?.FindByName(name) : null)
                ?? (l.target as Element)?.FindByName(name);
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(XamlLoader)) return this;
            if (serviceType == typeof(IXamlTypeResolver)) return new Resolver(this, current);
            if (serviceType == typeof(IProvideValueTarget)) return new Target(target, targetProperty);
            if (serviceType == typeof(IRootObjectProvider)) return new Root(root);
            if (serviceType == typeof(IReferenceProvider)) return new Names(this);
            return null;
        }

        public object FindResource(string key)
        {
            for (int i = parents.Count - 1; i >= 0; i--)
            {
                if (parents[i] is ResourceDictionary rd && rd.TryGetValue(key, out var v)) return v;
                if (parents[i] is IResourcesProvider { IsResourcesCreated: true } rp && rp.Resources.TryGetValue(key, out v)) return v;
            }
            if (root is BindableObject b && ResourceLookup.TryFind(b, key, out var found)) return found;
            if (Application.Current?.Resources.TryGetValue(key, out found) == true) return found;
            throw Error(current, $"StaticResource not found for key {key}");
        }

        // ---- members ----

        sealed class Member
        {
            public string Name;
            public BindableProperty Bp;
            public PropertyInfo Prop;
            public MethodInfo Setter;
            public EventInfo Event;
            public Type Type => Bp?.ReturnType ?? Prop?.PropertyType ?? Setter?.GetParameters()[1].ParameterType ?? typeof(object);
        }

        static BindableProperty StaticProperty(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
                if (t.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)?.GetValue(null) is BindableProperty bp) return bp;
            return null;
        }

        Member Resolve(object obj, Type owner, string name, XElement e)
        {
            var m = new Member { Name = name };
            if (owner == null || owner.IsInstanceOfType(obj))
            {
                m.Event = obj.GetType().GetEvent(name);
                m.Prop = BindingPath.Property(obj.GetType(), name);
                m.Bp = StaticProperty(owner ?? obj.GetType(), name);
                if (m.Prop == null && m.Bp == null && m.Event == null) m.Setter = owner?.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static);
            }
            else
            {
                m.Bp = StaticProperty(owner, name);
                m.Setter = owner.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(x => x.Name == "Set" + name && x.GetParameters().Length == 2);
            }
            if (m.Prop == null && m.Bp == null && m.Event == null && m.Setter == null)
                throw Error(e, $"No property, BindableProperty, or event found for \"{name}\" on {(owner ?? obj.GetType()).Name}.");
            return m;
        }

        object CurrentValue(object obj, Member m)
        {
            if (m.Prop?.CanRead == true) return m.Prop.GetValue(obj);
            if (m.Bp != null && obj is BindableObject b) return b.GetValue(m.Bp);
            return null;
        }

        void Assign(object obj, Member m, object value, XElement e)
        {
            try
            {
                if (m.Event != null)
                {
                    var name = value as string ?? throw Error(e, $"Event {m.Name} needs a handler name.");
                    MethodInfo handler = null;
                    for (var t = root.GetType(); t != null && handler == null; t = t.BaseType)
                        handler = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
                    if (handler == null) throw Error(e, $"No method {name} on {root.GetType().Name} for event {m.Name}.");
                    var d = Delegate.CreateDelegate(m.Event.EventHandlerType, root, handler, false) ?? throw Error(e, $"Method {name} does not fit event {m.Name}.");
                    m.Event.AddEventHandler(obj, d);
                    return;
                }
                if (m.Bp != null && obj is BindableObject bo)
                {
                    if (value is BindingBase binding) { bo.SetBinding(m.Bp, binding); return; }
                    if (value is DynamicResource dr) { bo.SetDynamicResource(m.Bp, dr.Key); return; }
                }
                if (value is AppThemeBinding atb && !m.Type.IsInstanceOfType(value)) value = atb.Current;
                if (obj is Setter setter && m.Name == nameof(Setter.Property) && value is string sp) { setter.Property = Property(sp, TargetTypeFor(e), e); return; }
                if (obj is Trigger trigger && m.Name == nameof(Trigger.Property) && value is string tp) { trigger.Property = Property(tp, trigger.TargetType ?? TargetTypeFor(e), e); return; }
                if (value is string s && m.Type == typeof(Type)) value = ResolveTypeName(s, e) ?? throw Error(e, $"Type {s} not found.");
                var v = TypeConversion.Convert(value, m.Type);
                if (m.Prop?.CanWrite == true && m.Prop.SetMethod.IsPublic) m.Prop.SetValue(obj, v);
                else if (m.Bp != null && obj is BindableObject b) b.SetValue(m.Bp, v);
                else if (m.Setter != null) m.Setter.Invoke(null, new[] { obj, TypeConversion.Convert(value, m.Setter.GetParameters()[1].ParameterType) });
                else if (CurrentValue(obj, m) is { } list && v is IEnumerable items && v is not string) foreach (var i in items) Add(list, i, e);
                else throw Error(e, $"Property {m.Name} of {obj.GetType().Name} is read-only.");
            }
            catch (Exception ex) when (ex is not XamlParseException)
            {
                throw Error(e, $"Cannot set {m.Name} of {obj.GetType().Name} to '{value}': {(ex as TargetInvocationException)?.InnerException?.Message ?? ex.Message}", ex);
            }
        }

        Type TargetTypeFor(XElement e)
        {
            for (int i = parents.Count - 1; i >= 0; i--)
            {
                if (parents[i] is Style s) return s.TargetType;
                if (parents[i] is TriggerBase t && t.TargetType != null) return t.TargetType;
            }
            throw Error(e, "A Setter needs a Style or Trigger with a TargetType.");
        }

        BindableProperty Property(string name, Type targetType, XElement e)
        {
            var dot = name.IndexOf('.');
            var owner = dot < 0 ? targetType : ResolveTypeName(name[..dot], e) ?? throw Error(e, $"Type {name[..dot]} not found.");
            return StaticProperty(owner, dot < 0 ? name : name[(dot + 1)..]) ?? throw Error(e, $"No BindableProperty {name} on {owner?.Name}.");
        }

        // Adds an item to a collection (or a keyed resource to a ResourceDictionary).
        void Add(object collection, object item, XElement e)
        {
            if (collection is ResourceDictionary rd)
            {
                var key = e.Attribute(XName.Get("Key", X))?.Value;
                if (key != null) rd[key] = item;
                else if (item is Style st) rd.Add(st);
                else if (item is ResourceDictionary merged) rd.MergedDictionaries.Add(merged);
                else throw Error(e, "Resources in a ResourceDictionary need an x:Key.");
                return;
            }
            var iface = collection.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>));
            if (iface != null)
            {
                var itemType = iface.GetGenericArguments()[0];
                iface.GetMethod("Add").Invoke(collection, new[] { TypeConversion.Convert(item, itemType) });
            }
            else if (collection is IList list) list.Add(item);
            else throw Error(e, $"{collection.GetType().Name} is not a collection.");
        }

        // ---- values ----

        object Value(string raw, object obj, Member m, XElement e)
        {
            if (raw.StartsWith("{}")) return raw[2..];
            if (!raw.StartsWith('{')) return raw;
            int i = 0;
            var node = Markup.Parse(raw, ref i);
            return Evaluate(node, obj, m, e);
        }

        object Evaluate(object node, object obj, Member m, XElement e)
        {
            if (node is not Markup mk) return node;
            var type = ResolveTypeName(mk.Name, e, true) ?? throw Error(e, $"Markup extension {mk.Name} not found.");
            var ext = Activator.CreateInstance(type);
            if (mk.Positional.Count > 0)
            {
                var cp = ContentProperty(type) ?? throw Error(e, $"{type.Name} takes no positional argument.");
                Set(ext, cp, Evaluate(mk.Positional[0], obj, m, e), e);
            }
            foreach (var (k, v) in mk.Named) Set(ext, k, Evaluate(v, obj, m, e), e);
            if (ext is not IMarkupExtension me) return ext;
            var (t, p, c) = (target, targetProperty, current);
            (target, targetProperty, current) = (obj, (object)m?.Bp ?? m?.Prop, e);
            try { return me.ProvideValue(this); }
            finally { (target, targetProperty, current) = (t, p, c); }
        }

        void Set(object obj, string name, object value, XElement e) => Assign(obj, Resolve(obj, null, name, e), value, e);

        static string ContentProperty(Type t) => t.GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;

        // ---- elements ----

        object Create(XElement e)
        {
            var type = ResolveType(e.Name.Namespace, e.Name.LocalName, creating: true) ?? throw Error(e, $"Type {e.Name.LocalName} not found in xmlns {e.Name.NamespaceName}");
            if (type == typeof(DataTemplate) || type == typeof(ControlTemplate))
            {
                var content = e.Elements().FirstOrDefault(c => !c.Name.LocalName.Contains('.'));
                var saved = parents.ToList();
                Func<object> load = () =>
                {
                    var l = new XamlLoader(root, asm, new NameScope(), saved.ToList(), ignored);
                    var o = content == null ? null : l.Create(content);
                    if (o is BindableObject b) NameScope.SetNameScope(b, l.scope);
                    return o;
                };
                return type == typeof(DataTemplate) ? new DataTemplate(load) : new ControlTemplate(load);
            }
            var text = string.Concat(e.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
            if (!e.HasElements && ContentProperty(type) == null && (text != "" || type.IsValueType || type == typeof(string)))
            {
                try { return TypeConversion.Convert(text, type); }
                catch (Exception ex) { throw Error(e, $"Cannot make a {type.Name} from '{text}'.", ex); }
            }
            object obj;
            // Objects are built only through a parameterless constructor, unlike MAUI, which can
            // pass x:Arguments to a constructor or call an x:FactoryMethod.
            try { obj = Activator.CreateInstance(type); }
            catch (Exception ex) { throw Error(e, $"Cannot create {type.Name}: {(ex as TargetInvocationException)?.InnerException?.Message ?? ex.Message}", ex); }
            Fill(obj, e);
            if (obj is IMarkupExtension me)
            {
                var c = current;
                current = e;
                try { return me.ProvideValue(this); }
                finally { current = c; }
            }
            return obj;
        }

        void Fill(object obj, XElement e)
        {
            var c = current;
            current = e;
            parents.Add(obj);
            try
            {
                if (e.Attribute(XName.Get("Name", X))?.Value is { } name)
                {
                    scope.RegisterName(name, obj);
                    if (obj is Element el && el.StyleId == null) el.StyleId = name;
                }
                var children = e.Elements().ToList();
                foreach (var pe in children.Where(x => x.Name.LocalName.EndsWith(".Resources"))) PropertyElement(obj, pe);
                foreach (var a in e.Attributes().OrderBy(a => a.Name.LocalName == "TargetType" ? 0 : 1)) Attribute(obj, a, e);
                var content = new List<XElement>();
                foreach (var child in children)
                {
                    if (!child.Name.LocalName.Contains('.')) content.Add(child);
                    else if (!child.Name.LocalName.EndsWith(".Resources")) PropertyElement(obj, child);
                }
                if (content.Count > 0) Content(obj, content, e);
                else if (!e.HasElements && string.Concat(e.Nodes().OfType<XText>().Select(t => t.Value)).Trim() is { Length: > 0 } text && ContentProperty(obj.GetType()) is { } cp)
                    Set(obj, cp, text, e);
                if (obj is Setter { Value: string sv, Property: { } p }) ((Setter)obj).Value = TypeConversion.Convert(sv, p.ReturnType);
                if (obj is ResourceDictionary rd && rd.Source != null) Fill(rd, Extensions.Resource(asm, rd.Source.OriginalString));
            }
            finally
            {
                parents.RemoveAt(parents.Count - 1);
                current = c;
            }
        }

        void Attribute(object obj, XAttribute a, XElement e)
        {
            // Every attribute in the x: namespace is skipped here, and only x:Name and x:Key are
            // read elsewhere, so x:TypeArguments and x:FactoryMethod have no effect in this stub,
            // unlike MAUI, which uses them to build a generic type or to create through a factory
            // method.
            if (a.IsNamespaceDeclaration || a.Name.Namespace == X || ignored.Contains(a.Name.Namespace)) return;
            var local = a.Name.LocalName;
            Type owner = null;
            var dot = local.IndexOf('.');
            if (dot > 0 || a.Name.Namespace != XNamespace.None)
            {
                owner = ResolveType(a.Name.Namespace == XNamespace.None ? e.GetDefaultNamespace() : a.Name.Namespace, dot > 0 ? local[..dot] : local)
                    ?? throw Error(e, $"Type {local[..Math.Max(dot, 0)]} not found for attribute {a.Name}.");
                local = local[(dot + 1)..];
            }
            var m = Resolve(obj, owner, local, e);
            Assign(obj, m, m.Event != null ? a.Value : Value(a.Value, obj, m, e), e);
        }

        void PropertyElement(object obj, XElement pe)
        {
            var dot = pe.Name.LocalName.IndexOf('.');
            var owner = ResolveType(pe.Name.Namespace, pe.Name.LocalName[..dot]) ?? throw Error(pe, $"Type {pe.Name.LocalName[..dot]} not found.");
            var m = Resolve(obj, owner, pe.Name.LocalName[(dot + 1)..], pe);
            var elements = pe.Elements().ToList();
            if (elements.Count == 0)
            {
                var text = string.Concat(pe.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
                if (text != "") Assign(obj, m, Value(text, obj, m, pe), pe);
                return;
            }
            Values(obj, m, elements, pe);
        }

        // Child elements become the member's value, or items of the collection it holds.
        void Values(object obj, Member m, List<XElement> elements, XElement e)
        {
            object collection = null;
            foreach (var child in elements)
            {
                var value = Create(child);
                if (collection == null && elements.Count == 1 && Fits(m, value)) { Assign(obj, m, value, child); return; }
                collection ??= CurrentValue(obj, m) ?? throw Error(child, $"{m.Name} of {obj.GetType().Name} holds one value, not a list.");
                Add(collection, value, child);
            }
        }

        static bool Fits(Member m, object value)
        {
            if (value is BindingBase or DynamicResource) return true;
            if (m.Type.IsInstanceOfType(value)) return true;
            if (value == null || typeof(IEnumerable).IsAssignableFrom(m.Type) && m.Type != typeof(string) && m.Type != typeof(object)) return value == null;
            try { TypeConversion.Convert(value, m.Type); return true; }
            catch (Exception) { return false; }
        }

        void Content(object obj, List<XElement> elements, XElement e)
        {
            var cp = ContentProperty(obj.GetType());
            if (cp != null && obj is not ResourceDictionary) { Values(obj, Resolve(obj, null, cp, e), elements, e); return; }
            if (obj is not (IList or ResourceDictionary) && !obj.GetType().GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>)))
                throw Error(e, $"{obj.GetType().Name} has no content property for its child elements.");
            foreach (var child in elements) Add(obj, Create(child), child);
        }
    }

    // A parsed "{Name positional, Key=Value}"; values are strings or nested Markup.
    sealed class Markup
    {
        public string Name;
        public readonly List<object> Positional = new();
        public readonly List<(string, object)> Named = new();

        public static object Parse(string s, ref int i)
        {
            int start = i;
            i++;
            Skip(s, ref i);
            int n = i;
            while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != '}' && s[i] != ',') i++;
            var m = new Markup { Name = s[n..i] };
            if (m.Name.Length > 0 && char.IsDigit(m.Name[0]))
            {
                i = s.IndexOf('}', start) + 1;
                return s[start..i];
            }
            Skip(s, ref i);
            while (i < s.Length && s[i] != '}')
            {
                if (s[i] == ',') { i++; Skip(s, ref i); continue; }
                var first = Token(s, ref i, true);
                Skip(s, ref i);
                if (i < s.Length && s[i] == '=' && first is string key)
                {
                    i++;
                    Skip(s, ref i);
                    m.Named.Add((key.Trim(), Token(s, ref i, false)));
                }
                else m.Positional.Add(first);
                Skip(s, ref i);
            }
            if (i >= s.Length) throw new XamlParseException($"Markup extension not closed: {s}");
            i++;
            return m;
        }

        static void Skip(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

        static object Token(string s, ref int i, bool stopAtEquals)
        {
            if (s[i] == '{') return Parse(s, ref i);
            if (s[i] is '\'' or '"')
            {
                var q = s[i++];
                var sb = new System.Text.StringBuilder();
                while (i < s.Length && s[i] != q) { if (s[i] == '\\' && i + 1 < s.Length) i++; sb.Append(s[i++]); }
                i++;
                return sb.ToString();
            }
            int start = i, depth = 0;
            while (i < s.Length)
            {
                var ch = s[i];
                if (ch == '{') depth++;
                else if (ch == '}') { if (depth == 0) break; depth--; }
                else if (depth == 0 && (ch == ',' || (stopAtEquals && ch == '='))) break;
                i++;
            }
            return s[start..i].Trim();
        }
    }
}
