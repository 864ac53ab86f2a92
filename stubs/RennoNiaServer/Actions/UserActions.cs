// Stands in for the web API's User controller (the app's UserController): the signed-in user's
// profile, from the user's entry in Data/companies.json.
using RennoNia.Models.User;

namespace RennoNiaServer
{
    public class UserActions : Actions
    {
        protected override void Register()
        {
            Post<object>("User", "GetUserProfile", (ctx, request) =>
            {
                var profile = ctx.User.ToObject<ProfileModel>();
                profile.APIVersion = ctx.Company.APIVersion;
                return Ok(profile);
            });
        }
    }
}
