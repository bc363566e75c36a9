using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls.DataTreeView
{
    /// <summary>
    /// Provides child data for a DataTreeNode based on some set of
    /// set of ISubDataProvider objects.
    /// 
    /// The general algorithm is this: for every subDataItem in this.SubDataItems,
    /// for every Enabled subDataProvider in this.SubDataProviders, resolve the 
    /// subDataItem using the ISubDataProvider, screen it through to the ISubDataFilter
    /// in the ISubDataProvider, and if the item passes, add it.
    /// </summary>
    public class DataTreeNodeSubDataProvider : IDataTreeNodeSubDataProvider
    {
        #region Member variables

        private List<ISubDataProvider> _SubDataProviders;
        private Dictionary<string, ISubDataProvider> _NamedSubDataProviders;

        #endregion

        #region Constructors
        public DataTreeNodeSubDataProvider(IEnumerable<ISubDataProvider> subDataProviders)
        {
            if (subDataProviders == null)
            {
                _SubDataProviders = new List<ISubDataProvider>();
            }
            else
            {
                _SubDataProviders = new List<ISubDataProvider>(subDataProviders);
            }

            // Providers are also indexed by Name; with duplicate names the later one wins the
            // index, while both remain in the list.
            _NamedSubDataProviders = new Dictionary<string, ISubDataProvider>(_SubDataProviders.Count);
            foreach (ISubDataProvider dataProvider in _SubDataProviders)
            {
                _NamedSubDataProviders[dataProvider.Name] = dataProvider;
                // Enabling or changing a provider's filter can change whether nodes have sub-data,
                // so both are forwarded as HasSubDataChanged.
                dataProvider.EnabledChanged += new EventHandler(SubDataProvider_EnabledChanged);
                dataProvider.FilterChanged += new EventHandler(SubDataProvider_FilterChanged);
            }
        }
        #endregion

        #region Properties

        public IEnumerable<ISubDataProvider> SubDataProviders
        {
            get { return _SubDataProviders; }
        }

        #endregion

        #region Public indexer methods
        public ISubDataProvider this[string name]
        {
            get
            {
                if (_NamedSubDataProviders.ContainsKey(name))
                {
                    return _NamedSubDataProviders[name];
                }

                return null;
            }
        }
        #endregion

        #region Public virtual methods
        /// <summary>
        /// Pass in a DataTreeNode that represents Data that might have sub-data
        /// </summary>
        /// <returns>True if the node represents Data that has sub-data, or false
        /// if the data has no sub data, or if dataTreeNode is null, or if
        /// dataTreeNode.Data is null</returns>
        public virtual bool HasSubData(DataTreeNode dataTreeNode)
        {
            if (dataTreeNode == null)
            {
                return false;
            }

            object data = dataTreeNode.Data;
            if (data == null)
            {
                return false;
            }

            // Stops at the first item that passes, so no items are resolved here and a provider
            // returning only filtered-out items counts as empty.
            foreach (ISubDataProvider subDataProvider in this.SubDataProviders)
            {
                if (subDataProvider.Enabled)
                {
                    object rawSubData = subDataProvider.GetSubData(data);
                    if (rawSubData != null)
                    {
                        if (IsEnumerableData(rawSubData))
                        {
                            IEnumerable enumDataList = (IEnumerable)rawSubData;
                            foreach (object rawSubDataValue in enumDataList)
                            {
                                // FilterSubData returning true means the item appears.
                                if (subDataProvider.FilterSubData(data, rawSubDataValue))
                                {
                                    return true;
                                }
                            }
                        }
                        else if (subDataProvider.FilterSubData(data, rawSubData))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the sub-data for the specified data tree node.
        /// </summary>
        /// <param name="dataTreeNode">The data tree node.</param>
        public virtual object[] GetSubData(DataTreeNode dataTreeNode)
        {
            if (dataTreeNode == null)
            {
                return null;
            }

            object data = dataTreeNode.Data;
            if (data == null)
            {
                return null;
            }

            // Results keep provider order, then item order within each provider.
            IList subDataList = new ArrayList();
            foreach (ISubDataProvider subDataProvider in this.SubDataProviders)
            {
                if (subDataProvider.Enabled)
                {
                    object rawSubData = subDataProvider.GetSubData(data);
                    if (rawSubData != null)
                    {
                        if (IsEnumerableData(rawSubData))
                        {
                            IEnumerable enumDataList = (IEnumerable)rawSubData;
                            foreach (object rawSubDataValue in enumDataList)
                            {
                                if (subDataProvider.FilterSubData(data, rawSubDataValue))
                                {
                                    // Items that resolve to null are dropped, so HasSubData can
                                    // report true while this returns an empty array.
                                    object subDataValue = subDataProvider.ResolveSubData(data, rawSubDataValue);
                                    if (subDataValue != null)
                                    {
                                        subDataList.Add(subDataValue);
                                    }
                                }
                            }
                        }
                        else if (subDataProvider.FilterSubData(data, rawSubData))
                        {
                            object subDataValue = subDataProvider.ResolveSubData(data, rawSubData);
                            if (subDataValue != null)
                            {
                                subDataList.Add(subDataValue);
                            }
                        }
                    }
                }
            }

            // Never null once the node and its data are present; empty when nothing passes.
            object[] subData = new object[subDataList.Count];
            subDataList.CopyTo(subData, 0);

            return subData;
        }
        #endregion

        #region Public events and event owners
        /// <summary>
        /// This class should fire this event every time the HasSubData property
        /// may have changed.  Something as simple as a subdata provider being
        /// enabled should fire this event.
        /// </summary>
        public event EventHandler HasSubDataChanged;

        protected virtual void OnHasSubDataChanged(EventArgs e)
        {
            if (HasSubDataChanged != null)
            {
                HasSubDataChanged(this, e);
            }
        }
        #endregion

        #region Helper methods
        protected virtual bool IsEnumerableData(object data)
        {
            // A string is IEnumerable but is one item, not a list of characters.
            return (data is IEnumerable) && !(data is string);
        }
        #endregion

        #region Event handlers
        void SubDataProvider_EnabledChanged(object sender, EventArgs e)
        {
            OnHasSubDataChanged(e);
        }

        void SubDataProvider_FilterChanged(object sender, EventArgs e)
        {
            OnHasSubDataChanged(e);
        }
        #endregion
    }
}
