/*
 * Holds transferred data in a DataList, together with a descriptor that gives its type. SetData
 * fills the list, and Data reads it back as null, a single object or a typed array, depending on
 * the count.
 */
namespace Cytera.Mesa.Gui.DataContainer.DataTransfer {
    using System;
    using System.Collections.Generic;
    using Cytera.Mesa.Gui.DataReference.Collections;

    public abstract class DefaultDataTransfer : IDataTransfer {

        public DefaultDataTransfer(DataList dataList) {
            _DataList = dataList;
        }

        private DataList _DataList;
        public DataList DataList {
            get { return _DataList; }
        }

        public object Data {
            get {
                if (_Descriptor == null) {
                    return null;
                }
                Type dataType = _Descriptor.DataType;
                if (dataType == null) {
                    return null;
                }
                int dataCount = _DataList.Count;
                if (dataCount == 0) {
                    return null;
                } else if (dataCount == 1) {
                    return _DataList[0];
                } else {
                    // Example: three items with DataType string produce a string[3], returned
                    // through an object[] reference.
                    object[] dataArray = (object[])Array.CreateInstance(dataType, dataCount);
                    _DataList.CopyTo(dataArray);
                    return dataArray;
                }
            }
        }

        private DataTransferDescriptor _Descriptor;
        public DataTransferDescriptor Descriptor {
            get { return _Descriptor; }
        }

        /// <summary>
        /// Non-null data requires a descriptor. Null data with a null descriptor is accepted, and
        /// the previous descriptor is kept.
        /// </summary>
        public virtual void SetData(object data, DataTransferDescriptor descriptor) {
            if (data != null && descriptor == null) {
                throw new ArgumentNullException("descriptor");
            }
            if (data != null) {
                _Descriptor = descriptor;
            }
            // An object array is handed to the list as its elements. Any other value, including
            // null, goes to the list as a single object.
            if (data is object[]) {
                _DataList.Set((object[])data);
            } else {
                _DataList.Set(data);
            }
        }
    }
}
