using DalriRen.Common.Models;

namespace DalriRen.Common.Interfaces.ILocalData
{
    public interface ILocalUserData
    {
        void ClearAll();
        string GetPassword();
        string GetToken();
        UserInfo GetUserInfo();
        void SetPassword(string password);
        void SetToken(string token);
        void SetUserInfo(UserInfo userInfo);
    }
}
