/*
 * Requests a ProfileModel from the "User" controller's GetUserProfile action, passing null as the
 * request and delivering the typed result through the caller's callback.
 */
using System;
using Newtonsoft.Json.Linq;
using DorraNor.ApplicationModule;
using RennoNia.Models;
using RennoNia.Models.User;

namespace DorraNor.Controllers
{
    public class UserController : BaseController
    {
        public UserController(IApplicationContext applicationContext) : base("User", applicationContext)
        {
        }

        public void GetUserProfile(Action<GenericScriptResult<ProfileModel>, string> callback)
        {
            ExecuteAPIAction<GenericScriptResult<ProfileModel>>("GetUserProfile", null, callback);
        }
    }
}
