/*
 * Reads resource texts by key and culture from the datasets of a ResourcesCultureManager. A key is
 * either a name or a name followed by a dot and a column. The part before the first dot finds the
 * row in the Resources table. That row's ResourceType picks the concept, string or event table.
 * The optional second part names the column to return in place of the default ShortName,
 * StringText or EventMessage. Failed lookups throw HandleException and never return null.
 */
using System;
using System.Globalization;
using System.Resources;

using System.Data;
using JalvaTec.Core.Exceptions;
using JalvaTec.Core.Globalization.Manager;
using JalvaTec.Core.Logs;

namespace JalvaTec.Core.Globalization
{
    /// <summary>
    /// Utiliza ResourcesCultureManager para efetuar a leitura dos resources localizados no banco de dados
    /// </summary>
    /// <version>2.5.18</version>
    /// <stereotype>assembler</stereotype>
    public class ManagerReader : ResourceReader
    {
        /// <summary>
        /// Owned by this reader, which disposes it in Dispose.
        /// </summary>
        private ResourcesCultureManager _resCulMan;

        #region Construtor
        /// <summary>
        /// Construtor principal a ser chamado por IResourceSet
        /// </summary>
        /// <param name="resCulMan">Instancia do ResourcesCultureManager</param>
        public ManagerReader(ResourcesCultureManager resCulMan)
        {
            _resCulMan = resCulMan;
        }
        #endregion

        #region Sobrecarga de Métodos Abstratos
        protected override string ReadResource(string resourceKey)
        {
            // Uses the calling thread's UI culture.
            return ReadResource(resourceKey, System.Threading.Thread.CurrentThread.CurrentUICulture);
        }

        protected override string ReadResource(string resourceKey, CultureInfo culture)
        {
            // Recupera o Dataset, verifica o resource que possui o nome informado da chave
            if (resourceKey == null || resourceKey.Length < 1)
            {
                // A null key and an empty key both throw ArgumentNullException.
                throw new ArgumentNullException("resourceKey", "Parâmetro contem valor vazio ou nulo");
            }

            // Only the first two parts are used. For "Save.LongName" the lookup key is "Save" and
            // the column is "LongName". Any third part is ignored.
            string[] resourceKeySplit = resourceKey.Split('.');

            ResourcesCultureDataset ds;

            try
            {
                if (culture == null)
                {
                    ds = _resCulMan[System.Threading.Thread.CurrentThread.CurrentUICulture];
                }
                else
                {
                    ds = _resCulMan[culture];
                }
            }
            catch
            {
                // If the manager throws for the requested culture, the neutral dataset is used, so
                // that culture gets neutral texts instead of an error.
                ds = _resCulMan.ResourcesNeutral;
            }

            // Single quotes are doubled because DataTable.Select treats the string as a filter
            // expression, so O'Brien becomes 'O''Brien'. Only the first matching row is used.
            DataRow[] findRows = ds.Resources.Select("ResourceKey='" + resourceKeySplit[0].Replace("'", "''") + "'");

            if (findRows.Length < 1)
            {
                throw new HandleException("'Recurso Inexistente'");
            }

            DataRow row;
            string columnMessage;
            // ResourceType is read as a short and ResourceID as an int. Any type other than
            // concept or string falls through to the event table.
            switch ((short)findRows[0]["ResourceType"])
            {
                case ((short)ResourceType.ResourceConcept):
                    row = ds.ResourceCultureConcept.FindByResourceID((int)findRows[0]["ResourceID"]);
                    columnMessage = "ShortName";
                    break;
                case ((short)ResourceType.ResourceString):
                    row = ds.ResourceCultureString.FindByResourceID((int)findRows[0]["ResourceID"]);
                    columnMessage = "StringText";
                    break;
                default:
                    row = ds.ResourceCultureEvent.FindByResourceID((int)findRows[0]["ResourceID"]);
                    columnMessage = "EventMessage";
                    break;
            }

            if (row == null)
            {
                // The resource exists but its table has no row for this dataset.
                throw new HandleException("'Não traduzido'");
            }

            if (resourceKeySplit.Length > 1)
            {
                // A column name that the table lacks makes the DataRow indexer throw.
                return row[resourceKeySplit[1]].ToString();
            }
            else
            {
                return row[columnMessage].ToString();
            }
        }
        #endregion

        #region Sobrecarga de Métodos da IResourceReader
        public override bool ExistCulture(CultureInfo culture)
        {
            // Reports every culture as absent, so the HTTP module's browser-language matching
            // finds nothing while this reader is in use.
            return false;
        }

        public override void Dispose()
        {
            _resCulMan.Dispose();
        }
        #endregion
    }
}
