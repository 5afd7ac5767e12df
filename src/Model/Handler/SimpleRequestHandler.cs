using CefSharp;

namespace ElbeVex.Model.Handler
{
    /// <summary>
    /// Request handler of the off-screen browser that takes the favourites' pictures; it leaves
    /// every request to the browser's defaults.
    /// </summary>
    class SimpleRequestHandler : IRequestHandler
    {
    }
}
