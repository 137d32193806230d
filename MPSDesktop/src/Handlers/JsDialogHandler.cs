using CefSharp;

namespace JalvaTec.tormeTro.Server.Tool.MPSDesktop.Handlers
{
    /// <summary>
    /// Script dialog handler of the MPS browsers: the browser's default dialogs
    /// </summary>
    public class JsDialogHandler : IJsDialogHandler
    {
    }
}
