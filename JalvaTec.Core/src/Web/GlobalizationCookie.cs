/*
 * Saves and reads the user's formatting culture and UI culture in one browser cookie, under the
 * subkeys CurrentCulture and CurrentUICulture. Each write also copies the CultureInfo into the
 * session and applies it to the current thread. Writes reuse any cookie already queued on the
 * response and push its expiry to 30 days ahead. Reads parse the request cookie and fall back in
 * steps: formatting culture falls back to UI culture, which falls back to the session and then to
 * the thread's UI culture.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.UI;

namespace JalvaTec.Core.Web
{
    /// <summary>
    /// Classe desenvolvida para acessar as informações de Globalização que o usuário possui no cookie armazenado em seu navegador
    /// </summary>
    public class GlobalizationCookie
    {
        #region Métodos para Manipular Cookies de Globalização
        /// <summary>
        /// Efetua gravação da Configuração Regional no Cookie solicitado
        /// </summary>
        /// <param name="page">Página atual</param>
        /// <param name="culture">Cultura a ser gravada</param>
        public static void SetRegionalFormats(Page page, CultureInfo culture)
        {
            HttpCookie cookieGlobalization;

            if (page.Response.Cookies["JalvaTec.Core.Globalization"] != null)
            {
                // Reusing a cookie already queued on the response keeps the other subkey set
                // earlier in the same request.
                cookieGlobalization = page.Response.Cookies["JalvaTec.Core.Globalization"];
            }
            else
            {
                cookieGlobalization = new HttpCookie("JalvaTec.Core.Globalization");
            }
            cookieGlobalization.Values["CurrentCulture"] = culture.Name;
            // Each write moves the expiry to 30 days from the server's local time.
            cookieGlobalization.Expires = DateTime.Now.AddDays(30);
            page.Response.Cookies.Add(cookieGlobalization);
            // The session stores the CultureInfo object itself, and GlobalizationHttpModule checks
            // it before the cookie on later requests.
            page.Session["CurrentCulture"] = culture;
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }

        /// <summary>
        /// Efetua gravação da Localização no Cookie solicitado
        /// </summary>
        /// <param name="page">Página atual</param>
        /// <param name="culture">Cultura a ser gravada</param>
        public static void SetLocalizeLanguage(Page page, CultureInfo culture)
        {
            try
            {
                HttpCookie cookieGlobalization;

                if (page.Response.Cookies["JalvaTec.Core.Globalization"] != null)
                {
                    cookieGlobalization = page.Response.Cookies["JalvaTec.Core.Globalization"];
                }
                else
                {
                    cookieGlobalization = new HttpCookie("JalvaTec.Core.Globalization");
                }
                cookieGlobalization.Values["CurrentUICulture"] = culture.Name;
                cookieGlobalization.Expires = DateTime.Now.AddDays(30);
                page.Response.Cookies.Add(cookieGlobalization);
                page.Session["CurrentUICulture"] = culture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = culture;

                // When the request carried no formatting culture, the chosen language is also used
                // for formatting, in the session and on the thread. This way a visitor who picks
                // only a language gets matching dates and numbers.
                if (page.Request.Cookies["JalvaTec.Core.Globalization"] == null || page.Request.Cookies["JalvaTec.Core.Globalization"].Values["CurrentCulture"] == null)
                {
                    page.Session["CurrentCulture"] = culture;
                    System.Threading.Thread.CurrentThread.CurrentCulture = (CultureInfo)page.Session["CurrentUICulture"];
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Efetua leitura da configuração de globalização lida no cookie
        /// </summary>
        /// <param name="page">Página atual</param>
        public static CultureInfo GetRegionalFormats(Page page)
        {
            // Cookie values that CultureInfo rejects are ignored here.
            CultureInfo culture = null;

            if (page.Request.Cookies["JalvaTec.Core.Globalization"] != null && page.Request.Cookies["JalvaTec.Core.Globalization"].Values["CurrentCulture"] != null)
            {
                string cookieValue = page.Request.Cookies["JalvaTec.Core.Globalization"].Values["CurrentCulture"];
                try
                {
                    culture = new CultureInfo(cookieValue);
                }
                catch { };
            }

            // Falls back to GetLocalizeLanguage, which always returns a culture, so this method
            // does not return null.
            if (culture == null)
            {
                culture = GetLocalizeLanguage(page);
            }

            return culture;
        }

        #region GetLocalizeLanguage
        /// <summary>
        /// Efetua leitura da localização lida no cookie
        /// </summary>
        /// <param name="page">Página atual</param>
        public static CultureInfo GetLocalizeLanguage(Page page)
        {
            // Order of sources: the request cookie, then the CultureInfo in the session, then the
            // thread's current UI culture.
            CultureInfo localizeLanguage = null;

            if (page.Request.Cookies["JalvaTec.Core.Globalization"] != null && page.Request.Cookies["JalvaTec.Core.Globalization"].Values["CurrentUICulture"] != null)
            {
                string cookieValue = page.Request.Cookies["JalvaTec.Core.Globalization"].Values["CurrentUICulture"];
                try
                {
                    localizeLanguage = new CultureInfo(cookieValue);
                }
                catch { };
            }
            
            if (localizeLanguage == null)
            {
                if (page.Session["CurrentUICulture"] != null)
                {
                    localizeLanguage = (CultureInfo)page.Session["CurrentUICulture"];
                }
                else
                {
                    localizeLanguage = System.Threading.Thread.CurrentThread.CurrentUICulture;
                }
            }

            return localizeLanguage;
        }
        #endregion
        #endregion Methods
    }
}
