/*
 * Resets six named user-defined attributes on a rebar group by writing an empty string to each
 * one.
 */
using Tekla.Structures.Catalogs;
using Tekla.Structures.Model;

namespace TimberFrame.Framework.BaseExtensions
{
    public static class ExtendRebar
    {
 

        /// <summary>
        /// Each listed user property is reset to an empty string.
        /// </summary>
        public static void ClearRebarUserProperties(this RebarGroup rebar)
        {
            // Each SetUserProperty result is ignored, so a failed write on one name does not stop
            // the later writes.
            rebar.SetUserProperty("RebarTop", string.Empty);
            rebar.SetUserProperty("RebarLeft", string.Empty);
            rebar.SetUserProperty("RebarRight", string.Empty);
            rebar.SetUserProperty("RebarBottom", string.Empty);
            rebar.SetUserProperty("RebarBottomEdge", string.Empty);
            rebar.SetUserProperty("RebarTopEdge", string.Empty);
        }
    }
}
