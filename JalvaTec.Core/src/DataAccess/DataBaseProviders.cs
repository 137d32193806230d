/*
 * Numbers the database provider kinds from 1, so the enum's default of zero matches no member.
 */
using FirebirdSql.Data.FirebirdClient;

using System.Data.SqlClient;
using System.Data.OracleClient;
using System.Data.OleDb;


namespace JalvaTec.Core.DataAccess
{
    public enum DataBaseProviders
    {
        SQLServer = 1,
        Oracle = 2,
        FireBird = 3,
        SQLServerCe = 4,
        OleDBSQLServer = 5,
        OleDBSQLCE = 6
    }
}
