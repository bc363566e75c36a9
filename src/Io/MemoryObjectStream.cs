/*
 * Serves an array's items one at a time in order; callers check IsEnd before each ReadObject,
 * since reading past the end throws.
 */
namespace Cytera.Mesa.Io
{
	public class MemoryObjectStream : DisposeNotifier, IObjectStream
	{
		public MemoryObjectStream(object[] objects)
		{
			_Objects = objects;
			_Index = 0;
		}

		public int? Count
		{
			get
			{
				return _Objects.Length;
			}
		}

		public object ReadObject()
		{
			return _Objects[_Index++];
		}

		public bool IsEnd()
		{
			return _Objects == null || _Index >= _Objects.Length;
		}

		private object[] _Objects;
		private int _Index;
	}
}
