/*
 * Groups a site URL, user name and password as plain strings.
 */
namespace RennoNia.Models.Core
{
    public class SharepointCredentials
    {
        public string SPUrl { get; set; }
        public string SPUserName { get; set; }
        public string SPPassword { get; set; }
    }
}
