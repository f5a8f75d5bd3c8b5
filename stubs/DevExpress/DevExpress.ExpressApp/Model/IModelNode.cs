// Stands in for DevExpress.ExpressApp.Model.IModelNode and the model node machinery (ModelNode, the node types made for
// the model interfaces and the interfaces that modules extend them with), written from this project's callers. A node
// keeps its values by property name and its child nodes; the class of a node is made at run time for its model
// interface and the extender interfaces registered for it, its properties read and write the node's values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using DevExpress.ExpressApp.Model.Core;

namespace DevExpress.ExpressApp.Model
{
    /// <summary>A node of the application model.</summary>
    public interface IModelNode
    {
        IModelNode Parent { get; }

        IModelApplication Application { get; }

        int? Index { get; set; }

        int NodeCount { get; }

        IModelNode GetNode(int index);

        IModelNode GetNode(string id);

        /// <summary>Removes the node from its parent.</summary>
        void Remove();

        /// <summary>Adds a child node of the model interface with the id.</summary>
        T AddNode<T>(string id = null) where T : IModelNode;
    }

    /// <summary>A node that holds child nodes of one kind, found by id.</summary>
    public interface IModelList<T> : IList<T> where T : IModelNode
    {
        T this[string id] { get; }
    }

    /// <summary>The interfaces modules add to model interfaces (ModuleBase.ExtendModelInterfaces).</summary>
    public class ModelInterfaceExtenders
    {
        internal readonly Dictionary<Type, List<Type>> Extenders = new Dictionary<Type, List<Type>>();

        public void Add<TTarget, TExtender>() => Add(typeof(TTarget), typeof(TExtender));

        public void Add(Type target, Type extender)
        {
            if (!Extenders.TryGetValue(target, out var list))
            {
                Extenders[target] = list = new List<Type>();
            }

            if (!list.Contains(extender))
            {
                list.Add(extender);
            }
        }
    }

    public static class ModelNodeExtensions
    {
        public static T AddNode<T>(this IModelNode node, string id = null) where T : IModelNode => ((ModelNode)node).AddNode<T>(id);

        public static IEnumerable<T> GetNodes<T>(this IModelNode node) => ((ModelNode)node).GetNodes<T>();

        public static T GetParent<T>(this IModelNode node) where T : class, IModelNode
        {
            for (var parent = node?.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is T t)
                {
                    return t;
                }
            }

            return null;
        }

        public static T GetValue<T>(this IModelNode node, string name) => ((ModelNode)node).GetValue<T>(name);

        public static void SetValue<T>(this IModelNode node, string name, T value) => ((ModelNode)node).SetValue(name, value);
    }

}

namespace DevExpress.ExpressApp.Model.Core
{
    /// <summary>The base of every model node: its id, parent, values and children.</summary>
    public class ModelNode : IModelNode, IEnumerable
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly List<ModelNode> nodes = new List<ModelNode>();

        public string Id
        {
            get => GetValue<string>("Id");
            set => SetValue("Id", value);
        }

        public ModelNode Parent { get; private set; }

        IModelNode IModelNode.Parent => Parent;

        public ModelNode Root => Parent == null ? this : Parent.Root;

        public IModelApplication Application => Root as IModelApplication;

        public int? Index
        {
            get => GetValue<int?>("Index");
            set => SetValue("Index", value);
        }

        /// <summary>The ids from the root to this node, joined by '/'.</summary>
        public string Path => Parent == null ? "Application" : Parent.Path + "/" + Id;

        public int NodeCount => nodes.Count;

        /// <summary>The model interface the node was made for.</summary>
        public Type NodeInterface { get; internal set; }

        public IModelNode GetNode(int index) => nodes[index];

        public IModelNode GetNode(string id) => nodes.FirstOrDefault(n => n.Id == id);

        public IEnumerable<ModelNode> Nodes => nodes;

        public bool HasValue(string name) => values.ContainsKey(name);

        public object GetValue(string name) => values.TryGetValue(name, out var value) ? value : DefaultValue(name);

        public T GetValue<T>(string name)
        {
            var value = GetValue(name);
            return value is T t ? t : default;
        }

        public void SetValue<T>(string name, T value) => values[name] = value;

