/*
 * Concrete reference list that stores items in a caller-supplied IList, or a new ArrayList when
 * none is given, and forwards reads and storage calls to it. At construction it uses reflection to
 * look for public AddRange and RemoveRange methods on the inner list's runtime type that take a
 * single parameter type object[] is assignable from. Range storage calls use these methods when
 * found and fall back to per-item calls otherwise.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Security.Permissions;

namespace Cytera.Mesa.Gui.DataReference.Collections {
  public class DefaultDataReferenceList : AbstractDataReferenceList {
    #region Constructors

    public DefaultDataReferenceList() : this(null) {
    }

    public DefaultDataReferenceList(IList innerList) {
      if (innerList == null) innerList = new ArrayList();
      // The given list is kept as it is, not copied; changes made to it directly bypass the events
      // and subscriptions.
      this._InnerList = innerList;

      // These virtual lookups run in the base constructor, so an override runs before a derived
      // constructor body and can rely only on InnerList.
      _InnerListAddRangeMethod = GetInnerListAddRangeMethod();
      _InnerListRemoveRangeMethod = GetInnerListRemoveRangeMethod();
    }

    #endregion

    #region Public Properties

    public IList InnerList {
      get { return this._InnerList; }
    }

    #endregion

    #region Public Overrides Properties

    public override IDataReference this[int index] {
      get { return (IDataReference) InnerList[index]; }
    }

    public override int Count {
      get { return InnerList.Count; }
    }

    public override bool IsSynchronized {
      get { return InnerList.IsSynchronized; }
    }

    public override object SyncRoot {
      get { return InnerList.SyncRoot; }
    }

    public override bool IsFixedSize {
      get { return InnerList.IsFixedSize; }
    }

    public override bool IsReadOnly {
      get { return InnerList.IsReadOnly; }
    }

    #endregion

    #region Protected Properties

    protected MethodInfo InnerListAddRangeMethod {
      get { return this._InnerListAddRangeMethod; }
    }
    
    protected MethodInfo InnerListRemoveRangeMethod {
      get { return this._InnerListRemoveRangeMethod; }
    }

    #endregion

    #region Public Overrides Methods

    public override int IndexOf(IDataReference dataReference) {
      return InnerList.IndexOf(dataReference);
    }

    public override bool Contains(IDataReference dataReference) {
      return InnerList.Contains(dataReference);
    }

    public override void CopyTo(Array array, int index) {
      InnerList.CopyTo(array, index);
    }

    public override IEnumerator GetEnumerator() {
      return InnerList.GetEnumerator();
    }

    #endregion

    #region Protected Overrides Methods

    protected override int AddInternal(IDataReference dataReference) {
      // Returns the index the inner list reports, which Add passes on to Inserted.
      return InnerList.Add(dataReference);
    }

    protected override void AddRangeInternal(IDataReference[] dataReferences) {
      if (InnerListAddRangeMethod != null) {
        // The array is wrapped in an object[] so it arrives as the method's single argument rather
        // than being spread over the parameters.
        InnerListAddRangeMethod.Invoke(InnerList, new object[] { dataReferences });
      } else {
        foreach (IDataReference dataReference in dataReferences) {
          AddInternal(dataReference);
        }
      }
    }

    protected override void InsertInternal(int index, IDataReference dataReference) {
      InnerList.Insert(index, dataReference);
    }
    
    protected override void RemoveInternal(IDataReference dataReference) {
      // The Contains check keeps references that are not present from reaching the inner Remove.
      if (InnerList.Contains(dataReference)) {
        InnerList.Remove(dataReference);
      }
    }

    protected override void RemoveAtInternal(int index) {
      InnerList.RemoveAt(index);
    }
    
    protected override void RemoveRangeInternal(IDataReference[] dataReferences) {
      if (InnerListRemoveRangeMethod != null) {
        InnerListRemoveRangeMethod.Invoke(InnerList, new object[] { dataReferences });
      } else {
        // The per-item fallback goes through RemoveInternal, so references that are not present
        // are skipped.
        foreach (IDataReference dataReference in dataReferences) {
          RemoveInternal(dataReference);
        }
      }
    }

    protected override void ClearInternal() {
      InnerList.Clear();
    }

    #endregion

    #region Private Methods

    protected virtual MethodInfo GetInnerListAddRangeMethod() {
      return GetMethod(InnerList.GetType(), AddRangeMethodName, AddRangeMethodArgumentTypes);
    }
    
    protected virtual MethodInfo GetInnerListRemoveRangeMethod() {
      return GetMethod(InnerList.GetType(), RemoveRangeMethodName, RemoveRangeMethodArgumentTypes);
    }

    /// <summary>
    /// GetMethods returns public static and instance methods; the first match in that order wins,
    /// and null means no match.
    /// </summary>
    private MethodInfo GetMethod(Type type, string methodName, Type[] argumentTypes) {
      MethodInfo[] methods = type.GetMethods();
      if (methods == null) return null;
      foreach (MethodInfo method in methods)  {
        if (CanInvokeMethod(method, methodName, argumentTypes)) {
          return method;
        }
      }

      return null;
    }

    private bool CanInvokeMethod(MethodInfo method, string methodName, Type[] argumentTypes) {
      // For the default ArrayList nothing matches: its AddRange takes ICollection, which object[]
      // isn't assignable from, and its RemoveRange takes two ints. Both range operations therefore
      // use the per-item fallback.
      if (method.Name != methodName) {
        return false;
      }

      ParameterInfo[] methodParameters = method.GetParameters();

      // A null list and an empty list are treated alike, and a method is rejected when only one
      // side has parameters.
      bool noArguments = (argumentTypes == null) || (argumentTypes.Length == 0);
      bool noParameters = (methodParameters == null) || (methodParameters.Length == 0);

      if ((noArguments && !noParameters) || (!noArguments && noParameters)) {
          return false;
      }

      if ((argumentTypes == null) && (methodParameters == null)) {
        return true;
      }

      if (argumentTypes.Length != methodParameters.Length) {
        return false;
      }

      for (int i = 0; i < argumentTypes.Length; i++) {
        Type argumentType = argumentTypes[i];
        Type methodType = methodParameters[i].ParameterType;
        // The parameter type must be object[] itself or a type object[] is assignable from.
        if (!argumentType.IsAssignableFrom(methodType)) {
          return false;
        }
      }

      return true;
    }

    #endregion

    #region Private Fields

    private IList _InnerList;
    private MethodInfo _InnerListAddRangeMethod;
    private MethodInfo _InnerListRemoveRangeMethod;
    private const string AddRangeMethodName = "AddRange";
    /// <summary>
    /// Both lookups require exactly one parameter checked against object[].
    /// </summary>
    private static readonly Type[] AddRangeMethodArgumentTypes = new Type[] { typeof(object[]) };
    private const string RemoveRangeMethodName = "RemoveRange";
    private static readonly Type[] RemoveRangeMethodArgumentTypes = new Type[] { typeof(object[]) };

    #endregion
  }
}
