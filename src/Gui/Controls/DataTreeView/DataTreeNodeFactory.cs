using System;
using Cytera.Mesa.Gui.DataReference;
using Cytera.Mesa.Gui.DataReference.Collections;

namespace Cytera.Mesa.Gui.Controls.DataTreeView
{
    #region DataTreeNodeFactory class
    /// <remarks>
    /// DataTreeNodeFactory is the IDataReferenceFactory for a DataTreeView which
    /// produces DataTreeNodes.  Each DataTreeNodeFactory instance is related to
    /// a DataTreeView instance by calling the
    /// DataTreeView.SetDataTreeNodeFactory() method.
    /// <p>
    /// DataTreeNodeFactory.CreateDataReference() can return null, meaning
    /// that no node will be created and added to the nodes collection.
    /// This provides an opportunity to create data translation or filtering
    /// services.
    /// </remarks>
    public class DataTreeNodeFactory : IDataReferenceFactory
    {
        /// <summary>
        /// Every field is fixed at construction; there are no setters.
        /// </summary>
        private DataTreeView _DataTreeView;
        private IDataDisplayStrategyFactory _DataDisplayStrategyFactory;
        private IDataTreeNodeSubDataProviderMap _SubDataProviderMap;
        private bool _BuildTreeOnExpand;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dataTreeView">The DataTreeView used to associate this
        /// DataTreeNodeFactory to.</param>
        /// <param name="dataDisplayStrategyFactory">The
        /// IDataDisplayStrategyFactory instance to use for DataTreeNode
        /// instances.</param>
        /// <param name="subDataProviderMap">The mapping of data types to sub
        /// data providers.</param>
        /// <param name="buildTreeOnExpand">When true, will use placeholders
        /// to delay the building of child nodes until the parent node is
        /// expanded.  If false, child nodes will be immediately built when
        /// each parent node is added.</param>
        public DataTreeNodeFactory(
            DataTreeView dataTreeView,
            IDataDisplayStrategyFactory dataDisplayStrategyFactory,
            IDataTreeNodeSubDataProviderMap subDataProviderMap,
            bool buildTreeOnExpand
        )
        {
            _DataTreeView                  = dataTreeView;
            _DataDisplayStrategyFactory    = dataDisplayStrategyFactory;
            _SubDataProviderMap            = subDataProviderMap;
            _BuildTreeOnExpand             = buildTreeOnExpand;

            // Registers itself with the view during construction, so the view holds a factory
            // whose subclass constructor may not have run yet.
            _DataTreeView.SetDataTreeNodeFactory(this);
        }

        /// <summary>
        /// The IDataDisplayStrategyFactory instance to use for DataTreeNode
        /// instances.
        /// </summary>
        /// <remarks>
        /// To select a display strategy for a node, each factory has a
        /// strategy map of data object type to IDataDisplayStrategy.
        /// </remarks>
        public IDataDisplayStrategyFactory DataDisplayStrategyFactory
        {
            get { return _DataDisplayStrategyFactory; }
        }

        /// <summary>
        /// The mapping of data types to sub data providers.
        /// </summary>
        public IDataTreeNodeSubDataProviderMap SubDataProviderMap
        {
            get { return _SubDataProviderMap; }
        }

        /// <summary>
        /// If true, will use placeholders to delay the building of child nodes
        /// until the parent node is expanded.  If false, child nodes will be
        /// immediately built when each parent node is added.
        /// </summary>
        public bool BuildTreeOnExpand
        {
            get { return _BuildTreeOnExpand; }
        }

        /// <summary>
        /// The DataTreeView used to associate this DataTreeNodeFactory to.
        /// </summary>
        public DataTreeView DataTreeView
        {
            get { return _DataTreeView; }
        }

        #region IDataReferenceFactory interface implementation
        IDataReference IDataReferenceFactory.CreateDataReference(
            object          data
        )
        {
            return CreateDataTreeNode(data);
        }

        IDataReference[] IDataReferenceFactory.CreateDataReferenceArray
        (
            int         size
        )
        {
            return CreateDataTreeNodeArray(size);
        }
        #endregion

