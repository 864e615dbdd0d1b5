/*
 * Exposes the server's HTTP endpoints as static calls. Each call builds a request, sends it
 * through a new WSHttpClient and returns the parsed result paired with an Error. Simple queries
 * pass an anonymous object of parameters. The calculation, notice, delivery and order-history
 * requests instead build URL-encoded form strings with WSRequestEncode.AddParametr, using indexed
 * keys such as service[0] for list items. CreateBasicAuth checks credentials with its own
 * HttpWebRequest and returns the Base64 string that Login stores as the user's token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using PhoneNumbers;
using Shared.Helpers;
using Shared.Models;
using Shared.Models.Calculator;
using Shared.Models.Calculator.InsuranceCompanies;
using Shared.Models.Common;
using Shared.Models.Geography;
using Shared.Models.Notification;
using Shared.Models.Order;
using Shared.Requests;
using Shared.Responces;
using DalleVia.Models;
using DalleVia.Models.Database;
using DalleVia.WebService;
using RalmeFen.Models.Cabinet;
using RalmeFen.Models.FindOrder;
using RalmeFen.Models.Order;

namespace DalleVia.WebService
{
	public static class WSRequestServices
	{
		/// <summary>Данные пользователя</summary>
		public static (UserInfoAnswer result, Error error) GetUserInfo(int debitorId)
		{
			// Each method builds its own client, so no connection or state is shared between
			// calls; the access flag, where a method takes one, is passed to the client unchanged.
			var instance = new WSHttpClient();
			return instance.GetDataNew<UserInfoAnswer>(@"personal/get-info", new
			{
				debitor_id = debitorId
			});
		}

		/// <summary>Данные по плательщикам</summary>
		public static List<Debitor> GetDebitors()
		{
			var instance = new WSHttpClient();
			return instance.GetDebitorData("personal/debitor/get-list");
		}

		/// <summary>Данные по статусу заказа</summary>
		public static (OrderStatusesAnswer result, Error error) GetOrderStatus(string number, bool access)
		{
			var instance = new WSHttpClient(access);
			return instance.PostDataNew<OrderStatusesAnswer>(@"order/status/get", new
			{
				number = number
			}, true);
		}

		/// <summary>Данные по заказу</summary>
		public static (OrderAnswer result, Error error) GetOrder(string saleNumber, int debitorId)
		{
			var instance = new WSHttpClient();
			return instance.PostDataNew<OrderAnswer>(@"order/get", new
			{
				sale_number = saleNumber,
				debitor_id = debitorId
			});
		}

		/// <summary>Данные по услугам</summary>
		public static (List<Service> services, Error error) GetServices(bool access = true)
		{
			var instance = new WSHttpClient(access);
			return instance.PostDataNew<List<Service>>(@"order/service/get-list");
		}

		/// <summary>Данные по страховым компаниям</summary>
		public static (InsuranceCompaniesAnswer result, Error error) GetInsuranceCompanies(bool access)
		{
			var instance = new WSHttpClient(access);
			return instance.PostDataNew<InsuranceCompaniesAnswer>(@"order/insurance/get-list");
		}

		/// <summary>Данные по расписаниям работы адресов</summary>
		public static (List<Schedule> result, Error error) GetAddressSchedule(bool access, string addressId = null)
		{
			var request = new WSHttpClient(access);
			return request.PostDataNew<List<Schedule>>(@"geography/schedule/get-list", new
			{
				address_id = addressId
			});
		}

		/// <summary>Данные по городам</summary>
		public static (List<CityGeography> result, Error error) GetGeographyCity(bool access, string kladrCityId = null)
		{
			var request = new WSHttpClient(access);
			return request.PostDataNew<List<CityGeography>>(@"geography/city/get-list", new
			{
				kladr_id = kladrCityId
			});
		}

		/// <summary>Данные по адресам</summary>
		public static (List<Address> result, Error error) GetAddresses(bool access, string site = null, string cityGeographyCode = null)
		{
			var request = new WSHttpClient(access);
			// Paging is sent as the fixed strings "1" and "1" rather than taken from the caller;
			// site and city code are passed through even when left at their null defaults.
			return request.PostDataNew<List<Address>>(@"geography/address/get-list", new
			{
				city_geography_code = cityGeographyCode,
				site = site,
				limit = "1",
				offset = "1"
			});
		}

		/// <summary>Данные по запросу на получение накладной</summary>
		public static (BillAnswer result, Error error) TakeBill(string cargoNumber, string saleNumber, string typeCode, string number)
		{
			var instance = new WSHttpClient();
			return instance.PostDataNew<BillAnswer>(@"order/document/send", new
			{
				cargo_number = cargoNumber,
				sale_number = saleNumber,
				type_code = typeCode,
				number = number
			});
		}

		/// <summary>Все документы по заказу</summary>
		public static (List<DocumentForm> result, Error error) GetDocuments(string saleNumber, int debitorId)
		{
			var instance = new WSHttpClient();
			return instance.PostDataNew<List<DocumentForm>>(@"order/document/get-list", new
			{
				sale_number = saleNumber,
				debitor_id = debitorId
			});
		}

		/// <summary>Выдать документ</summary>
		public static (OrderDocument result, Error error) GetDocument(int debitorId, string saleNumber, string typeCode, string number)
		{
			var instance = new WSHttpClient();
			return instance.PostDataNew<OrderDocument>(@"order/document/get", new
			{
				debitor_id = debitorId,
				sale_number = saleNumber,
				type_code = typeCode,
				number = number
			});
		}

		/// <summary>Фото по заказу</summary>
		public static (List<OrderPhoto> result, Error error) GetPhotos(int debitorId, string saleNumber)
		{
			var instance = new WSHttpClient();
			return instance.PostDataNew<List<OrderPhoto>>(@"order/photo/get-list", new
			{
				sale_number = saleNumber,
				debitor_id = debitorId
			});
		}

		/// <summary>Запрос на доставку</summary>
		public static (DeliveryFormResponse result, Error error) DeliveryRequest(DeliveryForm form)
		{
			StringBuilder formData = new StringBuilder();
			// The enum is cast to int, so the form carries the numeric value of the delivery type
			// rather than its name.
			WSRequestEncode.AddParametr(formData, "type", $"{(int)form.Type}");
			WSRequestEncode.AddParametr(formData, "cargo_number", form.Cargo_Number);
			// The date is formatted as year-month-day with no time part, and AddParametr
			// URL-encodes each value and puts "&" between pairs.
			WSRequestEncode.AddParametr(formData, "date", $"{form.Date:yyyy-MM-dd}");
			WSRequestEncode.AddParametr(formData, "time_from", $"{form.Time_From}");
			WSRequestEncode.AddParametr(formData, "time_to", $"{form.Time_To}");
			WSRequestEncode.AddParametr(formData, "message", form.Message);

			var instance = new WSHttpClient();
			return instance.PostData<DeliveryFormResponse>(@"order/delivery/request", formData?.ToString(), true);
		}
		/// <summary>Сохранение инфы об уведомлениях</summary>
		public static (NoticeResponce result, Error error) SetNotices(List<Notice> notices, int debitorId)
		{
			StringBuilder formData = new StringBuilder();
			WSRequestEncode.AddParametr(formData, "debitor_id", $"{debitorId}");
			// Each notice gets four keys under its list index, for example events[0][code],
			// events[0][name], events[0][email] and events[0][sms]. The name is always sent empty
			// and the flags as "1" or "0". An empty list sends only debitor_id; a null list throws
			// before any request is made.
			for (var index = 0; index < notices.Count; index++)
			{
				var notice = notices[index];
				WSRequestEncode.AddParametr(formData, $"events[{index}][code]", notice.Code);
				WSRequestEncode.AddParametr(formData, $"events[{index}][name]", "");
				WSRequestEncode.AddParametr(formData, $"events[{index}][email]", notice.Email ? "1" : "0");
				WSRequestEncode.AddParametr(formData, $"events[{index}][sms]", notice.Sms ? "1" : "0");
			}

			var instance = new WSHttpClient();
			return instance.PostDataNew<NoticeResponce>(@"personal/notice/set-list", formData?.ToString());
		}
		/// <summary>Получение инфы об уведомлениях</summary>
		public static (List<Notice> result, Error error) GetNotices(int debitorId)
		{
			var instance = new WSHttpClient();
			return instance.PostDataNew<List<Notice>>(@"personal/notice/get-list", new
			{
				debitor_id = debitorId
			});
		}

		/// <summary>
		/// Fire-and-forget: async void means the caller cannot await the result or observe a
		/// failure. For that reason the whole body sits inside a try block.
		/// </summary>
		public static async void TrySendAboutPushReceived(string url)
		{
			await Task.Run(async () =>
			{
				try
				{
					using (var client = new System.Net.Http.HttpClient())
					{
						// A 20-second timeout limits how long the background post can hang; the
						// post sends no body and the response is discarded.
						client.Timeout = new TimeSpan(0, 0, 0, 20);
						await client.PostAsync(url, null);
					}
				}
				catch (Exception e)
				{
					// Any exception, including a timeout or a bad URL, is reported to App Center
					// Crashes here instead of escaping the async void method, where it could end
					// the process.
					Crashes.TrackError(e);
				}

			});
		}

		/// <summary>Запрос на расчет стоимости доставки</summary>
		public static (List<CalculateResult> result, Error error) GetCalculateResult(CalculateRequestData requestData, bool access)
		{
			StringBuilder formData = new StringBuilder();
			WSRequestEncode.AddParametr(formData, "city_pickup_code", requestData.From);
			WSRequestEncode.AddParametr(formData, "city_delivery_code", requestData.To);
			// ToString uses the current culture, so the comma-to-dot replace makes the value use a
			// dot as the decimal separator even under a culture that writes a comma. With 1234,5
			// under such a culture, the value sent is 1234.5.
			WSRequestEncode.AddParametr(formData, "declared_price", RoundToThree(requestData.DeclaredPrice).ToString().Replace(',', '.'));
			WSRequestEncode.AddParametr(formData, "volume[0]", requestData.Volume.ToString().Replace(',', '.'));
			WSRequestEncode.AddParametr(formData, "count_place[0]", requestData.CountPlace.ToString().Replace(',', '.'));
			WSRequestEncode.AddParametr(formData, "weight[0]", requestData.Weight.ToString());
			WSRequestEncode.AddParametr(formData, "length[0]", RoundToThree(requestData.Length).ToString().Replace(',', '.'));
			WSRequestEncode.AddParametr(formData, "height[0]", RoundToThree(requestData.Height).ToString().Replace(',', '.'));
			WSRequestEncode.AddParametr(formData, "width[0]", RoundToThree(requestData.Width).ToString().Replace(',', '.'));
			// Service codes go under consecutive indices service[0], service[1] and so on, and a
			// null or empty list adds nothing.
			if (requestData.Services != null && requestData.Services.Any())
			{
				for (var i = 0; i < requestData.Services.Count; i++)
				{
					WSRequestEncode.AddParametr(formData, $"service[{i}]", requestData.Services[i]);
				}
			}
			// The pick_up, delivery and insurance flags are sent only when true, as "1"; when
			// false the key is omitted rather than sent as "0".
			if (requestData.PickUp)
			{
				WSRequestEncode.AddParametr(formData, "pick_up", "1");
			}
			if (requestData.Delivery)
			{
				WSRequestEncode.AddParametr(formData, "delivery", "1");
			}
			if (requestData.Insurance)
			{
				// The insurance agent code is added only together with the insurance flag, so it
				// is ignored when insurance is off.
				WSRequestEncode.AddParametr(formData, "insurance", "1");
				WSRequestEncode.AddParametr(formData, "insurance_agent_code", requestData.InsuranceAgentCode);
			}
			if (!string.IsNullOrEmpty(requestData.CargoTypeCode))
			{
				WSRequestEncode.AddParametr(formData, "cargo_type_code", requestData.CargoTypeCode);
			}
			// The cash-on-delivery amount is sent only when Cod is set.
			if (requestData.Cod)
			{
				WSRequestEncode.AddParametr(formData, "cod", "1");
				WSRequestEncode.AddParametr(formData, "cod_value", requestData.CodValue.ToString());
			}
			// have_doc, unlike the other flags, is always present, as "1" or "0".
			WSRequestEncode.AddParametr(formData, "have_doc", requestData.HaveDoc ? "1" : "0");

			var instance = new WSHttpClient(access);
			return instance.PostDataNew<List<CalculateResult>>(@"order/calculate", formData.ToString());
		}

		/// <summary>Округляет до трёх цифр после запятой, затем до двух</summary>
		/// <param name="decim">Входной параметр</param>
		/// <returns>Округленное децемальное число</returns>
		private static decimal RoundToThree(decimal decim)
		{
			// Rounds twice, each time away from zero: first to three places, then to two. For
			// 1.2345 the first step gives 1.235 and the second 1.24, whereas a single rounding to
			// two places would give 1.23; for 12.3449 both steps give 12.34.
			return Math.Round(Math.Round(decim, 3, MidpointRounding.AwayFromZero), 2, MidpointRounding.AwayFromZero);
		}

		/// <summary>Получить список стран</summary>
		/// <returns>Лист стран</returns>
		public static (List<Country> result, Error error) GetCountries(bool access)
		{
			var client = new WSHttpClient(access);
			return client.PostDataNew<List<Country>>(@"kladr/country/get-list");
		}
		/// <summary>Получить список регионов</summary>
		/// <returns>Лист регионов</returns>
		public static (List<Region> result, Error error) GetRegions(bool access)
		{
			var client = new WSHttpClient(access);
			return client.PostDataNew<List<Region>>(@"kladr/region/get-list");
		}
		/// <summary>Получить список городов</summary>
		/// <returns>Лист городов</returns>
		public static (List<City> result, Error error) GetCities(bool access)
		{
			var client = new WSHttpClient(access);
			return client.PostDataNew<List<City>>(@"kladr/city/get-list");
		}
		/// <summary>Список заказов из истории заказов /History/Index/History</summary>
		public static (List<OrderListAnswer> result, Error error) GetList(int limit, int offset, FilterModel filter, int debitorId)
		{
			StringBuilder formData = new StringBuilder();
			WSRequestEncode.AddParametr(formData, "debitor_id", $"{debitorId}");
			// A filter date is sent only if it is set and DateHelper.GetKitDate returns a
			// non-empty string; otherwise the key is left out.
			var dateStart = filter.DateBegin.HasValue ? DateHelper.GetKitDate(filter.DateBegin.Value) : "";
			if (!string.IsNullOrEmpty(dateStart))
			{
				WSRequestEncode.AddParametr(formData, "date_start", dateStart);
			}
			var dateEnd = filter.DateEnd.HasValue ? DateHelper.GetKitDate(filter.DateEnd.Value) : "";
			if (!string.IsNullOrEmpty(dateEnd))
			{
				WSRequestEncode.AddParametr(formData, "date_end", dateEnd);
			}
			WSRequestEncode.AddParametr(formData, "limit", limit.ToString());
			WSRequestEncode.AddParametr(formData, "offset", offset.ToString());
			// Status codes are packed into consecutive indices starting at 0, whatever their
			// position in the filter. For example, choosing only Accepted and Issued sends
			// status_code[0]=01 and status_code[1]=04. With no status chosen, no status_code key
			// is sent.
			var counter = 0;

			if (filter.IsStatusReady)
			{
				WSRequestEncode.AddParametr(formData, $"status_code[{counter}]", "00");
				counter++;
			}
			if (filter.IsStatusAccepted)
			{
				WSRequestEncode.AddParametr(formData, $"status_code[{counter}]", "01");
				counter++;
			}
			if (filter.IsStatusSend)
			{
				WSRequestEncode.AddParametr(formData, $"status_code[{counter}]", "02");
				counter++;
			}
			if (filter.IsStatusArrived)
			{
				WSRequestEncode.AddParametr(formData, $"status_code[{counter}]", "03");
				counter++;
			}
			if (filter.IsStatusIssued)
			{
				WSRequestEncode.AddParametr(formData, $"status_code[{counter}]", "04");
				counter++;
			}
			if (filter.IsStatusCanceled)
			{
				WSRequestEncode.AddParametr(formData, $"status_code[{counter}]", "1");
				counter++;
			}

			// Payment indices restart at 1, not 0. Choosing both payment options sends
			// payment_code[1]=2 and payment_code[2]=ZZ; choosing only "not paid" sends
			// payment_code[1]=ZZ.
			counter = 1;
			if (filter.IsPaymentPaid)
			{
				WSRequestEncode.AddParametr(formData, $"payment_code[{counter}]", "2");
				counter++;
			}

			if (filter.IsPaymentNotPaid)
			{
				WSRequestEncode.AddParametr(formData, $"payment_code[{counter}]", "ZZ");
				counter++;
			}


			var client = new WSHttpClient();
			return client.PostDataNew<List<OrderListAnswer>>(@"order/get-list", formData.ToString());

		}

		/// <summary>Создает базовую авторизацию</summary>
		/// <param name="email">Адрес электронной почты</param>
		/// <param name="password">Пароль</param>
		/// <returns>Возвращает строку базовой авторизации</returns>
		public static (string, Error) CreateBasicAuth(string email, string password)
		{
			// Set only inside the WebException handler. The general catch below therefore always
			// returns "2".
			var isTimeout = false;
			try
			{
				// The credentials are joined as "email:password", UTF-8 encoded and Base64
				// encoded, which is the HTTP Basic scheme. The same encoded string is what the
				// method returns as the token.
				var credentials = string.Format("{0}:{1}", email, password);
				var encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));
				var url = ConnectionString.GetServerAddress() + "personal/debitor/get-list";
				// The debitor list endpoint is requested with the Basic header as a credential
				// check. GetResponse blocks the caller, and HttpWebRequest throws WebException for
				// error status codes, so reaching the return means the server accepted the
				// credentials.
				var request = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(url);
				request.Headers.Add("Authorization", "Basic " + encoded);
				var response =
				(System.Net.HttpWebResponse)request.GetResponse();
				// Closing the response releases the underlying connection; its body is not read.
				response.Close();

				return (encoded, null);
			}
			catch (System.Net.WebException ex)
			{
				// Network-level failures are detected by searching the exception text. "request
				// timed out" and "connectfailure" are matched case-insensitively, while
				// "NameResolutionFailure" is matched with exact casing. Any of them yields error
				// code "1"; every other WebException, such as a rejected password, yields "2".
				if (ex.StackTrace != null && ex.ToString().ToLower().Contains("request timed out"))
				{
					isTimeout = true;
				}
				if (ex.StackTrace != null && ex.ToString().ToLower().Contains("connectfailure"))
				{
					isTimeout = true;
				}
				if (ex.StackTrace != null && ex.ToString().Contains("NameResolutionFailure"))
				{
					isTimeout = true;
				}

				return (null, new Error { ErrorCode = isTimeout ? "1" : "2" });
			}
			catch (Exception)
			{
				return (null, new Error { ErrorCode = isTimeout ? "1" : "2" });
			}
		}


		/// <summary>Регистрирует устройство для пуш-уведомлений</summary>
		/// <param name="pushId">Id устройства для пушей</param>
		/// <param name="deviceId">Id устройства</param>
		/// <param name="token">Токен авторизации</param>
		/// <returns>Возвращает статус отправки запроса</returns>
		public static bool RegistrPushes(string pushId, int deviceId, string token)
		{
			// This client is created with access set to true, regardless of the caller's login
			// state.
			var instance = new WSHttpClient(true);
			var result = instance.PostData<AnswerStatus>("push/registration", new
			{
				guid = pushId,
				device = deviceId,
				firebase_token = token
			});
			// Only the Status flag of a non-null answer counts: a null result, an Error or Status
			// false all give false, and the Error itself is discarded.
			return result.Item1 != null && result.Item1.Status;
		}

		/// <summary>Удаление регистрации устройства</summary>
		/// <param name="pushId">Id устройства для пушей</param>
		/// <param name="device">Id устройства</param>
		/// <param name="firebaseToken">Токен авторизации</param>
		/// <returns>Возвращает статус отправки запроса</returns>
		public static bool UnregistrPushes(string pushId, int device, string firebaseToken)
		{
			// Unlike registration, this uses the parameterless client and passes true as the third
			// argument to PostData.
			var instance = new WSHttpClient();
			var result = instance.PostData<AnswerStatus>("push/unregister", new
			{
				guid = pushId,
				device = device,
				firebase_token = firebaseToken
			}, true);
			return result.Item1 != null && result.Item1.Status;
		}

		/// <summary>Получить список меток у пуша (авторизованный клиент)</summary>
		/// <returns>Возвращает список меток</returns>
		public static List<string> GetTags()
		{
			// The tag list always has exactly one element: the stored user's Login, or an empty
			// string when no user is saved or Login is null.
			var user = CommonDb.GetDb().GetItem();
			var tags = new List<string>();
			tags.Add(user?.Login ?? "");
			return tags;
		}

		/// <summary>Забыл пароль</summary>
		public static (StatusMessageResponse, Error) ForgotPassword(ForgoutPasswordRequest request, bool access)
		{
			var instance = new WSHttpClient(access);
			// Phone, email and code are all forwarded as given, including any that are null.
			return instance.PostDataNew<StatusMessageResponse>("personal/password/forgot", new
			{
				phone = request.Phone,
				email = request.Email,
				code = request.Code
			}, true);
		}

		/// <summary>Сменить пароль</summary>
		public static (StatusMessageResponse, Error) ChangePassword(ChangePasswordRequest request, bool access)
		{
			var instance = new WSHttpClient(access);
			return instance.PostDataNew<StatusMessageResponse>("personal/password/change", new
			{
				password = request.Password,
				password_confirm = request.PasswordConfirm
			});
		}

		/// <summary>Регистрация</summary>
		public static (RegistryResponse, Error) RegistryUser(RegistryRequest request, bool access)
		{
			var instance = new WSHttpClient(access);
			// Registration uses PostData rather than PostDataNew, and passes every identity field
			// of the request whether or not it applies to the chosen Type.
			return instance.PostData<RegistryResponse>("personal/registration", new
			{
				phone = request.Phone,
				phone_country_code = request.PhoneCountryCode,
				email = request.Email,
				name = request.Name,
				city_code = request.CityCode,
				country = request.Country,
				password = request.Password,
				password_confirm = request.PasswordConfirm,
				type = request.Type,
				iin = request.Iin,
				inn2 = request.Inn2,
				inn3 = request.Inn3,
				bin3 = request.Bin3,
				kpp = request.Kpp,
				unp2 = request.Unp2
			});
		}

		/// <summary>Подтвердить пароль</summary>
		public static (StatusMessageResponse, Error) ConfirmPassword(ConfirmRegistryRequest request, bool access)
		{
			var instance = new WSHttpClient(access);
			return instance.PostDataNew<StatusMessageResponse>("personal/registration/confirm", new
			{
				client_id = request.ClientId,
				debitor_id = request.DebitorId,
				confirm_code = request.ConfirmCode
			});
		}

		/// <summary>Подтвердить повторную регистрацию</summary>
		public static (MessageResponse Response, Error Error) ConfirmRepeatPassword(ConfirmRepeatRequest request, bool access)
		{
			var instance = new WSHttpClient(access);
			return instance.PostDataNew<MessageResponse>("personal/registration/confirm-repeat", new
			{
				client_id = request.ClientId,
				debitor_id = request.DebitorId
			});
		}

		/// <summary>Проверить необходимость изменения пароля</summary>
		public static (NeedPasswordChangeResponse, Error) NeedPasswordChange(bool access)
		{
			var instance = new WSHttpClient(access);
			// Unlike the neighbouring password calls, this check is a GET with no parameters.
			return instance.GetDataNew<NeedPasswordChangeResponse>("personal/need-password-change");
		}

		/// <summary>Ссылка на опрос</summary>
		public static string GetQuizUrl()
		{
			// Returns a constant survey address; no server request is made.
			return "https://survey.example/voting/v1-pervoye_golosovaniye";
		}
	}
}
