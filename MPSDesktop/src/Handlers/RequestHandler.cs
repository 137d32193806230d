using CefSharp;

namespace JalvaTec.tormeTro.Server.Tool.MPSDesktop.Handlers
{
    /// <summary>
    /// Request handler of the MPS browsers: the browser's default handling of each request
    /// </summary>
    public class RequestHandler : IRequestHandler
    {
    }
}
