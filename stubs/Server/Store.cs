// Replacement of the carrier's HTTP API for this project: the data (seed.json, orders made from it by rules) and what the app writes while the server runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

public class Country { public string Code, Name, PhoneDialCode; }
public class Region { public string Code, Name, CountryCode; }
public class City { public string Code, Name, Abbr, RegionCode, CountryCode; public double Lat, Lon; }
public class GeoCity { public int Id, SxgeoCityId; public string KladrCityCode, Site; }
public class Address { public int Id, GeographyCityId; public string Value, Site, Schedule; public double Lat, Lon; public string[] Phones, Emails, Week; }
public class Tariff { public string Key, Name; public decimal Base, PerKg, PerKgKm, Minimum; public int KmPerDay, ExtraDays; }
public class Fee { public string Name; public decimal Base, PerKg, Percent, Minimum; }
public class CalcService { public string Code, Name, Per; public decimal Price; }
public class Named { public string Code, Name; }
public class Agent { public string Code, Name, CurrencyCode; public decimal MinimalPrice, MinimalPriceHaveDoc; public Dictionary<string, string> Rate, RateHaveDoc; }
public class Client { public int Id; public string Email, Phone, Password, Name, Code; public List<int> Debitors = new(); public bool Confirmed, NeedChange; }
public class Firm { public int Id, Status, Orders; public string Name, ShortName, Inn, Kpp, Phone, CityCode, LegalAddress, ActualAddress; public decimal Balance; }
public class Files { public string Pdf; public string[] Jpeg; }
public class Notice { public string Code, Name; public bool Sms, Email; }
public class Push { public string Guid, Device, Token; public int? ClientId; }

public class Seed
{
	public List<Country> Countries; public List<Region> Regions; public List<City> Cities; public List<GeoCity> GeographyCities; public List<Address> Addresses;
	public List<Tariff> Tariffs; public decimal VolumeWeight, PerPlace; public Fee PickUp, Delivery, Cod; public List<CalcService> Services;
	public List<Named> CargoTypes, Statuses, Payments, DocumentTypes, NoticeEvents; public List<Agent> Agents;
	public List<Client> Clients; public List<Firm> Debitors, Partners; public Files Files;
}

public class Order
{
	public Firm Payer, Sender, Recipient; public City From, To; public string SaleNumber, CargoNumber; public DateTime Date;
	public int Status, Payment, Places; public decimal Weight, Volume, Declared, Price; public bool Delivery; public string[] Services;
	public List<(string Name, decimal Price)> Detail; public List<string> Requests = new();
	public bool Active => Status >= 1 && Status <= 3;
}

