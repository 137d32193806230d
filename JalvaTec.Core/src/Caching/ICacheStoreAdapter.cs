using System.Collections.Generic;

namespace JalvaTec.Core.Caching
{
    /// <summary>
    /// Interface específica para 'Adapter' de Dados.
    /// </summary>
    /// <typeparam name="TData">Tipo dos dados a serem gerenciados.</typeparam>
    public interface ICacheStoreAdapter<TKey, TData>
    {
        /// <summary>
        /// Inseri um novo registro na fonte de dados.
        /// </summary>
        /// <param name="key">chave do registro</param>
        /// <param name="data">registro contendo as informações.</param>
        void Insert(TKey key, TData data);

        /// <summary>
        /// Remove um registro na fonte de dados.
        /// </summary>
        /// <param name="key">chave do registro</param>
        void Delete(TKey key);

        /// <summary>
        /// Atualiza um registro na fonte de dados.
        /// </summary>
        /// <param name="key">chave do registro</param>
        /// <param name="data">registro com as novas informações.</param>
        void Update(TKey key, TData data);

        /// <summary>
        /// Recupera um registro da fonte de dados.
        /// </summary>
        /// <param name="key">chave do registro</param>
        /// <returns>registro</returns>
        TData Select(TKey key);

        /// <summary>
        /// Recupera todos os registro da fonte de dados.
        /// </summary>
        /// <returns>dicionário com os registros obtidos.</returns>
        Dictionary<TKey, TData> SelectAll();
    }
}
