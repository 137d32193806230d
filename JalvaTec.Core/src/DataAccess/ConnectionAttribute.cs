using System;

namespace JalvaTec.Core.DataAccess
{
    /// <summary>Atributos de conexão com a base de dados.</summary>
    public class ConnectionAttribute
    {
        #region Propriedades

        private DataBaseProviders _providerType;

        /// <summary>Tipo de provedor para acesso a dados.</summary>
        public DataBaseProviders ProviderType
        {
            get { return _providerType; }
            set { _providerType = value; }
        }

        private string _server;

        /// <summary>Servidor.</summary>
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        private string _serverPort;

        /// <summary>Porta do servidor.</summary>
        public string ServerPort
        {
            get { return _serverPort; }
            set { _serverPort = value; }
        }

        private string _user;

        /// <summary>Usuário no servidor.</summary>
        public string User
        {
            get { return _user; }
            set { _user = value; }
        }

        private string _password;

        /// <summary>Senha do usuário no servidor.</summary>
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        private string _dataSource;

        /// <summary>Nome da fonte de dados.</summary>
        public string DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }

        private string _options;

        /// <summary>Opções adicionais da conexão.</summary>
        public string Options
        {
            get { return _options; }
            set { _options = value; }
        }

        #endregion Propriedades

        #region Construtores

        /// <summary>Cria atributos de conexão vazios.</summary>
        public ConnectionAttribute() {}

        /// <summary>Cria atributos de conexão a partir de uma string codificada contendo esses atributos codificado.</summary>
        /// <param name="connectionAtribute">string codificada.</param>
        public ConnectionAttribute(string connectionAtribute) : this(connectionAtribute, false) { }

        /// <summary>Cria atributos de conexão a partir de uma string codificada contendo esses atributos codificado.</summary>
        /// <param name="connectionAttribute">string codificada.</param>
        /// <param name="aesCryptography">se true, utiliza AES Cryptography. Caso contrário, utiliza Security.Cryptography.</param>
        public ConnectionAttribute(string connectionAttribute, bool aesCryptography = false)
        {
            // Expected field order is encrypted password, user, catalog, server, optional port,
            // provider number. Fewer than five fields throws IndexOutOfRangeException.
            string[] ca = connectionAttribute.Split(new char[] { ',' });

            // The two decryptors take their arguments in opposite order: the AES one takes the
            // cipher text first, the other takes the key first.
            _password = aesCryptography ? Security.AesCryptography.Decrypt(ca[0], "AES_KEY_PLACEHOLDER") : Security.Cryptography.Decrypt("CRYPTO_KEY_PLACEHOLDER", ca[0]);
            _user = ca[1];
            _dataSource = ca[2];
            _server = ca[3];
            // Only exactly six fields carry a port. With any other count of five or more, the
            // provider is read from the fifth field.
            if (ca.Length == 6)
            {
                _serverPort = ca[4];
                _providerType = (DataBaseProviders)Convert.ToInt32(ca[5]);
            }
            else
            {
                // An empty port makes GetConnectionString leave the ",port" suffix off Data
                // Source.
                _serverPort = string.Empty;
                _providerType = (DataBaseProviders)Convert.ToInt32(ca[4]);
            }
        }

        #endregion Construtores

        /// <summary>
        /// Método responsável por implementar uma string de conexão de acordo com os atributos da instância.
        /// </summary>
        /// <returns>string de conexão.</returns>
        public string GetConnectionString()
        {
            // A port is appended to the server after a comma, as SQL Server expects: server "srv"
            // and port "1433" give "Data Source=srv,1433". Options always come last.
            string cs = "Password=" + _password + ";Persist Security Info=True;User ID=" + _user + ";Initial Catalog=" + _dataSource + ";Data Source=" + _server;
            if ((_serverPort != null) && (_serverPort.Length > 0))
            {
                cs = cs + "," + _serverPort;
            }
            if ((_options != null) && (_options.Length > 0))
            {
                cs = cs + ";" + _options;
            }
            return cs;
        }

        /// <summary>Testa a string de conexão com a base de dados.</summary>
        /// <returns>true, caso consiga conectar, false, caso contrário.</returns>
        public bool TestConnection()
        {
            bool connected;
            // A malformed connection string throws here, outside the try, so it is not turned into
            // false.
            System.Data.SqlClient.SqlConnection sqlCon = new System.Data.SqlClient.SqlConnection(GetConnectionString());
            try
            {
                sqlCon.Open();
                connected = true;
            }
            catch
            {
                connected = false;
            }
            sqlCon.Close();
            return connected;
        }
    }
}
