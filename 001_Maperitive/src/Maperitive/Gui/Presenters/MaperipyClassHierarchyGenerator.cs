/*
 * Builds a tree of MaperipyTreeNode objects describing the public scripting API of the assembly
 * that holds maperipy.Map. BuildMaperipyTree walks every type and files it under a namespace node
 * created on demand. It then hands the type to an enum, interface or class builder, which walks
 * the type's public members and passes each one to a per-member builder. Each node carries display
 * text and an insertion string, a ready-made expression such as a typed call. Both spell types
 * through GetShortTypeName, which maps .NET and IronPython types to Python-style names and throws
 * for any type it does not know. The class holds no state and all helpers are static.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Brejc.Common;
using IronPython.Runtime;
using Maperitive.Gui.Models;
using maperipy;

namespace Maperitive.Gui.Presenters
{
    public class MaperipyClassHierarchyGenerator
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public MaperipyTreeNode BuildMaperipyTree()
        {
            // The root has no name and no insertion string. Namespace nodes below it stand for
            // sub-namespaces of maperipy, so types declared directly in maperipy hang on the root
            // itself.
            MaperipyTreeNode rootNode = new MaperipyTreeNode(null, MaperipyTreeNodeType.Root, null);

            // Get all public types in namespace maperipy.

            foreach (Type type in typeof(maperipy.Map).Assembly.GetTypes())
            {
                // Three filters run in turn. The type must be public. Its namespace must start
                // with "maperipy", an ordinal prefix test, so any namespace beginning with those
                // letters passes. It must not carry MaperipyDocsIgnoreAttribute, including one
                // inherited from a base type.
                if (type.IsPublic == false)
                {
                    continue;
                }

                if (type.Namespace.StartsWith("maperipy", StringComparison.Ordinal) == false)
                {
                    continue;
                }

                if (type.GetCustomAttributes(typeof(MaperipyDocsIgnoreAttribute), true).Length > 0)
                {
                    continue;
                }

                // For example, namespace "maperipy.a.b" splits into the parts maperipy, a and b.
                string[] namespaces = GetNamespaces(type.Namespace);
                MaperipyTreeNode namespaceNode = FindNamespaceNode(rootNode, namespaces);

                MaperipyTreeNode node;

                // Test order matters. Enums are checked first. Interfaces and abstract non-sealed
                // classes then go to the interface builder. Everything else, including abstract
                // sealed (static) classes, goes to the class builder, which flags static ones.
                if (type.IsEnum)
                {
                    node = BuildEnumNode(type);
                }
                else if ((type.IsInterface) || ((type.IsAbstract == true) && (type.IsSealed == false)))
                {
                    node = BuildInterfaceNode(type);
                }
                else
                {
                    node = BuildClassNode(type);
                }

                if (null != node)
                {
                    namespaceNode.Children.Add(node);
                }
            }

            // Sorting happens once, after every type has been added, through the root's SortNodes.
            rootNode.SortNodes();

            return rootNode;
        }

        private static string[] GetNamespaces(string ns)
        {
            return ns.Split('.');
        }

        /// <summary>
        /// Walks the namespace parts starting at index 1, because part 0 is the maperipy root. At
        /// each level it reuses a matching Namespace child or creates one. For example, parts
        /// [maperipy, a, b] find or create node a with import string "import maperipy.a", then
        /// under it node b with "import maperipy.a.b", and return b. A single part [maperipy]
        /// returns the root.
        /// </summary>
        private static MaperipyTreeNode FindNamespaceNode(MaperipyTreeNode rootNode, string[] namespaces)
        {
            MaperipyTreeNode currentNode = rootNode;
            for (int i = 1; i < namespaces.Length; i++)
            {
                string nsPart = namespaces[i];
                // Only Namespace nodes match, so a class or enum with the same name at this level
                // is not taken for a namespace.
                MaperipyTreeNode nsNode = currentNode.Children.FirstOrDefault(x => (x.NodeType == MaperipyTreeNodeType.Namespace) && (x.Name == nsPart));
                if (null == nsNode)
                {
                    string importString = "import " + StringEx.Concat(namespaces.Take(i + 1), x => x, ".");
                    nsNode = new MaperipyTreeNode(nsPart, MaperipyTreeNodeType.Namespace, importString);
                    currentNode.Children.Add(nsNode);
                }

                currentNode = nsNode;
            }

            return currentNode;
        }

        /// <summary>
        /// The enum node uses the bare type name as both text and insertion string. Each name from
        /// Enum.GetNames becomes an EnumItem child inserted as Type.Member; an enum Color with a
        /// member Red gives "Color.Red".
        /// </summary>
        private static MaperipyTreeNode BuildEnumNode(Type type)
        {
            MaperipyTreeNode enumNode = new MaperipyTreeNode(type.Name, MaperipyTreeNodeType.Enum, type.Name);
            
            string[] names = Enum.GetNames(type);
            foreach (string name in names)
            {
                MaperipyTreeNode enumItemNode = new MaperipyTreeNode(name, MaperipyTreeNodeType.EnumItem, type.Name + "." + name);
                enumNode.Children.Add(enumItemNode);    
            }

            return enumNode;
        }

        private static MaperipyTreeNode BuildClassNode(Type type)
        {
            // The class node's text comes from BuildClassOrInterfaceNodeName and its insertion
            // string is the bare type name. Abstract sealed types, which is how C# static classes
            // appear, are marked IsStatic.
            MaperipyTreeNode classNode = new MaperipyTreeNode(BuildClassOrInterfaceNodeName(type), MaperipyTreeNodeType.Class, type.Name);
            classNode.IsStatic = (type.IsAbstract && type.IsSealed);
            
            // Constructors are listed only if the type has at least one public constructor taking
            // parameters. In that case every constructor GetMembers returns is listed, a
            // parameterless one included. A type with only a default constructor shows none.
            bool addConstructor = type.GetConstructors().Count(x => x.GetParameters().Count() > 0) > 0;

            // Add the methods, properties and attached constructor(s). 

            foreach (MemberInfo memberInfo in type.GetMembers())
            {
                // GetMembers returns public instance and static members, including inherited
                // public instance members such as object's ToString. The method and property
                // builders drop those through their capital-letter filter and return null.
                MaperipyTreeNode memberNode = null;

                // If ignored, pass.

                if (memberInfo.GetCustomAttributes(typeof(MaperipyDocsIgnoreAttribute), true).Length > 0)
                {
                    // It is, skip.
                    continue;
                }

                // Any member kind without a case here, such as a public nested type, throws
                // NotImplementedException. Such a member must carry MaperipyDocsIgnoreAttribute to
                // get past this switch.
                switch (memberInfo.MemberType)
                {
                    case MemberTypes.Method:
                        memberNode = BuildMethodNode(memberInfo);
                        break;
                    case MemberTypes.Constructor:
                        if (addConstructor)
                        {
                            memberNode = BuildConstructorNode(memberInfo);
                        }
                        break;
                    case MemberTypes.Property:
                        memberNode = BuildPropertyNode(memberInfo);
                        break;
                    case MemberTypes.Field:
                        // Only static fields are accepted; BuildFieldNode throws
                        // InvalidOperationException on an instance field.
                        memberNode = BuildFieldNode(memberInfo);
                        break;
                    case MemberTypes.Event:
                        // Ignore for now.
                        break;
                    default:
                        throw new NotImplementedException();
                }

                if (null != memberNode)
                {
                    classNode.Children.Add(memberNode);
                }
            }
            
            return classNode;
        }

        private static MaperipyTreeNode BuildInterfaceNode(Type type)
        {
            // Same walk as BuildClassNode, with these differences: the node type is Interface, no
            // IsStatic flag is set, and constructor members go to BuildConstructorNode without the
            // parameter check.
            MaperipyTreeNode classNode = new MaperipyTreeNode(BuildClassOrInterfaceNodeName(type), MaperipyTreeNodeType.Interface, type.Name);

            // Add the methods, properties and attached constructor(s). 
            
            foreach (MemberInfo memberInfo in type.GetMembers())
            {
                MaperipyTreeNode memberNode = null;

                // If ignored, pass.

                if (memberInfo.GetCustomAttributes(typeof(MaperipyDocsIgnoreAttribute), true).Length > 0)
                {
                    // It is, skip.
                    continue;
                }

                switch (memberInfo.MemberType)
                {
                    case MemberTypes.Method:
                        memberNode = BuildMethodNode(memberInfo);
                        break;
                    case MemberTypes.Constructor:
                        memberNode = BuildConstructorNode(memberInfo);
                        break;
                    case MemberTypes.Property:
                        memberNode = BuildPropertyNode(memberInfo);
                        break;
                    case MemberTypes.Field:
                        memberNode = BuildFieldNode(memberInfo);
                        break;
                    case MemberTypes.Event:
                        // Ignore for now.
                        break;
                    default:
                        throw new NotImplementedException();
                }

                if (null != memberNode)
                {
                    classNode.Children.Add(memberNode);
                }
            }
            
            return classNode;
        }

        /// <summary>
        /// Produces the type name, followed, when something is worth showing, by " &lt;", a
        /// comma-separated list and "&gt;". The base type is shown unless it is object or
        /// ValueType, so plain classes and structs show no base. Then come only those maperipy
        /// interfaces that neither another implemented interface nor the base type already brings
        /// in. For example, class Foo : Bar, IBaz, where IBaz extends IQux and Bar implements
        /// nothing, gives "Foo &lt;Bar, IBaz&gt;". An interface has a null BaseType, so only its
        /// own interfaces count.
        /// </summary>
        private static string BuildClassOrInterfaceNodeName(Type type)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(type.Name);

            bool derived = false;

            // The separator switches from " <" to ", " after the first entry, so the bracket opens
            // once and later entries are comma-separated.
            string extChar = " <";
            Type baseType = type.BaseType;
            if ((null != baseType) && (baseType != typeof(object)) && (baseType != typeof(ValueType)))
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}", extChar, GetShortTypeName(baseType, true));
                extChar = ", ";
                derived = true;
            }

            Type[] interfaces = type.GetInterfaces();
            // Removing interfaces that some other implemented interface already extends keeps only
            // the most derived ones.
            IEnumerable<Type> showableInterfaces = interfaces.Except(interfaces.SelectMany(t => t.GetInterfaces()));

            if (null != baseType)
            {
                showableInterfaces = showableInterfaces.Except(baseType.GetInterfaces());
            }

            foreach (Type currInterface in showableInterfaces)
            {
                // Interfaces outside maperipy namespaces, such as System.Collections.IEnumerable,
                // are left out of the name.
                if (currInterface.Namespace.StartsWith("maperipy", StringComparison.Ordinal))
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}", extChar, GetShortTypeName(currInterface, true));
                    extChar = ", ";
                    derived = true;
                }
            }

            // The closing bracket is added only when at least one entry was appended, so a type
            // with nothing to show keeps its bare name.
            if (derived)
            {
                sb.Append(">");
            }

            return sb.ToString();
        }

        private static MaperipyTreeNode BuildMethodNode(MemberInfo memberInfo)
        {
            MethodInfo memberMethodInfo = (MethodInfo)memberInfo;
            // IsSpecialName also covers operator overloads and event add and remove methods, so
            // none of these appear as method nodes.
            if (memberMethodInfo.IsSpecialName)
            {
                // get_ and set_ methods.
                return null;
            }

            // Only names starting with a non-capital letter survive, so the listed methods are the
            // lower-case-first members. This also drops methods inherited from object such as
            // ToString and GetType.
            if (char.IsUpper(memberInfo.Name[0]))
            {
                // Hide PascalCase methods.
                return null;
            }

            var returnType = memberMethodInfo.ReturnType;
            bool hasReturnType = returnType != typeof(void);
            bool isStatic = memberMethodInfo.IsStatic;

            StringBuilder hintText = new StringBuilder();
            StringBuilder insertionString = new StringBuilder();

            // Assignment

            if (hasReturnType)
            {
                // For a non-void method, the insertion string opens with a variable named after
                // the return type, in the form ToUnderscoreName gives, followed by " = ".
                insertionString.AppendFormat(CultureInfo.InvariantCulture, "{0} = ", GetShortTypeName(returnType, true).ToUnderscoreName(CultureInfo.InvariantCulture));
            }

            // Start insertion string

            if (isStatic)
            {
                // Static methods are called on the type name as it is. Instance methods are called
                // on the underscored type name, which stands for a variable holding an instance.
                insertionString.AppendFormat(CultureInfo.InvariantCulture, "{0}.{1}(", GetShortTypeName(memberInfo.DeclaringType, true), memberInfo.Name);
            }
            else
            {
                insertionString.AppendFormat(CultureInfo.InvariantCulture, "{0}.{1}(", GetShortTypeName(memberInfo.DeclaringType, true).ToUnderscoreName(CultureInfo.InvariantCulture), memberInfo.Name);
            }

            // Start hint string

            hintText.AppendFormat(CultureInfo.InvariantCulture, "{0}(", memberInfo.Name);

            // Add parameters

            string prefix = string.Empty;

            // Parameters go into both strings as "type name" pairs, so the insertion string also
            // carries the type words. For example, a static method foo(int x, string s) on Bar
            // returning string gives the hint "foo(int x, str s) [str]" and an insertion string
            // ending in "Bar.foo(int x, str s)".
            foreach (ParameterInfo parameterInfo in memberMethodInfo.GetParameters())
            {
                hintText.AppendFormat(CultureInfo.InvariantCulture, "{0}{1} {2}", prefix, GetShortTypeName(parameterInfo.ParameterType, true), parameterInfo.Name);
                insertionString.AppendFormat(CultureInfo.InvariantCulture, "{0}{1} {2}", prefix, GetShortTypeName(parameterInfo.ParameterType, true), parameterInfo.Name);
                prefix = ", ";
            }

            hintText.Append(")");
            insertionString.Append(")");

            // The hint shows the return type in square brackets only for non-void methods.
            if (hasReturnType)
            {
                hintText.AppendFormat(CultureInfo.InvariantCulture, " [{0}]", GetShortTypeName(returnType, true));
            }

            return new MaperipyTreeNode(hintText.ToString(), MaperipyTreeNodeType.Method, insertionString.ToString()) {IsStatic = isStatic};
        }

        private static MaperipyTreeNode BuildConstructorNode(MemberInfo memberInfo)
        {
            // The hint and the insertion string are the same text: the declaring type's name
            // followed by its typed parameters, for example "Bar(int x, str s)".
            ConstructorInfo constructorInfo = (ConstructorInfo)memberInfo;

            StringBuilder hintText = new StringBuilder();

            hintText.AppendFormat(CultureInfo.InvariantCulture, memberInfo.DeclaringType.Name);
            hintText.Append("(");

            string prefix = string.Empty;

            foreach (ParameterInfo parameterInfo in constructorInfo.GetParameters())
            {
                hintText.AppendFormat(CultureInfo.InvariantCulture, "{0}{1} {2}", prefix, GetShortTypeName(parameterInfo.ParameterType, true), parameterInfo.Name);
                prefix = ", ";
            }

            hintText.Append(")");
            string insertionString = hintText.ToString();

            return new MaperipyTreeNode(hintText.ToString(), MaperipyTreeNodeType.Constructor, insertionString) {IsStatic = constructorInfo.IsStatic};
        }

        private static MaperipyTreeNode BuildPropertyNode(MemberInfo memberInfo)
        {
            var memberProperyInfo = (PropertyInfo)memberInfo;

            // A property without a public setter becomes a PropertyReadOnly node. Whether it is
            // static is read from its public getter.
            bool readOnly = memberProperyInfo.GetSetMethod() == null;
            bool isStatic = memberProperyInfo.GetGetMethod().IsStatic;

            StringBuilder sb = new StringBuilder();
            StringBuilder insertionText = new StringBuilder();

            var indexParams = memberProperyInfo.GetIndexParameters();
            // Indexers skip the capital-letter filter because C# names them Item by default. Every
            // other property starting with a capital letter is hidden.
            if (char.IsUpper(memberInfo.Name[0]) && indexParams.Length == 0)
            {
                // Hide PascalCase properties.
                return null;
            }

            // For example, an instance indexer on Bar taking int i and returning string gives the
            // text "[int i] [str]". Its insertion string is the underscored form of Bar followed
            // by "[int i]". A static indexer uses Bar itself.
            if (indexParams.Length > 0)
            {
                // Property indexer
                sb.Append("[");
                sb.Append(StringEx.Concat(indexParams, x => string.Format(CultureInfo.InvariantCulture, "{0} {1}", GetShortTypeName(x.ParameterType, true), x.Name), ", "));
                sb.AppendFormat(CultureInfo.InvariantCulture, "] [{0}]", GetShortTypeName(memberProperyInfo.PropertyType, true));

                if (isStatic)
                {
                    insertionText.AppendFormat(CultureInfo.InvariantCulture, "{0}[", GetShortTypeName(memberProperyInfo.DeclaringType, true));
                }
                else
                {
                    insertionText.AppendFormat(CultureInfo.InvariantCulture, "{0}[", GetShortTypeName(memberProperyInfo.DeclaringType, true).ToUnderscoreName(CultureInfo.InvariantCulture));
                }

                insertionText.Append(StringEx.Concat(indexParams, x => string.Format(CultureInfo.InvariantCulture, "{0} {1}", GetShortTypeName(x.ParameterType, true), x.Name), ", "));
                insertionText.Append("]");
            }
            else
            {
                // Normal property
                if (isStatic)
                {
                    insertionText.AppendFormat(CultureInfo.InvariantCulture, "{0}.{1}", GetShortTypeName(memberProperyInfo.DeclaringType, true), memberProperyInfo.Name);
                }
                else
                {
                    insertionText.AppendFormat(CultureInfo.InvariantCulture, "{0}.{1}", GetShortTypeName(memberProperyInfo.DeclaringType, true).ToUnderscoreName(CultureInfo.InvariantCulture), memberProperyInfo.Name);

                }
                // A normal property's text is "name [type]"; a double property named width shows
                // as "width [float]". It is inserted as Type.name when static, or as the
                // underscored type name followed by .name when not.
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0} [{1}]", memberProperyInfo.Name, GetShortTypeName(memberProperyInfo.PropertyType, true));
            }

            return new MaperipyTreeNode(sb.ToString(), readOnly ? MaperipyTreeNodeType.PropertyReadOnly : MaperipyTreeNodeType.Property, insertionText.ToString()) {IsStatic = isStatic};
        }

        private static MaperipyTreeNode BuildFieldNode(MemberInfo memberInfo)
        {
            var memberFieldInfo = (FieldInfo)memberInfo;

            // Static fields become Constant nodes, with the bare field name as text and Type.Name
            // as insertion string. Any instance field throws InvalidOperationException, which
            // propagates out of the tree build.
            if (memberFieldInfo.IsStatic)
            {
                string insertionString = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", GetShortTypeName(memberInfo.DeclaringType, true), memberFieldInfo.Name);
                return new MaperipyTreeNode(memberFieldInfo.Name, MaperipyTreeNodeType.Constant, insertionString) {IsStatic = true};
            }

            throw new InvalidOperationException();
        }

        private static string GetShortTypeName(Type type, bool withoutNamespace)
        {
            // Maps a .NET type to the name used in hints and insertion strings. maperipy types
            // keep their simple name, or with withoutNamespace false their full name minus the
            // "maperipy." prefix; every call in this class passes true. byte and int both become
            // "int", float and double both become "float", string becomes "str", and PythonList
            // and non-generic IEnumerable both become "list". Enums keep their own name.
            string shortTypeName = null;

            if (type.FullName.StartsWith("maperipy.", StringComparison.Ordinal))
            {
                if (withoutNamespace)
                {
                    shortTypeName = type.Name;
                }
                else
                {
                    shortTypeName = type.FullName.Substring("maperipy.".Length);
                }
            }
            else if (type == typeof(int))
            {
                shortTypeName = "int";
            }
            else if (type == typeof(byte))
            {
                shortTypeName = "int";
            }
            else if (type == typeof(long))
            {
                shortTypeName = "long";
            }
            else if (type == typeof(bool))
            {
                shortTypeName = "bool";
            }
            else if (type == typeof(string))
            {
                shortTypeName = "str";
            }
            else if (type == typeof(float))
            {
                shortTypeName = "float";
            }
            else if (type == typeof(double))
            {
                shortTypeName = "float";
            }
            else if (type == typeof(PythonTuple))
            {
                shortTypeName = "tuple";
            }
            else if (type == typeof(IronPython.Runtime.PythonList))
            {
                shortTypeName = "list";
            }
            else if (type == typeof(PythonDictionary))
            {
                shortTypeName = "dict";
            }
            else if (type == typeof(object))
            {
                shortTypeName = "object";
            }
            else if (type == typeof(System.Collections.IEnumerable))
            {
                shortTypeName = "list";
            }
            else if (type.IsEnum)
            {
                shortTypeName = type.Name;
            }
            else if (type.IsArray == true)
            {
                // Arrays, IEnumerable<T> and IList<T> all read as the element name plus "[]",
                // resolved recursively, and Nullable<T> appends "?". For example, int[][] gives
                // "int[][]" and IEnumerable<double> gives "float[]".
                shortTypeName = GetShortTypeName(type.GetElementType(), withoutNamespace) + "[]";
            }
            else if (type.IsGenericType == true)
            {
                Type genericTypeDef = type.GetGenericTypeDefinition();
                if (genericTypeDef == typeof(IEnumerable<>))
                {
                    shortTypeName = GetShortTypeName(type.GetGenericArguments()[0], withoutNamespace) + "[]";
                }
                else if (genericTypeDef == typeof(IList<>))
                {
                    shortTypeName = GetShortTypeName(type.GetGenericArguments()[0], withoutNamespace) + "[]";
                }
                else if (genericTypeDef == typeof(Nullable<>))
                {
                    shortTypeName = GetShortTypeName(type.GetGenericArguments()[0], withoutNamespace) + "?";
                }
                else if (genericTypeDef == typeof(Func<>) || genericTypeDef == typeof(Func<,>) || genericTypeDef == typeof(Func<,,>) || genericTypeDef == typeof(Func<,,,>) || genericTypeDef == typeof(Func<,,,,>) || genericTypeDef == typeof(Func<,,,,,>))
                {
                    // Func with up to five inputs and Action with up to four are rendered by
                    // BuildLambdaString. Predicate<T> always gets the fixed text "predicate (p)",
                    // whatever T is.
                    shortTypeName = BuildLambdaString(type, true);
                }
                else if (genericTypeDef == typeof(Action<>) || genericTypeDef == typeof(Action<,>) || genericTypeDef == typeof(Action<,,>) || genericTypeDef == typeof(Action<,,,>))
                {
                    shortTypeName = BuildLambdaString(type, false);
                }
                else if (genericTypeDef == typeof(Predicate<>))
                {
                    shortTypeName = "predicate (p)";
                }
            }

            // Any type not matched above, including other generic types and non-maperipy classes,
            // throws NotImplementedException carrying the full type name. Nothing here catches it,
            // so it ends BuildMaperipyTree; a new parameter or return type in the API needs a
            // mapping in this method.
            if (null == shortTypeName)
            {
                throw new NotImplementedException(type.FullName);
            }

            return shortTypeName;
        }

        /// <summary>
        /// Renders delegate types inside braces. A Func whose last type argument is bool is shown
        /// as a predicate with no result part: Func&lt;int, bool&gt; gives "{predicate(int)}".
        /// Other Funcs show inputs and result: Func&lt;int, string&gt; gives "{lambda (int) =&gt;
        /// str}". Actions list all arguments: Action&lt;int, double&gt; gives "{lambda (int,
        /// float)}".
        /// </summary>
        private static string BuildLambdaString(Type lambdaType, bool isFunction)
        {
            StringBuilder sb = new StringBuilder();

            Type[] genericArgs = lambdaType.GetGenericArguments();
            bool isPredicate;
            if (isFunction && (genericArgs.Last() == typeof(bool)))
            {
                isPredicate = true;
                sb.Append("{predicate(");
            }
            else
            {
                isPredicate = false;
                sb.Append("{lambda (");
            }

            // For a Func, the last generic argument is the result, so it is left out of the input
            // list.
            IEnumerable<Type> paramTypes = genericArgs.Take(genericArgs.Length - (isFunction ? 1 : 0));
            sb.Append(StringEx.Concat(paramTypes, x => GetShortTypeName(x, true), ", "));

            sb.Append(")");

            if (!isPredicate && isFunction)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, " => {0}", GetShortTypeName(genericArgs.Last(), true));
            }

            sb.Append("}");

            return sb.ToString();
        }
    }
}
