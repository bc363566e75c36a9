/*
 * Base for data stores that keeps the element type given to its constructor and leaves every
 * capability flag and every operation to subclasses. Each Supports flag pairs with the operation
 * of the same name, and Create(object[]) goes with SupportsCreateWithArguments.
 */
using System;
using System.Collections;
using Cytera.Mesa.Io;

namespace Cytera.Mesa.Data.Store
{
	public abstract class AbstractDataStore : IDataStore
	{
		/// <summary>
		/// Set only by the constructor. DataType returns it exactly as given, null included.
		/// </summary>
		private Type _DataType;

		public abstract bool SupportsCreate
		{
			get;
		}

		public abstract bool SupportsCreateWithArguments
		{
			get;
		}

		public abstract bool SupportsGetByName
		{
			get;
		}

		public abstract bool SupportsGetMany
		{
			get;
		}

		public abstract bool SupportsGetAll
		{
			get;
		}

		public abstract bool SupportsOpenDataStream
		{
			get;
		}

		public abstract bool SupportsIdentify
		{
			get;
		}

		public AbstractDataStore(Type dataType)
		{
			_DataType = dataType;
		}

		public Type DataType
		{
			get
			{
				return _DataType;
			}
		}

		public abstract object Create();

		public abstract object Create(object[] arguments);

		/// <summary>
		/// Get, Save and Delete have no matching Supports flag.
		/// </summary>
		public abstract object Get(object id);

		public abstract object GetByName(string name);

		public abstract object[] GetMany(IEnumerable ids);

		public abstract object[] GetAll();

		public abstract IObjectStream OpenDataStream(object objectStreamDescriptor, object sortField, object sortOrder);

		public abstract object Save(object data);

		public abstract void Delete(object id);

		public abstract object Identify(object data);
	}
}
