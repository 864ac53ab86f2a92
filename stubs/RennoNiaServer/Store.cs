// Stands in for the company's database behind the web API: the seed files in Data/ (companies,
// their users and whatever each area adds), the signed-in tokens and what the app saves, all kept
// in memory for one run of the server.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RennoNiaServer
{
    /// <summary>
    /// One company of the seed: its code (the first segment of its API url), its name and its users.
    /// A user is kept as its JSON object, so each area can read the fields it needs with ToObject.
    /// </summary>
    public class Company
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string APIVersion { get; set; }
        public List<JObject> Users { get; set; } = new List<JObject>();
    }

    /// <summary>
    /// A signed-in session: the token belongs to one user of one company until it expires.
    /// </summary>
    public class SignIn
    {
        public Company Company { get; set; }
        public JObject User { get; set; }
        public int EmployeeId { get; set; }
        public DateTime ExpiresUtc { get; set; }
    }

    /// <summary>
    /// The state of one run. The seed is all Data/*.json files merged, each a JSON object whose
    /// top-level keys are sections: "Companies" is the list of companies; every other section maps
    /// a company code to that company's part (e.g. { "AppSetup": { "acme": { ... } } }).
    /// </summary>
    public class Store
    {
        public const int TokenLifetimeSeconds = 86399;

        private readonly JObject seed = new JObject();
        private readonly ConcurrentDictionary<string, SignIn> tokens = new ConcurrentDictionary<string, SignIn>();
        private readonly ConcurrentDictionary<string, object> data = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// Held while an action runs, so actions can change what Data returns without locks of their own.
        /// </summary>
        public readonly SemaphoreSlim Gate = new SemaphoreSlim(1, 1);

        public List<Company> Companies { get; }

        public Store(string dataFolder)
        {
            foreach (var file in Directory.GetFiles(dataFolder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
            {
                seed.Merge(JObject.Parse(File.ReadAllText(file)));
            }
            Companies = seed["Companies"]?.ToObject<List<Company>>() ?? new List<Company>();
        }

        /// <summary>
        /// Matches a company code or name, ignoring case.
        /// </summary>
        public Company FindCompany(string codeOrName)
        {
            var key = (codeOrName ?? string.Empty).Trim();
            return Companies.FirstOrDefault(c => string.Equals(c.Code, key, StringComparison.OrdinalIgnoreCase))
                ?? Companies.FirstOrDefault(c => string.Equals(c.Name, key, StringComparison.OrdinalIgnoreCase));
        }

        public Company CompanyByCode(string code)
        {
            return Companies.FirstOrDefault(c => string.Equals(c.Code, code, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The company's part of a seed section, read once per run and then kept in memory, so what
        /// an action changes in it stays for the run. A section the seed lacks starts as new T().
        /// </summary>
        public T Data<T>(string companyCode, string section) where T : new()
        {
            var code = CompanyByCode(companyCode)?.Code ?? companyCode;
            return (T)data.GetOrAdd(code + "/" + section, _ => seed[section]?[code] is JToken part ? part.ToObject<T>() : new T());
        }

        /// <summary>
        /// Checks the user name (any case) and password (exact) and hands out a new token, or null.
        /// </summary>
        public (string Token, SignIn SignIn) SignInUser(Company company, string userName, string password)
        {
            var user = company.Users.FirstOrDefault(u =>
                string.Equals((string)u["UserName"], userName, StringComparison.OrdinalIgnoreCase) &&
                (string)u["Password"] == password);
            if (user == null)
            {
                return (null, null);
            }
            var signIn = new SignIn
            {
                Company = company,
                User = user,
                EmployeeId = (int)user["EmployeeId"],
                ExpiresUtc = DateTime.UtcNow.AddSeconds(TokenLifetimeSeconds)
            };
            var token = NewToken();
            tokens[token] = signIn;
            return (token, signIn);
        }

        /// <summary>
        /// The sign-in of a token, if it exists, has not expired and belongs to the company.
        /// </summary>
        public SignIn FindSignIn(string token, Company company)
        {
            return token != null && tokens.TryGetValue(token, out var signIn) && signIn.Company == company && signIn.ExpiresUtc > DateTime.UtcNow
                ? signIn
                : null;
        }

        public static string NewToken()
        {
            return Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
