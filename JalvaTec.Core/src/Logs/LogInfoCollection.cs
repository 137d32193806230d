/*
 * A non-generic collection of LogInfo pairs built on CollectionBase. Each Add wraps a key and
 * value in a new LogInfo, and duplicates are kept. Insertion order is the order the lines appear
 * in the logged message.
 */
using System.Collections;


namespace JalvaTec.Core.Logs
{
    /// <summary>
    /// Coleção de objetos LogInfo
    /// </summary>
    public class LogInfoCollection : CollectionBase
    {
        public LogInfoCollection()
        { 
        }

        public LogInfoCollection(string resourceString, string value)
        {
            Add(resourceString, value);
        }

        public void Add(string resourceString, string value)
        {
            LogInfo info = new LogInfo();
            info.ResourceString = resourceString;
            info.Value = value;
            this.List.Add(info);
        }
    }
}
