/*
 * Keeps an in-memory ICache in step with a backing store adapter, loading missing keys from the
 * store on demand and writing changes to the store before the cache. Reads first try the cache
 * without locking, then recheck under _syncChangeCache and fall back to the store. Insert, Delete,
 * Update, Initialize and the selectNow path of ResetItem change the cache only while holding that
 * lock. Dispose disposes the wrapped cache but not the adapter.
 */
using System;
using System.Collections.Generic;

namespace JalvaTec.Core.Caching
{
	public class SmartCacheSync<TKey,TData> : IDisposable
	{
		ICache<TKey,TData> _internalCache;
		ICacheStoreAdapter<TKey,TData> _adapterStore;
		/// <summary>
		/// Shared monitor that serializes the locked read-through and write-through sections.
		/// </summary>
		object _syncChangeCache = new object();

		public SmartCacheSync(ICache<TKey,TData> cache, ICacheStoreAdapter<TKey,TData> adapterStore)
		{
			_internalCache = cache;
			_adapterStore = adapterStore;
		}

		public ICache<TKey,TData> CachedData
		{
			get
			{
				return _internalCache;
			}
		}

		#region IDisposable Members
		/// <summary>
		/// Define o destrutor da classe
		/// </summary>
		~SmartCacheSync()
		{
			Dispose(false);
		}

		/// <summary>
		/// Efetivamente destrói os objetos da classe
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Efetivamente destrói os objetos da classe
		/// </summary>
		/// <param name="disposing">Se os objetos estão sendo destruídos</param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				_internalCache.Dispose();	
			}
		}

		#endregion

		public bool TryGetData(TKey key, out TData data)
		{
			if (_internalCache.TryGetData(key, out data))
				return true;

			// Another thread may have loaded the key between the unlocked miss and taking the
			// lock, so the cache is checked again before asking the store.
			lock(_syncChangeCache)
			{
				// segunda prospecção, após o monitor de sincronismo.
				if (_internalCache.ContainsKey(key))
				{
					data = _internalCache[key];
					return true;
				}

				data = _adapterStore.Select(key);
				// A null from Select counts as not found, and nothing is cached for that key.
				if (data != null)
				{
					_internalCache.Add(key, data);
					return true;
				}
				else
				{
					data = default(TData);
					return false;
				}
			}
		}

		public void Insert(TKey key, TData data)
		{
			lock(_syncChangeCache)
			{
				// An already cached key makes Insert return without writing to the store or the
				// cache.
				if (_internalCache.ContainsKey(key))
				{
					data = _internalCache[key];
					return;
				}

				_adapterStore.Insert(key, data);
				_internalCache.Add(key, data);
			}
		}

		public void Delete(TKey key)
		{
			lock(_syncChangeCache)
			{
				_adapterStore.Delete(key);
				_internalCache.Remove(key);
			}
		}

		public void Update(TKey key, TData data)
		{
			lock(_syncChangeCache)
			{
				_adapterStore.Update(key, data);
				// The cached entry is replaced by removing it and adding the new value.
				_internalCache.Remove(key);
				_internalCache.Add(key, data);
			}
		}

		public void Reset(bool initializeAgain)
		{
			_internalCache.Clear();
			if (initializeAgain)
				this.Initialize();
		}

		public void ResetItem(TKey key, bool selectNow)
		{
			if (selectNow)
			{
				lock(_syncChangeCache)
				{
					_internalCache.Remove(key);
					TData data = _adapterStore.Select(key);
					if (data != null)
					{
						_internalCache.Add(key, data);
					}
				}
			}
			else
			{
				_internalCache.Remove(key);
			}
		}

		public void Initialize()
		{
			lock(_syncChangeCache)
			{
				// limpa todo o cache
				_internalCache.Clear();

				// carrega todos os dados
				Dictionary<TKey,TData> allData = _adapterStore.SelectAll();

				// A null result from SelectAll leaves the cache empty after the Clear above.
				if (allData != null)
				{
					foreach (KeyValuePair<TKey,TData> pair in allData)
					{
						_internalCache.Add(pair.Key, pair.Value);
					}
				}
			}
		}
	}
}
