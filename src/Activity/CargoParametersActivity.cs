/*
 * Edits the cargo parameters used by the cost calculator: length, width, height and volume as
 * decimals, weight, number of places and declared value as integers, plus a cargo type picked from
 * the list returned by the insurance companies service. The dimension and volume inputs keep each
 * other in step, guarded by focus so that text set in code does not start an update loop. On apply
 * the form is validated, the raw texts are saved to the local database, the chosen type's code and
 * name go to the "CargoType" shared preferences, and CalculatorActivity is brought back.
 * Previously saved parameters, if any, are loaded into the inputs when the screen opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Shared.Models.Calculator.InsuranceCompanies;
using DalleVia.Models;
using DalleVia.Models.Database;
using DalleVia.WebService;
using AlertDialog = Android.App.AlertDialog;
using Android.Support.V4.Content.Res;
using Android.Support.V4.Graphics.Drawable;
using Java.Security;
using RalmeFen.Activity.Supers;
using RalmeFen.Helpers;
using DalleVia.Helpers;
using Application = Android.App.Application;

namespace RalmeFen.Activity
{
    [Activity(Theme = "@style/MyCustomTheme", ScreenOrientation = ScreenOrientation.Portrait, Label = "RalmeFen", Icon = "@drawable/icon", WindowSoftInputMode = SoftInput.StateHidden)]
    public class CargoParametersActivity : ReturnActivity
    {
        #region Elements of view

        protected override int ResourceId => Resource.Layout.CargoParametersActivity;

        protected override string TitleBar => "Параметры груза";

        /// <summary>
        /// Dimension inputs; editing any of them recomputes _amount through SetAmount.
        /// </summary>
        private InputWithCleverKeyboard _length;
        private InputWithCleverKeyboard _width;
        private InputWithCleverKeyboard _heigth;
        /// <summary>
        /// Volume input; while it has focus, editing it rewrites the three dimensions as the sides
        /// of a cube of that volume.
        /// </summary>
        private InputWithCleverKeyboard _amount;

        private InputWithCleverKeyboard _weigth;
        private InputWithCleverKeyboard _quantity;
        private InputWithCleverKeyboard _value;

        /// <summary>
        /// Clear buttons, one per input; each is visible only while its input holds text.
        /// </summary>
        private ImageButton _lengthImageButton;
        private ImageButton _widthImageButton;
        private ImageButton _heigthImageButton;
        private ImageButton _weigthImageButton;
        private ImageButton _quantityImageButton;
        private ImageButton _valueImageButton;
        private ImageButton _amountImageButton;


        private TextView _typeTextView;
        private Button _apply;


        #endregion Elements of view

        /// <summary>
        /// Last saved parameters from the local database; replaced by a new model on apply.
        /// </summary>
        private Shared.Models.Calculator.LocalDbModels.CargoParametersModel _parameters;
        /// <summary>
        /// Insurance companies answer loaded in LoadAsyncElements; its Cargo_type list feeds the
        /// type picker and the preselection.
        /// </summary>
        private InsuranceCompaniesAnswer _insuranceCompanies;
        /// <summary>
        /// Selected cargo type; apply is refused while it is null.
        /// </summary>
        private CargoType _type;
        /// <summary>
        /// Type name saved on the last apply, used for the label and to preselect _type.
        /// </summary>
        private string _cargoTypeName;
        public string Value { get; set; }

        protected override void LoadSyncElements()
        {
            base.LoadSyncElements();
            SetColorToolBar();

            _parameters = LocalDb.GetCargoParameters();

            _length = FindViewById<InputWithCleverKeyboard>(Resource.Id.calculator_cargo_param_lengthInput);
            // The handlers read the clear button fields only when they fire, so the buttons can be
            // looked up further down.
            _length.TextChanged += (sender, args) =>  // событие в изменение длины
            {
                SetAmount();
                SetVisibleClearBtn(_lengthImageButton, string.IsNullOrEmpty(_length.Text));
            };
            _width = FindViewById<InputWithCleverKeyboard>(Resource.Id.calculator_cargo_param_widthInput);
            _width.TextChanged += (sender, args) =>  // событие в изменение ширины
            {
                SetAmount();
                SetVisibleClearBtn(_widthImageButton, string.IsNullOrEmpty(_width.Text));
            };
            _heigth = FindViewById<InputWithCleverKeyboard>(Resource.Id.calculator_cargo_param_heightInput);
            _heigth.TextChanged += (sender, args) =>  // событие в изменение высоты
            {
                SetAmount();
                SetVisibleClearBtn(_heigthImageButton, string.IsNullOrEmpty(_heigth.Text));
            };


            _amount = FindViewById<InputWithCleverKeyboard>(Resource.Id.calculator_cargo_param_cargoInput);
            _amount.TextChanged += (sender, args) =>
            {
                AmountOnTextChanged(sender, args);               // событие в изменение объема
            };

            _weigth = FindViewById<InputWithCleverKeyboard>(Resource.Id.calculator_cargo_param_weightInput);
            _weigth.TextChanged += (sender, args) =>    // событие в изменение веса
            {
                SetVisibleClearBtn(_weigthImageButton, string.IsNullOrEmpty(_weigth.Text));
            };
            _quantity = FindViewById<InputWithCleverKeyboard>(Resource.Id.calculator_cargo_param_quantInput);
            _quantity.TextChanged += (sender, args) =>  // изменение кол-ва мест
            {
                SetVisibleClearBtn(_quantityImageButton, string.IsNullOrEmpty(_quantity.Text));
            };
            _value = FindViewById<InputWithCleverKeyboard>(Resource.Id.calculator_cargo_param_priceInput);
            _value.TextChanged += (sender, args) =>  // событие в изменение объявленной суммы
            {
                SetVisibleClearBtn(_valueImageButton, string.IsNullOrEmpty(_value.Text));
            };
            _lengthImageButton = FindViewById<ImageButton>(Resource.Id.calculator_cargo_param_lengthDeleteBtn);
            // Clearing an input raises its TextChanged, which hides its clear button again and,
            // for a dimension, goes through SetAmount once more.
            _lengthImageButton.Click += (sender, args) =>
            {
                SetAmount();
                _length.Text = string.Empty;
            };
            _widthImageButton = FindViewById<ImageButton>(Resource.Id.calculator_cargo_param_widthDeleteBtn);
            _widthImageButton.Click += (sender, args) =>
            {
                SetAmount();
                _width.Text = string.Empty;
            };
            _heigthImageButton = FindViewById<ImageButton>(Resource.Id.calculator_cargo_param_heightDeleteBtn);
            _heigthImageButton.Click += (sender, args) =>
            {
                SetAmount();
                _heigth.Text = string.Empty;
            };
            _weigthImageButton = FindViewById<ImageButton>(Resource.Id.calculator_cargo_param_weightDeleteBtn);
            _weigthImageButton.Click += (sender, args) =>
                _weigth.Text = string.Empty;
            _quantityImageButton = FindViewById<ImageButton>(Resource.Id.calculator_cargo_param_quantDeleteBtn);
            _quantityImageButton.Click += (sender, args) =>
                _quantity.Text = string.Empty;
            _valueImageButton = FindViewById<ImageButton>(Resource.Id.calculator_cargo_param_priceDeleteBtn);
            _valueImageButton.Click += (sender, args) =>
                _value.Text = string.Empty;
            _amountImageButton = FindViewById<ImageButton>(Resource.Id.calculator_cargo_param_cargoDeleteBtn);
            _amountImageButton.Click += (sender, args) =>
                _amount.Text = string.Empty;

            var dimensionBtn = FindViewById<LinearLayout>(Resource.Id.calculator_cargo_param_dimensionBtn);
            dimensionBtn.Click += (sender, args) => OnShowSelectorClicked();

            _typeTextView = FindViewById<TextView>(Resource.Id.calculator_cargo_param_typeText);
            
            // Same preferences file that OnApplyBtnClick writes; when no name is stored, the label
            // shows the default type text.
            var storage = Android.App.Application.Context.GetSharedPreferences("CargoType", FileCreationMode.Private);
            _cargoTypeName = storage.GetString("cargoTypeName", "").Trim();


            if (!string.IsNullOrEmpty(_cargoTypeName))
            {
                // Appends to the caption the layout already put in the label, so it reads as that
                // caption, a colon and the type name.
                _typeTextView.Text = _typeTextView.Text + " : " + _cargoTypeName;
            }
            else
            {
                _typeTextView.Text =_typeTextView.Text + " : "+ "Без особых условий";
            }
            
            // With nothing saved, all inputs start empty and every clear button starts hidden;
            // otherwise SetSaveData fills the inputs and their TextChanged handlers show the
            // buttons.
            if (_parameters == null)
            {
                _lengthImageButton.Visibility = ViewStates.Gone;
                _widthImageButton.Visibility = ViewStates.Gone;
                _heigthImageButton.Visibility = ViewStates.Gone;
                _weigthImageButton.Visibility = ViewStates.Gone;
                _quantityImageButton.Visibility = ViewStates.Gone;
                _valueImageButton.Visibility = ViewStates.Gone;
                _amountImageButton.Visibility = ViewStates.Gone;
            }   

            _apply = FindViewById<Button>(Resource.Id.calculator_cargo_param_saveBtn);
            _apply.Click += OnApplyBtnClick;

            if (_parameters != null)
            {
                SetSaveData();
            }
        }

        private void OnShowSelectorClicked()
        {
            // The picker does nothing until the insurance data has loaded with a type list.
            if (_insuranceCompanies?.Cargo_type == null)
                return;

            string[] types = _insuranceCompanies.Cargo_type.Select(c => c.Name).ToArray();
            /* Диалог, в котором перечислены варианты */
            new AlertDialog.Builder(this)
                /* Заголовок диалога */
                .SetTitle("Выберите тип груза")
                .SetCancelable(true)
                .SetItems(types, (sender, args) =>
                {
                    string type = types[args.Which];
                    _typeTextView.Text = "Тип груза : " + type;
                    // The type is looked up by name, so when names are duplicated the first match
                    // wins.
                    _type = _insuranceCompanies.Cargo_type.FirstOrDefault(c => c.Name == type);
                })
                .Create()
                .Show();
        }

        protected override void LoadAsyncElements()
        {
            base.LoadAsyncElements();
            LoadParam();

            // Preselects the type whose name matches the saved one ignoring case, or the default
            // name when nothing was saved; if the list did not load or nothing matches, _type
            // stays null and apply will ask for a type.
            _type = _insuranceCompanies?.Cargo_type?.FirstOrDefault(c=>c.Name?.ToLower()== (string.IsNullOrEmpty(_cargoTypeName) ? "без особых условий" : _cargoTypeName.ToLower()));
        }
        private void LoadParam()
        {
            // The flag passed to the service is whether no user is signed in.
            LocalUser user = AuthorizeHelper.GetCurrentUser();
            (InsuranceCompaniesAnswer answer, Error error) = WSRequestServices.GetInsuranceCompanies(user == null);
            TryShowError(error);

            _insuranceCompanies = answer;
        }

        private void AmountOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            SetVisibleClearBtn(_amountImageButton, string.IsNullOrEmpty(_amount.Text));

            // Reacts only while the volume input has focus, so volume text written by SetAmount
            // does not rewrite the dimensions.
            if (sender is InputWithCleverKeyboard input && input.IsFocus)
            {
                // Clearing the volume clears all three dimensions.
                if (string.IsNullOrEmpty(input.Text))
                {
                    _heigth.Text = string.Empty;
                    _width.Text = string.Empty;
                    _length.Text = string.Empty;
                    return;
                }

                // Volume is parsed with ru-RU rules after turning "." into ","; its cube root
                // times 100 gives equal sides, the inverse of SetAmount dividing by 1,000,000
                // (100³). Example: "0.125" becomes 0,125, whose cube root is 0.5, times 100 is 50,
                // written as "50.00" into each dimension.
                if (decimal.TryParse(input.Text.Replace(".", ","),
                        style: System.Globalization.NumberStyles.AllowDecimalPoint,
                        provider: new System.Globalization.CultureInfo("ru-RU"),
                        result: out var volume))
                {
                    var sideLength = Math.Pow((double) volume, 1d / 3) * 100;
                    _heigth.Text = sideLength.ToString("F").Replace(",",".");
                    _width.Text = sideLength.ToString("F").Replace(",", ".");
                    _length.Text = sideLength.ToString("F").Replace(",", ".");
                }
            }
        }

        private void SetAmount()
        {
            // Runs only while a dimension input has focus, so dimensions written by
            // AmountOnTextChanged or SetSaveData do not overwrite the volume.
            if(!_length.IsFocus && !_width.IsFocus && !_heigth.IsFocus)
                return;

            try
            {
                // Volume is filled only when all three dimensions are present; otherwise it is
                // cleared.
                if (!string.IsNullOrEmpty(_length.Text) 
                    && !string.IsNullOrEmpty(_width.Text) 
                    && !string.IsNullOrEmpty(_heigth.Text))
                {
                    // Dimensions are parsed invariantly after turning "," into "."; text that
                    // still fails throws into the empty catch and leaves the volume as it was.
                    var length = decimal.Parse(_length.Text.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                    var widht = decimal.Parse(_width.Text.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                    var heigth = decimal.Parse(_heigth.Text.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                    var volume = new List<decimal>() {length, widht, heigth}.Aggregate(decimal.One, (product, dimension) => product * dimension);
                
                    // Example: 120 × 80 × 100 = 960000, divided by 1,000,000 gives 0.96, written
                    // as "0,96".
                    _amount.Text = (volume / new decimal(1000000)).ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(".", ",");
                }
                else
                {
                    _amount.Text = string.Empty;
                }
            }
            catch (Exception exception)
            {
            }
        }

        private void SetVisibleClearBtn(ImageButton imageButton, bool hide)
        {
            // hide is true when the input is empty.
            imageButton.Visibility = hide ? ViewStates.Gone : ViewStates.Visible;
        }

        private void OnApplyBtnClick(object sender, EventArgs e)
        {
            try
            {
                // Each number is checked with the current culture after turning "." into ","; any
                // failure, or no cargo type chosen, stops here and marks the fields.
                if (!decimal.TryParse(_length.Text.Replace(".", ","), out _) ||
                    !decimal.TryParse(_width.Text.Replace(".", ","), out _) ||
                    !decimal.TryParse(_heigth.Text.Replace(".", ","), out _) ||
                    !decimal.TryParse(_amount.Text.Replace(".", ","), out _) ||
                    !int.TryParse(_weigth.Text, out _) ||
                    !int.TryParse(_quantity.Text, out _) ||
                    !int.TryParse(_value.Text, out _) ||
                    _type == null)
                {
                    SetError();
                    return;
                }

                // Stores the texts as typed, not the parsed values, so CalculatorResultActivity
                // parses them again.
                _parameters = new Shared.Models.Calculator.LocalDbModels.CargoParametersModel
                {
                    Length = _length.Text,
                    Width = _width.Text,
                    Heigth = _heigth.Text,
                    Amount = _amount.Text,

                    Weigth = _weigth.Text,
                    Quantity = _quantity.Text,
                    Value = _value.Text
                };
                // Commit writes synchronously, so the code later read by CalculatorResultActivity
                // and the name shown here next time are stored before leaving.
                ISharedPreferences storage = Android.App.Application.Context.GetSharedPreferences("CargoType", FileCreationMode.Private);
                ISharedPreferencesEditor editor = storage.Edit();
                editor.PutString("cargoType", _type.Code);
                editor.PutString("cargoTypeName", _type.Name);
                editor.Commit();

                LocalDb.SaveItem(_parameters);
                Intent intent = new Intent(this, typeof(CalculatorActivity));
                // ClearTop returns to a CalculatorActivity already in the task and removes the
                // screens above it, this one included.
                intent.SetFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
                KeyboardHelper.HideKeyboard(this);
            }
            catch(Exception exception)
            {
                // Any exception while saving also ends here, where SetError may find no bad number
                // to name.
                SetError();
            }
        }

        private void SetError()
        {
            // Each getter builds a fresh list from the current texts, so the checks see what is on
            // screen now.
            var errors = DecimalFields;
            errors.ForEach(w =>
            {
                if (!decimal.TryParse(w.Number.Replace(".", ","), out _))
                    w.IsError = true;
            });

            var intErrors = IntFields;
            intErrors.ForEach(w =>
            {
                // Integer fields get the same "." to "," swap, so "5.0" becomes "5,0" and is
                // marked as an error.
                if (!int.TryParse(w.Number.Replace(".", ","), out _))
                    w.IsError = true;
            });
            errors.AddRange(intErrors);

            // The toast names only the first bad field, in order length, width, height, volume,
            // weight, places, declared value; the missing-type message appears only when all
            // numbers parse.
            if (errors.Any(w => w.IsError))
            {
                var error = errors.First(w => w.IsError);
                Toast.MakeText(this, $"Поле {error.Message} не заполнено или заполнено неправильно", ToastLength.Short).Show();
            }
            else if (_type == null)
            {
                Toast.MakeText(this, $"Поле Тип груза не заполнено", ToastLength.Short).Show();
            }

            // Every bad input is marked, and the type label turns red whenever no type is chosen.
            errors.Where(w => w.IsError).ToList().ForEach(w => w.Input.SetError());
            if (_type == null)
                _typeTextView.SetTextColor(Color.Red);
        }

        private List<Errors> DecimalFields
        {
            get
            {
                return new List<Errors>
                {
                    new Errors(_length.Text,"Длина", _length, false),
                    new Errors(_width.Text,"Ширина", _width, false),
                    new Errors(_heigth.Text,"Высота", _heigth, false),
                    new Errors(_amount.Text,"Объем", _amount, false)
                };
            }
        }

        private List<Errors> IntFields
        {
            get
            {
                return new List<Errors>
                {
                    new Errors(_weigth.Text,"Вес", _weigth, false),
                    new Errors(_quantity.Text,"Количество грузомест", _quantity, false),
                    new Errors(_value.Text,"Объявленная стоимость", _value, false)
                };
            }
        }

        /// <summary>
        /// Pairs an input's text and display name with the input itself and a flag set by SetError.
        /// </summary>
        private class Errors
        {
            public string Number { get; }
            public string Message { get; }

            public InputWithCleverKeyboard Input { get; }

            public bool IsError { get; set; }

            public Errors(string numer, string message, InputWithCleverKeyboard input, bool isError)
            {
                Number = numer;
                Message = message;
                Input = input;
                IsError = isError;
            }
        }
        /// <summary>
        /// Assigning the texts raises each input's TextChanged, which shows the clear buttons;
        /// unless an input already has focus, volume and dimensions are not recomputed, so the
        /// saved values stay as stored.
        /// </summary>
        private void SetSaveData()
        {
            _length.Text = _parameters.Length;
            _width.Text = _parameters.Width;
            _heigth.Text = _parameters.Heigth;
            _amount.Text = _parameters.Amount;
            _weigth.Text = _parameters.Weigth;
            _quantity.Text = _parameters.Quantity;
            _value.Text = _parameters.Value;
        }
    }
}
