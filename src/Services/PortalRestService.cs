/*
 * Talks to the portal by posting every request as JSON text to one URL, with an envelope naming
 * the action and carrying the request data. Login and register serialize their request objects;
 * entity list, entity and save requests splice the token stored by SetAuthenticated into
 * caller-supplied data text. Entity list and entity reads check an in-memory cache from the
 * dependency service, then a database cache whose keys are mirrored in a concurrent dictionary
 * loaded at construction. They post to the server only on a miss and store the reply as the
 * request's cache strategy says. Failed replies with a reason phrase surface as
 * ApplicationException.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Dorriro.MobApp.SYROLIX.Models;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using Dorriro.MobApp.SYROLIX.Services;

namespace Dorriro.MobApp.SYROLIX.Services
{
    public class PortalRestService : IPortalRestService
    {
        // The setting PORTAL_REST_URL points the app at another portal, such as the portal
        // stand-in (stubs/PortalServer); without it the app posts to the portal's own address.
        private static string RestUrl = Environment.GetEnvironmentVariable("PORTAL_REST_URL") ?? "https://portal-api.example/api/portalentity";
        /// <summary>
        /// Template filled by plain text replacement, with unquoted names and a single-quoted
        /// action, so whatever replaces {RequestData} is inserted verbatim; for example, login
        /// yields {Action:'LoginUser', RequestData:&lt;serialized LoginRequest&gt;}.
        /// </summary>
        private static string RequestStructure = "{Action:'{Action}', RequestData:{RequestData}}";

        private static string LoginRequestAction = "LoginUser";
        private static string RegisterRequestAction = "CreateUser";
        private static string EntityListRequestAction = "GetPortalEntityList";
        private static string EntityRequestAction = "GetPortalEntity";
        private static string SaveEntityRequestAction = "CreatePortalEntity";

        /// <summary>
        /// One HttpClient is created in Init and reused for every call made through this instance.
        /// </summary>
        private HttpClient _RestClient;

        private ICacheService _CacheService;

        private GlobalObritiaDatabase _Database;
        /// <summary>
        /// Mirrors the keys that have rows in the database cache, so a lookup can skip the database
        /// query for unknown keys; the values are never read here.
        /// </summary>
        private ConcurrentDictionary<string, string> _DatabaseCahedKeys;

        public PortalRestService()
        {
            Init();
        }

        /// <summary>
        /// Set once in Init from RestUrl; every action posts to this same address and is told apart
        /// only by the Action in the envelope.
        /// </summary>
        public string ServiceRestUrl { get; private set; }

        public bool IsAuthenticated { get; private set; }
        public string AuthenticationToken { get; private set; }
        /// <summary>
        /// The token is read by the entity list, entity and save request builders; until this is
        /// called it is null, and concatenation then inserts empty text.
        /// </summary>
        public void SetAuthenticated(bool isAuthenticated, string authenticationToken)
        {
            IsAuthenticated = isAuthenticated;
            AuthenticationToken = authenticationToken;
        }

        /// <summary>
        /// Does not call SetAuthenticated itself, so the caller must store the returned token for
        /// later entity requests to carry it.
        /// </summary>
        public async Task<LoginResponse> LoginAsync(LoginRequest request)
        {
            try
            {
                var baseAddress = new Uri(ServiceRestUrl);

                var content = new StringContent(CreateLoginRequest(request), Encoding.UTF8, "application/json");
                var response = await _RestClient.PostAsync(baseAddress, content);
                if (response.IsSuccessStatusCode)
                {
                    var serializedData = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<LoginResponse>(serializedData);
                    return result;
                }
                else
                {
                    // A non-success status with a reason phrase becomes an ApplicationException,
                    // which the catch block passes back to the caller.
                    if (!string.IsNullOrEmpty(response.ReasonPhrase))
                    {
                        throw new ApplicationException(response.ReasonPhrase);
                    }
                }
            }
            catch (Exception ex)
            {
                // NOTE: Rethrow Exception back to calling event.
                throw ex;
            }
            // Reached only when the status is non-success and the reason phrase is null or empty.
            return null;
        }
        /// <summary>
        /// Same flow as LoginAsync, with the CreateUser action and a RegisterResponse result.
        /// </summary>
        public async Task<RegisterResponse> RegisterAsync(RegisterRequest request)
        {
            try
            {
                var baseAddress = new Uri(ServiceRestUrl);

                var content = new StringContent(CreateRegisterRequest(request), Encoding.UTF8, "application/json");
                var response = await _RestClient.PostAsync(baseAddress, content);
                if (response.IsSuccessStatusCode)
                {
                    var serializedData = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<RegisterResponse>(serializedData);
                    return result;
                }
                else
                {
                    if (!string.IsNullOrEmpty(response.ReasonPhrase))
                    {
                        throw new ApplicationException(response.ReasonPhrase);
                    }
                }
            }
            catch (Exception ex)
            {
                // NOTE: Rethrow Exception back to calling event.
                throw ex;
            }
            return null;
        }
        public async Task<JsonModel[]> EntityListAsync(EntityListRequest request)
        {
            EnsureLogInAsync();
            // The cache lookups run on a background task, and a null result from it means neither
            // cache had the data, so the server is asked.
            JsonModel[] data = await Task.Factory.StartNew(() =>
            {
                JsonModel[] result = null;
                if (TryGetFromMemoryCache(request, out result))
                {
                    return result;
                }
                if (TryGetFromDatabaseCache(request, out string content))
                {
                    var json = JsonModel.Parse(content);
                    // Database content is the full stored response, so Table is extracted again;
                    // if Table is absent the chain yields null and the request falls through to
                    // the server.
                    return CopyToInMemory(json.GetValue("Table")?.Values<JsonModel>()?.ToArray(), request);
                }
                return null;
            }); if (data != null) return data;
            try
            {
                var baseAddress = new Uri(ServiceRestUrl);

                var requestData = CreateEntityListRequest(request);
                var content = new StringContent(CreateEntityListRequest(request), Encoding.UTF8, "application/json");
                var response = await _RestClient.PostAsync(baseAddress, content);
                if (response.IsSuccessStatusCode)
                {
                    var serializedData = await response.Content.ReadAsStringAsync();
                    var json = JsonModel.Parse(serializedData);
                    // The database keeps the whole response text while the memory cache keeps only
                    // the Table array, which is why the database path re-parses and re-extracts
                    // Table.
                    return CacheIfRequired(json.GetValue("Table")?.Values<JsonModel>()?.ToArray(), request, serializedData);
                }
                else
                {
                    if (!string.IsNullOrEmpty(response.ReasonPhrase))
                    {
                        throw new ApplicationException(response.ReasonPhrase);
                    }
                }
            }
            catch (Exception ex)
            {
                // NOTE: Rethrow Exception back to calling event.
                throw ex;
            }
            // Returned only for a non-success status with no reason phrase; an empty array, not
            // null.
            return new JsonModel[] { };
        }
        public async Task<JsonModel> EntityAsync(EntityRequest request)
        {
            EnsureLogInAsync();
            JsonModel data = await Task.Factory.StartNew(() =>
            {
                JsonModel result = null;
                if (TryGetFromMemoryCache(request, out result))
                {
                    return result;
                }
                if (TryGetFromDatabaseCache(request, out string content))
                {
                    // Stored content had its outer brackets stripped before caching, so it parses
                    // straight into a single object.
                    return CopyToInMemory(JsonModel.Parse(content), request);
                }
                return null;
            }); if (data != null) return data;
            try
            {
                var baseAddress = new Uri(ServiceRestUrl);

                var requestData = CreateEntityRequest(request);
                var content = new StringContent(CreateEntityRequest(request), Encoding.UTF8, "application/json");
                var response = await _RestClient.PostAsync(baseAddress, content);
                if (response.IsSuccessStatusCode)
                {
                    var serializedData = await response.Content.ReadAsStringAsync();
                    if (!string.IsNullOrEmpty(serializedData))
                    {
                        // Drops one leading '[' and one trailing ']' so a single-element array
                        // reply parses as an object; for example [{"Id":1}] becomes {"Id":1}, and
                        // this stripped text is what gets cached.
                        if (serializedData.StartsWith("["))
                        {
                            serializedData = serializedData.Remove(serializedData.IndexOf("["), 1);
                        }
                        if (serializedData.EndsWith("]"))
                        {
                            serializedData = serializedData.Remove(serializedData.LastIndexOf("]"), 1);
                        }
                    }
                    var json = JsonModel.Parse(serializedData);
                    return CacheIfRequired(json, request, serializedData);
                }
                else
                {
                    if (!string.IsNullOrEmpty(response.ReasonPhrase))
                    {
                        throw new ApplicationException(response.ReasonPhrase);
                    }
                }
            }
            catch (Exception ex)
            {
                // NOTE: Rethrow Exception back to calling event.
                throw ex;
            }
            return new JsonModel();
        }
        /// <summary>
        /// No cache is read or written here, so cached entity data stays as stored until
        /// RemoveFromCache or a ForceRefresh read replaces it.
        /// </summary>
        public async Task<JsonModel> SaveEntityAsync(SaveEntityRequest request)
        {
            try
            {
                var baseAddress = new Uri(ServiceRestUrl);

                var requestData = CreateSaveEntityRequest(request);
                var content = new StringContent(CreateSaveEntityRequest(request), Encoding.UTF8, "application/json");
                var response = await _RestClient.PostAsync(baseAddress, content);
                if (response.IsSuccessStatusCode)
                {
                    var serializedData = await response.Content.ReadAsStringAsync();
                    var result = JsonModel.Parse(serializedData);
                    return result;
                }
                else
                {
                    if (!string.IsNullOrEmpty(response.ReasonPhrase))
                    {
                        throw new ApplicationException(response.ReasonPhrase);
                    }
                }
            }
            catch (Exception ex)
            {
                // NOTE: Rethrow Exception back to calling event.
                throw ex;
            }
            return null;
        }

        /// <summary>
        /// Clears the key from both caches; the database row is deleted only if the key is in the
        /// mirror, which holds every key loaded at startup or added by CacheIfRequired.
        /// </summary>
        public void RemoveFromCache(string cacheKey)
        {
            if (_CacheService.ContainsKey(cacheKey))
            {
                _CacheService.Remove(cacheKey);
            }
            string value = string.Empty;
            if (_DatabaseCahedKeys.ContainsKey(cacheKey))
            {
                _DatabaseCahedKeys.TryRemove(cacheKey, out value);
                _Database.DeleteCache(cacheKey);
            }
        }

        void Init()
        {
            _RestClient = new HttpClient();
            // Reading a response body larger than 1 MB throws, and that exception reaches the
            // caller through the rethrow.
            _RestClient.MaxResponseContentBufferSize = 1024 * 1024; // Read Upto 1MB
            _CacheService = DependencyService.Get<ICacheService>();

            _Database = new GlobalObritiaDatabase();
            // Keys are loaded once here; afterwards the mirror is kept in step by CacheIfRequired
            // and RemoveFromCache.
            _DatabaseCahedKeys = new ConcurrentDictionary<string, string>(_Database.GetCacheKeys().Select(o => new KeyValuePair<string, string>(o, o)));

            ServiceRestUrl = RestUrl;
        }

        private void EnsureLogInAsync()
        {
        }

        /// <summary>
        /// RequestData must be bare members without braces, because it is appended after the token
        /// inside one pair of braces; for example, RequestData "Id:5" with token "t" gives
        /// RequestData:{AuthenticationToken:"t",Id:5}.
        /// </summary>
        private string CreateEntityListRequest(EntityListRequest request)
        {
            return (RequestStructure ?? String.Empty)
                .Replace("{Action}", EntityListRequestAction)
                .Replace("{RequestData}", "{AuthenticationToken:\"" + AuthenticationToken + "\"," + request.RequestData + "}");
        }
        private string CreateEntityRequest(EntityRequest request)
        {
            return (RequestStructure ?? String.Empty)
                .Replace("{Action}", EntityRequestAction)
                .Replace("{RequestData}", "{AuthenticationToken:\"" + AuthenticationToken + "\"," + request.RequestData + "}");
        }
        /// <summary>
        /// Login and register serialize the request object with Json.NET, so RequestData is a
        /// complete JSON object and carries no token.
        /// </summary>
        private string CreateLoginRequest(LoginRequest request)
        {
            return (RequestStructure ?? String.Empty)
                .Replace("{Action}", LoginRequestAction)
                .Replace("{RequestData}", JsonConvert.SerializeObject(request));
        }
        private string CreateRegisterRequest(RegisterRequest request)
        {
            return (RequestStructure ?? String.Empty)
                .Replace("{Action}", RegisterRequestAction)
                .Replace("{RequestData}", JsonConvert.SerializeObject(request));
        }
        /// <summary>
        /// A non-empty RequestAction replaces the default CreatePortalEntity action; RequestData is
        /// used whole, with each literal {AuthenticationToken} placeholder replaced by the stored
        /// token.
        /// </summary>
        private string CreateSaveEntityRequest(SaveEntityRequest request)
        {
            var requestAction = request.RequestAction;
            if (String.IsNullOrEmpty(requestAction) || requestAction == String.Empty)
            {
                requestAction = SaveEntityRequestAction;
            }
            return (RequestStructure ?? String.Empty)
                .Replace("{Action}", requestAction)
                .Replace("{RequestData}", request.RequestData?.Replace("{AuthenticationToken}", AuthenticationToken));
        }

        /// <summary>
        /// NoCache returns the data untouched; HaveAlways stores the parsed data in memory and the
        /// raw text in the database, while InDatabase stores only the raw text.
        /// </summary>
        private T CacheIfRequired<T>(T data, Request request, string content)
        {
            if (request.DataCache == CacheStrategy.NoCache)
            {
                return data;
            }
            if (request.DataCache == CacheStrategy.HaveAlways)
            {
                    _CacheService.AddOrUpdate(request.CacheKey, data);
            }
            if (request.DataCache == CacheStrategy.HaveAlways || request.DataCache == CacheStrategy.InDatabase)
            {
                if (!_DatabaseCahedKeys.ContainsKey(request.CacheKey))
                {
                    // The key is recorded before the background write finishes, so a read racing
                    // that write finds the key, gets no content, counts it as a miss and goes to
                    // the server.
                    _DatabaseCahedKeys.TryAdd(request.CacheKey, string.Empty);
                }
                Task.Factory.StartNew(() =>
                {
                    _Database.InsertOrReplaceCache(new CacheModel { Key = request.CacheKey, Content = content });
                });
            }
            return data;
        }
        /// <summary>
        /// Only HaveAlways promotes a database hit into memory; InDatabase hits are re-read and
        /// re-parsed from the database on each call.
        /// </summary>
        private T CopyToInMemory<T>(T data, Request request)
        {
            if (request.DataCache == CacheStrategy.HaveAlways)
            {
                _CacheService.AddOrUpdate(request.CacheKey, data);
            }
            return data;
        }
        /// <summary>
        /// The stored object is cast to T, and lists store JsonModel arrays while single entities
        /// store JsonModel, so one cache key must not serve both kinds of request.
        /// </summary>
        private bool TryGetFromMemoryCache<T>(Request request, out T data)
        {
            object memoryData = null;
            data = default(T);
            if (request.DataCache == CacheStrategy.HaveAlways && !request.ForceRefresh)
            {
                if (_CacheService.ContainsKey(request.CacheKey))
                {
                    if (_CacheService.TryGetValue(request.CacheKey, out memoryData))
                    {
                        data = (T)memoryData;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// A known key whose row is missing or whose content is empty counts as a miss, as does any
        /// request with ForceRefresh set.
        /// </summary>
        private bool TryGetFromDatabaseCache(Request request, out string data)
        {
            data = string.Empty;
            if (request.DataCache == CacheStrategy.InDatabase || request.DataCache == CacheStrategy.HaveAlways)
            {
                if (!request.ForceRefresh)
                {
                    if (_DatabaseCahedKeys.ContainsKey(request.CacheKey))
                    {
                        data = _Database.GetCache(request.CacheKey)?.Content;
                        return !string.IsNullOrEmpty(data);
                    }
                }
            }
            return false;
        }
    }
}
