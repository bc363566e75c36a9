using System.Collections;
using System.Collections.Generic;

namespace Cytera.Mesa.Gui.DataReference.Collections {
  /// <summary>
  /// The reference list of a selection. It holds references taken from the data list it selects
  /// from, so a reference that leaves the selection stays alive in that list, and a reference it
  /// already holds is not added again.
  /// </summary>
  public class SelectionDataReferenceList : DefaultDataReferenceList {
    public SelectionDataReferenceList() : this(null) {
    }

    public SelectionDataReferenceList(IList innerList) : base(innerList) {
    }

    public override void AddRange(IDataReference[] dataReferences) {
      List<IDataReference> newDataReferences = new List<IDataReference>(dataReferences.Length);
      foreach (IDataReference dataReference in dataReferences) {
        if (!Contains(dataReference) && !newDataReferences.Contains(dataReference)) {
          newDataReferences.Add(dataReference);
        }
      }
      base.AddRange(newDataReferences.ToArray());
    }

    protected override void DisposeDataReferenceOnRemove(IDataReference dataReference) {
    }
  }
}
