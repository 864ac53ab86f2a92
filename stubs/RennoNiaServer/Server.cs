// Stands in for the company's web API host: the company lookup (POST /Shift/GetApiUrl), the OAuth
// password sign-in (POST /{companyCode}/token), the bearer-checked controller actions
// (/{companyCode}/{Controller}/{action}) and the checklists' stored files
// (GET /{companyCode}/ChecklistFiles/{name}), on a loopback address.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using RennoNia.Models.User;

namespace RennoNiaServer
{
    /// <summary>
    /// One running server. Run it with `dotnet run --project stubs/RennoNiaServer --urls URL`, or in
    /// process with Start("http://127.0.0.1:0") (a free port; Url tells which) and Stop/Dispose.
    /// </summary>
    public sealed class Server : IDisposable
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        public WebApplication App { get; }
        public Store Store { get; }

        /// <summary>
        /// The bound address, e.g. http://127.0.0.1:41234 (the company lookup's base URL).
        /// </summary>
        public string Url => App.Urls.First();

        private Server(string[] args, string url, string dataFolder, bool quiet)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            if (url != null)
            {
                builder.WebHost.UseUrls(url);
            }
            if (quiet)
            {
                builder.Logging.ClearProviders();
            }
            Store = new Store(dataFolder ?? Path.Combine(AppContext.BaseDirectory, "Data"));
            App = builder.Build();
            App.MapPost("/Shift/GetApiUrl", GetApiUrl);
            App.MapPost("/{company}/token", SignIn);
            App.MapMethods("/{company}/{controller}/{action}", new[] { "GET", "POST" }, RunAction);
            App.MapGet("/{company}/ChecklistFiles/{name}", ChecklistFile);
        }

        public static void Main(string[] args)
        {
            var urlGiven = args.Any(a => a.StartsWith("--urls", StringComparison.OrdinalIgnoreCase)) || Environment.GetEnvironmentVariable("ASPNETCORE_URLS") != null;
            new Server(args, urlGiven ? null : DefaultUrl, null, false).App.Run();
        }

        /// <summary>
        /// Starts a server in this process and returns once it listens. dataFolder defaults to the
        /// Data folder beside the assembly.
        /// </summary>
        public static Server Start(string url, string dataFolder = null)
        {
            var server = new Server(Array.Empty<string>(), url, dataFolder, true);
            server.App.StartAsync().GetAwaiter().GetResult();
            return server;
        }

        public void Stop()
        {
            App.StopAsync().GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            Stop();
            ((IDisposable)App).Dispose();
        }

        /// <summary>
        /// Company lookup by code or name; an unknown company gets an empty APIUrl.
        /// </summary>
        private async Task GetApiUrl(HttpContext http)
        {
            var request = JsonConvert.DeserializeObject<APIUrlRequest>(await new StreamReader(http.Request.Body).ReadToEndAsync());
            var company = Store.FindCompany(request?.Company);
            var apiUrl = company == null ? string.Empty : http.Request.Scheme + "://" + http.Request.Host + "/" + company.Code;
            await Write(http, 200, Actions.Ok(new APIUrlResponse { APIUrl = apiUrl }));
        }

        /// <summary>
        /// OAuth password grant: a new bearer token for a known user name and password.
        /// </summary>
        private async Task SignIn(HttpContext http, string company)
        {
            var found = Store.CompanyByCode(company);
            if (found == null)
            {
                await NotFound(http);
                return;
            }
            if (!http.Request.HasFormContentType)
            {
                await Write(http, 400, new { error = "invalid_request", error_description = "The request must be form encoded." });
                return;
            }
            var form = await http.Request.ReadFormAsync();
            if (form["grant_type"] != "password")
            {
                await Write(http, 400, new { error = "unsupported_grant_type" });
                return;
            }
            var (token, signIn) = Store.SignInUser(found, form["username"], form["password"]);
            if (token == null)
            {
                await Write(http, 400, new { error = "invalid_grant", error_description = "The user name or password is incorrect." });
                return;
            }
            await Write(http, 200, new
            {
                access_token = token,
                token_type = "bearer",
                expires_in = Store.TokenLifetimeSeconds,
                refresh_token = Store.NewToken(),
                employee_id = signIn.EmployeeId.ToString()
            });
        }

        /// <summary>
        /// A controller action of the company; the bearer token must be one of this company's.
        /// </summary>
        private async Task RunAction(HttpContext http, string company, string controller, string action)
        {
            var found = Store.CompanyByCode(company);
            var route = Actions.Find(http.Request.Method, controller, action);
            if (found == null || route == null)
            {
                await NotFound(http);
                return;
            }
            var header = http.Request.Headers.Authorization.ToString();
            var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
            var signIn = Store.FindSignIn(token, found);
            if (signIn == null)
            {
                await Write(http, 401, new { Message = "Authorization has been denied for this request." });
                return;
            }
            var ctx = new Context { Http = http, Store = Store, Company = found, SignIn = signIn };
            Reply reply;
            await Store.Gate.WaitAsync();
            try
            {
                reply = await route(ctx);
            }
            catch (Exception e)
            {
                reply = Actions.Fail(e.Message);
            }
            finally
            {
                Store.Gate.Release();
            }
            await Write(http, 200, reply);
        }

        /// <summary>
        /// A checklist's photo, drawing or question picture; like the storage links that these URLs
        /// stand for, it is read without a token (the app shows it through an image source).
        /// </summary>
        private async Task ChecklistFile(HttpContext http, string company, string name)
        {
            var found = Store.CompanyByCode(company);
            byte[] bytes;
            await Store.Gate.WaitAsync();
            try
            {
                bytes = found == null ? null : ChecklistActions.StoredFile(Store, found, name);
            }
            finally
            {
                Store.Gate.Release();
            }
            if (bytes == null)
            {
                await NotFound(http);
                return;
            }
            http.Response.ContentType = new FileExtensionContentTypeProvider().TryGetContentType(name, out var type) ? type : "application/octet-stream";
            await http.Response.Body.WriteAsync(bytes);
        }

        private static Task NotFound(HttpContext http)
        {
            return Write(http, 404, new { Message = "No HTTP resource was found that matches the request URI '" + http.Request.Path + "'." });
        }

        private static Task Write(HttpContext http, int status, object body)
        {
            http.Response.StatusCode = status;
            http.Response.ContentType = "application/json; charset=utf-8";
            // Nulls are left out, so a failed reply's Model reads as its type's default (false, 0)
            // in the app, as a real server's typed reply would give.
            return http.Response.WriteAsync(JsonConvert.SerializeObject(body, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
        }
    }
}
