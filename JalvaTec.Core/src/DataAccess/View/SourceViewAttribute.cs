using System;

namespace JalvaTec.Core.DataAccess.View
{
    public class PagingViewAttribute
    {
        private bool _allowPaging = true;
        /// <summary>
        /// Pages are numbered from 1.
        /// </summary>
        private int _actualPage = 1;
        private int _pageSize = 30;
        /// <summary>
        /// -1 means the total has not been counted yet.
        /// </summary>
        private int _rowsCount = -1;

        #region Propriedades
        /// <summary>
        /// Permite a visualização paginada.
        /// </summary>
        /// <value>The allow paging.</value>
        public bool AllowPaging
        {
            get { return _allowPaging; }
            set { _allowPaging = value; }
        }

        /// <summary>
        /// Página atual
        /// </summary>
        /// <value>The actual page.</value>
        public int ActualPage
        {
            get { return _actualPage; }
            set { _actualPage = value; }
        }

        /// <summary>
        /// Define quantos registros em cada página.
        /// </summary>
        /// <value>The size of the page.</value>
        public int PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }

        /// <summary>
        /// Número total de registros que atendem ao critério de busca.
        /// </summary>
        /// <value>The rows count.</value>
        public int RowsCount
        {
            get { return _rowsCount; }
            set { _rowsCount = value; }
        }

        /// <summary>
        /// Número total de páginas possíveis de serem visualizadas.
        /// </summary>
        /// <value>The pages count.</value>
        public int PagesCount
        {
            // With 95 rows and PageSize 30 this gives ceil(3.17) = 4. While RowsCount is still -1
            // it gives 0. A PageSize of 0 divides by zero in floating point, and the cast of that
            // result is not meaningful.
            get { return (int)Math.Ceiling((double)_rowsCount / (double)_pageSize); }
        }
        #endregion
    }

    public class SearchViewAttribute
    {
        private string _searchField = string.Empty;
        private string _searchCondition = string.Empty;

        #region Propriedades

        /// <summary>
        /// Campo utilizado no filtro de pesquisa
        /// </summary>
        /// <value>string</value>
        public string SearchField
        {
            get { return _searchField; }
            set { _searchField = value; }
        }

        /// <summary>
        /// Condiçao utilizado no filtro de pesquisa.
        /// (Ex: >, <, <>, =, LIKE, etc.)
        /// </summary>
        /// <value>string</value>
        public string SearchCondition
        {
            get { return _searchCondition; }
            set { _searchCondition = value; }
        }

        #endregion
    }

    /// <summary>
    /// Respresenta o endereço dos dados
    /// </summary>
    public class SourceViewAttribute
    {
        private string _table;
        private string _primaryKey;
        private string _sortField;
        private string _whereClause;

        #region Construtores

        public SourceViewAttribute()
        {
        }

        /// <summary>
        /// This constructor writes the field directly, so sortField skips the ASC default that the
        /// SortField setter adds.
        /// </summary>
        public SourceViewAttribute(string table, string primaryKey, string sortField, string whereClause)
        {
            _table = table;
            _primaryKey = primaryKey;
            _sortField = sortField;
            _whereClause = whereClause;
        }
        
        #endregion
        #region Propriedades

        /// <summary>
        /// View passivel de consulta seja ele uma tabela ou uma view.
        /// </summary>
        /// <value>string</value>
        public string Table
        {
            get { return _table; }
            set { _table = value; }
        }

        /// <summary>
        /// Chave primária da View
        /// </summary>
        /// <value>string</value>
        public string PrimaryKey
        {
            get { return _primaryKey; }
            set { _primaryKey = value; }
        }

        /// <summary>
        /// Definição dos campos a serem ordenados e tipo de 
        /// ordenação
        /// (ASC para ascendente, DESC para descendente)
        /// </summary>
        /// <value>string</value>
        public string SortField
        {
            get { return _sortField; }
            set 
            {
                // LastIndexOf(...) < 1 is also true when the word sits only at position 0, so a field
                // that merely starts with it ("DESCRIPTION") still gets " ASC" appended. The test
                // ignores case, so "name desc" stays as it is. A null value throws.
                if ((value.LastIndexOf("ASC", StringComparison.OrdinalIgnoreCase) < 1) &&
                    (value.LastIndexOf("DESC", StringComparison.OrdinalIgnoreCase) < 1))
                    value += " ASC";

                _sortField = value; 
            }
        }

        /// <summary>
        /// Filtro de seleção dos Dados.
        /// (Ex: clausula WHERE de uma query).
        /// </summary>
        /// <value>string</value>
        public string WhereClause
        {
            get { return _whereClause; }
            set { _whereClause = value; }
        }
        
        #endregion
    }
}
