/*
 * Reads resources through a file-based ResourceManager from files with the base name Strings,
 * found in a Resources folder next to this assembly. The constructor works out that folder from
 * the assembly's CodeBase URI. A missing folder is only logged, but a CodeBase with no slash after
 * its first character is logged and thrown. Key lookups ignore case and use ResourceManager's
 * usual parent-culture fallback.
 */
using System;
using System.Resources;
using System.Globalization;
using System.IO;
using JalvaTec.Core.Exceptions;
using JalvaTec.Core.Globalization;
using JalvaTec.Core.Logs;

namespace JalvaTec.Core.Globalization
{
    /// <summary>
    /// Utiliza arquivo Resources.dll Satellite Assembly para efetuar a leitura dos resources
    /// </summary>
    /// <version>2.5.18</version>
    /// <stereotype>assembler</stereotype>
    public class SatelliteAssemblyReader : ResourceReader
    {
        private ResourceManager _resmgr;

        public SatelliteAssemblyReader()
        {
            string codebase = GetType().Assembly.CodeBase;
            int pos = codebase.LastIndexOf("/");
            if (pos > 0)
            {
                codebase = Path.Combine(Path.GetDirectoryName(new Uri(codebase).LocalPath), "Resources");
                if (!Directory.Exists(codebase))
                {
                    LogHelper.PublishCoreEvent(new ApplicationException("Diretório que contém arquivos de Resources não existe: " + codebase));
                }
            }
            else
            {
                ApplicationException exception = new ApplicationException("this.GetType().Assembly.EscapedCodeBase é inválido ao adquirir diretório de recursos: " + codebase);
                LogHelper.PublishCoreEvent(exception);
                throw exception;
            }
            // A null resource set type tells ResourceManager to use its default ResourceSet.
            _resmgr = ResourceManager.CreateFileBasedResourceManager("Strings",  codebase,  null);
            _resmgr.IgnoreCase = true;
        }
        protected override string ReadResource(string resourceKey)
        {
            // A null culture makes ResourceManager use the current UI culture.
            return _resmgr.GetString(resourceKey, null);
        }

        protected override string ReadResource(string resourceKey, CultureInfo culture)
        {
            return _resmgr.GetString(resourceKey, culture);
        }

        public override bool ExistCulture(CultureInfo culture)
        {
            // Loads the set from disk if needed. With parent lookup turned off, only an exact
            // culture file counts, so en-US reports false without Strings.en-US.resources even if
            // Strings.en.resources exists.
            return _resmgr.GetResourceSet(culture, true, false) != null;
        }

        public override void Dispose()
        {
            _resmgr?.ReleaseAllResources();
            // Any read after Dispose fails because the manager is gone; a second Dispose does nothing.
            _resmgr = null;
        }
    }
}
