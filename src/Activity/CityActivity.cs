/*
 * Lets the user pick a city. LoadSyncElements reads the current city and country codes from the
 * intent and wires up the search box. LoadAsyncElements builds the city list from the JSON in the
 * local GetKladr record, or from the web service when that yields nothing, and pairs each city
 * with its region. SetDatasAfterLoad renders the list. ShowCities filters again on every text
 * change and swaps in a new adapter. Tapping a row hands the city as JSON to RegistryActivity and
 * closes this screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

using Newtonsoft.Json;

using Shared.Models.Common;
using Shared.WSSettings;

using DalleVia.Models.Database;
using DalleVia.WebService;

using RalmeFen.Activity.Supers;
using RalmeFen.Holders;

namespace RalmeFen.Activity
{
	[Activity(Theme = "@style/MyCustomTheme", Label = "RalmeFen", Icon = "@drawable/icon", ScreenOrientation = ScreenOrientation.Portrait)]
	public class CityActivity : ReturnActivity
	{
		private EditText _search;
		private RecyclerView _cityList;
		private TextView _notFind;

		private string _cityCode;
		private string _countryCode;
		/// <summary>
		/// Starts empty, so a text change before loading finishes filters an empty list instead of
		/// failing.
		/// </summary>
		private List<CityWithRegion> _cities = new List<CityWithRegion>();
		private CityWithRegion _selectedCity;

		protected override bool IsShowLoader => true;

		protected override int ResourceId => Resource.Layout.activity_city;

		protected override string TitleBar => WSString.EnterCityHint;

		protected override void LoadSyncElements()
		{
			base.LoadSyncElements();
			_cityCode = Intent.GetStringExtra("city_code");
			// Without a country_code extra, only cities whose Country_code is "RU" are listed.
			_countryCode = Intent.GetStringExtra("country_code") ?? "RU";

			_search = FindViewById<EditText>(Resource.Id.city_search);
			_search.TextChanged += (sender, e) => ShowCities();
			_cityList = FindViewById<RecyclerView>(Resource.Id.city_list);
			_cityList.SetLayoutManager(new LinearLayoutManager(this));
			_notFind = FindViewById<TextView>(Resource.Id.city_not_find);
		}

		protected override void LoadAsyncElements()
		{
			base.LoadAsyncElements();
			List<City> cities = null;
			try
			{
				// A missing record gives an empty string, which deserializes to null, and
				// malformed JSON is swallowed by the empty catch; in both cases the web service
				// below is asked instead.
				cities = JsonConvert.DeserializeObject<List<City>>(LocalDb.GetKladr()?.CitiesJson ?? string.Empty);
			}
			catch (Exception)
			{ }

			if (cities == null || cities.Count == 0)
			{
				(List<City> result, Error error) = WSRequestServices.GetCities(true);
				TryShowError(error);
				// Errors are shown but not fatal: a failed request leaves an empty list.
				cities = result ?? new List<City>();
			}

			(List<Region> regions, Error regionsError) = WSRequestServices.GetRegions(true);
			TryShowError(regionsError);
			regions = regions ?? new List<Region>();

			// Cities of other countries are dropped. A city whose region is not found is wrapped
			// with a null region. The result is sorted by the full name from GetFullName.
			_cities = cities
				.Where(c => c.Country_code == _countryCode)
				.Select(c => new CityWithRegion(c, regions.FirstOrDefault(r => r.Code == c.Region_code && r.Country_code == c.Country_code)))
				.OrderBy(c => c.GetFullName())
				.ToList();
			// Null when no city has the incoming code, for example when no city_code extra was
			// passed.
			_selectedCity = _cities.FirstOrDefault(c => c.Code == _cityCode);
		}

		protected override void SetDatasAfterLoad()
		{
			base.SetDatasAfterLoad();
			ShowCities();
		}

		private void ShowCities()
		{
			string text = _search.Text?.Trim() ?? string.Empty;
			List<CityWithRegion> found = _cities
				.Where(c => string.IsNullOrEmpty(text) || c.GetFullName().IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0)
				.ToList();

			// A new adapter is created per keystroke, and the selected city goes with it so each
			// row can compare itself to it.
			_cityList.SetAdapter(new CityAdapter(this, found, _selectedCity, OnCitySelected));
			_notFind.Visibility = found.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
		}

		private void OnCitySelected(CityWithRegion city)
		{
			if (city == null)
			{
				return;
			}

			// Finish after StartActivity removes this screen, so going back from RegistryActivity
			// does not return here.
			Intent intent = new Intent(this, typeof(RegistryActivity));
			intent.PutExtra("city", JsonConvert.SerializeObject(city));
			StartActivity(intent);
			Finish();
		}

		/// <summary>
		/// Holds the filtered copy made by ShowCities, so ItemCount is the number of matches; each
		/// row is bound through CityHolder.Bind with the shared selection and callback.
		/// </summary>
		private class CityAdapter : RecyclerView.Adapter
		{
			private readonly Context _context;
			private readonly List<CityWithRegion> _cities;
			private readonly CityWithRegion _selectedCity;
			private readonly Action<CityWithRegion> _selectCity;

			public CityAdapter(Context context, List<CityWithRegion> cities, CityWithRegion selectedCity, Action<CityWithRegion> selectCity)
			{
				_context = context;
				_cities = cities;
				_selectedCity = selectedCity;
				_selectCity = selectCity;
			}

			public override int ItemCount => _cities.Count;

			public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
			{
				((CityHolder) holder).Bind(_context, _cities[position], _selectedCity, _selectCity);
			}

			public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
			{
				// attachToRoot is false because the RecyclerView attaches the row itself.
				View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.city_item, parent, false);
				return new CityHolder(itemView);
			}
		}
	}
}
