// Stand-in for the trust-management service of the larger system, which is not available here:
// only the current platform, set by the caller.
namespace VALRELIO.Services.TrustManagement.Biz
{
    public class Platform
    {
        public string PlatformCode { get; set; }
        public string PlatformName { get; set; }
        public long PlatformkeyID { get; set; }
        public bool IsTrustCenter { get; set; }
        public string TrustCenterWebSite { get; set; }
    }
}
namespace VALRELIO.Services.TrustManagement.Services
{
    public static class PlatformFactory
    {
        /// <summary>
        /// The current platform; null until the caller sets it.
        /// </summary>
        public static Biz.Platform Current { get; set; }
    }
}
