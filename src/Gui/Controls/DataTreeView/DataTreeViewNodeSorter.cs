using System;
using System.Collections;
using System.Collections.Generic;

namespace Cytera.Mesa.Gui.Controls.DataTreeView {
  /// <summary>
  /// Orders tree nodes by data presence, then by the rank registered for the data's type, then by
  /// node text ignoring case. Both arguments must be DataTreeNode instances; nodes with null data
  /// come first.
  /// </summary>
  public class DataTreeViewNodeSorter : IComparer {
    private IDictionary<Type, Int32> _TypeSortingRankMap;

    public DataTreeViewNodeSorter() {
      _TypeSortingRankMap = new Dictionary<Type, Int32>();
    }

    /// <summary>
    /// Compare two tree nodes.
    /// </summary>
    /// <param name="x">The first tree node</param>
    /// <param name="y">The second tree node</param>
    /// <returns>Less than 0 if x is less than y, 0 if x equals y, greater than 0 if x is greater than y</returns>
    public Int32 Compare(Object x, Object y) {
      DataTreeNode dataTreeNodeX = x as DataTreeNode;
      DataTreeNode dataTreeNodeY = y as DataTreeNode;

      object dataX = dataTreeNodeX.Data;
      object dataY = dataTreeNodeY.Data;

      // Null values are less than non-null values
      if (dataX == null && dataY != null) {
        return -1;
      } else if (dataX != null && dataY == null) {
        return 1;
      } else if (dataX == null && dataY == null) {
        return 0;
      }

      Type typeX = dataX.GetType();
      Type typeY = dataY.GetType();

      // Ranks are only consulted when the runtime types differ. Data of the same type goes
      // straight to the text comparison.
      if (!typeX.Equals(typeY)) {
        int typeXSortingRank = GetTypeSortingRank(typeX);
        int typeYSortingRank = GetTypeSortingRank(typeY);

        // Example: a type with rank 0 against an unregistered type gives 0 - Int32.MaxValue. The
        // result is negative, so the registered type sorts first.
        int typeRankComparison = typeXSortingRank - typeYSortingRank;
        // Equal ranks fall through to the text comparison. This includes two different
        // unregistered types.
        if (typeRankComparison != 0) {
          return typeRankComparison;
        }
      }

      string textX = dataTreeNodeX.Text;
      string textY = dataTreeNodeY.Text;

      return String.Compare(textX, textY, true);
    }

    /// <summary>
    /// Get the sorting rank for the specified type.
    /// </summary>
    /// <param name="type">The type to get the sorting rank for</param>
    /// <returns>The sorting rank of the specified type, or Int.MaxValue if the type has not been registered</returns>
    public int GetTypeSortingRank(Type type) {

      if (_TypeSortingRankMap.ContainsKey(type)) {
        return _TypeSortingRankMap[type];
      } else {
        // All unregistered types share this rank, so among themselves they are ordered by text
        // only.
        return Int32.MaxValue;
      }
    }

    /// <summary>
    /// Set the sorting rank for the specified type.
    /// </summary>
    /// <param name="type">The type to set the sorting rank for</param>
    /// <param name="rank">The rank of the type</param>
    public void SetTypeSortingRank(Type type, int rank) {
      // Registering a type again replaces its earlier rank.
      _TypeSortingRankMap[type] = rank;
    }
  }
} 
