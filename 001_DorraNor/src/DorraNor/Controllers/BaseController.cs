/*
 * Forwards remote API calls for one named server controller to the shared application context, so
 * subclasses only supply an action name and a request. Each call hands the base URL, the
 * controller name given at construction, the action and the payload to IApplicationContext.
 * Overloads without a base URL read it from the app settings under Constants.apiUrlKey on every
 * call, falling back to an empty string, so a changed setting applies to the next request.
 * Overloads taking baseUrl skip that lookup. The callback forms return nothing, while the Post and
 * Get forms are awaitable and yield a GenericScriptResult.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Settings;
using DorraNor.ApplicationModule;
using RennoNia.Models.Employee;
using RennoNia.Models.Core;
using RennoNia.Models;
using System.Collections.Generic;

namespace DorraNor.Controllers
{
    public class BaseController
    {
        /// <summary>
        /// Controller segment sent with every call; each subclass constructor sets it once, for
        /// example "Checklist".
        /// </summary>
        protected string Controller { get; set; }
		protected IApplicationContext ApplicationContext { get; set; }

		public BaseController(string name, IApplicationContext applicationContext)
        {
            Controller = name;
            ApplicationContext = applicationContext;
        }

		public void ExecuteAPIAction<TReturnType>(string action, object request, Action<TReturnType, string> callback)
		{
			var apiUrl = CrossSettings.Current.GetValueOrDefault(Constants.apiUrlKey, string.Empty);
			ApplicationContext.ExecuteAPIAction<TReturnType>(apiUrl, Controller, action, request, callback);
		}

		/// <summary>
		/// Does the same settings lookup as ExecuteAPIAction, but goes through the context's
		/// file-upload path with a FileUploadRequest instead of a plain object.
		/// </summary>
		public void ExecuteFileAPIAction<TReturnType>(string action, FileUploadRequest request, Action<TReturnType, string> callback)
		{
			var apiUrl = CrossSettings.Current.GetValueOrDefault(Constants.apiUrlKey, string.Empty);
			ApplicationContext.ExecuteFileAPIAction<TReturnType>(apiUrl, Controller, action, request, callback);
		}

		public void ExecuteAPIAction<TReturnType>(string baseUrl, string action, object request, Action<TReturnType, string> callback)
		{
			ApplicationContext.ExecuteAPIAction<TReturnType>(baseUrl, Controller, action, request, callback);
		}

		public async Task<GenericScriptResult<TReturnType>> ExecutePostAPIAction<TReturnType>(string action, object request)
        {
            var apiUrl = CrossSettings.Current.GetValueOrDefault(Constants.apiUrlKey, string.Empty);
			return await ApplicationContext.ExecutePostAPIAction<TReturnType>(apiUrl, Controller, action, request);
		}

		public async Task<GenericScriptResult<TReturnType>> ExecutePostAPIAction<TReturnType>(string baseUrl, string action, object request)
		{
			return await ApplicationContext.ExecutePostAPIAction<TReturnType>(baseUrl, Controller, action, request);
		}

		/// <summary>
		/// Query values go in as a string dictionary rather than as a request body.
		/// </summary>
		public async Task<GenericScriptResult<TReturnType>> ExecuteGetAPIAction<TReturnType>(string action, Dictionary<string, string> parameters)
		{
			var apiUrl = CrossSettings.Current.GetValueOrDefault(Constants.apiUrlKey, string.Empty);
			return await ApplicationContext.ExecuteGetAPIAction<TReturnType>(apiUrl, Controller, action, parameters);
		}

		public async Task<GenericScriptResult<TReturnType>> ExecuteGetAPIAction<TReturnType>(string baseUrl, string action, Dictionary<string, string> parameters)
		{
			return await ApplicationContext.ExecuteGetAPIAction<TReturnType>(baseUrl, Controller, action, parameters);
		}
	}
}
