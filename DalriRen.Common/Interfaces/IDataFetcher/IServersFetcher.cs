using DalriRen.Common.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalriRen.Common.Interfaces.IDataFetcher
{
    public interface IServersFetcher
    {
        Task<object> ToggleFavorite(int serverId);
        Task<ResponseRoot<List<ServerGroup>>> GetAllServers();
        Task PingServerAsync(Server server);
        Task<ResponseRoot<UserData>> CheckUpdatedPassword(string email, string password);
        Task<ResponseRoot<UserData>> SignupData(string email, string password, string name);
        Task<ResponseRoot<List<ProductPackages>>> GetProductsPackage(string token);
        Task<SubjectResponseRoot> GetSubjectSuggestionDropDown(string token);
        Task<FeedbackResponse> PostResponseofFeedback(int id, string suggestiontext);
        Task<ResponseRoot<UserData>> AuthenticateAndGetAllSevers(string email, string password);
        Task ExecuteOnUIThreadAsync(Action action);
        Task ShowNotification(string body, bool isSticky = false);
    }
}
