/*
 * Holds the fields of an access token response as strings: the token, its type and lifetime, and
 * the user, tenant and branch it belongs to.
 */
namespace SabreTourMonitoring.Model
{
    public class AccessTokenViewModel
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public string expires_in { get; set; }
        /// <summary>
        /// Separate from UserName below, since the two names differ only in letter case.
        /// </summary>
        public string userName { get; set; }
        public string TenantId { get; set; }
        public string Code { get; set; }
        public string BranchMasterId { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string issued { get; set; }
        public string expires { get; set; }
    }
}