        public void ClearValue(string name) => values.Remove(name);

        /// <summary>The value a property has while none was set: its [ModelValueCalculator]'s value, else its [DefaultValue] (of its interface or an extender); a view item's member is its view's class's member of its property name.</summary>
        protected virtual object DefaultValue(string name) =>
            name == "ModelMember" && values.TryGetValue("PropertyName", out var property) && (Parent?.Parent as IModelObjectView)?.ModelClass is { } modelClass ? modelClass.FindMember((string)property) :
            GetType().GetInterfaces().Select(i => i.GetProperty(name)?.GetCustomAttribute<ModelValueCalculatorAttribute>()).FirstOrDefault(c => c?.NodeExpression != null) is { } calculator ? Calculate(calculator) :
            GetType().GetInterfaces().Select(i => i.GetProperty(name)).FirstOrDefault(p => p != null)
                ?.GetCustomAttributes(typeof(DefaultValueAttribute), true).Cast<DefaultValueAttribute>().FirstOrDefault()?.Value;

        /// <summary>The calculator's property of the node its path names (from the application, else from this node; a
        /// path the stand-in can't walk gives null); unset there, the default the calculator's node type gives it.</summary>
        private object Calculate(ModelValueCalculatorAttribute calculator)
        {
            var path = (calculator.NodeExpression + "." + calculator.PropertyName).Split('.');
            object node = path[0] == "Application" ? Root : this;
            foreach (var part in path.Skip(path[0] == "Application" ? 1 : 0).Take(path.Length - (path[0] == "Application" ? 2 : 1)))
                node = node?.GetType().GetInterfaces().Select(i => i.GetProperty(part)).FirstOrDefault(p => p != null)?.GetValue(node);
            var last = path[path.Length - 1];
            return node is ModelNode target && !target.HasValue(last) && calculator.NodeType?.GetProperty(last)?.GetCustomAttribute<DefaultValueAttribute>() is { } defaultValue
                ? defaultValue.Value
                : node?.GetType().GetInterfaces().Select(i => i.GetProperty(last)).FirstOrDefault(p => p != null)?.GetValue(node);
        }

        /// <summary>Adds a child node of the model interface with the id.</summary>
        public T AddNode<T>(string id = null) where T : IModelNode => (T)(object)AddNode(typeof(T), id);

        public ModelNode AddNode(Type nodeInterface, string id)
        {
            var node = ModelNodeFactory.Create(nodeInterface);
            node.Id = id ?? (nodeInterface.Name.StartsWith("IModel") ? nodeInterface.Name.Substring(6) : nodeInterface.Name) + (nodes.Count + 1);
            node.Parent = this;
            nodes.Add(node);
            return node;
        }

        /// <summary>The child node of a node property (unless a value was set for it): made at first use.</summary>
        protected internal T GetChildNode<T>(string name) where T : IModelNode
        {
            if (values.TryGetValue(name, out var value))
            {
                return (T)value;
            }

            var node = nodes.FirstOrDefault(n => n.Id == name && n is T);
            return node != null ? (T)(object)node : AddNode<T>(name);
        }

        public IEnumerable<T> GetNodes<T>() => nodes.OfType<T>();

        private Dictionary<string, object> generated;

        /// <summary>Takes the values of the node and its children as generated: what is set later is a difference.</summary>
        public void MarkGenerated()
        {
            generated = new Dictionary<string, object>(values);
            nodes.ForEach(n => n.MarkGenerated());
        }