        /// <summary>
        /// Creates a new DataTreeNode.
        /// </summary>
        /// <param name="data">The data object to create a DataTreeNode for.</param>
        /// <returns>The new DataTreeNode.</returns>
        /// <remarks>
        /// Create a DataTreeNode.  Will create one using the corresponding
        /// data display strategy.  Also will associate a subDataProvider if
        /// such a creation strategy is available.  Then will create a
        /// data list linked to the node's nodes, allowing the node to
        /// create its own subnode subtrees.
        /// </remarks>
        public virtual DataTreeNode CreateDataTreeNode(object data)
        {
            DataTreeNode dataTreeNode = new DataTreeNode(data);

            // The placeholder sentinel gets a bare node with no strategy, provider or child list.
            // It only marks that children exist and are still to be built.
            if (data != DataTreeNode.PlaceHolderForSubData)
            {
                IDataDisplayStrategy dataDisplayStrategy
                    = CreateDataDisplayStrategy(dataTreeNode);

                // No display strategy means the data is unsupported. The node is disposed and null
                // returned, so the caller adds no node; this is how filtering works.
                if(dataDisplayStrategy == null)
                {
                    dataTreeNode.Dispose();

                    return null;
                }

                dataTreeNode.DataDisplayStrategy = dataDisplayStrategy;

                // The sub data provider comes before the data list and the placeholder flag, then
                // RefreshDisplay runs last, so the display sees a fully configured node.
                dataTreeNode.SubDataProvider     = GetSubDataProvider(dataTreeNode);

                dataTreeNode.DataList            = CreateDataList(dataTreeNode);

                dataTreeNode.UsePlaceHolderForSubData
                                                 = BuildTreeOnExpand;

                dataTreeNode.RefreshDisplay();
            }

            return dataTreeNode;
        }
        /// <summary>
        /// Create an array of DataTreeNodes.
        /// </summary>
        /// <param name="size">The number of DataTreeNodes to create.</param>
        /// <returns>Array of new DataTreeNodes.</returns>
        public virtual DataTreeNode[] CreateDataTreeNodeArray(int size)
        {
            // Returns an array of null slots; no nodes are created.
            return new DataTreeNode[size];
        }

        /// <summary>
        /// Create a DataList to assign to the specifed DataTreeNodes, based
        /// on the collection used to store references to the specified
        /// DataTreeNode.
        /// </summary>
        /// <param name="dataTreeNode">The DataTreeNode to create the
        /// DataList for.</param>
        /// <returns>The DataList.</returns>
        protected virtual DataList CreateDataList(DataTreeNode dataTreeNode)
        {
            IDataReferenceList   rootDataReferenceList
                = new DefaultDataReferenceList(dataTreeNode.Nodes);

            // Child lists use the view's root factory when it differs, for example a wrapping or
            // filtering factory. That way every level of the tree is built the same way as the
            // root.
            IDataReferenceFactory dataReferenceFactory = this;

            if (DataTreeView != null && DataTreeView.DataList.DataReferenceFactory != this)
            {
                dataReferenceFactory = DataTreeView.DataList.DataReferenceFactory;
            }

            return new DataSet(rootDataReferenceList, dataReferenceFactory);
        }

        /// <summary>
        /// Create a IDataDisplayStrategy to assign to the specifed DataTreeNodes,
        /// based on the type of object being represented by the
        /// DataTreeNode.Data property of specified DataTreeNode.
        /// </summary>
        /// <param name="dataTreeNode">The DataTreeNode to create the
        /// IDataDisplayStrategy for.</param>
        /// <returns>The IDataDisplayStrategy.</returns>
        /// <remarks>
        /// The subclass could possibly not create a strategy if the
        /// data object was of an unsupported type.  To select a
        /// display strategy for a node, a global factory could be used, or
        /// each factory instance could have a strategy map of data object
        /// type to IDataDisplayStrategy.  CreateDataDisplayStrategy() can
        /// return null in the case of an unsupported data type, which
        /// will cause a null DataTreeNode to be returned by
        /// CreateDataReference().
        /// </remarks>
        protected virtual IDataDisplayStrategy CreateDataDisplayStrategy(DataTreeNode dataTreeNode)
        {
            if (dataTreeNode == null)
            {
                return null;
            }

            // Throws if no DataDisplayStrategyFactory was given, because it is called without a
            // null check.
            return DataDisplayStrategyFactory.Create(dataTreeNode);
        }

        /// <summary>
        /// Gets an IDataTreeNodeSubDataProvider object that was registered
        /// for the type of data stored in the Data property of the
        /// DataTreeNode instance passed in
        /// </summary>
        /// <param name="dataTreeNode">The DataTreeNode instance to get a
        /// subDataProvider from by using its Data property.</param>
        /// <returns>The registered sub data provider, or null.</returns>
        protected virtual IDataTreeNodeSubDataProvider GetSubDataProvider(DataTreeNode dataTreeNode)
        {
            if (dataTreeNode == null)
            {
                return null;
            }

            object dataToFind = dataTreeNode.Data;

            if (dataToFind == null)
            {
                return null;
            }

            // The lookup uses the exact runtime type of the data. Whether base types or unknown
            // types are matched is up to the map.
            return SubDataProviderMap[dataToFind.GetType()];
        }
    }
    #endregion
}
