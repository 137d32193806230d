/*
 * Hooks each request whose handler is a Page, setting the thread cultures in Init and localizing
 * controls in PreRender. The culture is taken from the session if one is stored there. Otherwise
 * it comes from the globalization cookie, or from the first browser language the shared
 * ResourceReader has resources for, or from GlobalizationSettings, and the result is stored in the
 * session. In PreRender, the module walks the visible controls and passes the shared reader to
 * each control that implements IResourceSet.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.UI;
using JalvaTec.Core;
using JalvaTec.Core.Exceptions;
using JalvaTec.Core.Globalization;
using JalvaTec.Core.Logs;

namespace JalvaTec.Core.Web
{
    public class GlobalizationHttpModule:IHttpModule
    {
        #region Construtores
        public GlobalizationHttpModule()
        {
        }
        #endregion

        #region Membros da IHttpModule

        public void Init(HttpApplication context)
        {
            // PreRequestHandlerExecute fires after the handler is chosen and session state is
            // loaded, so both the page and its session are available to the hooks.
            context.PreRequestHandlerExecute += new EventHandler(HookPageEvents);
        }

        public void Dispose()
        {
        }

        #endregion

        #region Métodos para localização de Resource em controles

        /// <summary>
        /// Método para registrar evento init na página em execução
        /// </summary>
        /// <param name="sender">Parametro default</param>
        /// <param name="e">Parametro default</param>
        private void HookPageEvents(object sender, EventArgs e)
        {
            // The page is kept in a field that OnInit, InitializeCulture and OnPreRender read
            // later in the request.
            _localizePage = ((HttpApplication)sender).Context.Handler as Page;

            if (_localizePage != null)
            {
                _localizePage.Init += new EventHandler(OnInit);
                _localizePage.PreRender += new EventHandler(OnPreRender);
            }
        }

        /// <summary>
        /// Método do Evento Init
        /// </summary>
        /// <param name="sender">Parametro default</param>
        /// <param name="e">Parametro default</param>
        private void OnInit(object sender, EventArgs e)
        {
            try
            {
                // Reading the property creates the shared reader early. Errors from its
                // constructor, such as a bad CodeBase, appear here, where they are logged and
                // rethrown.
                ResourceReader reader = ResourceHelper.ResourceReader;
                InitializeCulture();
            }
            catch (Exception ex)
            {
                LogHelper.PublishCoreEvent(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Método para inicializar a configuração de idioma com base nos dados de configuração do arquivo Web.Config
        /// </summary>
        private void InitializeCulture()
        {
            CultureInfo regionalFormats = null;
            CultureInfo localizeLanguage = null;

            // Recupera a forma de localização da sessão
            if (_localizePage.Session["CurrentCulture"] != null)
            {
                regionalFormats = (CultureInfo)_localizePage.Session["CurrentCulture"];
                localizeLanguage = (CultureInfo)_localizePage.Session["CurrentUICulture"];
            }
            else
            {
                // Recupera as configurações do cookie, caso null recupera do browser a localização
                if (_localizePage.Request.Cookies["JalvaTec.Core.Globalization"] != null)
                {
                    // A cookie is present, so both values come from GlobalizationCookie, including
                    // its own session and thread fallbacks.
                    regionalFormats = GlobalizationCookie.GetRegionalFormats(_localizePage);
                    localizeLanguage = GlobalizationCookie.GetLocalizeLanguage(_localizePage);
                }
                else
                    if (_localizePage.Request.UserLanguages != null)
                    {
                        for (int i = 0; i < _localizePage.Request.UserLanguages.Length; i++)
                        {
                            String userCulture = _localizePage.Request.UserLanguages[i];
                            // Widening happens before the quality suffix is removed. So "fr"
                            // becomes "fr-FR", but "fr;q=0.8" is too long to widen and ends up as
                            // plain "fr".
                            if (userCulture.Length < 3)
                                userCulture = userCulture + "-" + userCulture.ToUpper();
                            if (userCulture.IndexOf(';') > -1)
                                userCulture = userCulture.Substring(0, userCulture.IndexOf(';'));
                            // An unknown tag, such as "en-EN" made from "en", is skipped.
                            CultureInfo localeValue;
                            try { localeValue = new CultureInfo(userCulture); }
                            catch (CultureNotFoundException) { continue; }
                            // The first culture the reader has resources for is used for both
                            // formatting and UI, and the loop stops there.
                            if (ResourceHelper.ResourceReader.ExistCulture(localeValue))
                            {
                                regionalFormats = localizeLanguage = localeValue;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Without an Accept-Language header, en-US is the only culture tried.
                        CultureInfo localeValue = new CultureInfo("en-US");
                        if (ResourceHelper.ResourceReader.ExistCulture(localeValue))
                        {
                            regionalFormats = localizeLanguage = localeValue;
                        }
                    }

                // checa se configurações vem nulas da sessão, sempre atualiza as informações
                if (localizeLanguage == null)
                {
                    // Anything still unset comes from GlobalizationSettings, which falls back to
                    // the thread's current cultures.
                    localizeLanguage = GlobalizationSettings.LocalizeLanguage;
                }
                if (regionalFormats == null)
                {
                    regionalFormats = GlobalizationSettings.RegionalFormats;
                }

                // Storing the result in the session lets later requests in the same session skip
                // cookie and browser detection.
                _localizePage.Session["CurrentCulture"] = regionalFormats;
                _localizePage.Session["CurrentUICulture"] = localizeLanguage;
            }

            // atualiza as informações de página com base na sessão ou nova informação de culture default
            System.Threading.Thread.CurrentThread.CurrentUICulture = localizeLanguage;
            System.Threading.Thread.CurrentThread.CurrentCulture = regionalFormats;
        }

        private void OnPreRender(object sender, EventArgs e)
        {
            try
            {
                // Localization errors are swallowed so the page still renders.
                LocalizeResourcesInControls(_localizePage.Controls, ResourceHelper.ResourceReader);
            }
            catch { };
        }
        /// <summary>
        /// Invisible controls and everything below them are skipped. The children of a control that
        /// implements IResourceSet are not visited here, and the recursion also stops at an
        /// EmptyControlCollection.
        /// </summary>
        private void LocalizeResourcesInControls(ControlCollection controls, ResourceReader resReader)
        {
            for (int i = 0; i < controls.Count; i++)
            {
                if (controls[i].Visible)
                {
                    IResourceSet aux;
                    if ((aux = controls[i] as IResourceSet) != null)
                    {
                        aux.LocalizeControls(resReader);
                    }
                    else
                        // Se o controle não tem o IResourceSet então verifica se ele tem subcontroles.
                        if (controls[i].Controls is EmptyControlCollection == false)
                        {
                            LocalizeResourcesInControls(controls[i].Controls, resReader);
                        }
                }
            }
        }
        #endregion Métodos para localização em controles

        #region Atributos
        /// <summary>
        /// Set for each request by HookPageEvents and read by the page event handlers.
        /// </summary>
        private Page _localizePage;
        #endregion Atributos
    }
}
