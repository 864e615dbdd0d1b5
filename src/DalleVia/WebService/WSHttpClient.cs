/*
 * Sends form-encoded GET and POST requests to the address from ConnectionString.GetServerAddress
 * and maps the JSON reply to a value plus an Error. Every public call ends in Send. Send checks
 * connectivity and the token, then blocks on the shared HttpClient. It then picks one result: an
 * error, the whole reply flattened into T, the answer field, or the validation messages. Failures
 * inside Send come back as an Error rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json.Linq;
using Shared.Models;
using Shared.Models.Common;
using DalleVia.Helpers;
using DalleVia.Models.Database;
using Xamarin.Essentials;

namespace DalleVia.WebService
{
	/// <summary>Запросы к API. Ответ: {"status":true,"answer":…}, {"status":false,"validate":{поле:[…]}} или {"status":false,"error":{"code","description"}}</summary>
	public class WSHttpClient
	{
		/// <summary>
		/// A single static client serves all instances; a request that times out after 30 seconds
		/// ends in the generic catch below.
		/// </summary>
		private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		/// <summary>Запрос можно выполнить без входа (токен вошедшего пользователя всё равно передаётся)</summary>
		private readonly bool _access;

		public WSHttpClient(bool access = false)
		{
			_access = access;
		}

		public static bool CheckInternet()
		{
			return Connectivity.NetworkAccess == NetworkAccess.Internet;
		}

		/// <summary>GET: свойства query — параметры строки запроса</summary>
		public (T, Error) GetDataNew<T>(string path, object query = null)
		{
			var encoded = Encode(query);
			// Without query parameters the path is sent unchanged, with no trailing "?".
			return Send<T>(HttpMethod.Get, string.IsNullOrEmpty(encoded) ? path : path + "?" + encoded, null, false);
		}

		/// <summary>POST формы. whole: ответ целиком (status, message, validate и поля answer) читается как T, даже при status false</summary>
		public (T, Error) PostDataNew<T>(string path, object body = null, bool whole = false)
		{
			// A null body becomes an empty form, so a POST always carries content.
			return Send<T>(HttpMethod.Post, path, Encode(body) ?? string.Empty, whole);
		}

		public (T, Error) PostData<T>(string path, object body, bool whole = false)
		{
			return PostDataNew<T>(path, body, whole);
		}

		public List<Debitor> GetDebitorData(string path)
		{
			// Any error is dropped here; the caller only sees null.
			return GetDataNew<List<Debitor>>(path).Item1;
		}

		/// <summary>Тело или строка запроса: готовая строка (WSRequestEncode) или непустые свойства анонимного объекта</summary>
		private static string Encode(object data)
		{
			// A string is taken as already encoded. Otherwise each public property with a non-null
			// value is added by name through WSRequestEncode.AddParametr. Values are formatted in
			// the invariant culture, so 1.5 is written with a dot.
			if (data == null || data is string)
				return (string)data;
			var builder = new StringBuilder();
			foreach (var property in data.GetType().GetProperties())
			{
				var value = property.GetValue(data);
				if (value != null)
					WSRequestEncode.AddParametr(builder, property.Name, Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			return builder.ToString();
		}

		private (T, Error) Send<T>(HttpMethod method, string path, string body, bool whole)
		{
			// The connectivity check comes before the token check; without a token, only clients
			// built with access true send anything.
			if (!CheckInternet())
				return (default(T), new Error { ErrorCode = "1", ErrorDescription = "Нет подключения к интернету" });
			var token = AuthorizeHelper.GetCurrentToken();
			if (string.IsNullOrEmpty(token) && !_access)
				return (default(T), new Error { ErrorCode = "401", ErrorDescription = "Необходимо войти в приложение" });
			try
			{
				var request = new HttpRequestMessage(method, ConnectionString.GetServerAddress() + path);
				if (!string.IsNullOrEmpty(token))
					request.Headers.Authorization = new AuthenticationHeaderValue("Basic", token);
				if (body != null)
					request.Content = new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded");
				using (var response = _http.SendAsync(request).GetAwaiter().GetResult())
				{
					var text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
					// A reply that does not start with "{", such as an empty body, becomes an
					// empty object, so a successful one yields default T with no error. A body
					// starting with "{" that fails to parse throws into the catch.
					var json = text.TrimStart().StartsWith("{") ? JObject.Parse(text) : new JObject();
					var validate = json["validate"]?.ToObject<Dictionary<string, IList<string>>>();
					var error = json["error"] as JObject;
					// An error object always wins. A failed HTTP status is an error only when the
					// body has no validate, so a 422 carrying validate falls through to the
					// validation handling.
					if (error != null || (!response.IsSuccessStatusCode && validate == null))
					{
						// Without an error object, the HTTP status fills both fields, for example
						// code "500".
						return (default(T), new Error
						{
							ErrorCode = (string)error?["code"] ?? ((int)response.StatusCode).ToString(),
							ErrorDescription = (string)error?["description"] ?? $"Ошибка сервера ({(int)response.StatusCode})"
						});
					}
					if (whole)
					{
						// Copies the answer object's fields to the top level next to status,
						// message and validate, so one T can read them all; an answer that is not
						// an object is just removed.
						var result = (JObject)json.DeepClone();
						result.Remove("answer");
						if (json["answer"] is JObject answer)
							foreach (var property in answer.Properties())
								result[property.Name] = property.Value;
						return (result.ToObject<T>(), null);
					}
					if (validate == null)
						return (json["answer"] == null ? default(T) : json["answer"].ToObject<T>(), null);
					// Types derived from ValidateError receive the messages in Validate instead of
					// an Error. Activator needs a public parameterless constructor; without one
					// the exception ends in the catch.
					if (typeof(ValidateError).IsAssignableFrom(typeof(T)))
					{
						var result = Activator.CreateInstance<T>();
						((ValidateError)(object)result).Validate = validate;
						return (result, null);
					}
					// Otherwise every message of every field is joined, one per line.
					return (default(T), new Error
					{
						ErrorCode = "validate",
						ErrorDescription = string.Join("\n", validate.Values.SelectMany(v => v)),
						Validate = validate
					});
				}
			}
			catch (Exception)
			{
				return (default(T), new Error { ErrorCode = "1", ErrorDescription = "Сервер недоступен. Проверьте подключение к интернету" });
			}
		}
	}
}