public class Store
{
	public static readonly JsonSerializerOptions Json = new() { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower, IncludeFields = true, PropertyNameCaseInsensitive = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	public Seed S;
	public List<Order> Orders = new();
	public Dictionary<int, List<Notice>> Notices = new();
	public List<Push> Pushes = new();
	readonly Random _random = new();

	public static Store Load(string path)
	{
		var store = new Store { S = JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), Json) };
		store.S.Debitors.ForEach(store.AddOrders);
		return store;
	}

	public City City(string code) => S.Cities.FirstOrDefault(c => c.Code == code);
	public Firm Debitor(int id) => S.Debitors.FirstOrDefault(d => d.Id == id);
	public Address Terminal(City city) => S.Addresses.FirstOrDefault(a => S.GeographyCities.Any(g => g.Id == a.GeographyCityId && g.KladrCityCode == city?.Code));
	public static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

	// Orders of a payer: every status and payment state in turn, spread over the last half year, priced by the standard tariff.
	void AddOrders(Firm d)
	{
		var index = S.Debitors.IndexOf(d);
		for (var i = 0; i < d.Orders; i++)
		{
			var partner = S.Partners[(i * 5 + index * 3) % S.Partners.Count];
			var outgoing = i % 2 == 0;
			var o = new Order
			{
				Payer = d, Sender = outgoing ? d : partner, Recipient = outgoing ? partner : d,
				Date = DateTime.Today.AddDays(-1 - i * 170 / d.Orders).AddHours(9 + i % 8).AddMinutes(i * 7 % 60),
				Status = i % 6, Payment = i / 6 % 3, Places = 1 + i % 5, Weight = 5 + i * 37 % 480,
				Declared = 5000 + i * 7919 % 20 * 2500, Delivery = i % 5 == 0,
				Services = new[] { i % 3 == 0 ? "02" : null, i % 4 == 1 ? "05" : null }.Where(c => c != null).ToArray()
			};
			o.From = City(o.Sender.CityCode);
			o.To = City(o.Recipient.CityCode);
			o.Volume = Math.Round(o.Weight / 220m + i % 4 * 0.05m, 2);
			o.SaleNumber = $"{d.Id}{i + 1:D4}";
			o.CargoNumber = $"{o.From.Abbr}{d.Id:D4}{i + 1:D5}";
			var tariff = Calculate(o.From, o.To, o.Weight, o.Volume, o.Places, o.Declared, o.Services, i % 3 == 0 ? S.Agents[0] : null, "03", true, false, o.Delivery, null);
			(o.Price, o.Detail, _) = tariff[o.Delivery ? "standard_courier" : "standart"];
			Orders.Add(o);
		}
	}

	public List<object> Statuses(Order o) => (o.Status == 5 ? new[] { 0, 5 } : Enumerable.Range(0, o.Status + 1)).Select((s, k) => (object)new
	{
		date = $"{o.Date.AddDays(k).AddHours(k % 3):yyyy-MM-dd}", time = $"{o.Date.AddDays(k).AddHours(k % 3):HH:mm}", name = S.Statuses[s].Name, code = S.Statuses[s].Code
	}).ToList();

	public List<(Named Type, string Number)> Documents(Order o) => (o.Status switch { 0 => new[] { 2 }, 4 => new[] { 0, 1, 2 }, 5 => new int[0], _ => new[] { 0, 2 } })
		.Select(t => (S.DocumentTypes[t], t == 0 ? o.CargoNumber : $"{o.SaleNumber}-{S.DocumentTypes[t].Code}")).ToList();

	public int Photos(Order o) => o.Status >= 1 && o.Status <= 4 ? 1 + o.SaleNumber.Last() % 2 : 0;

	public List<Notice> NoticesOf(int debitorId)
	{
		if (!Notices.ContainsKey(debitorId))
			Notices[debitorId] = S.NoticeEvents.Select(e => new Notice { Code = e.Code, Name = e.Name, Email = true, Sms = e.Code == "03" }).ToList();
		return Notices[debitorId];
	}

	public static double Distance(City a, City b)
	{
		double R(double x) => x * Math.PI / 180;
		var h = Math.Pow(Math.Sin(R(b.Lat - a.Lat) / 2), 2) + Math.Cos(R(a.Lat)) * Math.Cos(R(b.Lat)) * Math.Pow(Math.Sin(R(b.Lon - a.Lon) / 2), 2);
		return Math.Round(2 * 6371 * Math.Asin(Math.Sqrt(h)) * 1.25);
	}

	// Cost per tariff: (total, detail lines); courier variants when pick-up or delivery is asked.
	public Dictionary<string, (decimal Cost, List<(string Name, decimal Price)> Detail, int Time)> Calculate(City from, City to, decimal weight, decimal volume, int places, decimal declared, IEnumerable<string> services,
		Agent agent, string cargoType, bool haveDoc, bool pickUp, bool delivery, decimal? cod)
	{
		var km = (decimal)Distance(from, to);
		var paid = Math.Max(weight, volume * S.VolumeWeight);
		var common = new List<(string, decimal)> { ($"Обработка грузовых мест ({places})", places * S.PerPlace) };
		foreach (var svc in services.Select(c => S.Services.First(s => s.Code == c)))
			common.Add((svc.Name, svc.Price * svc.Per switch { "m3" => Math.Max(volume, 0.1m), "place" => places, "kg" => weight, _ => 1 }));
		if (agent != null)
		{
			var rate = decimal.Parse((haveDoc ? agent.RateHaveDoc : agent.Rate).GetValueOrDefault(cargoType) ?? "0", CultureInfo.InvariantCulture);
			common.Add(($"Страхование ({agent.Name}, {rate.ToString(CultureInfo.InvariantCulture)}%)", Math.Max(declared * rate / 100, haveDoc ? agent.MinimalPriceHaveDoc : agent.MinimalPrice)));
		}
		if (cod != null)
			common.Add((S.Cod.Name, Math.Max(cod.Value * S.Cod.Percent / 100, S.Cod.Minimum)));
		var door = new List<(string, decimal)>();
		if (pickUp) door.Add((S.PickUp.Name, S.PickUp.Base + paid * S.PickUp.PerKg));
		if (delivery) door.Add((S.Delivery.Name, S.Delivery.Base + paid * S.Delivery.PerKg));
		var result = new Dictionary<string, (decimal, List<(string, decimal)>, int)>();
		foreach (var t in S.Tariffs)
		{
			var lines = new List<(string, decimal)> { ($"{t.Name}, {km} км, {paid.ToString("0.##", CultureInfo.InvariantCulture)} кг", Math.Max(t.Minimum, t.Base + paid * t.PerKg + paid * km / 1000 * t.PerKgKm)) };
			lines.AddRange(common);
			var days = t.ExtraDays + (int)Math.Ceiling(km / t.KmPerDay);
			result[t.Key] = Type(lines, days);
			if (door.Count > 0 && t.Key != "economy")
				result[t.Key == "express" ? "express_courier" : "standard_courier"] = Type(lines.Concat(door).ToList(), days + (pickUp ? 1 : 0));
		}
		return result;
	}

	static (decimal, List<(string Name, decimal Price)>, int) Type(List<(string Name, decimal Price)> lines, int days)
	{
		var rounded = lines.Select(l => (l.Name, Math.Round(l.Price, 2))).ToList();
		return (rounded.Sum(l => l.Item2), rounded, Math.Max(days, 1));
	}

	public string NewCode() => _random.Next(100000, 1000000).ToString();
	public string NewPassword() => "Tmp" + _random.Next(100000, 1000000);

	/// <summary>
	/// The sms, email and push channels only write the message to standard output and flush it, so
	/// confirmation codes and temporary passwords appear in the console; the real service delivers
	/// them to the phone or mailbox.
	/// </summary>
	public static void Send(string channel, string to, string text)
	{
		Console.Out.WriteLine($"{channel} to {to}: {text}");
		Console.Out.Flush();
	}
}
