// Replacement of the carrier's HTTP API for this project: loopback only, on DALLEVIA_API (default http://127.0.0.1:5080/), data from seed.json.
// Envelope: {"status":true,"answer":…} | {"status":false,"validate":{"field":["…"]}} (422) | {"status":false,"error":{"code":"401","description":"…"}}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

var uri = new Uri(Environment.GetEnvironmentVariable("DALLEVIA_API") is { Length: > 0 } a ? a : "http://127.0.0.1:5080/");
if (!uri.IsLoopback)
{
	Console.Error.WriteLine($"DALLEVIA_API must be a loopback address: {uri}");
	return 1;
}
var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
builder.WebHost.UseUrls($"{uri.Scheme}://{uri.Host}:{uri.Port}");
var app = builder.Build();
app.Map("/{**path}", async (HttpContext ctx, string path) =>
{
	var p = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
	foreach (var q in ctx.Request.Query) p[q.Key] = q.Value.ToString();
	if (ctx.Request.HasFormContentType)
		foreach (var f in await ctx.Request.ReadFormAsync()) p[f.Key] = f.Value.ToString();
	Reply reply;
	lock (store)
		reply = new Api(store, p, ctx.Request.Headers.Authorization.ToString()).Handle((path ?? "").Trim('/').ToLowerInvariant());
	ctx.Response.StatusCode = reply.Code;
	ctx.Response.ContentType = "application/json; charset=utf-8";
	await ctx.Response.WriteAsync(JsonSerializer.Serialize(reply.Body, Store.Json));
});
app.Lifetime.ApplicationStarted.Register(() => { Console.Out.WriteLine($"API listening on {uri}"); Console.Out.Flush(); });
app.Run();
return 0;

public record Reply(int Code, object Body);

public class Api
{
	static readonly string[] UserPaths = { "personal/debitor/get-list", "personal/get-info", "personal/need-password-change", "personal/password/change",
		"personal/notice/get-list", "personal/notice/set-list", "order/get-list", "order/get", "order/document/get-list", "order/document/get",
		"order/document/send", "order/photo/get-list", "order/delivery/request", "push/unregister" };
	readonly Store _store;
	readonly Seed _s;
	readonly Dictionary<string, string> _p;
	readonly bool _hasAuth;
	readonly Client _user;