        /// <summary>The values set since the model was generated (with <paramref name="withGeneratedValues"/> all values), in an element per node (as the node's id and interface name); null without any.</summary>
        public System.Xml.Linq.XElement GetDifferences(bool withGeneratedValues = false)
        {
            var changed = values.Where(v => v.Key != "Id" && (withGeneratedValues || generated == null || !generated.TryGetValue(v.Key, out var old) || !Equals(old, v.Value))).ToList();
            var children = nodes.Select(n => n.GetDifferences(withGeneratedValues)).Where(e => e != null).ToList();
            if (changed.Count == 0 && children.Count == 0)
            {
                return null;
            }

            var element = new System.Xml.Linq.XElement(NodeInterface?.Name.StartsWith("IModel") == true ? NodeInterface.Name.Substring(6) : "Node", new System.Xml.Linq.XAttribute("Id", Id ?? string.Empty));
            element.Add(changed.Select(v => new System.Xml.Linq.XAttribute(v.Key, v.Value is ModelNode node ? node.Id : Convert.ToString(v.Value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty)));
            element.Add(children);
            return element;
        }

        /// <summary>Sets the values and adds the child nodes an element of model differences names (as a Model.xafml file
        /// holds them: an element per node, its id and values as attributes); a child is found by its id or made with the
        /// list's item interface or the node property of the element's name. A node value is the id of a view.</summary>
        public void ApplyDifferences(System.Xml.Linq.XElement element)
        {
            var properties = GetType().GetInterfaces().SelectMany(i => i.GetProperties()).ToArray();
            foreach (var attribute in element.Attributes().Where(a => a.Name.LocalName != "Id"))
            {
                var type = properties.FirstOrDefault(p => p.Name == attribute.Name.LocalName)?.PropertyType ?? typeof(string);
                type = Nullable.GetUnderlyingType(type) ?? type;
                values[attribute.Name.LocalName] =
                    type == typeof(IModelClass) ? (object)Application?.BOModel?[attribute.Value]
                    : typeof(IModelNode).IsAssignableFrom(type) ? (object)Application?.Views?[attribute.Value]
                    : type == typeof(Type) ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(attribute.Value)).FirstOrDefault(t => t != null)
                    : type.IsEnum ? Enum.Parse(type, attribute.Value)
                    : Convert.ChangeType(attribute.Value, type, System.Globalization.CultureInfo.InvariantCulture);
            }

            // a view the differences add gets the items or columns of its class's default view first (as XAF generates them)
            if (generated == null && nodes.Count == 0 && this is IModelObjectView { ModelClass: { } modelClass })
                CopyChildren((ModelNode)(this is IModelListView ? modelClass.DefaultListView : (IModelNode)modelClass.DefaultDetailView));

            foreach (var child in element.Elements())
            {
                var id = (string)child.Attribute("Id") ?? child.Name.LocalName;
                var node = nodes.FirstOrDefault(n => n.Id == id);
                if (node == null)
                {
                    var itemInterface = GetType().BaseType is { IsGenericType: true } list && list.GetGenericTypeDefinition() == typeof(ModelNodeList<>)
                        ? list.GetGenericArguments()[0]
                        : properties.FirstOrDefault(p => p.Name == child.Name.LocalName && typeof(IModelNode).IsAssignableFrom(p.PropertyType))?.PropertyType;
                    // a list item of a derived kind named by the element (a ListView among the Views)
                    var named = itemInterface?.Assembly.GetType($"{itemInterface.Namespace}.IModel{child.Name.LocalName}");
                    itemInterface = named != null && itemInterface.IsAssignableFrom(named) ? named : itemInterface;
                    node = itemInterface == null ? null : AddNode(itemInterface, id);
                }

                node?.ApplyDifferences(child);
            }
        }

        private void CopyChildren(ModelNode source)
        {
            foreach (var child in source?.nodes ?? new List<ModelNode>())
            {
                var copy = AddNode(child.NodeInterface, child.Id);
                foreach (var value in child.values.Where(v => v.Key != "Id"))
                    copy.values[value.Key] = value.Value;
                copy.CopyChildren(child);
            }
        }

        public void Remove()
        {
            Parent?.nodes.Remove(this);
            Parent = null;
        }

        /// <summary>The children as they are now: a child may be removed while they are walked.</summary>
        public IEnumerator GetEnumerator() => nodes.ToList().GetEnumerator();

