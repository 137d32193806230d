// Stand-in for CefSharp's Cef and CefSettings (start-up of the Chromium engine). The stand-in
// browser has no engine to start, so there is nothing to set.
namespace CefSharp
{
    public class CefSettings
    {
    }

    public static class Cef
    {
        public static bool Initialize(CefSettings settings)
        {
            return true;
        }
    }
}
