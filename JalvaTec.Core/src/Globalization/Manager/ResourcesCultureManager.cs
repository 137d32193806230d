using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Data;
using System.Resources;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JalvaTec.Core;
using JalvaTec.Core.DataAccess;
using JalvaTec.Core.Logs;
using System.Web.Script.Serialization;

namespace JalvaTec.Core.Globalization.Manager
{
    /// <summary>
    /// Classe que contém todas as traduções armazenadas em memória
    /// </summary>
    public class ResourcesCultureManager : IDisposable
    {
        #region "Private Fields"

        private static ResourcesCultureManager _cachedResManager = null;

        // dados do cabeçalho do arquivo binário
        private int _version;
        private int _offKeysArea;
        private int _totalKeys;
        private int _maxKeySize;
        private int _offKeyData;
        private DataSet _dsResources;

        private System.Globalization.CultureInfo _neutralCulture;

        private IGlobalizationStore _globalizationStore;
        private int _namespaceID;
        private string _namespaceName;
        private ListDictionary _resourcesCultures = new ListDictionary(StringComparer.OrdinalIgnoreCase);

        #endregion

        #region "Cache"

        /// <summary>
        /// Adiciona em cache a referência para o objeto de recursos que é gerenciado
        /// </summary>
        public static void AddCache(ResourcesCultureManager cacheResManager)
        {
            _cachedResManager = cacheResManager;
        }

        /// <summary>
        /// Método que para cache da classe de gerenciamento atual.
        /// </summary>
        public static void ResetCache()
        {
            _cachedResManager = null;
        }

        /// <summary>
        /// Retorna o objeto de recursos que é gerenciado atualmente em cache
        /// </summary>
        public static ResourcesCultureManager GetCache()
        {
            return GetCache(false);
        }

        /// <summary>
        /// Retorna o objeto de recursos que é gerenciado atualmente em cache
        /// </summary>
        public static ResourcesCultureManager GetCache(bool createNoExists)
        {
            // Only one shared instance exists. AddCache replaces it and ResetCache clears it, and
            // neither disposes the previous instance.
            if (_cachedResManager != null)
            {
                return _cachedResManager;
            }

            if (createNoExists)
            {
                // captura o valor da configuração para que gere o erro caso ela não esteja configurada
                string namespaceName = GlobalizationSettings.ManagerNamespaceNameSetting;
                // The namespace name was read just above so that a missing setting raises an error
                // before the store is built. ManagerNamespaceID must parse as an Int32.
                ResourcesCultureManager cacheRes = new ResourcesCultureManager(GlobalizationSettings.ManagerStoreSetting, Convert.ToInt32(GlobalizationSettings.ManagerNamespaceID), GlobalizationSettings.ManagerNamespaceNameSetting);
                ResourcesCultureManager.AddCache(cacheRes);
                return cacheRes;
            }
            else
            {
                // Without createNoExists, an empty cache is an error rather than a null.
                throw new ApplicationException("ResourcesCultureManager não tem Cache criado");
            }
        }

        #endregion

        #region "Constructors"

        public ResourcesCultureManager(IGlobalizationStore globalizationStore, int namespaceID, string namespaceName)
        {
            _globalizationStore = globalizationStore;
            _namespaceID = namespaceID;
            _namespaceName = namespaceName;

            // The neutral culture is fixed at pt-BR. "pt-BR" in the indexer and ResourcesNeutral
            // share the same cache entry.
            _neutralCulture = new System.Globalization.CultureInfo("pt-BR"); 
        }

        #endregion

        #region "Properties"

        /// <summary>
        /// Evento disparado para informar o andamento do processamento.
        /// </summary>
        public event ProgressEventHandler ProgressStatus;

        /// <summary>Este método dispara o evento ProgressStatus </summary>
        protected void OnPregressStatus(string statusDescription)
        {
            // Testa se a alguém ouvindo
            if (ProgressStatus != null)
            {
                ProgressEventArgs progressEventArgs = new ProgressEventArgs();
                progressEventArgs.StatusDescription = statusDescription;
                ProgressStatus(this, progressEventArgs);
            }
        }

        /// <summary>
        /// Namespace que deve ser trabalhado no momento.
        /// </summary>
        public string NamespaceName
        {
            get { return _namespaceName; }
            set { _namespaceName = value; }
        }

        /// <summary>
        /// Recursos do idioma default
        /// </summary>
        public ResourcesCultureDataset ResourcesNeutral
        {
            get
            {
                // Cultures load lazily on first access and stay cached until ReleaseResources.
                // Later changes in the store are not seen until then.
                if (!_resourcesCultures.Contains(_neutralCulture.Name))
                {
                    LoadTranslateCulture(_neutralCulture);
                }

                return (ResourcesCultureDataset)_resourcesCultures[_neutralCulture.Name];
            }
        }

        /// <summary>
        /// Cultura informada
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        public ResourcesCultureDataset this[CultureInfo culture]
        {
            get
            {
                if (!_resourcesCultures.Contains(culture.Name))
                {
                    LoadTranslateCulture(culture);
                }

                return (ResourcesCultureDataset)_resourcesCultures[culture.Name];
            }
        }

        /// <summary>
        /// Cultura informada
        /// </summary>
        /// <param name="cultureName"></param>
        /// <returns></returns>
        public ResourcesCultureDataset this[string cultureName]
        {
            get
            {
                // The key is the string as passed, while loading uses a CultureInfo. Names are
                // compared without case, so "en-us" finds the "en-US" entry.
                if (!_resourcesCultures.Contains(cultureName))
                {
                    LoadTranslateCulture(new CultureInfo(cultureName));
                }

                return (ResourcesCultureDataset)_resourcesCultures[cultureName];
            }
        }

        private void LoadTranslateCulture(CultureInfo culture)
        {
            // ListDictionary.Add throws on a duplicate name. Every caller checks Contains first.
            _resourcesCultures.Add(culture.Name, _globalizationStore.RetrieveResources(culture, _namespaceName));
        }

        #endregion

        #region "Methodes"

        /// <summary>Importa para o banco de dados os dados da tradução de uma tradução</summary>
        /// <param name="cultureFilePath">Caminho do arquivo csv de importação</param>
        public bool Import(string cultureFilePath)
        {
            if (!System.IO.File.Exists(cultureFilePath))
            {
                throw new Exception("Arquivo inexistente.");
            }

            // Code page 28591 (ISO-8859-1) is the same encoding WriteCSVFile uses, so exported
            // files read back unchanged. Characters outside that set are lost on export.
            StreamReader srDados = new StreamReader(cultureFilePath, System.Text.Encoding.GetEncoding(28591));
            string culture = null;
            ResourceType resourceType = ResourceType.ResourceString;
            try
            {
                //  ResourceType;Culture:en-US
                string[] dataHeader = srDados.ReadLine().Split(";".ToCharArray());
                culture = dataHeader[1].Replace("Culture:", "");
                switch (dataHeader[0].Replace("ResourceType:","").ToLower())
                {
                    case "concept":
                        resourceType = ResourceType.ResourceConcept;
                        break;
                    case "string":
                        resourceType = ResourceType.ResourceString;
                        break;
                    case "event":
                        resourceType = ResourceType.ResourceEvent;
                        break;
                    default:
                        // An unknown type is thrown here so that it becomes the same format error
                        // as a damaged line.
                        throw new Exception("");
                }
            }
            catch
            {
                throw new Exception("O arquivo não encontra-se no formato correto. A primeira linha está danificada.");
            }

            // The culture is registered in the store before any row is imported. An unknown
            // culture name throws here and nothing is updated.
            int cultureID = this.SetCulture(culture);

            bool result = true;
            switch (resourceType)
            {
                case ResourceType.ResourceConcept:
                    result = this.ImportConcept(srDados, cultureID);
                    break;
                case ResourceType.ResourceString:
                    result = this.ImportString(srDados, cultureID);
                    break;
                case ResourceType.ResourceEvent:
                    result = this.ImportEvent(srDados, cultureID);
                    break;
            }
            // The reader is closed only when the import returns normally. An exception from a row
            // leaves it open until it is collected.
            srDados.Close();
            return result;
        }