        public override string ToString() => Id;
    }

    /// <summary>A list node: its children by id.</summary>
    public class ModelNodeList<T> : ModelNode, IModelList<T> where T : IModelNode
    {
        private IEnumerable<T> Items => Nodes.OfType<T>();

        public T this[string id] => Items.FirstOrDefault(n => ((ModelNode)(object)n).Id == id);

        public T this[int index]
        {
            get => Items.ElementAt(index);
            set => throw new NotSupportedException();
        }

        public int Count => Items.Count();

        public bool IsReadOnly => false;

        public void Add(T item) => throw new NotSupportedException("Use AddNode.");

        public void Clear()
        {
            foreach (var item in Items.ToList())
            {
                item.Remove();
            }
        }

        public bool Contains(T item) => Items.Contains(item);

        public void CopyTo(T[] array, int arrayIndex) => Items.ToList().CopyTo(array, arrayIndex);

        public int IndexOf(T item) => Items.ToList().IndexOf(item);

        public void Insert(int index, T item) => throw new NotSupportedException("Use AddNode.");

        public bool Remove(T item)
        {
            var contains = Contains(item);
            item.Remove();
            return contains;
        }

        public void RemoveAt(int index) => this[index].Remove();

        IEnumerator<T> IEnumerable<T>.GetEnumerator() => Items.ToList().GetEnumerator();
    }

    /// <summary>Makes the node class of a model interface: a <see cref="ModelNode"/> implementing it and its extenders.</summary>
    public static class ModelNodeFactory
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<Type, Type> NodeTypes = new Dictionary<Type, Type>();
        private static ModuleBuilder module;

        /// <summary>The base classes of the nodes of interfaces with methods (a node class calls the base's method).</summary>
        public static Dictionary<Type, Type> NodeBaseTypes { get; } = new Dictionary<Type, Type>();

        /// <summary>The extenders the node classes made from now on implement.</summary>
        public static ModelInterfaceExtenders Extenders { get; set; } = new ModelInterfaceExtenders();

        public static ModelNode Create(Type nodeInterface)
        {
            var node = (ModelNode)Activator.CreateInstance(GetNodeType(nodeInterface));
            node.NodeInterface = nodeInterface;
            return node;
        }

        public static T Create<T>() where T : IModelNode => (T)(object)Create(typeof(T));

        private static Type GetNodeType(Type nodeInterface)
        {
            lock (Sync)
            {
                if (NodeTypes.TryGetValue(nodeInterface, out var type))
                {
                    return type;
                }

                var interfaces = new HashSet<Type>();
                void AddInterface(Type i)
                {
                    if (!interfaces.Add(i))
                    {
                        return;
                    }

                    foreach (var baseInterface in i.GetInterfaces())
                    {
                        AddInterface(baseInterface);
                    }

                    if (Extenders.Extenders.TryGetValue(i, out var extenders))
                    {
                        extenders.ForEach(AddInterface);
                    }
                }

                AddInterface(nodeInterface);
                var listOf = interfaces.Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IModelList<>))
                    .Select(i => i.GetGenericArguments()[0]).FirstOrDefault();
                var baseType = NodeBaseTypes.TryGetValue(nodeInterface, out var registered) ? registered
                    : listOf == null ? typeof(ModelNode) : typeof(ModelNodeList<>).MakeGenericType(listOf);
                foreach (var i in baseType.GetInterfaces())
                {
                    interfaces.Remove(i);
                }

#if NETFRAMEWORK
                // kept so that SaveModelAssembly can write the node classes to a file
                module ??= AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("ModelAssembly"), AssemblyBuilderAccess.RunAndSave, savedDirectory)
                    .DefineDynamicModule("ModelAssembly", "ModelAssembly.dll");
#else
                module ??= AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("DevExpress.ExpressApp.ModelNodes"), AssemblyBuilderAccess.Run)
                    .DefineDynamicModule("DevExpress.ExpressApp.ModelNodes");
#endif
                var builder = module.DefineType("ModelNodes." + nodeInterface.FullName + "_" + NodeTypes.Count, TypeAttributes.Public | TypeAttributes.Class, baseType);
                foreach (var i in interfaces)
                {
                    builder.AddInterfaceImplementation(i);
                    foreach (var method in i.GetMethods())
                    {
                        Implement(builder, baseType, method);
                    }
                }

                type = builder.CreateTypeInfo().AsType();
                NodeTypes[nodeInterface] = type;
                return type;
            }
        }

