/*
 * Drives the cargo calculator through a Phone session backed by an Api server, and also sends the
 * calculation request straight from the test process. The first test runs two Phone sessions on
 * one Api and one HOME folder, so the second launch sees what the first one saved. The second test
 * writes the app's SQLite file before the device starts. Each Do call returns what the device
 * printed for its commands, and the assertions search that text for screen dumps, toasts and
 * activity changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DalleVia.WebService;
using Shared.Models.Calculator;
using Shared.Models.Calculator.LocalDbModels;
using SQLite;
using Xunit;

namespace RalmeFen.Tests
{
    public class CalculatorTests
    {
        /// <summary>
        /// Each pair types a prefix into a city field and takes row 0 of the suggestions. The tests
        /// expect these to resolve to Moscow and Novosibirsk.
        /// </summary>
        static readonly string[] Cities =
        {
            "type activity_calculator_input_from Мос", "item activity_calculator_input_from 0",
            "type activity_calculator_input_to Нов", "item activity_calculator_input_to 0"
        };

        [Fact]
        public void CalculatorComputesTariffsKeepsInputAndBasketClearsIt()
        {
            using var api = new Api();
            string home;
            using (var phone = new Phone(api))
            {
                home = phone.Home;
                phone.Do("tap calculator");
                phone.Do(Cities);
                phone.Do("tap activity_calculator_input_parameters");
                // Sides of 100, 50 and 40 are expected to appear as a volume of 0,2, since 100 ×
                // 50 × 40 = 200 000 shown in cubic metres. The saved summary then joins volume,
                // weight and declared price.
                var saved = phone.Do("tap calculator_cargo_param_dimensionBtn", "pick 0",
                    "type calculator_cargo_param_lengthInput 100", "type calculator_cargo_param_widthInput 50", "type calculator_cargo_param_heightInput 40",
                    "screen", "type calculator_cargo_param_weightInput 120", "type calculator_cargo_param_quantInput 2",
                    "type calculator_cargo_param_priceInput 40000", "tap calculator_cargo_param_saveBtn", "screen");
                Assert.Contains("calculator_cargo_param_cargoInput InputWithCleverKeyboard \"0,2\"", saved);
                Assert.Contains("\"0,2 м3 | 120 кг | 40000 ₽\"", saved);
                Assert.Contains("\"Москва (г. Москва)\"", saved);
                Assert.Contains("toast: Выберите страхового агента", phone.Do("tap activity_calculator_apply_btn"));

                phone.Do("tap activity_calculator_input_parameters");
                // The switch must still be on after the services list scrolls away from it and
                // back.
                Assert.Contains("switcherService Switch [x]", phone.Do("tap calculator_cargo_param_saveBtn", "tap activity_calculator_input_services",
                    "check switcherService", "scroll services 1", "scroll services 0", "screen"));
                // The quoted rate applies to the declared price: 0,6 % of 40 000 is 240.
                var insurers = phone.Do("tap companyName", "screen");
                Assert.Contains("\"Ставка  0,6 %\"", insurers);
                Assert.Contains("\"Стоимость 240 ₽\"", insurers);
                Assert.Contains("activity_calculator_input_services TextView \"Жёсткая упаковка\"",
                    phone.Do("item companies 1", "tap apply", "screen"));

                // Row 0 of the economy list opens the result, which must list both terms and every
                // chosen service, with the insurance line at 240.
                var result = phone.Do("tap activity_calculator_apply_btn", "item economyTypeList 0", "screen");
                Assert.Contains("economyCost TextView \"", result);
                Assert.Contains("\"12 рабочих дней\"", result);
                Assert.Contains("\"8 рабочих дней\"", result);
                Assert.Contains("\"Жёсткая упаковка\"", result);
                Assert.Contains("\"Страхование (СК «Надёжный щит», 0.6%)\"", result);
                Assert.Contains("subItemCost TextView \"240 ₽\"", result);
            }

            // The home folder is captured in the first block, which lets this launch read the
            // calculator input the first session saved before it was killed.
            using (var again = new Phone(api, home))
            {
                var kept = again.Do("tap calculator", "screen");
                Assert.Contains("\"Новосибирск (Новосибирская обл.)\"", kept);
                Assert.Contains("\"0,2 м3 | 120 кг | 40000 ₽\"", kept);
                // Clearing through the basket menu resets parameters and services to their
                // placeholder texts. The cleared state must also hold after leaving the calculator
                // and opening it again.
                var cleared = again.Do("menu basket_clear_activity_action", "screen");
                Assert.Contains("\"Объем, вес, объявленная стоимость\"", cleared);
                Assert.Contains("activity_calculator_input_services TextView \"Выбрать\"", cleared);
                Assert.Contains("hint \"Город отправления\"", again.Do("back", "tap calculator", "screen"));
            }
        }

        [Fact]
        public void ServicesSavedWhenTheListWasShorterShowAndSave()
        {
            using var api = new Api();
            var home = Directory.CreateTempSubdirectory("phone").FullName;
            // The database is written and the connection disposed before the Phone launches. It
            // goes to the Documents folder under HOME, with the name the app is expected to read.
            using (var db = new SQLiteConnection(Path.Combine(Directory.CreateDirectory(Path.Combine(home, "Documents")).FullName, "Appdatabase1.db3")))
            {
                // saved when the carrier offered one service
                db.CreateTable<ServicesModel>();
                // One saved option, code 01, checked. The list later scrolled to row 2 has more
                // rows than this.
                db.Insert(new ServicesModel { OptionsJson = "[{\"Code\":\"01\",\"Name\":\"Жёсткая упаковка\",\"Checked\":true}]" });
            }
            using var phone = new Phone(api, home);
            // The saved choice must survive the longer list, and the newly checked row follows it
            // in the summary.
            Assert.Contains("activity_calculator_input_services TextView \"Жёсткая упаковка, Паллетирование\"", phone.Do("tap calculator",
                "tap activity_calculator_input_services", "scroll services 2", "check switcherService", "tap apply", "screen"));
        }

        [Fact]
        public void CalculatorAndParametersRefuseWhatIsMissingOrWrong()
        {
            using var api = new Api();
            using var phone = new Phone(api);
            Assert.Contains("activity_calculator_invalidate TextView", phone.Do("tap calculator", "tap activity_calculator_apply_btn", "screen"));

            phone.Do("tap activity_calculator_input_parameters");
            // A save with nothing typed, then a volume of 8 and a weight of 12.5. Length and
            // weight are refused, while the height field comes back as 200.00.
            var parameters = phone.Do("tap calculator_cargo_param_saveBtn",
                "type calculator_cargo_param_cargoInput 8", "type calculator_cargo_param_weightInput 12.5", "tap calculator_cargo_param_saveBtn", "screen");
            Assert.Contains("toast: Поле Длина не заполнено или заполнено неправильно", parameters);
            Assert.Contains("toast: Поле Вес не заполнено или заполнено неправильно", parameters);
            Assert.Contains("calculator_cargo_param_heightInput InputWithCleverKeyboard \"200.00", parameters);

            var calculator = phone.Do("type calculator_cargo_param_weightInput 120", "type calculator_cargo_param_quantInput 1",
                "type calculator_cargo_param_priceInput 50000", "tap calculator_cargo_param_saveBtn", "screen");
            Assert.Contains("activity_calculator_have_docs Switch \"Есть документы, подтверждающие стоимость груза\" [x] (off)", calculator);

            phone.Do(Cities);
            var cod = phone.Do("check activity_calculator_input_is_cod", "tap activity_calculator_apply_btn", "screen");
            Assert.DoesNotContain("activity: CalculatorResultActivity", cod);
            Assert.Contains("activity_calculator_invalidate TextView", cod);
        }

        [Fact]
        public void ServerCostFollowsEachInputAndRefusesNoWeight()
        {
            using var api = new Api();
            // Both variables are set on the test process itself, so the in-process
            // WSRequestServices call reaches this Api with a fresh HOME. They stay set for later
            // tests, which run one at a time.
            Environment.SetEnvironmentVariable("DALLEVIA_API", api.Url);
            Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("calc").FullName);
            // Builds the same cargo as the UI test, 100 × 50 × 40 with a volume of 0,2, and lets
            // each check change one field before sending.
            CalculateRequestData Data(Action<CalculateRequestData> change = null)
            {
                var data = new CalculateRequestData { From = "7700000000000", To = "6600000100000", Length = 100, Width = 50, Height = 40, Volume = 0.2m,
                    CountPlace = 1, Weight = 120, DeclaredPrice = 20000, Services = new List<string>() };
                change?.Invoke(data);
                return data;
            }
            CalculateResult Calc(CalculateRequestData data) => WSRequestServices.GetCalculateResult(data, true).result[0];

            var plain = Calc(Data());
            // With no Delivery there are no courier tariffs. Economy is the cheapest and slowest
            // tariff, express the dearest.
            Assert.Null(plain.Standard_courier);
            Assert.True(plain.Economy.Cost < plain.Standart.Cost && plain.Standart.Cost < plain.Express.Cost);
            Assert.True(plain.Economy.Time > plain.Express.Time);
            Assert.True(Calc(Data(d => d.Weight = 300)).Standart.Cost > plain.Standart.Cost);
            Assert.True(Calc(Data(d => d.To = "5400000100000")).Standart.Cost > plain.Standart.Cost);
            // Each extra is checked as an exact addition to the standard cost. Service 01 adds
            // 360, insurance adds 150 on a declared price of 20 000, and cash on delivery adds 300
            // on 20 000, which is 1,5 %.
            Assert.Equal(plain.Standart.Cost + 360, Calc(Data(d => d.Services.Add("01"))).Standart.Cost);
            Assert.Equal(plain.Standart.Cost + 150, Calc(Data(d => { d.Insurance = true; d.InsuranceAgentCode = "INS1"; })).Standart.Cost);
            Assert.Equal(plain.Standart.Cost + 300, Calc(Data(d => { d.Cod = true; d.CodValue = 20000; })).Standart.Cost);
            // Delivery leaves the terminal tariff unchanged and adds courier tariffs that cost
            // more.
            var courier = Calc(Data(d => d.Delivery = true));
            Assert.Equal(plain.Standart.Cost, courier.Standart.Cost);
            Assert.True(courier.Standard_courier.Cost > plain.Standart.Cost && courier.Express_courier != null);

            // A weight of zero yields no result, only an error asking for the cargo weight.
            var (none, error) = WSRequestServices.GetCalculateResult(Data(d => d.Weight = 0), true);
            Assert.Null(none);
            Assert.Contains("Укажите вес груза", error.ErrorDescription);
        }
    }
}
