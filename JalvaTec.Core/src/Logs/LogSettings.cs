/*
 * Has no state or behavior beyond a public parameterless constructor.
 */
namespace JalvaTec.Core.Logs
{
    public class LogSettings
    {
        #region Construtor
        public LogSettings() { }
        #endregion Construtor
    }
}