	public Api(Store store, Dictionary<string, string> p, string auth)
	{
		_store = store;
		_s = store.S;
		_p = p;
		_hasAuth = auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase);
		if (!_hasAuth) return;
		try
		{
			var pair = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6).Trim())).Split(':', 2);
			var client = FindByLogin(pair[0]);
			_user = client != null && client.Confirmed && pair.Length == 2 && client.Password == pair[1] ? client : null;
		}
		catch (FormatException) { }
	}

	static Reply Ok(object answer) => new(200, new { status = true, answer });
	static Reply Fail(int code, string description) => new(code, new { status = false, error = new { code = code.ToString(), description } });
	static Reply Invalid(Dictionary<string, List<string>> v) => new(422, new { status = false, validate = v });
	static Reply Invalid(string field, string message) => Invalid(new Dictionary<string, List<string>> { [field] = new() { message } });

	string P(string k) => _p.TryGetValue(k, out var v) && !string.IsNullOrWhiteSpace(v) ? v.Trim() : null;
	int Int(string k) => int.TryParse(P(k), out var v) ? v : 0;
	static decimal Dec(string v) => decimal.TryParse(v?.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : 0;
	List<string> List(string k) => _p.Where(x => x.Key.StartsWith(k + "[", StringComparison.OrdinalIgnoreCase) && x.Value != "").Select(x => x.Value).ToList();
	decimal Sum(string k) => List(k).Sum(Dec);
	static DateTime? Date(string v) => DateTime.TryParseExact(v, new[] { "yyyy-MM-dd", "dd.MM.yyyy", "yyyyMMdd", "yyyy-MM-ddTHH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;

	Client FindByLogin(string login)
	{
		login = (login ?? "").Trim().ToLowerInvariant();
		if (login.Contains('@')) return _s.Clients.FirstOrDefault(c => c.Email.ToLowerInvariant() == login);
		var letters = new string(login.TakeWhile(char.IsLetter).ToArray());
		var digits = Store.Digits(login.Substring(letters.Length));
		var dial = Store.Digits(_s.Countries.FirstOrDefault(c => c.Code.Equals(letters, StringComparison.OrdinalIgnoreCase))?.PhoneDialCode);
		return digits.Length < 5 ? null : _s.Clients.FirstOrDefault(c => Store.Digits(c.Phone) == dial + digits) ?? _s.Clients.FirstOrDefault(c => Store.Digits(c.Phone) == digits);
	}

	public Reply Handle(string path)
	{
		if (UserPaths.Contains(path) && _user == null)
			return Fail(401, _hasAuth ? "Неверный логин или пароль" : "Необходимо войти в приложение");
		if (path.StartsWith("order/") && path != "order/delivery/request" && path != "order/document/send" && _p.ContainsKey("debitor_id") && Payer() == null)
			return Fail(403, "Плательщик не найден");
		switch (path)
		{
			case "kladr/country/get-list": return Ok(_s.Countries);
			case "kladr/region/get-list": return Ok(_s.Regions.Where(r => P("country_code") == null || r.CountryCode == P("country_code")));
			case "kladr/city/get-list": return Ok(_s.Cities.Where(c => P("country_code") == null || c.CountryCode == P("country_code")).Select(CityJson));
			case "geography/city/get-list":
				return Ok(_s.GeographyCities.Where(g => P("kladr_id") == null || g.KladrCityCode == P("kladr_id")).Select(g =>
				{
					var c = _store.City(g.KladrCityCode);
					return new Dictionary<string, object> { ["id"] = g.Id, ["kladr_city_code"] = g.KladrCityCode, ["sxgeo_city_id"] = g.SxgeoCityId, ["site"] = g.Site, ["sxgeoCity"] = new { id = g.SxgeoCityId, lat = c?.Lat, lon = c?.Lon } };
				}));
			case "geography/address/get-list":
				return Ok(_s.Addresses.Where(a => (P("site") == null || a.Site == P("site")) && (P("city_geography_code") == null || a.GeographyCityId.ToString() == P("city_geography_code")
					|| _s.GeographyCities.Any(g => g.Id == a.GeographyCityId && g.KladrCityCode == P("city_geography_code")))).Select(a => new
				{
					id = a.Id, value = a.Value, lat = a.Lat, lon = a.Lon, schedule = a.Schedule, site = a.Site, geography_city_id = a.GeographyCityId,
					phone = a.Phones.Select(v => Contact(a, v, "phone")), email = a.Emails.Select(v => Contact(a, v, "email"))
				}));
			case "geography/schedule/get-list":
				return Ok(_s.Addresses.Where(a => P("address_id") == null || a.Id.ToString() == P("address_id")).SelectMany(a => a.Week.Select((w, day) => new
				{
					geography_city_id = a.GeographyCityId, geography_address_id = a.Id, group_id = 1, day, freeday = w == "" ? 1 : 0, all_day = 0,
					from = w == "" ? null : w.Split('-')[0], to = w == "" ? null : w.Split('-')[1]
				})));
			case "order/service/get-list": return Ok(_s.Services.Select(s => new { code = s.Code, name = s.Name, @checked = false }));
			case "order/insurance/get-list":
				return Ok(new
				{
					agent = _s.Agents.Select(g => new
					{
						code = g.Code, name = g.Name, currency_code = g.CurrencyCode, minimal_price = g.MinimalPrice, minimal_price_have_doc = g.MinimalPriceHaveDoc,
						rate = g.Rate.Select(r => new { cargo_type_code = r.Key, value = r.Value }), rate_have_doc = g.RateHaveDoc.Select(r => new { cargo_type_code = r.Key, value = r.Value })
					}),
					cargo_type = _s.CargoTypes
				});
			case "order/calculate": return Calculate();
			case "order/status/get":
				var found = _store.Orders.FirstOrDefault(o => o.CargoNumber.Equals(P("number"), StringComparison.OrdinalIgnoreCase));
				return Ok(found == null
					? new { status = new List<object>(), message = "Груз не найден", address = (string)null }
					: new { status = _store.Statuses(found), message = (string)null, address = _store.Terminal(found.To)?.Value });
			case "personal/registration": return Register();
			case "personal/registration/confirm": return Confirm();
			case "personal/registration/confirm-repeat": return ConfirmRepeat();
			case "personal/password/forgot": return Forgot();
			case "personal/password/change": return ChangePassword();
			case "personal/need-password-change": return Ok(new { need_change = _user.NeedChange });
			case "personal/debitor/get-list": return Ok(_user.Debitors.Select(_store.Debitor).Select(d => new { debitor_id = d.Id, name = d.Name, balance = d.Balance }));
			case "personal/get-info":
				var firm = Payer();
				return firm == null ? Fail(403, "Плательщик не найден") : Ok(new
				{
					name = firm.Name, inn = firm.Inn, kpp = firm.Kpp, status = firm.Status, phone = firm.Phone, short_name = firm.ShortName,
					legal_address = firm.LegalAddress, actual_address = firm.ActualAddress, email = _user.Email
				});
			case "personal/notice/get-list":
				return Payer() == null ? Fail(403, "Плательщик не найден") : Ok(_store.NoticesOf(Payer().Id).Select(n => new { code = n.Code, name = n.Name, sms = n.Sms, email = n.Email }));
			case "personal/notice/set-list": return SetNotices();
			case "order/get-list": return OrderList();
			case "order/get":
				var order = OrderOf();
				return order == null ? Fail(404, "Заказ не найден") : Ok(OrderJson(order));
			case "order/document/get-list":
				return OrderOf() is { } withDocs ? Ok(_store.Documents(withDocs).Select(d => new { type_code = d.Type.Code, type_name = d.Type.Name, number = d.Number })) : Fail(404, "Заказ не найден");
			// Every matching document returns the same PDF from the seed data, whatever its type
			// or number, where the real service returns that document's own file.
			case "order/document/get":
				return OrderOf() is { } o1 && _store.Documents(o1).Any(d => d.Type.Code == P("type_code") && d.Number == P("number"))
					? Ok(new { data = _s.Files.Pdf }) : Fail(404, "Документ не найден");
			// Photos here are the seed JPEGs reused in turn (index modulo their count), zero, one
			// or two per order according to its status and the last digit of its sale number,
			// rather than pictures of the actual cargo.
			case "order/photo/get-list":
				return OrderOf() is { } o2 ? Ok(Enumerable.Range(0, _store.Photos(o2)).Select(i => new { data = _s.Files.Jpeg[i % _s.Files.Jpeg.Length] })) : Fail(404, "Заказ не найден");
			case "order/document/send": return SendDocument();
			case "order/delivery/request": return DeliveryRequest();
			case "push/registration":
				_store.Pushes.RemoveAll(x => x.Guid == P("guid") && x.Device == P("device"));
				_store.Pushes.Add(new Push { Guid = P("guid"), Device = P("device"), Token = P("firebase_token"), ClientId = _user?.Id });
				Console.Out.WriteLine($"push registration {P("guid")}/{P("device")}: {P("firebase_token")}");
				return Ok(new { status = P("guid") != null && P("firebase_token") != null });
			case "push/received":
				Store.Send("push", P("id") ?? "-", "получение подтверждено");
				return Ok(new { status = true });
			case "push/unregister":
				var removed = _store.Pushes.RemoveAll(x => x.Guid == P("guid") && x.Device == P("device"));
				Console.Out.WriteLine($"push unregister {P("guid")}/{P("device")}: {P("firebase_token")} ({removed})");
				return Ok(new { status = removed > 0 });
			default: return Fail(404, "Метод не найден");
		}
	}

	static object CityJson(City c) => c == null ? null : new { code = c.Code, name = c.Name, region_code = c.RegionCode, country_code = c.CountryCode };
	static object Contact(Address a, string value, string type) => new { geography_city_id = a.GeographyCityId, geography_address_id = a.Id, value, comment = (string)null, type };
	static object Short(Firm f) => new { debitor = f.Id.ToString(), short_name = f.ShortName };
	static object Partner(Firm f) => new
	{
		debitor = f.Id.ToString(), name = f.Name, short_name = f.ShortName, inn = f.Inn, kpp = f.Kpp, status = f.Status, phone = f.Phone,
		actual_address = f.ActualAddress, legal_address = f.LegalAddress
	};

	Firm Payer() => _user != null && _user.Debitors.Contains(Int("debitor_id")) ? _store.Debitor(Int("debitor_id")) : null;
	Order OrderOf() => _store.Orders.FirstOrDefault(o => o.Payer == Payer() && o.SaleNumber == P("sale_number"));
	Order UserOrder(string cargo) => _store.Orders.FirstOrDefault(o => _user.Debitors.Contains(o.Payer.Id) && o.CargoNumber.Equals(cargo, StringComparison.OrdinalIgnoreCase));

	(bool delivery, bool receipt, bool deliveryDate) Flags(Order o) => (o.Active && !o.Delivery, o.Status == 2 || o.Status == 3, o.Active && o.Delivery);

	object OrderJson(Order o)
	{
		var f = Flags(o);
		return new
		{
			sale_number = o.SaleNumber, from = CityJson(o.From), to = CityJson(o.To),
			about_cargo = new { weight = o.Weight, volume = o.Volume, count_place = o.Places, declared_price = o.Declared },
			total = new { price = o.Price, cargo_number = o.CargoNumber, currency_code = "RUB" },
			payment = new { code = _s.Payments[o.Payment].Code, name = _s.Payments[o.Payment].Name },
			status = _store.Statuses(o), service = o.Detail.Select(d => new { name = d.Name, payer_short_name = o.Payer.ShortName, price = d.Price, currency_code = "RUB" }),
			customer = Partner(o.Payer), sender = Partner(o.Sender), recipient = Partner(o.Recipient),
			delivery_request = new { delivery = f.delivery, change_reciept_date = f.receipt, change_delivery_date = f.deliveryDate }
		};
	}

	Reply OrderList()
	{
		var statuses = List("status_code").Select(c => c == "1" ? "ZZ" : c).ToList();
		var payments = List("payment_code").SelectMany(c => c == "2" ? new[] { "1" } : c == "ZZ" ? new[] { "2", "3" } : new[] { c }).ToList();
		DateTime? start = Date(P("date_start")), end = Date(P("date_end"));
		if (P("date_start") != null && start == null || P("date_end") != null && end == null) return Invalid("date_start", "Неверный формат даты");
		var orders = _store.Orders.Where(o => o.Payer == Payer()
				&& (statuses.Count == 0 || statuses.Contains(_s.Statuses[o.Status].Code)) && (payments.Count == 0 || payments.Contains(_s.Payments[o.Payment].Code))
				&& (start == null || o.Date.Date >= start) && (end == null || o.Date.Date <= end))
			.OrderByDescending(o => o.Date).Skip(Math.Max(Int("offset"), 0)).Take(P("limit") == null ? 20 : Int("limit"));
		return Ok(orders.Select(o => new
		{
			sale_number = o.SaleNumber, cargo_number = o.CargoNumber, date = $"{o.Date:yyyy-MM-dd}", time = $"{o.Date:HH:mm:ss}", price = o.Price, currency_code = "RUB",
			customer = Short(o.Payer), sender = Short(o.Sender), recipient = Short(o.Recipient),
			payment = new { code = _s.Payments[o.Payment].Code, name = _s.Payments[o.Payment].Name },
			from = CityJson(o.From), to = CityJson(o.To), status = _store.Statuses(o)
		}));
	}

	Reply Calculate()
	{
		var v = new Dictionary<string, List<string>>();
		void Add(string field, string message) => (v.TryGetValue(field, out var l) ? l : v[field] = new()).Add(message);
		City from = _store.City(P("city_pickup_code")), to = _store.City(P("city_delivery_code"));
		if (from == null) Add("city_pickup_code", "Город отправления не найден");
		if (to == null) Add("city_delivery_code", "Город назначения не найден");
		var weight = Sum("weight");
		var volume = Sum("volume");
		if (volume <= 0)
			volume = List("length").Select((l, i) => Dec(l) * Dec(List("width").ElementAtOrDefault(i)) * Dec(List("height").ElementAtOrDefault(i))).Sum();
		if (weight <= 0) Add("weight", "Укажите вес груза");
		if (volume < 0) Add("volume", "Неверный объём груза");
		var services = List("service");
		foreach (var code in services.Where(c => _s.Services.All(s => s.Code != c))) Add("service", $"Неизвестная услуга {code}");
		var agent = P("insurance") == "1" ? _s.Agents.FirstOrDefault(g => g.Code == P("insurance_agent_code")) : null;
		if (P("insurance") == "1" && agent == null) Add("insurance_agent_code", "Страховая компания не найдена");
		var cargoType = P("cargo_type_code") ?? "03";
		if (_s.CargoTypes.All(t => t.Code != cargoType)) Add("cargo_type_code", "Неизвестный тип груза");
		if (v.Count > 0) return Invalid(v);
		var result = _store.Calculate(from, to, weight, volume, Math.Max((int)Sum("count_place"), 1), Dec(P("declared_price")), services, agent, cargoType,
			P("have_doc") == "1", P("pick_up") == "1", P("delivery") == "1", P("cod") == "1" ? Dec(P("cod_value")) : null);
		return Ok(new[] { result.ToDictionary(r => r.Key, r => (object)new
		{
			cost = r.Value.Cost, currency_code = "RUB", time = r.Value.Time, detail = r.Value.Detail.Select(d => new { name = d.Name, price = d.Price })
		}) });
	}

	static readonly Dictionary<string, (string field, string label, int length)[]> Requisites = new()
	{
		["2RU"] = new[] { ("inn2", "ИНН", 10), ("kpp", "КПП", 9) }, ["2AM"] = new[] { ("inn2", "ИНН", 8) }, ["2KG"] = new[] { ("inn2", "ИНН", 14) },
		["2BY"] = new[] { ("unp2", "УНП", 9) }, ["2KZ"] = new[] { ("bin3", "БИН", 12) },
		["3RU"] = new[] { ("inn3", "ИНН", 12) }, ["3AM"] = new[] { ("inn3", "ИНН", 8) }, ["3KG"] = new[] { ("inn3", "ИНН", 14) },
		["3BY"] = new[] { ("unp2", "УНП", 9) }, ["3KZ"] = new[] { ("iin", "ИИН", 12) }
	};

	Reply Register()
	{
		var v = new Dictionary<string, List<string>>();
		void Add(string field, string message) => (v.TryGetValue(field, out var l) ? l : v[field] = new()).Add(message);
		var country = _s.Countries.FirstOrDefault(c => c.Code == P("country"));
		var type = Int("type");
		if (country == null) Add("country", "Выберите страну");
		if (type < 1 || type > 3) Add("type", "Неизвестный тип клиента");
		if (country?.Code == "AB" && type != 1) Add("type", "Регистрация для вашей страны не доступна");
		var email = P("email");
		if (email == null) Add("email", "Укажите адрес электронной почты");
		else if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) Add("email", "Неверный формат адреса электронной почты");
		else if (_s.Clients.Any(c => c.Email.Equals(email, StringComparison.OrdinalIgnoreCase))) Add("email", "Этот адрес электронной почты уже зарегистрирован");
		var phone = "+" + Store.Digits(_s.Countries.FirstOrDefault(c => c.Code == (P("phone_country_code") ?? P("country")))?.PhoneDialCode) + Store.Digits(P("phone"));
		if (Store.Digits(P("phone")).Length < 6 || Store.Digits(P("phone")).Length > 12) Add("phone", "Укажите номер телефона");
		else if (_s.Clients.Any(c => Store.Digits(c.Phone) == Store.Digits(phone))) Add("phone", "Этот номер телефона уже зарегистрирован");
		if (P("name") == null) Add("name", type == 2 ? "Укажите наименование организации" : "Укажите полное имя");
		if (P("password") == null) Add("password", "Введите пароль");
		else if (P("password").Length < 6) Add("password", "Пароль должен содержать не менее 6 символов");
		if (P("password_confirm") == null) Add("password_confirm", "Повторите пароль");
		else if (P("password") != null && P("password") != P("password_confirm")) Add("password_confirm", "Пароли не совпадают");
		foreach (var (field, label, length) in Requisites.GetValueOrDefault(type + country?.Code) ?? new (string, string, int)[0])
			if (P(field) == null) Add(field, $"Укажите {label}");
			else if (!Regex.IsMatch(P(field), $"^\\d{{{length}}}$")) Add(field, $"{label} должен состоять из {length} цифр");
		var city = _store.City(P("city_code"));
		if (country != null && _s.Cities.Any(c => c.CountryCode == country.Code) && city?.CountryCode != country.Code) Add("city_code", "Выберите город");
		if (v.Count > 0) return Invalid(v);
		var firm = new Firm
		{
			Id = _s.Debitors.Max(d => d.Id) + 1, Name = P("name"), ShortName = P("name"), Status = type, Phone = phone, CityCode = city?.Code,
			Inn = P("inn2") ?? P("inn3") ?? P("bin3") ?? P("iin") ?? P("unp2"), Kpp = P("kpp"), ActualAddress = city == null ? null : $"г. {city.Name}"
		};
		_s.Debitors.Add(firm);
		var client = new Client { Id = _s.Clients.Max(c => c.Id) + 1, Email = email, Phone = phone, Password = P("password"), Name = P("name"), Code = _store.NewCode() };
		client.Debitors.Add(firm.Id);
		_s.Clients.Add(client);
		Store.Send("sms", phone, $"Код подтверждения: {client.Code}");
		return Ok(new { message = $"Код подтверждения отправлен на номер {phone}", client_id = client.Id, debitor_id = firm.Id });
	}

	Client Waiting() => _s.Clients.FirstOrDefault(c => c.Id == Int("client_id") && c.Debitors.Contains(Int("debitor_id")));

	Reply Confirm()
	{
		var client = Waiting();
		if (client == null) return Invalid("client_id", "Регистрация не найдена");
		if (client.Confirmed) return Invalid("client_id", "Регистрация уже подтверждена");
		if (P("confirm_code") != client.Code) return Invalid("confirm_code", "Неверный код подтверждения");
		client.Confirmed = true;
		client.Code = null;
		return Ok(new { status = true, message = "Регистрация подтверждена" });
	}

	Reply ConfirmRepeat()
	{
		var client = Waiting();
		if (client == null) return Invalid("client_id", "Регистрация не найдена");
		if (client.Confirmed) return Invalid("client_id", "Регистрация уже подтверждена");
		client.Code = _store.NewCode();
		Store.Send("sms", client.Phone, $"Код подтверждения: {client.Code}");
		return Ok(new { message = $"Новый код отправлен на номер {client.Phone}", client_id = client.Id, debitor_id = client.Debitors[0] });
	}

	Reply Forgot()
	{
		var byEmail = P("email") != null;
		var field = byEmail ? "email" : "phone";
		if (!byEmail && P("phone") == null) return Invalid("email", "Укажите логин или телефон");
		var client = byEmail ? FindByLogin(P("email"))
			: _s.Clients.FirstOrDefault(c => Store.Digits(c.Phone) == Store.Digits(P("code")) + Store.Digits(P("phone"))) ?? FindByLogin(P("phone"));
		if (client == null) return Invalid(field, byEmail ? "Пользователь с таким логином не найден" : "Пользователь с таким телефоном не найден");
		if (!client.Confirmed) return Invalid(field, "Регистрация не подтверждена");
		client.Password = _store.NewPassword();
		client.NeedChange = true;
		var to = byEmail && P("email").Contains('@') ? client.Email : client.Phone;
		Store.Send(to.Contains('@') ? "email" : "sms", to, $"Временный пароль: {client.Password}");
		return Ok(new { status = true, message = $"Временный пароль отправлен на {to}" });
	}

	Reply ChangePassword()
	{
		if (P("password") == null) return Invalid("password", "Введите пароль");
		if (P("password").Length < 6) return Invalid("password", "Пароль должен содержать не менее 6 символов");
		if (P("password") != P("password_confirm")) return Invalid("password_confirm", "Пароли не совпадают");
		_user.Password = P("password");
		_user.NeedChange = false;
		return Ok(new { status = true, message = "Пароль изменён" });
	}

	Reply SetNotices()
	{
		if (Payer() == null) return Fail(403, "Плательщик не найден");
		var notices = _store.NoticesOf(Payer().Id);
		var events = _p.Select(x => (m: Regex.Match(x.Key, @"^events\[(\d+)\]\[(\w+)\]$"), x.Value)).Where(x => x.m.Success)
			.GroupBy(x => x.m.Groups[1].Value, x => (key: x.m.Groups[2].Value, x.Value));
		foreach (var e in events)
		{
			var values = e.ToDictionary(x => x.key, x => x.Value);
			var notice = notices.FirstOrDefault(n => n.Code == values.GetValueOrDefault("code"));
			if (notice == null) return Invalid("events", $"Неизвестное событие {values.GetValueOrDefault("code")}");
			notice.Email = values.GetValueOrDefault("email") == "1";
			notice.Sms = values.GetValueOrDefault("sms") == "1";
		}
		return Ok(new { status = "ok" });
	}

	Reply SendDocument()
	{
		var order = UserOrder(P("cargo_number")) ?? _store.Orders.FirstOrDefault(o => _user.Debitors.Contains(o.Payer.Id) && o.SaleNumber == P("sale_number"));
		if (order == null) return Fail(404, "Заказ не найден");
		var doc = _store.Documents(order).FirstOrDefault(d => d.Type.Code == P("type_code") && (P("number") == null || d.Number == P("number")));
		if (doc.Type == null) return Fail(404, "Документ не найден");
		Store.Send("email", _user.Email, $"{doc.Type.Name} № {doc.Number} по грузу {order.CargoNumber} (PDF во вложении)");
		return Ok(new { status = true, text = $"Документ отправлен на {_user.Email}" });
	}

	Reply DeliveryRequest()
	{
		var order = UserOrder(P("cargo_number"));
		if (order == null) return Fail(404, "Груз не найден");
		var type = Int("type");
		var names = new[] { "Заказ доставки", "Изменение даты получения груза", "Изменение даты доставки груза" };
		var f = Flags(order);
		if (type < 1 || type > 3 || !new[] { f.delivery, f.receipt, f.deliveryDate }[type - 1]) return Invalid("type", "Для этого груза такая заявка недоступна");
		var date = Date(P("date"));
		if (date == null) return Invalid("date", "Выберите дату");
		if (date < DateTime.Today) return Invalid("date", "Дата не может быть в прошлом");
		var week = _store.Terminal(order.To)?.Week;
		if (week != null && week[(int)date.Value.DayOfWeek] == "") return Invalid("date", "Выбранная дата является нерабочим днём");
		if (P("time_from") != null && P("time_to") != null && Int("time_from") >= Int("time_to")) return Invalid("time_to", "Время «по» должно быть позже времени «с»");
		if (type == 1) order.Delivery = true;
		var text = $"{names[type - 1]} по грузу {order.CargoNumber} на {date:dd.MM.yyyy}" + (P("time_from") != null ? $" с {Int("time_from"):00}:00" : "")
			+ (P("time_to") != null ? $" до {Int("time_to"):00}:00" : "") + (P("message") != null ? $" ({P("message")})" : "");
		order.Requests.Add(text);
		Store.Send("email", _user.Email, $"Заявка принята: {text}");
		return Ok(new { status = true, message = text });
	}
}