        private bool ImportConcept(StreamReader sr, int cultureID)
        {
            bool writeSucess = true;

            StreamWriter swResourcesError = new StreamWriter(Path.Combine(Path.GetTempPath(), "Conceitos.csv"), false, System.Text.Encoding.GetEncoding(28591));

            sr.ReadLine();
            for (string linha = sr.ReadLine(); linha != null && linha.Length > 0; linha = sr.ReadLine())
            {
                //    ShortNameNeutral		
                //    ShortNameTranslated		
                //    ShortNamePluralNeutral		
                //    ShortNamePluralTranslated		
                //    FullNameNeutral		
                //    FullNameTranslated		
                //    FullNamePluralNeutral		
                //    FullNamePluralTranslated		
                //    ExplanationNeutral	
                //    ExplanationTranslated	
                string[] sDados = linha.Split(";".ToCharArray());
                // Twelve fields are required, the count WriteCSVFile produces for concepts. Field
                // 1, the key, is not sent to the store.
                if (sDados.Length >= 12)
                {
                    // A non-numeric ID in field 0 throws and ends the import. Failed rows go to
                    // the error file and set the result to false without stopping the loop.
                    if(!_globalizationStore.UpdateConceptCulture(cultureID, Convert.ToInt32(sDados[0]), sDados[2].Replace("#pev#",";"), sDados[3].Replace("#pev#",";"),
                        sDados[4].Replace("#pev#",";"), sDados[5].Replace("#pev#", ";"), sDados[6].Replace("#pev#", ";"),
                        sDados[7].Replace("#pev#",";"), sDados[8].Replace("#pev#",";"), sDados[9].Replace("#pev#", ";"),
                        sDados[10].Replace("#pev#",";"), sDados[11].Replace("#pev#",";")))
                    {
                        // Nesse fonte não e possível checar o confronto da segunda order, pois ela é detalhe do sistema que importa o texto.
                        writeSucess = false;
                        swResourcesError.WriteLine(sDados[0] + ";" + sDados[1] + ";" + sDados[2] + ";" + sDados[3] + ";" + sDados[4] + ";" + sDados[5] + ";" + sDados[6] + ";" + sDados[7] + ";" + sDados[8] + ";" + sDados[9] + ";" + sDados[10] + ";" + sDados[11]);
                    }
                }
            }
            swResourcesError.Close();

            return writeSucess;
        }

        private bool ImportString(StreamReader sr, int cultureID)
        {
            bool writeSucess = true;

            // Rows the store rejects are rewritten here in the same layout. The file is recreated
            // on every import, so earlier failures are lost.
            StreamWriter swResourcesError = new StreamWriter(Path.Combine(Path.GetTempPath(), "Strings.csv"), false, System.Text.Encoding.GetEncoding(28591));

            // This skips the column header row written as the second line by WriteCSVFile.
            sr.ReadLine();
            // Reading stops at the first empty line. Rows after a blank line are ignored.
            for(string linha = sr.ReadLine(); linha!= null && linha.Length>0; linha = sr.ReadLine())
            {
                string[] sDados = linha.Split(";".ToCharArray());
                // Rows with fewer than four fields are skipped without being recorded as failures.
                // A non-numeric ID in field 0 makes Convert.ToInt32 throw and abort the import.
                if (sDados.Length >= 4)
                {
                    // Realiza operação para que o arquivo .CSV possa conter aspas dentro de aspas.
                    sDados[2] = sDados[2].Replace("#pev#", ";");
                    sDados[3] = sDados[3].Replace("#pev#", ";");

                    // Unquoting only happens when the neutral text contains a doubled quote.
                    // Otherwise both fields are stored as read.
                    if (sDados[2].Contains("\"\""))
                    {
                        // After Remove(0, 1) the string is one character shorter, so index
                        // Length-2 of the original is the last character. For example, "say
                        // ""hi""" becomes: say "hi". The translated field is stripped the same way
                        // when it is quoted too; an unquoted or empty one is kept as read.
                        sDados[2] = sDados[2].Remove(0, 1).Remove(sDados[2].Length - 2, 1).Replace("\"\"", "\"");
                        if (sDados[3].StartsWith("\""))
                            sDados[3] = sDados[3].Remove(0, 1).Remove(sDados[3].Length - 2, 1).Replace("\"\"", "\"");
                    }

                    if (!_globalizationStore.UpdateStringCulture(cultureID, Convert.ToInt32(sDados[0]), sDados[2], sDados[3]))
                    {
                        // Nesse fonte não e possível checar o confronto da segunda order, pois ela é detalhe do sistema que importa o texto.
                        writeSucess = false;
                        swResourcesError.WriteLine(sDados[0] + ";" + sDados[1] + ";" + sDados[2] + ";" + sDados[3]);
                    }
                }
            }
            swResourcesError.Close();

            return writeSucess;
        }

        private bool ImportEvent(StreamReader sr, int cultureID)
        {
            bool writeSuccess = true;
            string linha;

            StreamWriter swResourcesError = new StreamWriter(Path.Combine(Path.GetTempPath(), "Events.csv"), false, System.Text.Encoding.GetEncoding(28591));

            sr.ReadLine();
            while ((linha = sr.ReadLine()) != null && linha.Length > 0)
            {
                string[] sDados = linha.Split(";".ToCharArray());
                if (sDados.Length >= 4)
                {
                    // As with strings, field 1 (the key) is only echoed to the error file. Event
                    // rows are unescaped but not unquoted.
                    if (!_globalizationStore.UpdateEventCulture(cultureID, Convert.ToInt32(sDados[0]), sDados[2].Replace("#pev#",";"), sDados[3].Replace("#pev#",";")))
                    {
                        // Nesse fonte não e possível checar o confronto da segunda order, pois ela é detalhe do sistema que importa o texto.
                        swResourcesError.WriteLine(sDados[0] + ";" + sDados[1] + ";" + sDados[2] + ";" + sDados[3]);
                        writeSuccess = false;
                    }
                }
            }
            swResourcesError.Close();
            
            return writeSuccess;
        }

        /// <summary>
        /// Configura cultura no sistema de acordo com a tradução passada como parâmetro. Também importa cultura para banco de dados.
        /// </summary>
        /// <param name="cultureInfo">A cultura a ser utilizada, ex. 'pt-BR'</param>
        /// <returns>Retorna o LCID (identificador da cultura no sistema operacional)</returns>
        private int SetCulture(string cultureInfo)
        {
            CultureInfo cultureInfoExport = null;
            foreach (CultureInfo currentCulture in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                // The match is exact and case-sensitive on the culture name. "en-us" does not
                // match "en-US" and raises "Cultura inexistente.".
                if (currentCulture.Name == cultureInfo)
                {
                    cultureInfoExport = currentCulture;
                    break;
                }
            }
            
            if (cultureInfoExport == null)
                throw new Exception("Cultura inexistente.");
            
            // The store's return value becomes the cultureID passed to every Update call during
            // the import.
            return _globalizationStore.SetCulture(cultureInfoExport.LCID, cultureInfoExport.Name, cultureInfoExport.DisplayName);
        }

        /// <summary>
        /// Método responsável por exportar os dados da cultura explicitada para 3 arquivos .CSV (um para cada tipo de recurso).
        /// </summary>
        /// <param name="directoryPath">Diretório destino onde os arquivos serão gerados</param>
        /// <param name="culture">Cultura</param>
        public void Export(string directoryPath, CultureInfo culture, string namespaceName)
        {
            Export(directoryPath, culture, ResourceStatus.All, namespaceName);
        }

        /// <summary>
        /// Método responsável por exportar os dados da cultura explicitada para 3 arquivos .CSV (um para cada tipo de recurso).
        /// </summary>
        /// <param name="directoryPath">Diretório destino onde os arquivos serão gerados</param>
        /// <param name="culture">Cultura</param>
        public void Export(string directoryPath, CultureInfo culture, ResourceStatus resourceStatus, string namespaceName)
        {
            // Primeiro exporto os conceitos
            if (!System.IO.Directory.Exists(directoryPath))
            {
                // A path that cannot be created is reported as a nonexistent directory, and the
                // original exception is dropped.
                try { System.IO.Directory.CreateDirectory(directoryPath); }
                catch { throw new Exception("Diretório informado inexistente"); }
            }

            // The three types are exported independently, each to its own file. Any of the three
            // CSVs can be re-imported alone.
            DataSet data = _globalizationStore.RetrieveResourcesTranslation(ResourceType.ResourceConcept, culture, resourceStatus, namespaceName);
            this.WriteCSVFile(directoryPath, culture.Name, ResourceType.ResourceConcept, data);

            data = _globalizationStore.RetrieveResourcesTranslation(ResourceType.ResourceString, culture, resourceStatus, namespaceName);
            this.WriteCSVFile(directoryPath, culture.Name, ResourceType.ResourceString, data);

            data = _globalizationStore.RetrieveResourcesTranslation(ResourceType.ResourceEvent, culture, resourceStatus, namespaceName);
            this.WriteCSVFile(directoryPath, culture.Name, ResourceType.ResourceEvent, data);
        }

