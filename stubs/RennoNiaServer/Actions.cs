// Stands in for the controller actions of the company's web API: each area file (Actions/*.cs)
// derives from Actions and registers the actions of one app controller, and the server finds them
// by the route {companyCode}/{Controller}/{action}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RennoNia.Models;
using RennoNia.Models.Core;

namespace RennoNiaServer
{
    /// <summary>
    /// The reply of every action: the JSON of the app's GenericScriptResult&lt;T&gt;.
    /// </summary>
    public class Reply : GenericScriptResult<object>
    {
    }

    /// <summary>
    /// What an action is called with: the request, the company of the route and the signed-in user
    /// of the bearer token.
    /// </summary>
    public class Context
    {
        public HttpContext Http { get; set; }
        public Store Store { get; set; }
        public Company Company { get; set; }
        public SignIn SignIn { get; set; }

        public int EmployeeId => SignIn.EmployeeId;

        /// <summary>
        /// The signed-in user's seed object (UserName, Password, EmployeeId and the profile fields).
        /// </summary>
        public JObject User => SignIn.User;

        /// <summary>
        /// The company's API url as the app knows it, e.g. http://127.0.0.1:5080/acme.
        /// </summary>
        public string ApiUrl => Http.Request.Scheme + "://" + Http.Request.Host + "/" + Company.Code;

        /// <summary>
        /// The company's part of a seed section, kept in memory for the run (see Store.Data).
        /// </summary>
        public T Data<T>(string section) where T : new() => Store.Data<T>(Company.Code, section);
    }

    /// <summary>
    /// Base of the area files. Each registers its actions in Register with Post, Get or Upload; a
    /// handler returns Ok(model) or Fail(message). Actions run one at a time (Store.Gate).
    /// </summary>
    public abstract class Actions
    {
        private static readonly Dictionary<string, Func<Context, Task<Reply>>> routes = new Dictionary<string, Func<Context, Task<Reply>>>();

        static Actions()
        {
            foreach (var type in typeof(Actions).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Actions)) && !t.IsAbstract))
            {
                ((Actions)Activator.CreateInstance(type)).Register();
            }
        }

        protected abstract void Register();

        public static Reply Ok(object model) => new Reply { IsSuccess = true, Model = model };

        public static Reply Fail(string message) => new Reply { IsSuccess = false, ScriptException = new ScriptException { Message = message } };

        /// <summary>
        /// POST {companyUrl}/{controller}/{action} with the JSON of TRequest (or null) as the body.
        /// </summary>
        protected static void Post<TRequest>(string controller, string action, Func<Context, TRequest, Reply> handler)
        {
            Add("POST", controller, action, async ctx =>
            {
                var body = await new StreamReader(ctx.Http.Request.Body).ReadToEndAsync();
                return handler(ctx, JsonConvert.DeserializeObject<TRequest>(body));
            });
        }

        /// <summary>
        /// GET {companyUrl}/{controller}/{action}?k=v; the handler gets the query parameters.
        /// </summary>
        protected static void Get(string controller, string action, Func<Context, Dictionary<string, string>, Reply> handler)
        {
            Add("GET", controller, action, ctx =>
            {
                var query = ctx.Http.Request.Query.ToDictionary(q => q.Key, q => q.Value.ToString(), StringComparer.OrdinalIgnoreCase);
                return Task.FromResult(handler(ctx, query));
            });
        }

        /// <summary>
        /// Multipart POST: part "request" is the FileUploadRequest JSON, each part "file" a file. Each
        /// file's bytes become the FileStream of the request item with the same FileName (an item is
        /// added when none matches).
        /// </summary>
        protected static void Upload(string controller, string action, Func<Context, FileUploadRequest, Reply> handler)
        {
            Add("POST", controller, action, async ctx =>
            {
                var form = await ctx.Http.Request.ReadFormAsync();
                var request = JsonConvert.DeserializeObject<FileUploadRequest>(form["request"].ToString()) ?? new FileUploadRequest();
                request.FileUploadItems ??= new List<FileUploadItem>();
                foreach (var file in form.Files)
                {
                    var bytes = new MemoryStream();
                    await file.CopyToAsync(bytes);
                    bytes.Position = 0;
                    var item = request.FileUploadItems.FirstOrDefault(i => i.FileName == file.FileName && i.FileStream == null);
                    if (item == null)
                    {
                        item = new FileUploadItem { FileName = file.FileName };
                        request.FileUploadItems.Add(item);
                    }
                    item.FileStream = bytes;
                }
                return handler(ctx, request);
            });
        }

        /// <summary>
        /// The action of a route, or null when there is none.
        /// </summary>
        public static Func<Context, Task<Reply>> Find(string method, string controller, string action)
        {
            return routes.TryGetValue(Key(method, controller, action), out var route) ? route : null;
        }

        private static void Add(string method, string controller, string action, Func<Context, Task<Reply>> route)
        {
            routes.Add(Key(method, controller, action), route);
        }

        private static string Key(string method, string controller, string action) => (method + " " + controller + "/" + action).ToLowerInvariant();
    }
}
