using System;
using System.Xml.XPath;

namespace JalvaTec.Core.ConfigurationFiles
{
    /// <summary>
    /// Configuração local que define o banco de dados a ser utilizado pelo servidor atual.
    /// </summary>
    public interface ILocalConfiguration
    {
        /// <summary>
        /// TResult is inferred from defaultValue, so passing 30 rather than "30" changes the type
        /// returned. Any Enum is accepted here, not only the key enum.
        /// </summary>
        TResult GetValue<TResult>(Enum configKey, TResult defaultValue);
        /// <summary>
        /// Only string and bool can be written, so callers must convert other values to strings.
        /// </summary>
        void SetValue(Enum configKey, string value);
        void SetValue(Enum configKey, bool value);
    }


    /// <summary>
    /// Configuração de servidor que deve sempre estar sincronizada com o banco de dados atual.
    /// </summary>
    public interface IServerConfiguration
    {
        void Refresh();
        TResult GetValue<TResult>(Enum configKey, TResult defaultValue);
        void SetValue(Enum configKey, string value);
        void SetValue(Enum configKey, bool value);
    }
}