        /// <summary>
        /// Método responsável por exportar os dados da tradução para .CSV
        /// </summary>
        private void WriteCSVFile(string directoryPath, string cultureInfoDescription, ResourceType resourceType, DataSet resourcesData)
        {
            StreamWriter swResources = null;

            switch (resourceType)
            {
                case ResourceType.ResourceConcept:
                    // File names carry a timestamp to the second. Two exports of the same type and
                    // culture within one second overwrite each other.
                    swResources = new StreamWriter(directoryPath + "\\" + cultureInfoDescription + ".Concept." + DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv", false, System.Text.Encoding.GetEncoding(28591));
                    // This first line is the header that Import parses. Its "ResourceType:" and
                    // "Culture:" prefixes must stay in step with Import.
                    swResources.WriteLine("ResourceType:Concept;Culture:" + cultureInfoDescription);
                    // ResourceID	ResourceKey	ShortNameNeutral	ShortNameTranslated	ShortNamePluralNeutral	ShortNamePluralTranslated	FullNameNeutral	FullNameTranslated	FullNamePluralNeutral	FullNamePluralTranslated	ExplanationNeutral	ExplanationTranslated
                    swResources.WriteLine("ResourceID;ResourceKey;ShortNameNeutral;ShortNameTranslated;ShortNamePluralNeutral;ShortNamePluralTranslated;FullNameNeutral;FullNameTranslated;FullNamePluralNeutral;FullNamePluralTranslated;ExplanationNeutral;ExplanationTranslated");
                    break;
                case ResourceType.ResourceString:
                    swResources = new StreamWriter(directoryPath + "\\" + cultureInfoDescription + ".String." + DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv", false, System.Text.Encoding.GetEncoding(28591));
                    swResources.WriteLine("ResourceType:String;Culture:" + cultureInfoDescription);
                    // ResourceID	ResourceKey	StringTextNeutral	StringTextTranslated	
                    swResources.WriteLine("ResourceID;ResourceKey;StringTextNeutral;StringTextTranslated");
                    break;
                case ResourceType.ResourceEvent:
                    swResources = new StreamWriter(directoryPath + "\\" + cultureInfoDescription + ".Event." + DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv", false, System.Text.Encoding.GetEncoding(28591));
                    swResources.WriteLine("ResourceType:Event;Culture:" + cultureInfoDescription);
                    // ResourceID	ResourceKey	EventMessageNeutral	EventMessageTranslated	
                    swResources.WriteLine("ResourceID;ResourceKey;EventMessageNeutral;EventMessageTranslated");
                    break;
                default:
                    break;
            }

            // A resource type outside the three cases leaves swResources null, and the first row
            // would throw here.
            foreach (DataRow dr in resourcesData.Tables[0].Rows)
            {
                StringBuilder sbLinha = new StringBuilder();
                string valorColuna = dr.ItemArray[0].ToString();
                int indiceColuna = 0;
                // Column 0 is written as it is, and later columns have ';' escaped as "#pev#". The
                // loop ends when the index goes past ItemArray and the exception sets the
                // sentinel. Every line therefore ends with a trailing ';'.
                while (valorColuna != "!@#$%")
                {
                    sbLinha.Append(valorColuna + ";");
                    indiceColuna++;
                    try
                    {
                        valorColuna = (dr.ItemArray[indiceColuna].ToString()).Replace(";", "#pev#");
                    }
                    catch { valorColuna = "!@#$%"; }
                }
                swResources.WriteLine(sbLinha.ToString());
            }

            swResources.Close();
        }

        /// <summary>
        /// Método responsável por atualizar a Base de Dados dos recursos passados.
        /// Para essa atualização, o recurso deve constar em alguma tradução.
        /// </summary>
        public void UpdateAll(string namespacesList)
        {
            // This uses only the neutral entry already in the cache. ResourcesNeutral must have
            // been read first, otherwise null is passed to the store. The namespace is the one
            // this manager was built for.
            _globalizationStore.UpdateResources((ResourcesCultureDataset)_resourcesCultures[_neutralCulture.Name], _neutralCulture, _namespaceID, namespacesList);
        }

        /// <summary>
        /// Atualizar os recursos solicitados de acordo com o código da cultura e do recurso.
        /// </summary>
        public bool UpdateConceptCulture(int cultureID, int resourceID, string shortNameNeutral, string shortNameTranslated, string shortNamePluralNeutral, string shortNamePluralTranslated, string fullNameNeutral, string fullNameTranslated, string fullNamePluralNeutral, string fullNamePluralTranslated, string explanationNeutral, string explanationTranslated)
        {
            return _globalizationStore.UpdateConceptCulture(cultureID, resourceID, shortNameNeutral, shortNameTranslated, shortNamePluralNeutral, shortNamePluralTranslated, fullNameNeutral, fullNameTranslated, fullNamePluralNeutral, fullNamePluralTranslated, explanationNeutral, explanationTranslated);
        }

        /// <summary>
        /// Atualizar os recursos solicitados de acordo com o código da cultura e do recurso.
        /// </summary>
        public bool UpdateStringCulture(int cultureID, int resourceID, string stringTextNeutral, string stringTextTranslated)
        {
            return _globalizationStore.UpdateStringCulture(cultureID, resourceID, stringTextNeutral, stringTextTranslated);
        }

        /// <summary>
        /// Atualizar os recursos solicitados de acordo com o código da cultura e do recurso.
        /// </summary>
        public bool UpdateEventCulture(int cultureID, int resourceID, string eventMessageNeutral, string eventMessageTranslated)
        {
            return _globalizationStore.UpdateEventCulture(cultureID, resourceID, eventMessageNeutral, eventMessageTranslated, EventLogEntryType.Information, LogLevel.Logging, -1, string.Empty);
        }

        /// <summary>
        /// Atualizar os recursos solicitados de acordo com o código da cultura e do recurso.
        /// </summary>
        public bool UpdateEventCulture(int cultureID, int resourceID, string eventMessageNeutral, string eventMessageTranslated, EventLogEntryType eventEntryType, LogLevel eventLevel, int eventNumber, string eventHelpLink)
        {
            return _globalizationStore.UpdateEventCulture(cultureID, resourceID, eventMessageNeutral, eventMessageTranslated, eventEntryType, eventLevel, eventNumber, eventHelpLink);
        }

        public void ReleaseResources()
        {
            // Each dataset is disposed and the map emptied, so the next indexer access reloads
            // from the store.
            foreach (ResourcesCultureDataset resources in _resourcesCultures.Values)
            {
                resources.Dispose();
            }

            _resourcesCultures.Clear();
        }

        /// <summary>
        /// Método responsável por retornar os ResourceID cadastrados em traduções, dado o idioma (Neutro).
        /// </summary>
        public DataTable RetrieveResourcesNeutralJoin(bool isTranslation)
        {
            return _globalizationStore.RetrieveResourcesNeutralJoin(_neutralCulture, _namespaceName, isTranslation);
        }

        /// <summary>
        /// Método responsável por retornar as traduções dos recursos nos demais idiomas, não o Neutro.
        /// </summary>
        public DataTable RetrieveOthersCultures(int resourceID, ResourceType resourceType)
        {
            return _globalizationStore.RetrieveOthersCultures(_neutralCulture, resourceID, resourceType);
        }

        /// <summary>
        /// Método responsável por atualizar o Namespace de determinado recurso, conforme Código do Recurso,
        /// o Namespace Desejado e a Lista de Namespaces em questão deles, já que a tabela dos Namespaces é aberta.
        /// </summary>
        public void NamespaceUpdate(int resourceID, int namespaceID, string namespacesList)
        {
            _globalizationStore.NamespaceUpdate(resourceID, namespaceID, namespacesList);
        }

        /// <summary>
        /// Método que gera Assemblies (.dll, .resources, etc) a partir da informação contida nos recursos em banco de dados.
        /// </summary>
        /// <param name="buildResourcesNeutral">Informa se os recursos referentes à cultura neutra também serão gerados.</param>
        public void BuildAssemblies(string directoryPath, AssembliesTypes assemblyType, bool buildResourcesNeutral = true, params System.Globalization.CultureInfo[] cultures)
        {
            // Esse nome não é customizável, pois se for alterado, também deve ser alterado na Classe CustomControlSet.cs para o carregamento correto dos recursos.
            string fileText = "Strings";
            
            OnPregressStatus("Recarregando recursos em memória.");

            // Como este método está normalmente na SystemCOnfig, os recursos para a tradução já estão em memória, porém agora ele buscará os recursos 
            // do banco de dados, para gerar o arquivo com os recursos mais recentes (De uma só vez só)
            ReleaseResources();

            switch (assemblyType)
            {
                case AssembliesTypes.SatelliteAssembly:
                    
                    if (buildResourcesNeutral)
                    {
                        // The neutral files get no culture suffix (Strings.txt and
                        // Strings.resources). They are built from pt-BR, the neutral culture.
                        this.BuildResourcesTextFile(ResourcesNeutral, directoryPath, fileText, string.Empty);
                        // ResGen reads the .txt written just above, so the text file must be
                        // complete and closed first.
                        this.BuildResourcesResourceFile(directoryPath, fileText, string.Empty);
                        // A ResGen failure throws before the temporary .txt is deleted.
                        this.DeleteFileTemporary(directoryPath, fileText);
                    }

                    // The cultures are processed in the order given. A name invalid for
                    // CultureInfo throws partway through and leaves earlier cultures built.
                    foreach (CultureInfo culture in cultures)
                    {
                        this.BuildResourcesTextFile(this[culture.Name], directoryPath, fileText, culture.Name);
                        this.BuildResourcesResourceFile(directoryPath, fileText, culture.Name);
                        OnPregressStatus("Apagando arquivos temporários...");
                        this.DeleteFileTemporary(directoryPath, fileText + "." + culture.Name);
                    }
                    
                    OnPregressStatus("Criação de 'resources' concluído com sucesso.");
                    break;
                case AssembliesTypes.Binary:
                    
                    if (buildResourcesNeutral)
                    {
                        // The binary format is not followed by ResGen. Its .txt-named output is
                        // kept.
                        BuildResourcesBinaryFile(ResourcesNeutral, directoryPath, fileText, string.Empty);
                    }

                    foreach (CultureInfo culture in cultures)
                    {
                        this.BuildResourcesBinaryFile(this[culture.Name], directoryPath, fileText, culture.Name);
                    }
                    OnPregressStatus("Criação de 'binários' concluído com sucesso.");
                    break;
                case AssembliesTypes.ResX:
                    
                    if (buildResourcesNeutral)
                    {
                        BuildResourcesResXFile(ResourcesNeutral, directoryPath, fileText, string.Empty);
                    }

                    foreach (CultureInfo culture in cultures)
                    {
                        this.BuildResourcesResXFile(this[culture.Name], directoryPath, fileText, culture.Name);
                    }
                    OnPregressStatus("Criação dos arquivos 'resX' concluído com sucesso.");
                    break;
                case AssembliesTypes.Json:
                    if (buildResourcesNeutral)
                    {
                        BuildResourcesJsonFile(ResourcesNeutral, directoryPath, fileText, string.Empty);
                    }

                    foreach (CultureInfo culture in cultures)
                    {
                        this.BuildResourcesJsonFile(this[culture.Name], directoryPath, fileText, culture.Name);
                    }
                    OnPregressStatus("Criação dos arquivos 'json' concluído com sucesso.");
                    break;
            }
        }

        /// <summary>
        /// Método que gera Satellite Assemblies (.dll) a partir da informação contida nos recursos em banco de dados.
        /// </summary>
        public void BuildSatelliteAssemblies(string directoryPath, AssembliesTypes assemblyType)
        {
            // Esse nome não é customizável, pois se for alterado, também deve ser alterado na Classe CustomControlSet.cs para o carregamento correto dos recursos.
            string fileText = "Strings";

            this.OnPregressStatus("Recarregando recursos em memória");

            // Como este método está normalmente na SystemCOnfig, os recursos para a tradução já estão em memória, porém agora ele buscará os recursos 
            // do banco de dados, para gerar o arquivo com os recursos mais recentes (De uma só vez só)
            ReleaseResources();
            
            switch (assemblyType)
            {
                case AssembliesTypes.SatelliteAssembly:
                    this.BuildResourcesTextFile(this.ResourcesNeutral, directoryPath, fileText, string.Empty);
                    // pt-BR is written both as the neutral file (no suffix) and as Strings.pt-BR,
                    // with the same contents.
                    this.BuildResourcesTextFile(this["pt-BR"], directoryPath, fileText, "pt-BR");
                    this.BuildResourcesTextFile(this["en-US"], directoryPath, fileText, "en-US");
                    this.BuildResourcesTextFile(this["es-ES"], directoryPath, fileText, "es-ES");
                    this.BuildResourcesTextFile(this["ca-ES"], directoryPath, fileText, "ca-ES");

                    this.BuildResourcesResourceFile(directoryPath, fileText, string.Empty);
                    this.BuildResourcesResourceFile(directoryPath, fileText, "pt-BR");
                    this.BuildResourcesResourceFile(directoryPath, fileText, "en-US");
                    this.BuildResourcesResourceFile(directoryPath, fileText, "es-ES");
                    this.BuildResourcesResourceFile(directoryPath, fileText, "ca-ES");

                    OnPregressStatus("Apagando arquivos temporários");
                    this.DeleteFileTemporary(directoryPath, fileText);
                    this.DeleteFileTemporary(directoryPath, fileText + ".pt-BR");
                    this.DeleteFileTemporary(directoryPath, fileText + ".en-US");
                    this.DeleteFileTemporary(directoryPath, fileText + ".es-ES");
                    this.DeleteFileTemporary(directoryPath, fileText + ".ca-ES");

                    OnPregressStatus("Criação de DLL(s) concluída com sucesso");
                    break;
                case AssembliesTypes.Binary:
                    this.BuildResourcesBinaryFile(this.ResourcesNeutral, directoryPath, fileText, string.Empty);
                    this.BuildResourcesBinaryFile(this["pt-BR"], directoryPath, fileText, "pt-BR");
                    this.BuildResourcesBinaryFile(this["en-US"], directoryPath, fileText, "en-US");
                    this.BuildResourcesBinaryFile(this["es-ES"], directoryPath, fileText, "es-ES");
                    this.BuildResourcesBinaryFile(this["ca-ES"], directoryPath, fileText, "ca-ES");
                    break;
                case AssembliesTypes.ResX:
                    this.BuildResourcesResXFile(this.ResourcesNeutral, directoryPath, fileText, string.Empty);
                    this.BuildResourcesResXFile(this["pt-BR"], directoryPath, fileText, "pt-BR");
                    this.BuildResourcesResXFile(this["en-US"], directoryPath, fileText, "en-US");
                    this.BuildResourcesResXFile(this["es-ES"], directoryPath, fileText, "es-ES");
                    this.BuildResourcesResXFile(this["ca-ES"], directoryPath, fileText, "ca-ES");
                    OnPregressStatus("Criação dos arquivos resX concluído com sucesso.");
                    break;
                case AssembliesTypes.Json:
                    this.BuildResourcesJsonFile(this.ResourcesNeutral, directoryPath, fileText, string.Empty);
                    this.BuildResourcesJsonFile(this["pt-BR"], directoryPath, fileText, "pt-BR");
                    this.BuildResourcesJsonFile(this["en-US"], directoryPath, fileText, "en-US");
                    this.BuildResourcesJsonFile(this["es-ES"], directoryPath, fileText, "es-ES");
                    this.BuildResourcesJsonFile(this["ca-ES"], directoryPath, fileText, "ca-ES");
                    OnPregressStatus("Criação dos arquivos Json concluído com sucesso.");
                    break;
            }
        }

        /// <summary>
        /// Método que gera Satellite Assemblies (.dll) a partir da informação contida nos recursos em banco de dados.
        /// </summary>
        public void BuildSatelliteAssemblies(string directoryPath, CultureInfo culture)
        {
            // Esse nome não é customizável, pois se for alterado, também deve ser alterado na Classe CustomControlSet.cs para o carregamento correto dos recursos.
            string fileText = "Strings";

            this.OnPregressStatus("Recarregando recursos em memória");

            // Como este método está normalmente na SystemCOnfig, os recursos para a tradução já estão em memória, porém agora ele buscará os recursos 
            // do banco de dados, para gerar o arquivo com os recursos mais recentes (De uma só vez só)
            ReleaseResources();

            // Only the given culture is built here. No neutral file is produced.
            this.BuildResourcesTextFile(this[culture.Name], directoryPath, fileText, culture.Name);
            this.BuildResourcesResourceFile(directoryPath, fileText, culture.Name);

            OnPregressStatus("Apagando arquivos temporários");
            this.DeleteFileTemporary(directoryPath, fileText + "." + culture.Name);

            OnPregressStatus("Criação de DLL(s) concluída com sucesso");
        }

        /// <summary>
        /// Método responsável por gerar arquivo de recurso nas culturas solicitadas contendo os textos do banco de dados
        /// </summary>
        private void BuildResourcesTextFile(ResourcesCultureDataset resources, string direcotyPath, string fileText, string cultureName)
        {
            // An empty or null culture name means the neutral file, without the ".xx-XX" part.
            if (cultureName != null && cultureName.Length > 0)
            {
                cultureName = "." + cultureName;
            }
            else
            {
                cultureName = string.Empty;
            }

            string fileNameTmp = direcotyPath + "\\" + fileText + cultureName + ".txt";

            // Apaga para escrever do novo o recurso
            if (System.IO.File.Exists(fileNameTmp))
            {
                System.IO.File.Delete(fileNameTmp);
            }

            // Abre o arquivo para gravação no diretório destino
            StreamWriter arq = File.CreateText(fileNameTmp);

            foreach (ResourcesCultureDataset.ResourceCultureConceptRow rowConcept in resources.ResourceCultureConcept.Rows)
            {
                // Escreve conceito na planilha
                arq.WriteLine(rowConcept.ResourcesRow.ResourceKey + "=" + rowConcept.ShortName.Replace("\\", "\\\\") + "\n");
                arq.WriteLine(rowConcept.ResourcesRow.ResourceKey + ".ShortName=" + rowConcept.ShortName.Replace("\\", "\\\\") + "\n");
                arq.WriteLine(rowConcept.ResourcesRow.ResourceKey + ".ShortNamePlural=" + rowConcept.ShortNamePlural.Replace("\\", "\\\\") + "\n");
                arq.WriteLine(rowConcept.ResourcesRow.ResourceKey + ".FullName=" + rowConcept.FullName.Replace("\\", "\\\\") + "\n");
                arq.WriteLine(rowConcept.ResourcesRow.ResourceKey + ".FullNamePlural=" + rowConcept.FullNamePlural.Replace("\\", "\\\\") + "\n");
                arq.WriteLine(rowConcept.ResourcesRow.ResourceKey + ".Explanation=" + rowConcept.Explanation.Replace("\\", "\\\\") + "\n");

                this.OnPregressStatus("Cultura: " + cultureName + " | Incluindo Recurso de Conceito em arquivo texto: " + rowConcept.ResourcesRow.ResourceKey);
            }

            foreach (ResourcesCultureDataset.ResourceCultureStringRow rowString in resources.ResourceCultureString.Rows)
            {
                // Escreve string na planilha
                arq.WriteLine(rowString.ResourcesRow.ResourceKey + "=" + rowString.StringText.Replace("\\", "\\\\") + "\n");
                arq.WriteLine(rowString.ResourcesRow.ResourceKey + ".StringText=" + rowString.StringText.Replace("\\", "\\\\") + "\n");

                this.OnPregressStatus("Cultura: " + cultureName + " | Incluindo Recurso de String em arquivo texto: " + rowString.ResourcesRow.ResourceKey);
            }

            foreach (ResourcesCultureDataset.ResourceCultureEventRow rowEvent in resources.ResourceCultureEvent.Rows)
            {
                // Escreve evento na planilha 
                arq.WriteLine(rowEvent.ResourcesRow.ResourceKey + "=" + rowEvent.EventMessage.Replace("\\", "\\\\") + "\n");
                arq.WriteLine(rowEvent.ResourcesRow.ResourceKey + ".EventMessage=" + rowEvent.EventMessage.Replace("\\", "\\\\") + "\n");
                arq.WriteLine(rowEvent.ResourcesRow.ResourceKey + ".EventHelpLink=" + rowEvent.EventHelpLink.Replace("\\", "\\\\") + "\n");
                arq.WriteLine(rowEvent.ResourcesRow.ResourceKey + ".EventNumber=" + rowEvent.EventNumber + "\n");
                arq.WriteLine(rowEvent.ResourcesRow.ResourceKey + ".EventLevel=" + rowEvent.EventLevel + "\n");
                arq.WriteLine(rowEvent.ResourcesRow.ResourceKey + ".EventEntryType=" + rowEvent.EventEntryType + "\n");

                this.OnPregressStatus("Cultura: " + cultureName + " | Incluindo Recurso de Evento em arquivo texto: " + rowEvent.ResourcesRow.ResourceKey);
            }

            arq.Close();
        }

        /// <summary>
        /// Método responsável por gerar o arquivo de recurso binário com a extensão .resource.
        /// </summary>
        private void BuildResourcesResourceFile(string directoryPath, string fileText, string cultureName)
        {
            if (cultureName != null && cultureName.Length > 0)
            {
                cultureName = "." + cultureName;
            }
            else
            {
                cultureName = string.Empty;
            }

            try
            {
                // ResGen is looked up under the process's current directory, not the application
                // folder. If it is missing or fails, no .resources file is produced and the build
                // throws.
                string command = System.IO.Directory.GetCurrentDirectory() + "\\ResGen\\ResGen.exe";
                this.OnPregressStatus("Cultura: " + cultureName + " | Criando arquivo de recurso (ResGen.exe)");
                ProcessStartInfo start = new ProcessStartInfo(command, "\"" + directoryPath + "\\" + fileText + cultureName  + ".txt\" \"" + directoryPath + "\\" + fileText + cultureName + ".resources\"");
                start.UseShellExecute = false;
                // This waits for ResGen so that the .txt is not deleted while it is still being
                // read.
                Process resGen = Process.Start(start);
                resGen.WaitForExit();
                if (resGen.ExitCode != 0)
                    throw new Exception("ResGen.exe terminou com o código " + resGen.ExitCode + ".");
            }
            catch (Exception ex)
            {
                throw new Exception("Não foi possível criar o arquivo de recurso com o ResGen.exe: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Método responsável por gerar os Satellite Assemblies
        /// </summary>
        private void BuildResourcesAssemblies(string directoryPath, string fileResource, string cultureName, bool isNeutral)
        {
            // Define paths
            string pathResource = directoryPath + "\\" + fileResource + ".resources";
            string pathAssembly;
            if(isNeutral)
            {
                pathAssembly = directoryPath;
            }
            else
            {
                // Satellite assemblies go into a subfolder named after the culture, as
                // Strings.<culture>.resources.dll. The neutral one sits directly in the folder.
                pathAssembly = directoryPath + "\\" + cultureName;
            }

            // Verifica se o diretório da Satellite Assemblies existe, senão cria o diretório
            if (!System.IO.Directory.Exists(pathAssembly))
            {
                System.IO.Directory.CreateDirectory(pathAssembly);
            }

            // Finaliza o path adivionando o nome da Satellite Assemblies
            if (!isNeutral)
            {
                pathAssembly = pathAssembly + "\\Strings." + cultureName + ".resources.dll";
            }
            else
            {
                pathAssembly = pathAssembly + "\\Strings.resources.dll";
            }

            try
            {
                string command = System.Environment.GetEnvironmentVariable("windir") + @"\Microsoft.NET\Framework\v1.1.4322\al.exe ";
                string arguments = "/t:lib";
                arguments = arguments + " /embed:" + pathResource;
                arguments = arguments + " /culture:" + cultureName;
                arguments = arguments + " /out:" + pathAssembly;
                this.OnPregressStatus("Cultura: " + cultureName + " | Criando Satellite Assembly (AL.exe)");
                ProcessStartInfo start = new ProcessStartInfo(command, arguments);
                start.UseShellExecute = false;
                // Errors from al.exe, or from it being missing, are swallowed. The caller cannot
                // tell whether the DLL was produced.
                Process.Start(start).WaitForExit();
            }
            catch { }
        }

        /// <summary>
        /// Método responsável por excluir os arquivos temporários
        /// </summary>
        private void DeleteFileTemporary(string directoryPath, string fileName)
        {
            // File.Delete does not throw when the file does not exist, so a failed text step does
            // not stop the build here.
            System.IO.File.Delete(directoryPath + "\\" + fileName + ".txt");
        }

        /// <summary>
        /// Método responsável por carregar do banco de dados os recursos compatíveis aos recursos passados como parâmetro.
        /// </summary>
        private DataSet LoadResourcesCulture(ResourcesCultureDataset resources, string cultureName)
        {
            string resourceListID = String.Empty;
            foreach (DataRow rowResource in resources.Tables[0].Rows)
            {
                // This builds a comma list with a trailing comma, for example "3,7,12,". An empty
                // dataset sends an empty string.
                resourceListID = resourceListID + rowResource["ResourceID"].ToString() + ",";
            }

            DataBaseProvider providerConnection = DataBaseProvider.CreateProvider(DataBaseProviders.SQLServer, GlobalizationSettings.ManagerStoreAttributesSetting);
            DataBaseParameters dbParams = new DataBaseParameters(providerConnection);

            dbParams.Add("ResourceIDList", resourceListID);
            if (cultureName != string.Empty)
            {
                dbParams.Add("CultureInfo", cultureName);
            }
            return DataBaseHelper.ExecuteDataSet(providerConnection, "proc_Resources_RetrieveToBinary", dbParams);
        }

        /// <summary>
        /// Os 16 bytes do cabeçalho do arquivo binário devem conter as seguintes informações:
        /// 1 - Versão
        /// 2 - Ponteiro para o início da área de chaves
        /// 3 - Quantidade de Chaves
        /// 4 - Maior tamanho de chave
        /// </summary>
        /// <param name="resources"></param>
        private void GetBinaryFileHeader(DataSet resources)
        {
            //Version = 1
            _version = 1;

            //Tamanho do cabeçalho = 16 bytes
            _offKeysArea = 16;

            //Para cada registro de conceito e de evento são geradas 6 chaves, de string são geradas 2 chaves
            _totalKeys = 0;

            // _maxKeySize is not reset here, so it keeps the largest value left by any earlier
            // call on this instance, including the +16 and +1 added below.
            foreach (DataRow rowResource in resources.Tables[0].Rows)
            {
                //Para descobrir qual é a maior chave precisa saber o tamanho das chaves de conceito
                if (rowResource["Resourcekey"].ToString().Length > _maxKeySize)
                {
                    _maxKeySize = rowResource["Resourcekey"].ToString().Length;
                }

                switch ((ResourceType)Convert.ToInt32(rowResource["ResourceType"]))
                {
                    // Concepts produce six keys: bare, Explanation, FullName, FullNamePlural,
                    // ShortName and ShortNamePlural. This must match the six entries written per
                    // concept row.
                    case ResourceType.ResourceConcept:
                        _totalKeys += 6;
                        break;
                    // Strings produce two keys: the bare key and ".stringtext".
                    case ResourceType.ResourceString:
                        _totalKeys += 2;
                        break;
                    // Events produce six keys: bare, EventEntryType, EventHelpLink, EventLevel,
                    // EventMessage and EventNumber. This count must match the six entries written
                    // per event row in the key area, or the data offsets go out of step.
                    case ResourceType.ResourceEvent:
                        _totalKeys += 6;
                        break;
                }
            }

            //A maior chave será .ShortNamePlural, acrescenta esse tamanho extra
            _maxKeySize += ".ShortNamePlural".Length;

            // A área de chaves é sempre de 2 bytes para cada caractere da maior chave, 2 de rodapé (vazios) e 8 bytes de inteiros, multiplicado pela quantidade de chaves.
            _offKeyData = _offKeysArea + (_maxKeySize * 2 + 2 + 8) * _totalKeys;
            
            // No arquivo binário o UNICODE gera 2 bytes por caractere. Isso faz com que UpperCase seja a segunda letra e não a primeira.
            // Para implementar esse conceito coloco um caractere nulo (00000000) antes do texto de cada chave. Dessa forma a busca pela chave é mais 
            // rápida ao varrer as chaves, pois ele busca a segunda letra (primeira até então era 00000000) e faz a comparação da igualdade.
            _maxKeySize = _maxKeySize + 1;
        }

        /// <summary>
        /// Método responsável por completar o texto com caracteres nulos (00000000) até a quantidade de caracteres da maior chave.
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        private char[] CompleteResourceKeyName(string keyName)
        {
            // The key is padded to _maxKeySize-1 characters, and FormatStringToChar adds the final
            // '\0', so every entry is exactly _maxKeySize characters. If a key is already at least
            // that long, no padding is added and the entry comes out wider than the slot.
            int Differ = _maxKeySize - 1 - keyName.Length;
            if (Differ > 0)
            {
                for (int i = 0; i < Differ; i++)
                {
                    keyName = keyName + "\0";
                }
            }
            return FormatStringToChar(keyName);
        }

        /// <summary>
        /// Formata string como char[] e completa com caractere nulo (00000000) para o retorno no final do texto.
        /// </summary>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        private char[] FormatStringToChar(string keyValue)
        {
            // The trailing '\0' is counted in every length written to the key area, which is why
            // those lengths are Length + 1.
            return (keyValue + "\0").ToCharArray();
        }

        /// <summary>
        /// Método responsável por gerar os arquivos Binários contendo a informação na cultura passada como parâmetro
        /// </summary>
        /// <param name="resources">Dataset com todos as informações de recursos a serem colocadas no arquivo binário.</param>
        private void BuildResourcesBinaryFile(ResourcesCultureDataset resources, string directoryPath, string fileText, string cultureName)
        {
            // An empty cultureName gives the invariant culture, whose Name is empty.
            // LoadResourcesCulture then omits the CultureInfo parameter for the neutral file.
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(cultureName);
            
            if (cultureName != null && cultureName.Length > 0)
            {
                cultureName = "." + cultureName;
            }
            else
            {
                cultureName = string.Empty;
            }

            // The binary output takes the .txt name and is not deleted afterwards. A text file
            // built for the same culture in the same folder is overwritten.
            string fileNameTmp = directoryPath + "\\" + fileText + cultureName + ".txt";

            // Apaga para escrever do novo o recurso
            if (System.IO.File.Exists(fileNameTmp))
            {
                System.IO.File.Delete(fileNameTmp);
            }

            // Cria o arquivo binário de escrita informando a codificação como sendo do tipo UNICODE, que é nativa do Windows, evitando ter de fazer uma conversão (Lazy!!!)
            // Dessa forma, tudo que for escrito será do formato UNICODE, assim como todas as outras veriáveis que usamos no sistema, principalmente os conceitos e strings do banco de dados.
            System.IO.BinaryWriter binaryWriter = new System.IO.BinaryWriter(System.IO.File.Create(fileNameTmp), System.Text.Encoding.Unicode);

            this._dsResources = this.LoadResourcesCulture(resources, culture.Name);

            //Antes de criar o arquivo preciso pegar gerar o cabeçalho.
            this.GetBinaryFileHeader(_dsResources);

            // 1. region 16 bytes do cabeçalho
            binaryWriter.Write(this._version);
            binaryWriter.Write(this._offKeysArea);
            binaryWriter.Write(this._totalKeys);
            binaryWriter.Write(this._maxKeySize);
            binaryWriter.Flush();
            // 1. end of region

            // 2. region dados das chaves
            foreach (DataRow rowResource in this._dsResources.Tables[0].Rows)
            {
                switch ((ResourceType)Convert.ToInt32(rowResource["ResourceType"]))
                {
                    case ResourceType.ResourceConcept:
                        // The order of keys here (ShortName, Explanation, FullName,
                        // FullNamePlural, ShortName, ShortNamePlural) must match the order of
                        // values written in the data area below. Each offset points at the value
                        // written in that position.
                        binaryWriter.Write(CompleteResourceKeyName(rowResource["ResourceKey"].ToString()));
                        // The offset is absolute from the start of the file. It begins at the
                        // value computed in GetBinaryFileHeader and is advanced after every entry.
                        binaryWriter.Write(_offKeyData);
                        //Para todos os conceitos usa o tamanho do campo ShortName + 1 (\0) (Caractere nulo {00000000}), para ter o tamanho correto tem de multiplicar por 2
                        binaryWriter.Write(rowResource["ShortName"].ToString().Length + 1);

                        //Incrementa a área onde estão armazenados os dados
                        _offKeyData += (rowResource["ShortName"].ToString().Length + 1) * 2;

                        binaryWriter.Write(CompleteResourceKeyName(rowResource["ResourceKey"].ToString() + ".Explanation"));
                        binaryWriter.Write(_offKeyData);
                        //Para todos os conceitos usa o tamanho do campo Explanation + 1 (\0), para ter o tamanho correto tem de multiplicar por 2
                        binaryWriter.Write(rowResource["Explanation"].ToString().Length + 1);
                        _offKeyData += (rowResource["Explanation"].ToString().Length + 1) * 2;

                        binaryWriter.Write(CompleteResourceKeyName(rowResource["ResourceKey"].ToString() + ".FullName"));
                        binaryWriter.Write(_offKeyData);
                        //Para todos os conceitos usa o tamanho do campo FullName + 1 (\0), para ter o tamanho correto tem de multiplicar por 2
                        binaryWriter.Write(rowResource["FullName"].ToString().Length + 1);
                        _offKeyData += (rowResource["FullName"].ToString().Length + 1) * 2;

                        binaryWriter.Write(CompleteResourceKeyName(rowResource["ResourceKey"].ToString() + ".FullNamePlural"));
                        binaryWriter.Write(_offKeyData);
                        //Para todos os conceitos usa o tamanho do campo FullNamePlural + 1 (\0), para ter o tamanho correto tem de multiplicar por 2
                        binaryWriter.Write(rowResource["FullNamePlural"].ToString().Length + 1);
                        _offKeyData += (rowResource["FullNamePlural"].ToString().Length + 1) * 2;

                        binaryWriter.Write(CompleteResourceKeyName(rowResource["ResourceKey"].ToString() + ".ShortName"));
                        binaryWriter.Write(_offKeyData);
                        //Para todos os conceitos usa o tamanho do campo ShortName + 1 (\0), para ter o tamanho correto tem de multiplicar por 2
                        binaryWriter.Write(rowResource["ShortName"].ToString().Length + 1);
                        _offKeyData += (rowResource["ShortName"].ToString().Length + 1) * 2;

                        binaryWriter.Write(CompleteResourceKeyName(rowResource["ResourceKey"].ToString() + ".ShortNamePlural"));
                        binaryWriter.Write(_offKeyData);
                        //Para todos os conceitos usa o tamanho do campo ShortNamePlural + 1 (\0), para ter o tamanho correto tem de multiplicar por 2
                        binaryWriter.Write(rowResource["ShortNamePlural"].ToString().Length + 1);
                        _offKeyData += (rowResource["ShortNamePlural"].ToString().Length + 1) * 2;
                        
                        this.OnPregressStatus("Cultura: " + cultureName + " | Incluindo Recurso de Conceito em arquivo texto: " + rowResource["ResourceKey"].ToString());
                        break;
                    case ResourceType.ResourceString:
                        // The bare key and ".stringtext" both point at separate copies of the same
                        // StringText. The data area therefore writes it twice.
                        binaryWriter.Write(CompleteResourceKeyName(rowResource["ResourceKey"].ToString()));
                        binaryWriter.Write(_offKeyData);
                        // Para todas as strings devem ter o tamanho do campo StringText + 1 (\0) multiplicado por 2, pois a codificação é Unicode
                        binaryWriter.Write(rowResource["StringText"].ToString().Length + 1);
                        // Incrementa o ponteiro da área de dados
                        _offKeyData = _offKeyData + (rowResource["StringText"].ToString().Length + 1) * 2;

                        binaryWriter.Write(CompleteResourceKeyName(rowResource["ResourceKey"].ToString() + ".stringtext"));
                        binaryWriter.Write(_offKeyData);
                        // Para todas as strings devem ter o tamanho do campo StringText + 1 (\0) multiplicado por 2, pois a codificação é Unicode
                        binaryWriter.Write(rowResource["StringText"].ToString().Length + 1);
                        // Incrementa o ponteiro da área de dados
                        _offKeyData = _offKeyData + (rowResource["StringText"].ToString().Length + 1) * 2;
                        
                        this.OnPregressStatus("cultura: " + cultureName + " | incluindo recurso de string em arquivo texto: " + rowResource["ResourceKey"].ToString());
                        break;
                    case ResourceType.ResourceEvent:
                        // Event.KeyPath 
                        binaryWriter.Write(CompleteResourceKeyName(rowResource["ResourceKey"].ToString()));
                        binaryWriter.Write(_offKeyData);

                        // Armazena o tamanho do ponteiro de acordo com o tamanho da string a ser armazenada na área de dados + 8 bits que é referente ao ponteiro.
                        binaryWriter.Write((rowResource["EventMessage"].ToString().Length + 1));
                        // Incrementa o ponteiro da área de dados
                        _offKeyData = _offKeyData + (rowResource["EventMessage"].ToString().Length + 1) * 2;
                        // Event.KeyPath

                        // Event.KeyPath + ".EventEntryType"
                        binaryWriter.Write(CompleteResourceKeyName(rowResource["ResourceKey"].ToString() + ".EventEntryType"));
                        binaryWriter.Write(_offKeyData);

                        // Armazena o tamanho do ponteiro de acordo com o tamanho da string a ser armazenada na área de dados + 8 bits que é referente ao ponteiro.
                        binaryWriter.Write((rowResource["EventEntryType"].ToString().Length + 1));
                        // Incrementa o ponteiro da área de dados
                        _offKeyData = _offKeyData + (rowResource["EventEntryType"].ToString().Length + 1) * 2;
                        // Event.KeyPath + ".EventEntryType"
                        
                        // Event.KeyPath + ".EventHelpLink"
                        binaryWriter.Write(CompleteResourceKeyName(rowResource["ResourceKey"].ToString() + ".EventHelpLink"));
                        binaryWriter.Write(_offKeyData);

                        // Armazena o tamanho do ponteiro de acordo com o tamanho da string a ser armazenada na área de dados + 8 bits que é referente ao ponteiro.
                        binaryWriter.Write((rowResource["EventHelpLink"].ToString().Length + 1));
                        // Incrementa o ponteiro da área de dados
                        _offKeyData = _offKeyData + (rowResource["EventHelpLink"].ToString().Length + 1) * 2;
                        // Event.KeyPath + ".EventHelpLink"

                        // Event.KeyPath + ".EventLevel"
                        binaryWriter.Write(CompleteResourceKeyName(rowResource["ResourceKey"].ToString() + ".EventLevel"));
                        binaryWriter.Write(_offKeyData);

                        // Armazena o tamanho do ponteiro de acordo com o tamanho da string a ser armazenada na área de dados + 8 bits que é referente ao ponteiro.
                        binaryWriter.Write((rowResource["EventLevel"].ToString().Length + 1));
                        // Incrementa o ponteiro da área de dados
                        _offKeyData = _offKeyData + (rowResource["EventLevel"].ToString().Length + 1) *2;
                        // Event.KeyPath + ".EventLevel"

                        // Event.KeyPath + ".EventMessage"
                        binaryWriter.Write(CompleteResourceKeyName(rowResource["ResourceKey"].ToString() + ".EventMessage"));
                        binaryWriter.Write(_offKeyData);

                        // Armazena o tamanho do ponteiro de acordo com o tamanho da string a ser armazenada na área de dados + 8 bits que é referente ao ponteiro.
                        binaryWriter.Write((rowResource["EventMessage"].ToString().Length +1));

                        // Incrementa o ponteiro da área de dados
                        _offKeyData = _offKeyData + (rowResource["EventMessage"].ToString().Length + 1) * 2;
                        // Event.KeyPath + ".EventMessage"

                        // Event.KeyPath + ".EventNumber"
                        binaryWriter.Write(CompleteResourceKeyName(rowResource["ResourceKey"].ToString() + ".EventNumber"));
                        binaryWriter.Write(_offKeyData);

                        // Armazena o tamanho do ponteiro de acordo com o tamanho da string a ser armazenada na área de dados + 8 bits que é referente ao ponteiro.
                        binaryWriter.Write((rowResource["EventNumber"].ToString().Length + 1));

                        // Incrementa o ponteiro da área de dados
                        _offKeyData = _offKeyData + (rowResource["EventNumber"].ToString().Length + 1) * 2;
                        // Event.KeyPath + ".EventNumber"

                        this.OnPregressStatus("Cultura: " + cultureName + " | Incluindo Recurso de Evento em arquivo texto: " + rowResource["ResourceKey"].ToString());
                        break;
                }
            }

            binaryWriter.Flush();

            // 3. region área de dados
            foreach (DataRow rowResource in this._dsResources.Tables[0].Rows)
            {
                // This second pass must visit the rows in the same order as the key pass. The
                // offsets computed there assume the values are laid out back to back in this
                // sequence.
                switch ((ResourceType)Convert.ToInt32(rowResource["ResourceType"]))
                {
                    case ResourceType.ResourceConcept:
                        // Gera os dados de recursos do tipo 'Conceito' no arquivo binário
                        //Mantenho os caracteres portugueses
                        binaryWriter.Write(FormatStringToChar(rowResource["ShortName"].ToString()));
                        //Mantenho os caracteres portugueses
                        binaryWriter.Write(FormatStringToChar(rowResource["Explanation"].ToString()));
                        //Mantenho os caracteres portugueses
                        binaryWriter.Write(FormatStringToChar(rowResource["FullName"].ToString()));
                        //Mantenho os caracteres portugueses
                        binaryWriter.Write(FormatStringToChar(rowResource["FullNamePlural"].ToString()));
                        //Mantenho os caracteres portugueses
                        binaryWriter.Write(FormatStringToChar(rowResource["ShortName"].ToString()));
                        //Mantenho os caracteres portugueses
                        binaryWriter.Write(FormatStringToChar(rowResource["ShortNamePlural"].ToString()));
                        break;
                    case ResourceType.ResourceString:
                        // Gera os dados de recursos do tipo 'String' no arquivo binário
                        binaryWriter.Write(FormatStringToChar(rowResource["StringText"].ToString()));
                        binaryWriter.Write(FormatStringToChar(rowResource["StringText"].ToString()));                      
                        break;
                    case ResourceType.ResourceEvent:
                        // Gera os dados de recursos do tipo 'Evento' no arquivo binário
                        binaryWriter.Write(FormatStringToChar(rowResource["EventMessage"].ToString()));
                        binaryWriter.Write(FormatStringToChar(rowResource["EventEntryType"].ToString()));
                        binaryWriter.Write(FormatStringToChar(rowResource["EventHelpLink"].ToString()));
                        binaryWriter.Write(FormatStringToChar(rowResource["EventLevel"].ToString()));
                        binaryWriter.Write(FormatStringToChar(rowResource["EventMessage"].ToString()));
                        binaryWriter.Write(FormatStringToChar(rowResource["EventNumber"].ToString()));

                        this.OnPregressStatus("Cultura: " + cultureName + " | Incluindo Recurso de Evento em arquivo texto: " + rowResource["ResourceKey"].ToString());
                        break;
                }
            }
            // 3. end of region área de dados

            binaryWriter.Flush();
            binaryWriter.Close();
            OnPregressStatus("Criação dos arquivos binários concluído com sucesso");
        }

        /// <summary>
        /// Método que realiza a leitura do arquivo binário, localiza a primeira chave e lê a informação amarrada à ela.
        /// </summary>
        /// <param name="filePath">Caminho do arquivo binário.</param>
        private void ReadBinaryDataFile(string filePath)
        {
            System.IO.FileStream f = System.IO.File.OpenRead(filePath);
            // Agora abre o arquivo binário para leitura no diretório destino
            System.IO.BinaryReader reader = new System.IO.BinaryReader(f, System.Text.Encoding.Unicode);

            int offKeysArea = 0;
            int offKeyData = 0;
            int strLength = 0;
            // Only the header and the first key entry are read. The loop always ends at the break
            // below, so no search through the keys takes place.
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                if (reader.BaseStream.Position == 0)
                {
                    int Version = reader.ReadInt32();
                }
                if (reader.BaseStream.Position == 4)
                {
                    offKeysArea = reader.ReadInt32();
                }
                if (reader.BaseStream.Position == 8)
                {
                    int totalKeys = reader.ReadInt32();
                }
                if (reader.BaseStream.Position == 12)
                {
                    int maxKeySize = reader.ReadInt32();
                }

                if (reader.BaseStream.Position < offKeysArea) break;

                // The key name is skipped using this instance's _maxKeySize, not the value read
                // from the header. The two agree only if the header was built by this same
                // instance.
                reader.ReadChars(_maxKeySize);

                offKeyData = reader.ReadInt32();
                strLength = reader.ReadInt32();

                break;
            }

            //Desloca para a posição do texto localizado no arquivo
            reader.BaseStream.Position = offKeyData;

            //Lê a string desejada
            reader.ReadChars(strLength);

            f.Close();
            reader.Close();

        }

        /// <summary>
        /// Método responsável por gerar arquivo resource xml contendo os textos do banco de dados
        /// </summary>
        private void BuildResourcesResXFile(ResourcesCultureDataset resources, string directoryPath, string fileText, string cultureName)
        {
            // This throws for a name that is not a valid culture before any file is touched. An
            // empty name gives the invariant culture for the neutral file.
            CultureInfo culture = new CultureInfo(cultureName);

            if (cultureName != null && cultureName.Length > 0)
            {
                cultureName = "." + cultureName;
            }
            else
            {
                cultureName = string.Empty;
            }

            string fileNameResources = directoryPath + "\\" + fileText + cultureName + ".resx";

            // Apaga para escrever do novo o recurso
            if (System.IO.File.Exists(fileNameResources))
            {
                System.IO.File.Delete(fileNameResources);
            }

            using (System.IO.FileStream stream = System.IO.File.Create(fileNameResources))
            {
                using (ResXResourceWriter wrt = new ResXResourceWriter(stream))
                {
                    // Only string resources go into the .resx. Concepts and events are not
                    // included.
                    foreach (ResourcesCultureDataset.ResourceCultureStringRow rowString in resources.ResourceCultureString.Rows)
                    {
                        // Escreve string na planilha
                        wrt.AddResource(rowString.ResourcesRow.ResourceKey, rowString.StringText);

                        this.OnPregressStatus("Cultura: " + cultureName + " | Incluindo Recurso de String em arquivo texto: " + rowString.ResourcesRow.ResourceKey);
                    }
                }
            }
        }

        /// <summary>
        /// Método responsável por gerar arquivo Json contendo os textos do banco de dados
        /// </summary>
        private void BuildResourcesJsonFile(ResourcesCultureDataset resourcesDataset, string directoryPath, string fileNameResources, string cultureName)
        {
            CultureInfo culture = new CultureInfo(cultureName);

            if (cultureName != null && cultureName.Length > 0)
            {
                cultureName = "." + cultureName;
            }
            else
            {
                cultureName = string.Empty;
            }

            string fileNameTmp = directoryPath + "\\" + fileNameResources + cultureName + ".json";
            // Apaga para escrever do novo o recurso
            if (System.IO.File.Exists(fileNameTmp))
            {
                System.IO.File.Delete(fileNameTmp);
            }

            Dictionary<string, string> dictionaryResources = new Dictionary<string, string>();
            foreach (ResourcesCultureDataset.ResourceCultureStringRow rowString in resourcesDataset.ResourceCultureString.Rows)
            {
                // Dictionary.Add throws on a repeated ResourceKey, and the JSON file is then not
                // written.
                dictionaryResources.Add(rowString.ResourcesRow.ResourceKey, rowString.StringText);
                this.OnPregressStatus("Cultura: " + cultureName + " | Incluindo Recurso de String em arquivo Json: " + rowString.ResourcesRow.ResourceKey);
            }

            // Cria o Json com os resources e o grava no disco
            File.WriteAllText(fileNameTmp, new JavaScriptSerializer().Serialize(dictionaryResources));
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Each cached dataset is disposed here, but the map is not cleared.
            foreach (ResourcesCultureDataset resources in this._resourcesCultures.Values)
            {
                resources.Dispose();
            }
        }

        #endregion
    }
}
