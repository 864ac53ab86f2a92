/*
 * Fetches app setup data from the "UI" controller using awaitable calls instead of callbacks. The
 * setup model is requested with a POST and the last-updated value with a GET, and both calls pass
 * null as the request.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using DorraNor.ApplicationModule;
using RennoNia.Models;
using RennoNia.Models.UI;

namespace DorraNor.Controllers
{
    public class UIController : BaseController
    {
        public UIController(IApplicationContext applicationContext) : base("UI", applicationContext)
        {
        }

        public async Task<GenericScriptResult<AppSetupModel>> AppSetupModel()
        {
            return await ExecutePostAPIAction<AppSetupModel>("AppSetupModel", null);
        }

        public async Task<GenericScriptResult<string>> GetTCAppSetupLastUpdatedDateTime()
        {
            return await ExecuteGetAPIAction<string>("GetTCAppSetupLastUpdatedDateTime", null);
        }
    }
}
