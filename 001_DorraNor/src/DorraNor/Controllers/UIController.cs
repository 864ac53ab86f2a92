using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using DorraNor.ApplicationModule;
using RennoNia.Models;
using RennoNia.Models.UI;

namespace DorraNor.Controllers
{
    /// <summary>
    /// Unlike the callback-based controllers, these actions are awaitable and return the wrapped
    /// result directly.
    /// </summary>
    public class UIController : BaseController
    {
        public UIController(IApplicationContext applicationContext) : base("UI", applicationContext)
        {
        }

        public async Task<GenericScriptResult<AppSetupModel>> AppSetupModel()
        {
            // The null is cast to object so the call picks the overload taking a request body.
            return await ExecutePostAPIAction<AppSetupModel>("AppSetupModel", (object)null);
        }

        public async Task<GenericScriptResult<string>> GetTCAppSetupLastUpdatedDateTime()
        {
            // The null is cast to a dictionary so the GET overload is chosen, sending no query
            // parameters.
            return await ExecuteGetAPIAction<string>("GetTCAppSetupLastUpdatedDateTime", (Dictionary<string, string>)null);
        }
    }
}
