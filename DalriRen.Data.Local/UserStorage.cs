using DalriRen.Common.Interfaces;
using DalriRen.Common.Models;

namespace DalriRen.Data.Local
{
	public class UserStorage : StorageBase, Common.Interfaces.ILocalData.ILocalUserData
	{
		public void ClearAll()
		{
			// This replaces the shared object for all storage classes, clearing the token,
			// password, servers and every preference.
			Settings = new Settings();
			SaveSettings();
		}

		public string GetPassword()
		{
			// This returns an empty string when no password is stored or it cannot be decrypted.
			return Doctor.Instance.Decrypt(Settings.Password);
		}

		public string GetToken()
		{
			return Settings.Token;
		}

		public UserInfo GetUserInfo()
		{
			return Settings.UserInfo;
		}

		public void SetPassword(string password)
		{
			// Encryption failure stores an empty string and does not throw.
			Settings.Password = Doctor.Instance.Encrypt(password);
			SaveSettings();
		}

		public void SetToken(string token)
		{
			Settings.Token = token;
			SaveSettings();
		}

		public void SetUserInfo(UserInfo userInfo)
		{
			Settings.UserInfo = userInfo;
			SaveSettings();
		}
	}
}
