/*
 * Builds a tree of named nodes, each with a node type and template text, that can be searched
 * depth-first and sorted recursively. Sorting ranks nodes first by a per-type rank looked up in a
 * static table and then by name. It reorders each level's children list in place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Maperitive.Gui.Models
{
    public class MaperipyTreeNode
    {
        /// <summary>
        /// Holds a rank for each node type, indexed by the type's integer value. Entries with an
        /// equal rank fall through to name order. A type value of 11 or more would fall outside the
        /// table and throw IndexOutOfRangeException during sorting.
        /// </summary>
        private static int[] nodeTypeSortOrder = new int[]
        {
            0,
            1,
            2,
            2,
            2,
            3,
            4,
            5,
            5,
            6,
            7,
        };

        private string name;
        private readonly MaperipyTreeNodeType nodeType;
        private readonly string templateText;
        private List<MaperipyTreeNode> children = new List<MaperipyTreeNode>();
        
        public MaperipyTreeNode(string name, MaperipyTreeNodeType nodeType, string templateText)
        {
            this.name = name;
            this.nodeType = nodeType;
            this.templateText = templateText;
        }

        /// <summary>
        /// Returns the live list, so callers add children directly and SortNodes reorders that same
        /// list in place.
        /// </summary>
        public IList<MaperipyTreeNode> Children
        {
            get { return this.children; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public MaperipyTreeNodeType NodeType
        {
            get { return this.nodeType; }
        }

        public bool IsStatic { get; set; }

        public string TemplateText
        {
            get { return this.templateText; }
        }

        /// <summary>
        /// This is a pre-order depth-first search: the node itself is tested before its children,
        /// and the first match in child order wins. It returns null when nothing in the subtree
        /// matches.
        /// </summary>
        public MaperipyTreeNode FindNode(Predicate<MaperipyTreeNode> nodePredicate)
        {
            if (nodePredicate(this))
            {
                return this;
            }

            foreach (MaperipyTreeNode child in this.Children)
            {
                MaperipyTreeNode result = child.FindNode(nodePredicate);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Sorts this node's children and then recurses into each one, so the whole subtree ends up
        /// ordered; the node itself is not moved.
        /// </summary>
        public void SortNodes()
        {
            this.children.Sort(NodeComparison);
            foreach (MaperipyTreeNode child in this.Children)
            {
                child.SortNodes();
            }
        }

        private static int NodeComparison(MaperipyTreeNode a, MaperipyTreeNode b)
        {
            // Sort by type
            int typeComparison = nodeTypeSortOrder[(int)a.nodeType].CompareTo(
                nodeTypeSortOrder[(int)b.nodeType]);
            if (typeComparison != 0)
            {
                return typeComparison;
            }

            // Ties on rank fall back to an ordinal, case-sensitive name comparison, so "Z" (code
            // 90) sorts before "a" (code 97).
            return string.Compare(a.name, b.name, StringComparison.Ordinal);
        }
    }
}
