using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RennoNia.Models;
using RennoNia.Models.Core;

namespace DorraNor.ApplicationModule
{
    /// <summary>
    /// Sends API calls to {url}/{controller}/{action}. In the callback forms TReturnType is the
    /// whole GenericScriptResult; in the Task forms it is the model inside it.
    /// </summary>
    public interface IApplicationContext
    {
        void ExecuteAPIAction<TReturnType>(string url, string controller, string action, object request, Action<TReturnType, string> callback);

        void ExecuteFileAPIAction<TReturnType>(string url, string controller, string action, FileUploadRequest request, Action<TReturnType, string> callback);

        Task<GenericScriptResult<TReturnType>> ExecutePostAPIAction<TReturnType>(string url, string controller, string action, object request);

        Task<GenericScriptResult<TReturnType>> ExecuteGetAPIAction<TReturnType>(string url, string controller, string action, Dictionary<string, string> parameters);
    }
}
