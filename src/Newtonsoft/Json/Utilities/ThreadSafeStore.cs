/*
 * Caches one creator-made value per key. Reads take no lock. On a miss the creator runs outside
 * the lock, and later additions copy the dictionary, add the entry and swap the reference instead
 * of writing into the shared dictionary.
 */
using System;
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
	internal class ThreadSafeStore<TKey, TValue>
	{
		public ThreadSafeStore(Func<TKey, TValue> creator)
		{
			if (creator == null)
			{
				throw new ArgumentNullException("creator");
			}
			this._creator = creator;
		}

		public TValue Get(TKey key)
		{
			if (this._store == null)
			{
				return this.AddValue(key);
			}
			if (!this._store.TryGetValue(key, out var value))
			{
				return this.AddValue(key);
			}
			return value;
		}

		private TValue AddValue(TKey key)
		{
			TValue tValue = this._creator(key);
			object @lock = this._lock;
			lock (@lock)
			{
				if (this._store == null)
				{
					this._store = new Dictionary<TKey, TValue>();
					this._store[key] = tValue;
				}
				else
				{
					// Another thread may have stored this key meanwhile; its value wins and this
					// creator result is discarded.
					if (this._store.TryGetValue(key, out var value))
					{
						return value;
					}
					Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>(this._store);
					dictionary[key] = tValue;
					this._store = dictionary;
				}
				return tValue;
			}
		}

		private Dictionary<TKey, TValue> _store;

		private readonly object _lock = new object();

		private readonly Func<TKey, TValue> _creator;
	}
}
