using System;

namespace DalleVia
{
	public static class ConnectionString
	{
		/// <summary>Адрес API (оканчивается на "/"): переменная окружения DALLEVIA_API, иначе сервер на этой машине</summary>
		public static string GetServerAddress()
		{
			var address = Environment.GetEnvironmentVariable("DALLEVIA_API");
			if (string.IsNullOrWhiteSpace(address))
				address = "http://127.0.0.1:5080/";
			return address.EndsWith("/") ? address : address + "/";
		}

		/// <summary>Ключ приложения в AppCenter</summary>
		public static string GetApiKeyAppCenter()
		{
			return "00000000-0000-0000-0000-000000000000";
		}
	}
}
