using System;
using System.Collections.Generic;

namespace JalvaTec.Core.Caching
{
    /// <summary>
    /// Representa um cache
    /// </summary>
    /// <typeparam name="TKey">Tipo da chave do cache</typeparam>
    /// <typeparam name="TData">Tipo dos dados do cache</typeparam>
    public interface ICache<TKey, TData> : IDisposable, IEnumerable<CacheItem<TKey, TData>>
    {
        /// <summary>
        /// Quantidade total de itens no cache
        /// </summary>
        int Count
        {
            // The weak cache counts entries whose items may already have been collected.
            get;
        }

        /// <summary>
        /// Adiciona um item ao cache
        /// </summary>
        /// <param name="key">Chave</param>
        /// <param name="data">Dados</param>
        void Add(TKey key, TData data);

        /// <summary>
        /// Remove um item do cache
        /// </summary>
        /// <param name="key">Chave do item a ser removido</param>
        void Remove(TKey key);

        /// <summary>
        /// Obtém os dados do cache pela chave
        /// </summary>
        /// <param name="key">Chave</param>
        /// <returns>Dados</returns>
        TData GetData(TKey key);

        /// <summary>
        /// Tenta obter um item pela chave
        /// </summary>
        /// <param name="key">Chave do item a ser pego</param>
        /// <param name="data">Item a ser devolvido</param>
        /// <returns></returns>
        bool TryGetData(TKey key, out TData data);

        /// <summary>
        /// Obtém o item do cache pelo indexador do cache
        /// </summary>
        /// <param name="key">Chave do item a ser obtido</param>
        /// <returns></returns>
        TData this[TKey key]
        {
            // Only a getter is declared here, though both implementations also expose a setter.
            get;
        }

        /// <summary>
        /// Limpa o cache
        /// </summary>
        void Clear();

        /// <summary>
        /// Verifica se existe um item com a chave especificada no cache
        /// </summary>
        /// <param name="key">Chave do item a ser verificado</param>
        /// <returns></returns>
        bool ContainsKey(TKey key);
    }
}
