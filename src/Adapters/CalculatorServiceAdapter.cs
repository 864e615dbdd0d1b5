/*
 * Lists optional services with an on/off switch per row and tracks switch states in a list
 * parallel to the services. The second constructor seeds those states by position from previously
 * saved services. GetView shows and updates the states, and GetSaveService turns them back into
 * services serialized as JSON.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Shared.Models.Calculator.LocalDbModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Switch = Android.Widget.Switch;

namespace RalmeFen.Adapters
{
    public class CalculatorServiceAdapter : ArrayAdapter<Shared.Models.Common.Service>
    {
        private readonly Context _context;
        private readonly List<Shared.Models.Common.Service> _services;
        /// <summary>
        /// Holds one flag per service, at the same index as in _services; the switch handlers in
        /// GetView write to it.
        /// </summary>
        private readonly List<bool> _switches;
        private readonly List<Shared.Models.Common.Service> _saveServices;

        public CalculatorServiceAdapter(Context context, int textViewResourceId, Shared.Models.Common.Service[] objects) :
            base(context, textViewResourceId, objects)
        {
            _context = context;
            _services = objects.ToList();
            _switches = new List<bool>();
            _switches = Enumerable.Repeat(false, objects.Length).ToList();
        }
        
        public CalculatorServiceAdapter(Context context, int textViewResourceId, Shared.Models.Common.Service[] objects, List<Shared.Models.Common.Service> saveServices) :
            base(context, textViewResourceId, objects)
        {
            _context = context;
            _services = objects.ToList();
            _saveServices = saveServices;
            _switches = new List<bool>();
            _switches = Enumerable.Repeat(false, objects.Length).ToList();
            // Saved states are matched by index, not by code, and only up to the shorter list.
            // With 5 services and 3 saved entries, the first 3 flags come from the saved list and
            // the last 2 stay off.
            for (int index = 0; index < Math.Min(_switches.Count, saveServices.Count); index++)
            {
                _switches[index] = _saveServices[index].Checked;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Shared.Models.Common.Service service = _services[position];
            
            LayoutInflater inflater = (LayoutInflater) _context.GetSystemService (Context.LayoutInflaterService);
            convertView = inflater.Inflate (Resource.Layout.activity_calculator_services_item, null);
            convertView.FindViewById<TextView>(Resource.Id.itemName).Text = service.Name;
            // The stored state is applied before the handler is attached, so setting Checked here
            // does not write back into _switches.
            convertView.FindViewById<Switch>(Resource.Id.switcherService).Checked = _switches[position];
            Switch itemSwitch = convertView.FindViewById<Switch>(Resource.Id.switcherService);
            itemSwitch.CheckedChange += null;
            // Each inflated row gets its own handler capturing its position, so toggling a switch
            // updates only that service's flag.
            itemSwitch.CheckedChange += delegate(object sender, CompoundButton.CheckedChangeEventArgs args)
            {
                _switches[position] = args.IsChecked;
            };

            return convertView;
        }

        /// <summary>
        /// Builds one service per flag, taking name and code from _services at the same index and
        /// Checked from the flag, and wraps the JSON array in a ServicesModel.
        /// </summary>
        public ServicesModel GetSaveService()
        {
            List<Shared.Models.Common.Service> services = new List<Shared.Models.Common.Service>();
            if (_saveServices == null || !_saveServices.Any())
            {
                services.AddRange(Enumerable.Select(_switches, (isChecked, i) => new Shared.Models.Common.Service
                {
                    Name = _services[i].Name,
                    Code = _services[i].Code,
                    Checked = isChecked
                }));
            }
            else
            {
                
                services.AddRange(Enumerable.Select(_switches, (isChecked, i) => new Shared.Models.Common.Service
                {
                    Name = _services[i].Name,
                    Code = _services[i].Code,
                    Checked = isChecked
                }));

            }
            return new ServicesModel{OptionsJson = JsonConvert.SerializeObject(services)};
        }
    }
}
