using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls
{
	/// <summary>
	/// Information about that state of the visible nodes in a TreeView
	/// </summary>
	public class TreeViewVisibleState
	{
		#region Static Members

		/// <summary>
		/// Gets a snapshot of the current state of the visible nodes in a TreeView
		/// </summary>
		/// <param name="treeView">The TreeView to snapshot</param>
		/// <returns>A snapshot of the current state of the visible nodes in a TreeView</returns>
		public static TreeViewVisibleState Capture(TreeView treeView)
		{
			// Used as a set: each parent path is stored once, however many visible leaves share
			// it.
			IDictionary<string, string> visibleLeafNodeParentFullPaths = new Dictionary<string, string>();

			IEnumerable<TreeNode> visibleLeafNodes = GetVisibleLeafNodes(treeView);

			string visibleLeafNodeParentFullPath;
			string parentFullPath;

			foreach (TreeNode visibleLeafNode in visibleLeafNodes)
			{
				visibleLeafNodeParentFullPath = visibleLeafNode.FullPath;
				// Drops the last path element, so "A\B\C" gives "A\B". Root-level leaves give an
				// empty string and are skipped.
				parentFullPath = TruncatePath(visibleLeafNodeParentFullPath, treeView.PathSeparator, true);

				if (!String.IsNullOrEmpty(parentFullPath) && !visibleLeafNodeParentFullPaths.ContainsKey(parentFullPath))
					visibleLeafNodeParentFullPaths[parentFullPath] = parentFullPath;
			}

			List<string> results = new List<string>(visibleLeafNodeParentFullPaths.Keys);
			// Sorting puts parents before their descendants, so the outer nodes are expanded first
			// when the state is applied.
			results.Sort();

			string selectedNodeFullPath = null;
			TreeNode selectedNode = treeView.SelectedNode;
			if (selectedNode != null)
				selectedNodeFullPath = selectedNode.FullPath;

			string bottomNodeFullPath = null;
			// Starts at the top node and steps down VisibleCount minus one nodes, stopping early
			// at the end of the tree, to reach the last node on screen.
			TreeNode bottomNode = treeView.TopNode;
			if (bottomNode != null)
			{
				int numVisibleNodes = treeView.VisibleCount;
				TreeNode lastTreeNode = bottomNode;
				TreeNode nextTreeNode = null;
				for (int i = 0; i < numVisibleNodes - 1; i++)
				{
					nextTreeNode = lastTreeNode.NextVisibleNode;
					if (nextTreeNode == null)
						break;

					lastTreeNode = nextTreeNode;
				}
				bottomNodeFullPath = lastTreeNode.FullPath;
			}

			return new TreeViewVisibleState(results, selectedNodeFullPath, bottomNodeFullPath);
		}

		#region Helper Methods

		private static IEnumerable<TreeNode> GetVisibleLeafNodes(TreeView treeView)
		{
			List<TreeNode> nodes = new List<TreeNode>();
			foreach (TreeNode branchRoot in treeView.Nodes)
				nodes.AddRange(GetVisibleLeafNodesForBranch(branchRoot));

			return nodes;
		}

		/// <summary>
		/// A collapsed node or a node with no children counts as a visible leaf; expanded nodes are
		/// searched further down.
		/// </summary>
		private static IEnumerable<TreeNode> GetVisibleLeafNodesForBranch(TreeNode branchRoot)
		{
			List<TreeNode> nodes = new List<TreeNode>();

			if (branchRoot == null)
				return nodes;

			if (!branchRoot.IsExpanded || branchRoot.GetNodeCount(false) == 0)
			{
				nodes.Add(branchRoot);
			}
			else
			{
				foreach (TreeNode childNode in branchRoot.Nodes)
					nodes.AddRange(GetVisibleLeafNodesForBranch(childNode));
			}
			return nodes;
		}

		/// <summary>
		/// When fromEnd is false, this returns the part after the first separator and skips only
		/// one character, so it fits single-character separators.
		/// </summary>
		private static string TruncatePath(string path, string separator, bool fromEnd)
		{
			if (path == null || separator == null)
				return null;

			string truncatedPath = null;
			if (fromEnd)
			{
				int sepIndex = path.LastIndexOf(separator);
				if (sepIndex < 0)
					truncatedPath = String.Empty;
				else
					truncatedPath = path.Substring(0, sepIndex);
			}
			else
			{
				int sepIndex = path.IndexOf(separator);
				if (sepIndex < 0)
					truncatedPath = String.Empty;
				else
					truncatedPath = path.Substring(sepIndex + 1);
			}
			return truncatedPath;
		}

		#endregion

		#endregion

		#region Constructor

		/// <summary>
		/// Copies the paths, so later changes to the source collection do not affect this state.
		/// Null gives an empty list.
		/// </summary>
		public TreeViewVisibleState(IEnumerable<string> visibleLeafNodeParentFullPaths, string selectedNodeFullPath, string bottomNodeFullPath)
		{
			if (visibleLeafNodeParentFullPaths != null)
				_VisibleLeafNodeParentFullPaths = new List<string>(visibleLeafNodeParentFullPaths);
			else
				_VisibleLeafNodeParentFullPaths = new List<string>();

			_SelectedNodeFullPath = selectedNodeFullPath;
			_BottomNodeFullPath = bottomNodeFullPath;
		}

		#endregion

		#region Member Fields

		IList<string> _VisibleLeafNodeParentFullPaths;
		string _SelectedNodeFullPath;
		string _BottomNodeFullPath;

		#endregion

		#region Public Property

		public IEnumerable<string> VisibleLeafNodeParentFullPaths
		{
			get { return _VisibleLeafNodeParentFullPaths; }
		}

		public string SelectedNodeFullPath
		{
			get { return _SelectedNodeFullPath; }
		}

		public string BottomNodeFullPath
		{
			get { return _BottomNodeFullPath; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Applies this visible state instance to a specified TreeView
		/// </summary>
		/// <param name="treeView">The TreeView to apply this visible state instance to</param>
		public void Apply(TreeView treeView)
		{
			// Everything is batched between BeginUpdate and EndUpdate so the tree does not redraw
			// for each expand.
			treeView.BeginUpdate();

			// Force the handle of the TreeView to be created to make sure NodeMouseClick events are also fired for Keyboard "enter" & ". or "enter" (key pad)
			// http://support.microsoft.com/default.aspx?kbid=923134
			_ = treeView.Handle;

			TreeNode treeNodeToMakeVisible;
			foreach (string visibleLeafNodeParentFullPath in VisibleLeafNodeParentFullPaths)
			{
				treeNodeToMakeVisible = GetNodeAtFullPath(treeView, visibleLeafNodeParentFullPath, false);
				if (treeNodeToMakeVisible != null)
				{
					// Only an exact match is expanded; a partial match stops at the deepest
					// ancestor found, and that ancestor is only scrolled into view.
					if (treeNodeToMakeVisible.FullPath.Equals(visibleLeafNodeParentFullPath))
					{
						if (treeNodeToMakeVisible.GetNodeCount(false) > 0)
						{
							treeNodeToMakeVisible.Expand();
							// Scrolling to the first child shows the expanded branch instead of
							// just its parent.
							treeNodeToMakeVisible.Nodes[0].EnsureVisible();
						}
						else
						{
							treeNodeToMakeVisible.EnsureVisible();
						}
					}
					else
					{
						treeNodeToMakeVisible.EnsureVisible();
					}
				}
			}

			// Scrolls to the old bottom node after expanding, so the viewport ends near where it
			// was when captured.
			EnsureNodeVisible(treeView, BottomNodeFullPath, false);

			if (SelectedNodeFullPath != null)
			{
				TreeNode selectedTreeNode = GetNodeAtFullPath(treeView, SelectedNodeFullPath, false);
				if (selectedTreeNode != null)
					treeView.SelectedNode = selectedTreeNode;
			}

			treeView.EndUpdate();
		}

		#endregion

		#region Private Methods

		#region Getting a node at a specific path

		private TreeNode GetNodeAtFullPath(TreeView treeView, string fullPath, bool exactMatchOnly)
		{
			if (fullPath == null)
				return null;

			string pathSeparator = treeView.PathSeparator;

			// A path like "A\B" with separator "\" splits into "A" and "B". Only the first root
			// whose text matches is followed, so duplicate sibling texts resolve to the first one.
			string[] pathElements = fullPath.Split(new string[] { pathSeparator }, StringSplitOptions.None);
			if (pathElements.Length == 0)
				return null;

			TreeNode result = null;

			string nodeText;
			foreach (TreeNode rootNode in treeView.Nodes)
			{
				nodeText = rootNode.Text;
				if (nodeText.Equals(pathElements[0]))
				{
					result = GetNodeAtFullPath(rootNode, pathElements, 1, exactMatchOnly);
					break;
				}
			}
			return result;
		}

		private TreeNode GetNodeAtFullPath(TreeNode parentNode, string[] pathElements, int pathElementIndex, bool exactMatchOnly)
		{
			// All elements have been matched, so this node is the target.
			if (pathElementIndex >= pathElements.Length)
				return parentNode;

			// Needed to "blindly" drill into nodes to help our TreeViewVisibleState reapply itself.
			// For example, we would like to select the root node of a DataExplorerControl. This would appear to
			// never resolve - as there are no child nodes in the root node. So, we can assume that some future 
			// point we would like to select a child of the root node. Thus, by adding this block we are trying
			// to expand a parentNode before we can say something was a "exact match" for a pathElement
			if (parentNode.GetNodeCount(false) == 0)
			{
				if (exactMatchOnly)
					return null;
				else
					return parentNode;
			}

			string pathElement = pathElements[pathElementIndex];
			if (pathElement == null)
				return null;

			// Expanding before searching the children lets nodes that fill their children on
			// expand provide them.
			parentNode.Expand();

			TreeNode result = null;

			string nodeText;
			foreach (TreeNode childNode in parentNode.Nodes)
			{
				nodeText = childNode.Text;
				if (nodeText.Equals(pathElement))
				{
					result = GetNodeAtFullPath(childNode, pathElements, pathElementIndex + 1, exactMatchOnly);
					break;
				}
			}

			// If the search is not exact, an unmatched child path returns the deepest matched
			// ancestor.
			if (result == null && !exactMatchOnly)
				return parentNode;

			return result;
		}

		private void EnsureNodeVisible(TreeView treeView, string fullPath, bool exactMatchOnly)
		{
			if (fullPath == null)
				return;

			TreeNode nodeToBecomeVisible = GetNodeAtFullPath(treeView, fullPath, exactMatchOnly);
			if (nodeToBecomeVisible != null)
				nodeToBecomeVisible.EnsureVisible();
		}

		#endregion

		#endregion
	}
}
