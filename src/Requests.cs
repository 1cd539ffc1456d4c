using Dorriro.MobApp.SYROLIX.Models;

namespace Dorriro.MobApp.SYROLIX
{
    /// <summary>
    /// Where a response is kept: NoCache and Refresh keep it nowhere, InMemory nowhere either (the
    /// view model holds it), InDatabase in the local database, HaveAlways in memory and database.
    /// </summary>
    public enum CacheStrategy
    {
        NoCache,
        InMemory,
        InDatabase,
        HaveAlways,
        Refresh
    }

    /// <summary>
    /// A portal request: its data fragment and how its answer is cached.
    /// </summary>
    public class Request
    {
        public string RequestData { get; set; }

        public CacheStrategy DataCache { get; set; }

        public string CacheKey { get; set; }

        public bool ForceRefresh { get; set; }
    }

    public class EntityListRequest : Request
    {
    }

    public class EntityRequest : Request
    {
    }

    public class SaveEntityRequest : Request
    {
        public string RequestAction { get; set; }
    }

    public class LoginRequest
    {
        public string Email { get; set; }

        public string Password { get; set; }
    }

    public class LoginResponse
    {
        public bool IsRequestSuccessful { get; set; }

        public string Error { get; set; }

        public string AuthenticationToken { get; set; }

        public long UserID { get; set; }

        public string UserName { get; set; }

        public long CountryID { get; set; }
    }

    public class RegisterRequest : UserDetailModel
    {
    }

    public class RegisterResponse
    {
        public bool IsRequestSuccessful { get; set; }
    }
}
