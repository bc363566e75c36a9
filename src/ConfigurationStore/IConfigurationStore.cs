using System;

namespace Cytera.Mesa.ConfigurationStore
{
    /// <summary>
    /// The main interface to ConfigurationStore.  A configuration store is a 
    /// hierarchically structured collection of nodes.  Each node has a value 
    /// and a collection of attribute name/value pairs.
    /// </summary>
    public interface IConfigurationStore
    {
        #region Properties

        /// <summary>
        /// The name for this ConfigurationStore.  The name can be the name of 
        /// the machine, the name of the service, the name of the user, etc.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Path of the node this store represents. The path overloads accept absolute paths or
        /// paths relative to the current path.
        /// </summary>
        string RootPath { get; }

        /// <summary>
        /// Paths beneath this node. Because Delete may leave a node in place with "deleted" set to
        /// "true", entries can include nodes marked deleted.
        /// </summary>
        string[] SubPaths { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the value for this node, or null if the node has no value (not the same as
        /// 'empty').
        /// </summary>
        /// <returns>The value for this node</returns>
        string GetValue();

        /// <summary>
        /// Returns the value for this node, relative to the current path, or null if the node 
        /// has no value (not the same as 'empty').
        /// </summary>
        /// <param name="path">The path of the node whose value to return.  This path can
        /// be either absolute or relative to the current path.</param>
        /// <returns>The value for this node</returns>
        string GetValue(string path);

        /// <summary>
        /// Sets the value for this node to the specified value.
        /// </summary>
        /// <param name="val">The value to set for this node</param>
        void SetValue(string val);

        /// <summary>
        /// Sets the value for the specified node to the specified value.
        /// </summary>
        /// <param name="path">The path of the node to set the value for.  This path can
        /// be either absolute or relative to the current path.</param>
        /// <param name="val">The value to set for this node</param>
        void SetValue(string path, string val);

        /// <summary>
        /// Deletes the node for the current path.  The actual result of node deletion is 
        /// unspecified in the underlying interface.  The deleted node may disappear from 
        /// consideration entirely, or the delete request may result in the node being cleared 
        /// of values, attributes, and child nodes and having the "deleted" attribute set to "true".
        /// All references to that node and any associated child nodes become invalid.
        /// </summary>
        void Delete();

        /// <summary>
        /// Deletes the node for the specified path. The actual result of node deletion is 
        /// unspecified in the underlying interface.  The deleted node may disappear from 
        /// consideration entirely, or the delete request may result in the node being cleared 
        /// of values, attributes, and child nodes and having the "deleted" attribute set to "true".
        /// All references to that node and any associated child nodes become invalid.
        /// </summary>
        /// <param name="path">The path of the node to delete.  This path can
        /// be either absolute or relative to the current path.</param>
        void Delete(string path);

        /// <summary>
        /// Returns an array containing the names of the attributes for this node.  
        /// If the node has no attributes returns an empty array.
        /// </summary>
        /// <returns>The names of the attributes of this node</returns>
        string[] GetAttributeNames();

        /// <summary>
        /// Returns an array containing the names of the attributes for the specified node.  
        /// If the node has no attributes returns an empty array.
        /// </summary>
        /// <param name="path">The path of the node whose attribute names to return.  This path can
        /// be either absolute or relative to the current path.</param>
        /// <returns>The names of the attributes of this node</returns>
        string[] GetAttributeNames(string path);

        /// <summary>
        /// Returns the value for the attribute with the specified name for this node. 
        /// </summary>
        /// <param name="attributeName">The name of the attribute for which to return the value</param>
        /// <returns>The value for the attribute with the specified name for this node</returns>
        string GetAttributeValue(string attributeName);

        /// <summary>
        /// Returns the value for the attribute with the specified name for the specified node. 
        /// </summary>
        /// <param name="path">The path of the node whose attribute value to return.  This path can
        /// be either absolute or relative to the current path.</param>
        /// <param name="attributeName">The name of the attribute for which to return the value</param>
        /// <returns>The value for the attribute with the specified name for this node</returns>
        string GetAttributeValue(string path, string attributeName);

        /// <summary>
        /// Sets the value for the specified attribute for this node.  If the attribute doesn't
        /// exist, creates a new attribute. 
        /// </summary>
        /// <param name="attributeName">The name of the attribute to set the value for</param>
        /// <param name="attributeValue">The value to use for the attribute</param>
        void SetAttributeValue(string attributeName, string attributeValue);

        /// <summary>
        /// Sets the value for the specified attribute for the specified node.  If the attribute doesn't
        /// exist, creates a new attribute. 
        /// </summary>
        /// <param name="path">The path of the node whose attribute value to set.  This path can
        /// be either absolute or relative to the current path.</param>
        /// <param name="attributeName">The name of the attribute to set the value for</param>
        /// <param name="attributeValue">The value to use for the attribute</param>
        void SetAttributeValue(string path, string attributeName, string attributeValue);

        /// <summary>
        /// Returns a configuration store that represents the sub-tree of nodes associated with the 
        /// specified path.  The returned store never modifies this store.  It is limited by the constraint
        /// that the node associated with the specified path must not have been marked as deleted.
        /// </summary>
        IConfigurationStore GetBranch(string path);

        /// <summary>
        /// Copies the store for the  node hierarchy to this store.
        /// 
        /// Please note that for copying to work, the attributes "key", "val", and "
        /// deleted" are all treated in a special way.  If one store has attribues with the names "key", "val" or "deleted", and the
        /// other store does not have the corresponding attribute for the given node, the attribute will not be 
        /// copied, and the destination node value and deletedness will not be copied over.
        /// </summary>
        /// <param name="store">The store with the configuration data to copy</param>
        void CopyStore(IConfigurationStore store);

        /// <summary>
        /// Copies the store for the entire node hierarchy to the node
        /// currently referred to by <see paramref="path"/>.
        /// 
        /// Please note that for copying to work, the attributes "key", "val", and "
        /// deleted" are all treated in a special way.  If one store has attribues with the names "key", "val" or "deleted", and the
        /// other store does not have the corresponding attribute for the given node, the attribute will not be 
        /// copied, and the destination node value and deletedness will not be copied over.
        /// </summary>
        /// <param name="path">The destination path</param>
        /// <param name="store">The store with the configuration data to copy</param>
        void CopyStore(string path, IConfigurationStore store);

        /// <summary>
        /// Reports whether the current node exists. Since deletion may only mark a node with
        /// "deleted" set to "true", true does not by itself mean the node is live; check that
        /// attribute where it matters.
        /// </summary>
        bool PathExists();
        /// <summary>
        /// Same test for a path that may be absolute or relative to the current path.
        /// </summary>
        bool PathExists(string path);

        //Convenience functions
        string CanonicalizePath(string path);

        /// <summary>
        /// Registration is keyed by both path and handler, so notifications arrive only for the
        /// path given here.
        /// </summary>
        void RegisterValueChangedEventHandler(string path, ConfigurationValueChangedEventHandler handler);
        /// <summary>
        /// Pass the same path and handler used to register. Unregistering under another path does
        /// not remove the registration.
        /// </summary>
        void UnregisterValueChangedEventHandler(string path, ConfigurationValueChangedEventHandler handler);
        #endregion
    }

    ///<summary>
    /// Instance of a method that is called when a Configuration value changes
    ///</summary>
    public delegate void ConfigurationValueChangedEventHandler(Object sender, ConfigurationValueChangedEventArgs e);

}
