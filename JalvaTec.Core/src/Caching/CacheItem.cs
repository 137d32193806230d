using System;
using System.Collections.Generic;

namespace JalvaTec.Core.Caching
{
    /// <summary>
    /// Define um item de cache
    /// </summary>
    /// <typeparam name="TKey">Tipo da chave de um cache item</typeparam>
    /// <typeparam name="TData">Tipo dos dados de um cache item</typeparam>
    public sealed class CacheItem<TKey, TData>
    {
        #region Construtores
        /// <summary>
        /// Construtor default
        /// </summary>
        public CacheItem()
        {
            _key = default(TKey);
            _data = default(TData);
        }

        /// <summary>
        /// Construtor recebendo chave e dado
        /// </summary>
        /// <param name="key">Chave</param>
        /// <param name="data">Dados</param>
        public CacheItem(TKey key, TData data)
        {
            _key = key;
            _data = data;
        }
        #endregion

        #region Propriedades
        private TKey _key;
        /// <summary>
        /// Chave do item de cache
        /// </summary>
        public TKey Key 
        { 
            get
            {
                return _key;
            }
            set
            {
                _key = value;
            }
        }

        private TData _data;
        /// <summary>
        /// Dados do item de cache
        /// </summary>
        public TData Data 
        { 
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// Implementa um cache em memoria mantem uma 
    /// referencia forte para os itens contidos no cache
    /// </summary>
    /// <typeparam name="TKey">Tipo da chave do cache item</typeparam>
    /// <typeparam name="TData">Tipo dos dados do cache item</typeparam>
    public class StrongMemoryCache<TKey, TData> : MemoryCache<TKey, TData>
    {
        #region Campos
        /// <summary>
        /// Dicionario para o cache na memória
        /// </summary>
        private Dictionary<TKey, CacheItem<TKey,TData>> _inMemoryStrongCache;

        /// <summary>
        /// Objeto usado para sincronização
        /// </summary>
        private Object _syncRoot = new object();
        #endregion

        #region Construtores
        /// <summary>
        /// Construtor
        /// </summary>
        public StrongMemoryCache()
            : base()
        {
            _inMemoryStrongCache = new Dictionary<TKey, CacheItem<TKey, TData>>();
        }
        #endregion

        #region Sobreescrita de métodos
        /// <summary>
        /// Dispose em objetos não "dispoáveis"
        /// Deixa de chamar o finalizador
        /// </summary>
        /// <param name="disposing">
        /// Using explícito ou não
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // This suppresses finalization of the dictionary object, not of this cache, and it
            // leaves the entries in place.
            if (disposing)
                GC.SuppressFinalize(_inMemoryStrongCache);
        }
        #endregion
        #region Sobrescrição dos métodos da interface ICache
        /// <summary>
        /// Retornar a quantidade de objetos dentro do cache
        /// </summary>
        public override int Count
        {
            get { return _inMemoryStrongCache.Count; }
        }

        /// <summary>
        /// Adicionar item
        /// </summary>
        /// <param name="key">Chave</param>
        /// <param name="data">Dados</param>
        public override void Add(TKey key, TData data)
        {
            lock (_syncRoot)
            {
                if (!_inMemoryStrongCache.ContainsKey(key))
                {
                    // An existing key is never overwritten. Assigning to data only changes the
                    // local copy, so the caller cannot see the cached value; use the indexer to
                    // replace an entry.
                    CacheItem<TKey, TData> item = new CacheItem<TKey, TData>(key, data);
                    _inMemoryStrongCache[key] = item;
                }
                else
                {
                    data = _inMemoryStrongCache[key].Data;
                } 
            }
        }

        /// <summary>
        /// Remover o item
        /// </summary>
        /// <param name="key">Chave</param>
        public override void Remove(TKey key)
        {
            lock (_syncRoot)
            {
                if (_inMemoryStrongCache.ContainsKey(key))
                {
                    _inMemoryStrongCache.Remove(key);
                }
            }
        }

        /// <summary>
        /// Buscar o item.
        /// </summary>
        /// <param name="key">Chave</param>
        /// <returns>Dados</returns>
        public override TData GetData(TKey key)
        {
            // Unlike TryGetData a missing key throws KeyNotFoundException.
            lock (_syncRoot)
            {
                return _inMemoryStrongCache[key].Data;
            }
        }

        /// <summary>
        /// Limpar todo o cache
        /// </summary>
        public override void Clear()
        {
            lock (_syncRoot)
            {
                _inMemoryStrongCache.Clear();
            }
        }

        /// <summary>
        /// Verifica se existe um item com a chave especificada no cache
        /// </summary>
        /// <param name="key">Chave do item a ser verificado</param>
        /// <returns></returns>
        public override bool ContainsKey(TKey key)
        {
            // TryGetData calls it while already holding _syncRoot.
            lock (_syncRoot)
            {
                return _inMemoryStrongCache.ContainsKey(key);
            }
        }

        /// <summary>
        /// Tenta obter um item pela chave
        /// </summary>
        /// <param name="key">Chave do item a ser pego</param>
        /// <param name="data">Item a ser devolvido</param>
        /// <returns></returns>
        public override bool TryGetData(TKey key, out TData data)
        {
            lock (_syncRoot)
            {
                if (ContainsKey(key))
                {
                    data = _inMemoryStrongCache[key].Data;
                    return true;
                }
                else
                {
                    data = default(TData);
                    return false;
                }
            }
        }

        /// <summary>
        /// Obtém o item do cache pelo indexador do cache
        /// </summary>
        /// <param name="key">Chave do item a ser obtido</param>
        /// <returns></returns>
        public override TData this[TKey key]
        {
            get
            {
                lock (_syncRoot)
                {
                    return _inMemoryStrongCache[key].Data;
                }
            }
            set
            {
                // The setter only updates an existing entry; a missing key throws instead of
                // adding one.
                lock (_syncRoot)
                {
                    _inMemoryStrongCache[key].Data = value;
                }
            }
        }

        /// <summary>
        /// Implementação interface IEnumerable<CacheItem<TKey, TData>>
        /// </summary>
        /// <returns></returns>
        public override IEnumerator<CacheItem<TKey, TData>> GetEnumerator()
        {
            // This enumerates the live dictionary, so an Add or Remove during enumeration makes
            // MoveNext throw.
            return new Enumerator(_inMemoryStrongCache.Values.GetEnumerator());
        }
            #region Implementação Enumerator
        public class Enumerator : IEnumerator<CacheItem<TKey, TData>>
        {
            private IEnumerator<CacheItem<TKey, TData>> _rowsEnumerator;

            public Enumerator(IEnumerator<CacheItem<TKey, TData>> rowsEnumerator)
            {
                _rowsEnumerator = rowsEnumerator;
            }

            /// <summary>
            /// Retorna o item corrente.
            /// </summary>
            public CacheItem<TKey, TData> Current
            {
                get
                {
                    return _rowsEnumerator.Current;
                }
            }

            /// <summary>
            /// Dispose do Enumerator
            /// </summary>
            public void Dispose()
            {
                _rowsEnumerator.Dispose();
            }

            #region Implementação interface IEnumerator
            /// <summary>
            /// Retorna o item corrente em referência de classe
            /// </summary>
            object System.Collections.IEnumerator.Current
            {
                get { return _rowsEnumerator.Current; }
            }

            /// <summary>
            /// Move para o próximo registro
            /// </summary>
            /// <returns></returns>
            public bool MoveNext()
            {
                return _rowsEnumerator.MoveNext();
            }

            /// <summary>
            /// Volta para o inicio da lista
            /// </summary>
            public void Reset()
            {
                _rowsEnumerator.Reset();
            }
            #endregion
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Implementa um cache em memória usando weak references para os itens contidos no cache
    /// </summary>
    /// <typeparam name="TKey">Tipo da chave do cache item</typeparam>
    /// <typeparam name="TData">Tipo dos dados do cache item</typeparam>
    public class WeakMemoryCache<TKey, TData> : MemoryCache<TKey, TData>
    {
        #region Campos
        /// <summary>
        /// Dicionario para o cache na memória
        /// </summary>
        private Dictionary<TKey, WeakReference> _inMemoryWeakCache;

        /// <summary>
        /// Objeto usado para sincronização
        /// </summary>
        private Object _syncRoot = new object();
        #endregion

        #region Construtores
        /// <summary>
        /// Construtor
        /// </summary>
        public WeakMemoryCache()
            : base()
        {
            _inMemoryWeakCache = new Dictionary<TKey, WeakReference>();
        }
        #endregion

        #region Sobreescrita de métodos
        /// <summary>
        /// Dispose em objetos não "dispoáveis"
        /// Deixa de chamar o finalizador
        /// </summary>
        /// <param name="disposing">
        /// Using explícito ou não
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                GC.SuppressFinalize(_inMemoryWeakCache);
        }
        #endregion

        #region Sobrescrição dos métodos da interface ICache
        /// <summary>
        /// Retornar a quantidade de objetos dentro do cache
        /// </summary>
        public override int Count
        {
            // Count includes dead entries until they are purged by ContainsKey or Add.
            get { return _inMemoryWeakCache.Count; }
        }

        /// <summary>
        /// Adicionar item
        /// </summary>
        /// <param name="key">Chave</param>
        /// <param name="data">Dados</param>
        public override void Add(TKey key, TData data)
        {
            lock (_syncRoot)
            {
                if (!_inMemoryWeakCache.ContainsKey(key))
                {
                    // The second argument, true, makes this a long weak reference that tracks the
                    // data through finalization: the entry lives as long as its data does.
                    _inMemoryWeakCache[key] = new WeakReference(data, true);
                }
                else if (!_inMemoryWeakCache[key].IsAlive)
                {
                    _inMemoryWeakCache.Remove(key);
                    _inMemoryWeakCache[key] = new WeakReference(data, true);
                }
                else
                {
                    data = (TData)_inMemoryWeakCache[key].Target;
                }
            }
        }

        /// <summary>
        /// Remover o item
        /// </summary>
        /// <param name="key">Chave</param>
        public override void Remove(TKey key)
        {
            lock (_syncRoot)
            {
                if (_inMemoryWeakCache.ContainsKey(key))
                {
                    _inMemoryWeakCache.Remove(key);
                }
            }
        }

        /// <summary>
        /// Buscar o item.
        /// </summary>
        /// <param name="key">Chave</param>
        /// <returns>Dados</returns>
        public override TData GetData(TKey key)
        {
            lock (_syncRoot)
            {
                WeakReference reference = _inMemoryWeakCache[key];
                // A dead entry is reported as KeyNotFoundException, the same as a key that is absent.
                // Target is read once, so an item collected at any moment counts as dead.
                if (reference.Target is TData data)
                    return data;
                else
                    throw new KeyNotFoundException();
            }
        }

        /// <summary>
        /// Limpar todo o cache
        /// </summary>
        public override void Clear()
        {
            lock (_syncRoot)
            {
                _inMemoryWeakCache.Clear();
            }
        }

        /// <summary>
        /// Verifica se existe um item com a chave especificada no cache
        /// </summary>
        /// <param name="key">Chave do item a ser verificado</param>
        /// <returns></returns>
        public override bool ContainsKey(TKey key)
        {
            WeakReference weakReference;
            bool contains;
            lock (_syncRoot)
            {
                contains = _inMemoryWeakCache.TryGetValue(key, out weakReference);
            }
            if (contains)
            {
                if (weakReference.IsAlive)
                    return true;
                else
                {
                    // Checking a key also evicts it when it is dead, so ContainsKey can shrink
                    // Count.
                    Remove(key);
                    return false;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Tenta obter um item pela chave
        /// </summary>
        /// <param name="key">Chave do item a ser pego</param>
        /// <param name="data">Item a ser devolvido</param>
        /// <returns></returns>
        public override bool TryGetData(TKey key, out TData data)
        {
            lock (_syncRoot)
            {
                // The item may be collected after the IsAlive check in ContainsKey, so Target is
                // checked again as it is read.
                if (ContainsKey(key) && _inMemoryWeakCache[key].Target is TData target)
                {
                    data = target;
                    return true;
                }
                else
                {
                    data = default(TData);
                    return false;
                }
            }
        }

        /// <summary>
        /// Obtém o item do cache pelo indexador do cache
        /// </summary>
        /// <param name="key">Chave do item a ser obtido</param>
        /// <returns></returns>
        public override TData this[TKey key]
        {
            get
            {
                lock (_syncRoot)
                {
                    WeakReference weakReference = _inMemoryWeakCache[key];
                    if (weakReference.Target is TData data)
                        return data;
                    else
                        throw new KeyNotFoundException();
                }
            }
            set
            {
                throw new NotImplementedException("this set, não implementado ainda. Bruno Verificar");
            }
        }

        /// <summary>
        /// Implementação interface IEnumerable<CacheItem<TKey, TData>>
        /// </summary>
        /// <returns></returns>
        public override IEnumerator<CacheItem<TKey, TData>> GetEnumerator()
        {
            return new Enumerator(_inMemoryWeakCache.GetEnumerator());
        }
        #region Implementação Enumerator

        /// <summary>
        /// Implementa um enumerator para CacheItem
        /// </summary>
        public class Enumerator : IEnumerator<CacheItem<TKey, TData>>
        {
            private IEnumerator<KeyValuePair<TKey, WeakReference>> _rowsEnumerator;
            // Holds the current item's data, so it is not collected before Current reads it.
            private object _currentData;

            public Enumerator(IEnumerator<KeyValuePair<TKey, WeakReference>> rowsEnumerator)
            {
                _rowsEnumerator = rowsEnumerator;
            }

            /// <summary>
            /// Retorna o item corrente.
            /// </summary>
            public CacheItem<TKey, TData> Current
            {
                get
                {
                    //Recupar
                    object data = _rowsEnumerator.Current.Value.Target;
                    return data == null ? null : new CacheItem<TKey, TData>(_rowsEnumerator.Current.Key, (TData)data);
                }
            }

            /// <summary>
            /// Dispose do Enumerator
            /// </summary>
            public void Dispose()
            {
                _rowsEnumerator.Dispose();
            }

            #region Implementação interface IEnumerator
            /// <summary>
            /// Retorna o item corrente em referência de classe
            /// </summary>
            object System.Collections.IEnumerator.Current
            {
                get { return Current; }
            }

            /// <summary>
            /// Move para o próximo registro
            /// </summary>
            /// <returns></returns>
            public bool MoveNext()
            {
                // Entries whose data was already collected are skipped.
                while (_rowsEnumerator.MoveNext())
                    if ((_currentData = _rowsEnumerator.Current.Value.Target) != null)
                        return true;
                return false;
            }

            /// <summary>
            /// Volta para o inicio da lista
            /// </summary>
            public void Reset()
            {
                _rowsEnumerator.Reset();
            }
            #endregion
        }
        #endregion
        #endregion
    }
}
