/*
 * Finds, copies and adds TreeNodes on a single TreeNodeCollection level, matching nodes by their
 * Tag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SELTARIX.Components.Extensions {
    public static class TreeNodeCollectionExtensions {
        public static TreeNode FindByTag(this TreeNodeCollection collection, object tag) {
            foreach (var node in collection) {
                // Only direct children are searched; object.Equals lets a null tag match the first
                // node whose Tag is null.
                if (object.Equals((node as TreeNode).Tag, tag)) {
                    return node as TreeNode;
                }
            }

            return null;
        }

        public static List<TreeNode> ToTreeNodeList(this TreeNodeCollection collection) {
            // The copy is a separate list, so nodes can be removed from the collection while
            // looping over it.
            List<TreeNode> retn = new List<TreeNode>();

            foreach (var node in collection) {
                if (node is TreeNode) {
                    retn.Add(node as TreeNode);
                }
            }

            return retn;
        }

        public static TreeNode AddWithTag(this TreeNodeCollection collection, string text, object tag, int? imageIndex = null) {
            TreeNode node = new TreeNode();
            node.Tag = tag;
            node.Text = text;
            // One index sets the normal, state and selected image; without it, the node keeps
            // TreeNode's default indexes.
            if (imageIndex != null) {
                node.ImageIndex = (int)imageIndex;
                node.StateImageIndex = (int)imageIndex;
                node.SelectedImageIndex = (int)imageIndex;
            }
            collection.Add(node);

            return node;
        }
    }
}
