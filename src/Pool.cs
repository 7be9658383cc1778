using System.Collections.Generic;
using System.Linq;

namespace AAITD
{
	/// <summary>
	/// Resource manager for classes
	/// </summary>
	/// <typeparam name="T">Class that needs a resource manager</typeparam>
	public class Pool<T> : IEnumerable<T> where T : class, new()
	{
		/// <summary>
		/// Pool that class returns from :(
		/// </summary>
		Stack<T> _pool = new Stack<T>();

		public Pool() { }
		/// <summary>
		/// Creates a pool with initialsize members in it
		/// </summary>
		/// <param name="initialSize">Number of pool members to initialize in the pool</param>
		public Pool(int initialSize)
		{
			for (int i = 0; i < initialSize; i++)
			{
				_pool.Push(new T());
			}
		}
		/// <summary>
		/// Gets the last member of the pool or if the pool is empty creates a new member
		/// </summary>
		/// <returns>A member of the pool</returns>
		public T Get()
		{
			T t;
			if (_pool.Count > 0)
			{
				t = _pool.Pop();
			}
			else
			{
				t = new T();
			}
			return t;
		}
		/// <summary>
		/// Returns parameter t to the pool as a member
		/// </summary>
		/// <param name="t">Class that is going back into the pool</param>
		public void Return(T t)
		{
			_pool.Push(t);
		}

		/// <summary>
		/// Returns the enumerator of the underlying pool object
		/// </summary>
		/// <returns>Enumerator of the underlying pool object</returns>
		public IEnumerator<T> GetEnumerator()
		{
			return _pool.GetEnumerator();
		}

		/// <summary>
		/// Returns the enumerator of the underlying pool object
		/// </summary>
		/// <returns>Enumerator of the underlying pool object</returns>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _pool.GetEnumerator();
		}
	}
}
