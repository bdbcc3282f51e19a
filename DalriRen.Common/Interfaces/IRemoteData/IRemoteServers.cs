using DalriRen.Common.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalriRen.Common.Interfaces.IRemoteData
{
    public interface IRemoteServers
    {
        Task<ResponseRoot<List<ServerGroup>>> GetServers(string token);
        Task<object> ToggleFavorite(string token, int serverId);
        Task<ResponseRoot<List<NotificationData>>> GetNotifications(string token);
        Task<ResponseRoot<AppVersionData>> GetLiveVersion(string token);
        Task<object> SendFeedback(int rating, int serverId, string serverIp, string protocol, string platformToken, string token);
        Task<ResponseRoot<UserData>> SignUp(string email, string password, string name);
        Task<ResponseRoot<UserData>> AuthenticateAndGetSevers(string platformToken, string email, string password, string osDetails);
        Task<ResponseRoot<List<ProductPackages>>> GetProductsPackage(string token);
        Task<SubjectResponseRoot> GetSubjectSuggestionDropDown(string token);
        Task<FeedbackResponse> PostResponseofFeedback(int id, string suggestiontext);
    }
}
