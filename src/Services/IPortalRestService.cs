using System.Threading.Tasks;

namespace Dorriro.MobApp.SYROLIX.Services
{
    /// <summary>
    /// The portal web service: sign-in, registration, lists, single records and saves.
    /// </summary>
    public interface IPortalRestService
    {
        void SetAuthenticated(bool isAuthenticated, string authenticationToken);

        Task<LoginResponse> LoginAsync(LoginRequest request);

        Task<RegisterResponse> RegisterAsync(RegisterRequest request);

        Task<JsonModel[]> EntityListAsync(EntityListRequest request);

        Task<JsonModel> EntityAsync(EntityRequest request);

        Task<JsonModel> SaveEntityAsync(SaveEntityRequest request);

        void RemoveFromCache(string cacheKey);
    }
}
