using System;
using System.Collections.Generic;

namespace JalvaTec.Core.Caching
{
	/// <summary>
    /// Responsável por definir um cache de dados
    /// </summary>
    /// <typeparam name="TKey">Define o tipo da chave do cache</typeparam>
    /// <typeparam name="TData">Define o tipo dos dados do cache</typeparam>
    public abstract class MemoryCache<TKey, TData> : ICache<TKey, TData>
    {

		/// <summary>
		/// Retorna a quantidade de elementos contidos no cache.
		/// </summary>
		public abstract int Count
		{
			get;
		}

		#region ICache<TKey,TData> Members

		/// <summary>
		/// Adiciona um cache
		/// </summary>
		/// <param name="key">Chave do cache</param>
		/// <param name="data">Dados do cache</param>
		public abstract void Add(TKey key, TData data);

		/// <summary>
		/// Remove um cache específico pela chave
		/// </summary>
		/// <param name="key">Chave do cache</param>
		public abstract void Remove(TKey key);

		/// <summary>
		/// Retorna um cache específico
		/// </summary>
		/// <param name="key">Chave do cache</param>
		/// <returns>Dados do cache</returns>
		public abstract TData GetData(TKey key);

		/// <summary>
		/// Limpa todos os dados do cache
		/// </summary>
		public abstract void Clear();

		/// <summary>
		/// Retorna se um cache está contido no sistema
		/// </summary>
		/// <param name="key">Chave do cache a ser pesquisado</param>
		/// <returns>Se está contido</returns>
		public abstract bool ContainsKey(TKey key);

		/// <summary>
		/// Tenta retornar dados, de maneira silenciosa, do cache
		/// </summary>
		/// <param name="key">A chave de acesso aos dados da cache</param>
		/// <param name="data">os dados que serão retornados</param>
		/// <returns>Se conseguiu ou não ler</returns>
		public abstract bool TryGetData(TKey key, out TData data);
		#endregion

		#region Default Interface Stuff
		/// <summary>
		/// Recupera o objeto do cache com determinada chave
		/// </summary>
		/// <param name="key">Chave do cache</param>
		/// <returns>Objeto contido no cache</returns>
		public abstract TData this[TKey key] { get; set; }
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Define o destrutor da classe
		/// </summary>
		~MemoryCache()
		{
			// Runs only when Dispose was never called, so subclasses must release nothing but
			// unmanaged state when disposing is false.
			Dispose(false);
		}

		/// <summary>
		/// Efetivamente destrói os objetos da classe
		/// </summary>
		/// <param name="disposing">Se os objetos estão sendo destruídos</param>
		protected abstract void Dispose(bool disposing);

		/// <summary>
		/// Efetivamente destrói os objetos da classe
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Dispose(true) has already done the cleanup, so the finalizer is skipped to avoid a
			// second Dispose(false) pass.
			GC.SuppressFinalize(this);
		}
		#endregion

		#region IEnumerable<CacheItem<TKey, TData>> Members


		/// <summary>
		/// Retorna um enumerador dos objetos de cache
		/// </summary>
		/// <returns>O enumerador de objetos de cache</returns>
		public abstract IEnumerator<CacheItem<TKey, TData>> GetEnumerator();

		#endregion

		#region IEnumerable Members

		/// <summary>
		/// The explicit generic form forwards to the abstract GetEnumerator, so a subclass writes
		/// one enumerator for every foreach.
		/// </summary>
		IEnumerator<CacheItem<TKey, TData>> IEnumerable<CacheItem<TKey, TData>>.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// The non-generic form returns that same enumerator, since IEnumerator&lt;T&gt; extends
		/// IEnumerator.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion
    }
}
