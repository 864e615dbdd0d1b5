/*
 * Drives a registration screen. On load it fetches a country list from the web service, preselects
 * the entry with Code "RU", and shows that entry's flag, phone prefix and the ID fields that fit
 * both the country and the registrant type. The type starts as Legal and changes through the Ip
 * and Phys toggle buttons. A country is picked through a bottom-sheet NumberPicker whose done
 * button routes back into OnClick, and touching the city field starts CityActivity, whose pick is
 * read from a "city" JSON extra in OnNewIntent. Submitting builds a RegistryRequest on a worker
 * thread and either opens ConfirmCodeActivity or toasts the returned errors. _countrys and
 * _indexSelectCountry are shared by every path, and each change of type or country wipes the
 * inputs through ClearData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using Newtonsoft.Json;

using Shared.Models.Common;
using Shared.Requests;
using Shared.Responces;

using DalleVia.Models.Database;
using DalleVia.WebService;

using RalmeFen.Activity.Supers;

using SoftInput = Android.Views.SoftInput;

namespace RalmeFen.Activity
{
	/// <summary>
	/// SingleTask makes a later intent aimed at this activity reuse the running instance and arrive
	/// through OnNewIntent, where the city pick is read. AdjustResize lets the layout shrink while
	/// the soft keyboard is open.
	/// </summary>
	[Activity(Theme = "@style/MyCustomTheme", Label = "RalmeFen", Icon = "@drawable/icon", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize, LaunchMode = LaunchMode.SingleTask)]
	public class RegistryActivity : ReturnActivity, View.IOnClickListener, View.IOnTouchListener
	{
		#region Переменные

		/// <summary>
		/// Registrant-type toggles: each branch of OnClick marks exactly one of them Selected and
		/// mirrors that choice in UserType.
		/// </summary>
		private AppCompatButton _btnIp;
		private AppCompatButton _btnLegal;
		private AppCompatButton _btnPhis;

		private LinearLayout _countryInputLayout;
		private EditText _phoneInput;
		private AppCompatImageView _countryFlag;
		private TextInputEditText _country;

		private AppCompatTextView _titleInn;
		private AppCompatTextView _titleInnIp;
		private AppCompatTextView _phoneCode;

		/// <summary>
		/// Null until a fetch returns a non-empty list. _indexSelectCountry indexes into it; each
		/// successful fetch sets it to the "RU" entry and the picker's done button sets it to the
		/// chosen row.
		/// </summary>
		private List<Country> _countrys;
		private int _indexSelectCountry;
		/// <summary>
		/// Both are created anew each time SelectCountry opens the sheet. The done_button branch of
		/// OnClick reads _numberPicker.Value and dismisses _mBottomSheetDialog, so that branch
		/// depends on SelectCountry having run first.
		/// </summary>
		private NumberPicker _numberPicker;
		private BottomSheetDialog _mBottomSheetDialog;
		private AppCompatTextView _titleKpp;

		private AppCompatTextView _titleBin;

		private AppCompatTextView _titleUin;

		private TextInputEditText _inn;
		private TextInputEditText _bin;
		private TextInputEditText _kpp;
		private TextInputEditText _uin;
		private TextInputEditText _innIp;

		private TextInputEditText _emailInput;
		private TextInputEditText _organizationInput;
		private TextInputEditText _passwordInput;
		private TextInputEditText _confrimPasswordInput;

		private AppCompatButton _btnReg;

		private TextInputEditText _city;

		private TextInputEditText _iin;
		private AppCompatTextView _titleIin;

		private AppCompatTextView _titleOrganization;

		/// <summary>
		/// City chosen in CityActivity and parsed in OnNewIntent. It is reset to null by ClearData
		/// and by every non-null new intent, and its Code is sent as CityCode.
		/// </summary>
		private CityWithRegion _newCity;

		private AppCompatTextView _reg_title_label;

		#endregion Переменные
		
		#region Override опредения

		protected override bool IsShowLoader => true;

		protected override int ResourceId => Resource.Layout.activity_registry;

		protected override string TitleBar => "Регистрация";

		#endregion Override опредения

		#region Переменные типа регистрации

		/// <summary>
		/// Starts as Legal in InitDefaultData and is changed by the toggle buttons. It is sent to
		/// the server as its int value and steers VisibleInputByCountry and IsValid.
		/// </summary>
		private UserType UserType { get; set; }

		#endregion Переменные типа регистрации

		/// <summary>
		/// Fetches the countries and, only when the list is non-empty, stores it and points the
		/// selection at the "RU" entry; an empty result leaves both fields as they were.
		/// </summary>
		protected override void LoadAsyncElements()
		{
			base.LoadAsyncElements();
			(List<Country> countries, Error error) = WSRequestServices.GetCountries(true);

			if (countries != null && countries.Count > 0)
			{
				_countrys = countries;
				_indexSelectCountry = _countrys.FindIndex(c => c.Code == "RU");
			}
		}

		/// <summary>
		/// Applies the stored selection only when a list was loaded, so an empty fetch leaves the
		/// layout defaults on screen.
		/// </summary>
		protected override void SetDatasAfterLoad()
		{
			base.SetDatasAfterLoad();
			if (_countrys != null && _countrys.Count > 0)
			{
				Country country = _countrys[_indexSelectCountry];
				ApplyCountry(country);
			}
		}

		/// <summary>
		/// Shows flag, name and dialing prefix together, then redraws the ID fields, which also
		/// empties every input through ClearData. Example: Code "KZ" gives flag_kz and "+7".
		/// </summary>
		private void ApplyCountry(Country country)
		{
			_countryFlag.SetImageResource(GetResourceIdMapCountry(country));
			_country.Text = country.Name;
			_phoneCode.SetText(GetCountryPhoneCode(country), TextView.BufferType.Normal);

			VisibleInputByCountry(country);
		}

		/// <summary>
		/// Order matters: views must be found before listeners and defaults touch them, and
		/// UserType must be set before LoadMapCountry reaches VisibleInputByCountry. The method is
		/// async void because it overrides a void method, so the caller continues at the await.
		/// </summary>
		protected override async void LoadSyncElements()
		{
			base.LoadSyncElements();
			// Keeps the keyboard closed when the screen first opens.
			Window.SetSoftInputMode(SoftInput.StateHidden);
			InitControls();
			InitListener();
			InitDefaultData();

			// Awaited so that the progress dialog stays up until the country has been applied.
			await LoadMapCountry();
		}

		private void InitControls()
		{
			_btnIp = FindViewById<AppCompatButton>(Resource.Id.btn_ip);
			_btnLegal = FindViewById<AppCompatButton>(Resource.Id.btn_legal);
			_btnPhis = FindViewById<AppCompatButton>(Resource.Id.btn_phis);
			_btnReg = FindViewById<AppCompatButton>(Resource.Id.btn_reg);


			_countryInputLayout = FindViewById<LinearLayout>(Resource.Id.countryInputLayout);
			_phoneInput = FindViewById<EditText>(Resource.Id.phoneInput);
			_emailInput = FindViewById<TextInputEditText>(Resource.Id.emailInput);
			_organizationInput = FindViewById<TextInputEditText>(Resource.Id.organizationInput);
			_passwordInput = FindViewById<TextInputEditText>(Resource.Id.passwordInput);
			_confrimPasswordInput = FindViewById<TextInputEditText>(Resource.Id.confrimPasswordInput);
			_countryFlag = FindViewById<AppCompatImageView>(Resource.Id.countryFlag);
			_country = FindViewById<TextInputEditText>(Resource.Id.country);
			_phoneCode = FindViewById<AppCompatTextView>(Resource.Id.phoneCode);

			_titleOrganization = FindViewById<AppCompatTextView>(Resource.Id.title_organization);
			_titleInn = FindViewById<AppCompatTextView>(Resource.Id.title_inn);
			_titleIin = FindViewById<AppCompatTextView>(Resource.Id.title_iin);
			_titleInnIp = FindViewById<AppCompatTextView>(Resource.Id.title_inn_ip);
			_titleBin = FindViewById<AppCompatTextView>(Resource.Id.title_bin);
			_titleKpp = FindViewById<AppCompatTextView>(Resource.Id.title_kpp);
			_titleUin = FindViewById<AppCompatTextView>(Resource.Id.title_uin);

			_inn = FindViewById<TextInputEditText>(Resource.Id.inn);
			_iin = FindViewById<TextInputEditText>(Resource.Id.iin);
			_innIp = FindViewById<TextInputEditText>(Resource.Id.innIp);
			_bin = FindViewById<TextInputEditText>(Resource.Id.bin);
			_kpp = FindViewById<TextInputEditText>(Resource.Id.kpp);
			_uin = FindViewById<TextInputEditText>(Resource.Id.uin);

			_city = FindViewById<TextInputEditText>(Resource.Id.city);

			_reg_title_label = FindViewById<AppCompatTextView>(Resource.Id.reg_title_label);
		}

		private void InitListener()
		{
			_btnIp.SetOnClickListener(this);
			_btnLegal.SetOnClickListener(this);
			_btnPhis.SetOnClickListener(this);
			_countryInputLayout.SetOnClickListener(this);
			_country.SetOnClickListener(this);
			_btnReg.SetOnClickListener(this);

			_city.Clickable = true;
			_city.SetOnTouchListener(this);
		}

		private void InitDefaultData()
		{
			_btnLegal.Selected = true;
			UserType = UserType.Legal;
		}

		/// <summary>
		/// Shows a blocking progress dialog, fetches the countries on a thread-pool thread, and
		/// posts ApplyCountry to the UI thread because views are changed there. The dialog is
		/// dismissed once the awaited task finishes.
		/// </summary>
		private async Task LoadMapCountry()
		{
			ProgressDialog progressDialog = ProgressDialog.Show(this, string.Empty, "Пожалуйста, подождите...", true);

			await Task.Run(() =>
			{
				(List<Country> countries, Error error) = WSRequestServices.GetCountries(true);

				if (countries != null && countries.Count > 0)
				{
					_countrys = countries;
					_indexSelectCountry = _countrys.FindIndex(c => c.Code == "RU");
					// The chosen country is held in a local so the posted lambda applies that
					// exact entry.
					Country country = _countrys[_indexSelectCountry];
					RunOnUiThread(() => { ApplyCountry(country); });
				}
				// Hands the fetch error, which may be null, to the base class's TryShowError.
				TryShowError(error);
			});

			progressDialog.Dismiss();
		}

		/// <summary>
		/// One handler for the type toggles, the country field, the sheet's done button and the
		/// register button, dispatched on the view id. It is async void because the register branch
		/// awaits the request.
		/// </summary>
		public async void OnClick(View v)
		{
			switch (v.Id)
			{
				// Each type toggle clears the other two, sets UserType and redraws the ID fields
				// for the current country, which wipes typed input. Ip and Phys share the personal
				// name title and hint, Legal uses the organization ones, and only Phys uses the
				// singular screen title.
				case Resource.Id.btn_ip:
					_btnLegal.Selected = false;
					_btnIp.Selected = true;
					_btnPhis.Selected = false;

					UserType = UserType.Ip;

					// Skips the redraw while no country list has loaded.
					if (_countrys != null && _countrys.Count > 0)
					{
						VisibleInputByCountry(_countrys[_indexSelectCountry]);
					}

					_titleOrganization.SetText(Resource.String.register_name_ip);
					_reg_title_label.SetText(Resource.String.reg_title_plural);

					_organizationInput.SetHint(Resource.String.register_name_hint_ip);
					break;

				case Resource.Id.btn_legal:
					_btnLegal.Selected = true;
					_btnIp.Selected = false;
					_btnPhis.Selected = false;

					UserType = UserType.Legal;

					if (_countrys != null && _countrys.Count > 0)
					{
						VisibleInputByCountry(_countrys[_indexSelectCountry]);
					}

					_titleOrganization.SetText(Resource.String.register_name);
					_organizationInput.SetHint(Resource.String.register_name_hint);
					_reg_title_label.SetText(Resource.String.reg_title_plural);
					break;

				case Resource.Id.btn_phis:
					_btnLegal.Selected = false;
					_btnIp.Selected = false;
					_btnPhis.Selected = true;

					UserType = UserType.Phys;

					if (_countrys != null && _countrys.Count > 0)
					{
						VisibleInputByCountry(_countrys[_indexSelectCountry]);
					}

					_titleOrganization.SetText(Resource.String.register_name_ip);
					_organizationInput.SetHint(Resource.String.register_name_hint_ip);
					_reg_title_label.SetText(Resource.String.reg_title_singular);
					break;

				// Both the field and its surrounding layout open the picker. With no connection a
				// short toast is shown and nothing opens.
				case Resource.Id.country:
				case Resource.Id.countryInputLayout:
					if (!WSHttpClient.CheckInternet())
					{
						Toast.MakeText(this, "Не удалось найти соединения с интернетом.",
										 ToastLength.Short).Show();
						return;
					}
					SelectCountry();
					break;

				// Done button inside the bottom sheet, wired in SelectCountry. The chained
				// assignment stores the picker value as the new selection and uses it at once; for
				// example, row 3 selects _countrys[3].
				case Resource.Id.done_button:
					int selectedCountryIndex = _indexSelectCountry = _numberPicker.Value;

					Country selectCountry = _countrys[selectedCountryIndex];
					ApplyCountry(selectCountry);
					_mBottomSheetDialog.Dismiss();
					break;

				// Register flow: the keyboard is hidden first, then the connectivity and IsValid
				// checks run, and either of them returns early without sending a request.
				case Resource.Id.btn_reg:
					HideKeyboard(this);

					if (!WSHttpClient.CheckInternet())
					{
						Toast.MakeText(this, "Не удалось найти соединения с интернетом.",
									   ToastLength.Short).Show();
						return;
					}

					if (!IsValid())
					{
						return;
					}

					// Shown on the UI thread before the background work and dismissed after the
					// awaited task completes.
					ProgressDialog progressDialog = ProgressDialog.Show(this, string.Empty, "Пожалуйста, подождите...", true);

					await Task.Run(() =>
					{
						// Iin is sent only for "KZ", and Inn2 only for "RU", "AM" or "KG". The
						// other IDs are sent only when non-empty; fields that are hidden stay
						// empty because every redraw runs ClearData.
						Country country = _countrys[_indexSelectCountry];
						RegistryRequest request = new RegistryRequest
						{
							PhoneCountryCode = country.Code,
							Phone = _phoneInput.Text,
							Email = _emailInput.Text,
							Country = _countrys[_indexSelectCountry].Code,
							Name = _organizationInput.Text,
							Password = _passwordInput.Text,
							PasswordConfirm = _confrimPasswordInput.Text,
							Iin = country.Code == "KZ" ? _iin.Text : null,
							Inn2 = country.Code == "RU" || country.Code == "AM" || country.Code == "KG" ? _inn.Text : null,
							Inn3 = string.IsNullOrEmpty(_innIp.Text) ? null : _innIp.Text,
							Bin3 = string.IsNullOrEmpty(_bin.Text) ? null : _bin.Text,
							Kpp = string.IsNullOrEmpty(_kpp.Text) ? null : _kpp.Text,
							Unp2 = string.IsNullOrEmpty(_uin.Text) ? null : _uin.Text,
							CityCode = _newCity?.Code,
							Type = (int) UserType
						};

						(RegistryResponse result, Error error) = WSRequestServices.RegistryUser(request, true);
						
						// Success means no error and a message that is not blank. The message is
						// toasted and ConfirmCodeActivity is started with the client_id and
						// debitor_id extras.
						if (error == null && !string.IsNullOrEmpty(result.Message) && !string.IsNullOrWhiteSpace(result.Message))
						{
							RunOnUiThread(() =>
							{
								Toast = Toast.MakeText(this, result.Message, ToastLength.Long);
								Toast.Show();
							});
							Intent intent = new Intent(this, typeof(ConfirmCodeActivity));
							intent.PutExtra("client_id", result.ClientId);
							intent.PutExtra("debitor_id", result.DebitorId);
							StartActivity(intent);
						}
						else if (error == null)
						{
							// Validate maps keys to lists of error strings. The nested Aggregate
							// joins every string of every key in enumeration order, each followed
							// by a newline; for example, {"email":["a"],"phone":["b","c"]} gives
							// "a\nb\nc\n".
							if (result.Validate?.Count > 0)
							{
								string message = result.Validate.Keys.Aggregate(string.Empty, (errorsText, validKey) =>
									result.Validate[validKey].Aggregate(errorsText, (text, validError) => text + validError + "\n"));
								RunOnUiThread(() =>
								{
									Toast = Toast.MakeText(this, message, ToastLength.Long);
									Toast.Show();
								});
							}
							else
							{
								// No message and no validation entries: a generic text is shown,
								// replaced by the error's description when there is one.
								RunOnUiThread(() =>
								{
									string message = "Неизвестная ошибка. Сообщите, пожалуйста в поддержку";
									if (error?.ErrorDescription != null)
									{
										message = error.ErrorDescription;
									}
									Toast = Toast.MakeText(this, message, ToastLength.Long);
									Toast.Show();
								});
							}
						}
						else
						{
							// The service returned an error, so its ErrorDescription is shown, or
							// the generic text when the description is null.
							RunOnUiThread(() =>
							{
								string message = "Неизвестная ошибка. Сообщите, пожалуйста в поддержку";
								if (error?.ErrorDescription != null)
								{
									message = error.ErrorDescription;
								}
								Toast = Toast.MakeText(this, message, ToastLength.Long);
								Toast.Show();
							});
						}
					});

					progressDialog.Dismiss();

					break;
			}
		}

		/// <summary>
		/// Returns without showing anything when no countries are loaded. Otherwise it builds a new
		/// sheet whose picker shows country names over the range 0 to Count-1, so each value is an
		/// index into _countrys; with 8 countries the values are 0 to 7. The picker starts on the
		/// current selection.
		/// </summary>
		private void SelectCountry()
		{
			if (_countrys == null || _countrys.Count == 0)
			{
				return ;
			}

			_mBottomSheetDialog = new BottomSheetDialog(this);
			View sheetView = LayoutInflater.Inflate(Resource.Layout.country_number_picker, null);

			_numberPicker = sheetView.FindViewById<NumberPicker>(Resource.Id.number_picker);
			AppCompatTextView doneButton = sheetView.FindViewById<AppCompatTextView>(Resource.Id.done_button);

			List<string> countryNames = _countrys.Select(c => c.Name).ToList();

			// Range and start value are set only when the layout holds the picker.
			if (_numberPicker != null)
			{
				_numberPicker.SetDisplayedValues(countryNames.ToArray());
				_numberPicker.MinValue = 0;
				_numberPicker.MaxValue = _countrys.Count - 1;
				_numberPicker.Value = _indexSelectCountry;
			}

			doneButton.SetOnClickListener(this);

			_mBottomSheetDialog.SetContentView(sheetView);
			_mBottomSheetDialog.Show();
		}

		/// <summary>
		/// Maps a country code to its flag drawable; any other code gives 0, which is not a
		/// drawable id.
		/// </summary>
		private int GetResourceIdMapCountry(Country country)
		{
			switch (country.Code)
			{
				case "AB":
					return Resource.Drawable.flag_ab;
				case "AM":
					return Resource.Drawable.flag_am;
				case "BY":
					return Resource.Drawable.flag_by;
				case "CN":
					return Resource.Drawable.flag_cn;
				case "DE":
					return Resource.Drawable.flag_de;
				case "KG":
					return Resource.Drawable.flag_kg;
				case "KZ":
					return Resource.Drawable.flag_kz;
				case "RU":
					return Resource.Drawable.flag_ru;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Prefix text shown beside the phone field; the request carries the country Code, not this
		/// text. Codes outside the list fall back to "+7", the same as "KZ" and "RU".
		/// </summary>
		private string GetCountryPhoneCode(Country country)
		{
			switch (country.Code)
			{
				case "AB":
					return "+840";
				case "AM":
					return "+374";
				case "BY":
					return "+375";
				case "CN":
					return "+86";
				case "DE":
					return "+49";
				case "KG":
					return "+996";
				case "KZ":
					return "+7";
				case "RU":
					return "+7";
				default:
					return "+7";
			}
		}

		/// <summary>
		/// Ip shows IIN for "KZ", UIN for "BY" and the Ip INN for "RU", "AM" or "KG". Legal shows
		/// INN for "RU", "AM" or "KG", UIN for "BY", BIN for "KZ" and KPP only for "RU". Phys hides
		/// them all. Example: Legal with "RU" shows INN and KPP only. Each branch starts with
		/// ClearData, so switching type or country discards typed data.
		/// </summary>
		private void VisibleInputByCountry(Country country)
		{
			switch (UserType)
			{
				case UserType.Ip:
					ClearData();

					_titleIin.Visibility = country.Code == "KZ" ? ViewStates.Visible : ViewStates.Gone;
					_iin.Visibility = country.Code == "KZ" ? ViewStates.Visible : ViewStates.Gone;

					_titleUin.Visibility = country.Code == "BY" ? ViewStates.Visible : ViewStates.Gone;
					_uin.Visibility = country.Code == "BY" ? ViewStates.Visible : ViewStates.Gone;

					bool isShowInn = country.Code == "RU" || country.Code == "AM" || country.Code == "KG";
					_innIp.Visibility = isShowInn? ViewStates.Visible : ViewStates.Gone ;
					_titleInnIp.Visibility = isShowInn? ViewStates.Visible : ViewStates.Gone ;

					_titleBin.Visibility = ViewStates.Gone;
					_bin.Visibility = ViewStates.Gone;

					_titleKpp.Visibility = ViewStates.Gone;
					_kpp.Visibility = ViewStates.Gone;

					_titleInn.Visibility = ViewStates.Gone;
					_inn.Visibility = ViewStates.Gone;
					break;
				case UserType.Legal:
					ClearData();

					bool isShowNotIpInn = country.Code == "RU" || country.Code == "AM" || country.Code == "KG";
					_titleInn.Visibility = isShowNotIpInn ? ViewStates.Visible : ViewStates.Gone;
					_inn.Visibility = isShowNotIpInn ? ViewStates.Visible : ViewStates.Gone;

					_titleUin.Visibility = country.Code == "BY" ? ViewStates.Visible : ViewStates.Gone;
					_uin.Visibility = country.Code == "BY" ? ViewStates.Visible : ViewStates.Gone;

					_innIp.Visibility = ViewStates.Gone;
					_titleInnIp.Visibility = ViewStates.Gone;

					_titleIin.Visibility = ViewStates.Gone;
					_iin.Visibility = ViewStates.Gone;

					_titleBin.Visibility = country.Code == "KZ" ? ViewStates.Visible : ViewStates.Gone;
					_bin.Visibility = country.Code == "KZ" ? ViewStates.Visible : ViewStates.Gone;

					_titleKpp.Visibility = country.Code == "RU" ? ViewStates.Visible : ViewStates.Gone;
					_kpp.Visibility = country.Code == "RU" ? ViewStates.Visible : ViewStates.Gone;
					break;
				case UserType.Phys:
					ClearData();

					_titleInn.Visibility = ViewStates.Gone;
					_inn.Visibility = ViewStates.Gone;

					_titleUin.Visibility = ViewStates.Gone;
					_uin.Visibility = ViewStates.Gone;

					_innIp.Visibility = ViewStates.Gone;
					_titleInnIp.Visibility = ViewStates.Gone;

					_titleBin.Visibility = ViewStates.Gone;
					_bin.Visibility = ViewStates.Gone;

					_titleKpp.Visibility =  ViewStates.Gone;
					_kpp.Visibility = ViewStates.Gone;

					_titleIin.Visibility = ViewStates.Gone;
					_iin.Visibility = ViewStates.Gone;
					break;
			}
		}

		/// <summary>
		/// Empties the ID fields, phone, email, name, both passwords and the city text, and drops
		/// the chosen city, so the request can only carry a CityCode picked after this point.
		/// </summary>
		private void ClearData()
		{
			_inn.SetText(string.Empty, TextView.BufferType.Normal);
			_innIp.SetText(string.Empty, TextView.BufferType.Normal);
			_bin.SetText(string.Empty, TextView.BufferType.Normal);
			_kpp.SetText(string.Empty, TextView.BufferType.Normal);
			_uin.SetText(string.Empty, TextView.BufferType.Normal);

			_phoneInput.SetText(string.Empty, TextView.BufferType.Normal);
			_emailInput.SetText(string.Empty, TextView.BufferType.Normal);
			_organizationInput.SetText(string.Empty, TextView.BufferType.Normal);
			_passwordInput.SetText(string.Empty, TextView.BufferType.Normal);
			_confrimPasswordInput.SetText(string.Empty, TextView.BufferType.Normal);

			_city.SetText(string.Empty, TextView.BufferType.Normal);
			_newCity = null;
		}

		/// <summary>
		/// The only local rule: a non-Phys registration for "AB" is rejected with a toast, while
		/// Phys passes for every country. It returns false without a message when no countries are
		/// loaded.
		/// </summary>
		private bool IsValid()
		{
			string message = string.Empty;

			if (_countrys == null || _countrys.Count == 0)
			{
				return false;
			}

			Country country = _countrys[_indexSelectCountry];
			if (UserType != UserType.Phys && country.Code == "AB")
			{
				message = "Регистрация для вашей страны не доступна";
			}

			if (string.IsNullOrEmpty(message))
			{
				return true;
			}

			RunOnUiThread(() =>
			{
				Toast = Toast.MakeText(this, message, ToastLength.Long);
				Toast.Show();
			});

			return false;
		}

		/// <summary>
		/// Makes the touch events of one gesture open CityActivity only once. It is reset in
		/// OnResume and OnNewIntent when the user comes back.
		/// </summary>
		private bool IsShowDialog { get; set; }

		/// <summary>
		/// Passes the current city code and the selected country code when they are known.
		/// Returning false leaves the event unconsumed, so the field still handles it normally.
		/// </summary>
		public bool OnTouch(View v, MotionEvent e)
		{
			if (IsShowDialog)
			{
				return false;
			}

			IsShowDialog = true;

			Intent intent = new Intent(this, typeof(CityActivity));
			if (_newCity != null)
			{
				intent.PutExtra("city_code", _newCity?.Code);
			}
			if (_countrys != null && _countrys.Count > 0)
			{
				intent.PutExtra("country_code", _countrys[_indexSelectCountry].Code);
			}
			StartActivity(intent);

			return false;
		}

		/// <summary>
		/// When nothing has focus, a new view made for the activity supplies the window token
		/// passed to HideSoftInputFromWindow.
		/// </summary>
		public static void HideKeyboard(Android.App.Activity activity)
		{
			InputMethodManager inputManager = (InputMethodManager) activity.GetSystemService(InputMethodService);
			View currentFocusedView = activity.CurrentFocus ?? new View(activity);
			inputManager.HideSoftInputFromWindow(currentFocusedView.WindowToken, HideSoftInputFlags.None);
		}
		
		/// <summary>
		/// The keyboard is hidden before leaving so it does not stay open over the previous screen.
		/// </summary>
		public override void OnBackPressed()
		{
			HideKeyboard(this);
			base.OnBackPressed();
		}

		public override void ProgrammingBackButton()
		{
			HideKeyboard(this);
			base.ProgrammingBackButton();
		}

		protected override void OnResume()
		{
			base.OnResume();
			IsShowDialog = false;
		}

		/// <summary>
		/// Any non-null intent first clears _newCity. Only a non-blank "city" extra is deserialized
		/// and shown by full name, so an intent without it leaves _newCity null.
		/// </summary>
		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);
			IsShowDialog = false;

			if (intent != null)
			{
				_newCity = null;
				string cityJson = intent.GetStringExtra("city");
				if (!string.IsNullOrEmpty(cityJson) && !string.IsNullOrWhiteSpace(cityJson))
				{
					_newCity = JsonConvert.DeserializeObject<CityWithRegion>(cityJson);
					_city.SetText(_newCity != null ? _newCity.GetFullName() : string.Empty, TextView.BufferType.Normal);
				}
			}
		}
	}
}
