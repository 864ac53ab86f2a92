// Stands in for the web API's UI controller (the app's UIController): the company's app setup
// (seed section "AppSetup" in Data/ui.json) and the time it was last changed.
using RennoNia.Models.UI;

namespace RennoNiaServer
{
    public class UIActions : Actions
    {
        protected override void Register()
        {
            Post<object>("UI", "AppSetupModel", (ctx, request) => Ok(ctx.Data<AppSetupModel>("AppSetup")));
            Get("UI", "GetTCAppSetupLastUpdatedDateTime", (ctx, query) => Ok(ctx.Data<AppSetupModel>("AppSetup").AppSetupLastUpdatedUTC));
        }
    }
}
