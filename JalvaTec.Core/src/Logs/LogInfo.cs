/*
 * Holds one extra detail for a log message. ResourceString is translated as a key when the message
 * is built, while Value is appended unchanged.
 */
namespace JalvaTec.Core.Logs
{
    public class LogInfo
    {
        #region Atributos

        private string _resourceString;
        private string _value;

        #endregion Atributos

        #region Propriedades

        public string ResourceString
        {
            get { return _resourceString; }
            set { _resourceString = value; }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        #endregion Propriedades
    }
}