#if NETFRAMEWORK
        private static readonly string savedDirectory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ModelAssembly_" + Guid.NewGuid().ToString("N"));
        private static byte[] saved;

        /// <summary>
        /// Writes the node classes made so far to <paramref name="path"/> (the assembly is saved once a process: a later
        /// call writes the same bytes).
        /// </summary>
        public static void SaveModelAssembly(string path)
        {
            lock (Sync)
            {
                if (module == null)
                {
                    GetNodeType(typeof(IModelApplication));
                }

                if (saved == null)
                {
                    System.IO.Directory.CreateDirectory(savedDirectory);
                    ((AssemblyBuilder)module.Assembly).Save("ModelAssembly.dll");
                    saved = System.IO.File.ReadAllBytes(System.IO.Path.Combine(savedDirectory, "ModelAssembly.dll"));
                    System.IO.Directory.Delete(savedDirectory, true);
                }

                System.IO.File.WriteAllBytes(path, saved);
            }
        }
#endif

        private static readonly MethodInfo GetValueMethod = typeof(ModelNode).GetMethods().Single(m => m.Name == "GetValue" && m.IsGenericMethod);
        private static readonly MethodInfo SetValueMethod = typeof(ModelNode).GetMethod("SetValue");
        private static readonly MethodInfo GetChildNodeMethod = typeof(ModelNode).GetMethod("GetChildNode", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// A property getter reads the node's value (a child node for a node-typed property without setter), a setter
        /// writes it; another method calls the base class's public method of the same signature.
        /// </summary>
        private static void Implement(TypeBuilder builder, Type baseType, MethodInfo method)
        {
            var parameters = method.GetParameters().Select(p => p.ParameterType).ToArray();
            var existing = baseType.GetMethod(method.Name, BindingFlags.Instance | BindingFlags.Public, null, parameters, null);
            if (existing != null && existing.ReturnType == method.ReturnType && !method.IsGenericMethodDefinition)
            {
                var forward = builder.DefineMethod(method.DeclaringType.FullName + "." + method.Name,
                    MethodAttributes.Private | MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.HideBySig | MethodAttributes.NewSlot,
                    method.ReturnType, parameters);
                var il = forward.GetILGenerator();
                il.Emit(OpCodes.Ldarg_0);
                for (short p = 1; p <= parameters.Length; p++)
                {
                    il.Emit(OpCodes.Ldarg, p);
                }

                il.Emit(OpCodes.Call, existing);
                il.Emit(OpCodes.Ret);
                builder.DefineMethodOverride(forward, method);
                return;
            }

            var impl = builder.DefineMethod(method.DeclaringType.FullName + "." + method.Name,
                MethodAttributes.Private | MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.HideBySig | MethodAttributes.NewSlot,
                method.ReturnType, parameters);
            if (method.IsGenericMethodDefinition)
            {
                impl.DefineGenericParameters(method.GetGenericArguments().Select(a => a.Name).ToArray());
            }

            var gen = impl.GetILGenerator();
            bool isGetter = method.IsSpecialName && method.Name.StartsWith("get_") && parameters.Length == 0;
            bool isSetter = method.IsSpecialName && method.Name.StartsWith("set_") && parameters.Length == 1;
            string name = method.Name.Length > 4 ? method.Name.Substring(4) : method.Name;
            if (isGetter)
            {
                var property = method.DeclaringType.GetProperty(name);
                bool childNode = typeof(IModelNode).IsAssignableFrom(method.ReturnType) && method.ReturnType.IsInterface && property?.CanWrite != true;
                gen.Emit(OpCodes.Ldarg_0);
                gen.Emit(OpCodes.Ldstr, name);
                gen.Emit(OpCodes.Call, (childNode ? GetChildNodeMethod : GetValueMethod).MakeGenericMethod(method.ReturnType));
                gen.Emit(OpCodes.Ret);
            }
            else if (isSetter)
            {
                gen.Emit(OpCodes.Ldarg_0);
                gen.Emit(OpCodes.Ldstr, name);
                gen.Emit(OpCodes.Ldarg_1);
                gen.Emit(OpCodes.Call, SetValueMethod.MakeGenericMethod(parameters[0]));
                gen.Emit(OpCodes.Ret);
            }
            else
            {
                gen.Emit(OpCodes.Ldstr, method.DeclaringType.Name + "." + method.Name + " is not calculated by the model stand-in.");
                gen.Emit(OpCodes.Newobj, typeof(NotSupportedException).GetConstructor(new[] { typeof(string) }));
                gen.Emit(OpCodes.Throw);
            }

            builder.DefineMethodOverride(impl, method);
        }
    }
}
