/*
 * Kinds of node in a Maperipy tree: root, namespaces, types, enum items and members.
 */
namespace Maperitive.Gui.Models
{
    public enum MaperipyTreeNodeType
    {
    	Root,
        Namespace,
        Class,
        Interface,
        Enum,
        EnumItem,
        Constructor,
        Property,
        PropertyReadOnly,
        Method,
        Constant
    }
}
