/*
 * Logs a user in by checking credentials with the server and wrapping the outcome in a LocalUser
 * stamped with the current time.
 */
using System;
using DalleVia.WebService;
using PhoneNumbers;
using Error = DalleVia.Models.Database.Error;
using DalleVia.Models;


namespace DalleVia.WebService
{
	public static class Services
	{
		/// <summary>Входим в приложение</summary>
		/// <param name="email">Имя пользователя</param>
		/// <param name="password">Пароль</param>
		/// <returns>Авторизованный пользователь</returns>
		public static LocalUser Login(string email, string password)
		{
			var result = WSRequestServices.CreateBasicAuth(email, password);
			// On failure Token holds the error code ("1" or "2") and Login stays unset; on success
			// Token holds the Base64 credentials.
			if (result.Item2 != null)
			{
				return new LocalUser
				{
					DateTime = DateTime.Now,
					Token = result.Item2.ErrorCode,
					Name = email
				};
			}

			return new LocalUser
			{
				DateTime = DateTime.Now,
				Token = result.Item1,
				Name = email,
				Login = email
			};
		}
	}
}
