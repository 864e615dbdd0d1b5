/*
 * Screen base with a navigation drawer whose content depends on whether a user is signed in. The
 * toolbar home button opens the drawer. Drawer items start other activities, and the logout item
 * clears session data before returning to login. For a signed-in user the drawer header lists
 * debitors; choosing one stores it as current, rebuilds the list and calls AfterDebitorChanged.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Preferences;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Gcm.Client;
using Newtonsoft.Json;
using Shared.Helpers;
using Shared.Models.Common;
using DalleVia.Helpers;
using DalleVia.Models;
using RalmeFen.Adapters;
using RalmeFen.Helpers;
using RalmeFen.Models;
using CommonDb = DalleVia.Models.Database.CommonDb;
using Debitor = Shared.Models.Common.Debitor;
using MenuItem = Shared.Models.Common.MenuItem;

namespace RalmeFen.Activity.Supers
{
    /// <summary>
    /// Subclasses get the drawer setup through LoadSyncElements, which BaseActivity calls during
    /// OnCreate before LoadData.
    /// </summary>
    public abstract class BurgerActivity : BaseActivity
    {
        private ExpandableList _menus;
        private List<Company> _companies;
        private List<Debitor> _debitors;
        private List<Balance> _balances;
        private ImageView _headerImage;
        private FrameLayout _frame;

        /// <summary>
        /// A non-null value makes BaseActivity show the title and a menu icon as the up indicator.
        /// </summary>
        protected override int? ResourceBar => Resource.Drawable.menu; 

        /// <summary>
        /// The home button hides the keyboard before opening the left drawer; menu_plus opens the
        /// filter screen.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                {
                    KeyboardHelper.HideKeyboard(this);
                    MDrawerLayout.OpenDrawer((int)GravityFlags.Left);
                    return true;
                }
                case Resource.Id.menu_plus:
                {
                    var plusFind = new Intent(this, typeof(FilterActivity));
                    StartActivity(plusFind);
                    return true;
                }
            }
            return base.OnOptionsItemSelected(item);
        }

        protected override void LoadSyncElements()
        {
            base.LoadSyncElements();
            // Runs after BaseActivity has set up the toolbar, so CreateLeftMenuBasedOnUser can
            // recolour it.
            OnCreateLeftMenu();
        }

        /// <summary>
        /// Guest drawer: the current-orders, notification and cash items are hidden, the logout
        /// item is relabelled "ВХОД", and the header is hidden.
        /// </summary>
        private void CreateLeftMenuWithoutUser()
        {
            MDrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            MLeftDrawer = FindViewById<NavigationView>(Resource.Id.left_drawer);
            if (MLeftDrawer != null)
            {
                SetUpDrawerContent(MLeftDrawer);
                var menu = MLeftDrawer.Menu;
                var item = menu.FindItem(Resource.Id.nav_current);
                item.SetVisible(false);
                item = menu.FindItem(Resource.Id.nav_notification);
                item.SetVisible(false);
                item = menu.FindItem(Resource.Id.nav_cash);
                item.SetVisible(false);
                item = menu.FindItem(Resource.Id.nav_log_out);
                item.SetTitle("ВХОД");
            }
            var headerView = MLeftDrawer.GetHeaderView(0);
            headerView.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Signed-in drawer: the header is shown and its image, debitor list and frame are looked
        /// up. If there are no debitors, the method returns before toolbar colouring and the header
        /// image change.
        /// </summary>
        private void CreateLeftMenuBasedOnUser()
        {
            
            MDrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            MLeftDrawer = FindViewById<NavigationView>(Resource.Id.left_drawer);
            if (MLeftDrawer != null)
            {
                SetUpDrawerContent(MLeftDrawer);
            }

            var headerView = MLeftDrawer.GetHeaderView(0);
            headerView.Visibility = ViewStates.Visible;
            _headerImage = headerView.FindViewById<ImageView>(Resource.Id.imageView);
            _menus = headerView.FindViewById<ExpandableList>(Resource.Id.headerSpinner);
            _frame = headerView.FindViewById<FrameLayout>(Resource.Id.frLayout);

            // Returned null stops setup here, leaving the default toolbar colour.
            _debitors = DebitorsHelper.GetDebitors();

            if (_debitors == null)
            {
                return;
            }

            UpdateDebitorExpandableList();
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

            Coloring.SetBackgroundColor(toolbar, ColoringTheme.DalleVia);
            Coloring.SetBackgroundColor(_frame, ColoringTheme.DalleVia);

            // The status bar colour and header image change only on Lollipop and later.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                ChangeStatusBarColor(Color.ParseColor("#1355A0"));
                ChangeHeaderImage(Resource.Drawable.header_dallevia);
            }
        }

        /// <summary>
        /// The adapter gets the current debitor plus every debitor with a different DebitorId. For
        /// example, ids 1, 2, 3 with current 2 give a list of 1 and 3. Without a current debitor,
        /// the list is left as it was.
        /// </summary>
        private void UpdateDebitorExpandableList()
        {
            var currentDebitor = DebitorsHelper.GetCurrentDebitor();

            if (currentDebitor == null)
            {
                return;
            }

            var adapter = new MenuHeaderAdapter(this, currentDebitor, _debitors.Where(d => d.DebitorId != currentDebitor.DebitorId).ToList());
            // Each call builds a new adapter and subscribes to it, so only the newest adapter
            // drives clicks.
            adapter.OnClick += OnDebitorClicked;
            _menus.SetAdapter(adapter);
            _menus.Divider = null;
        }

        /// <summary>
        /// The choice is stored first so the rebuilt list and the AfterDebitorChanged hook both see
        /// the new current debitor.
        /// </summary>
        private void OnDebitorClicked(Debitor clickedDebitor)
        {
            DebitorsHelper.SetCurrentDebitor(clickedDebitor);

            UpdateDebitorExpandableList(); 
            AfterDebitorChanged();
        }

        private void ChangeHeaderImage(int resource)
        {
            _headerImage.SetImageResource(resource);
        }

        private void ChangeStatusBarColor(Color color)
        {
            var window = Window;
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(color);
        }

        private void OnCreateLeftMenu()
        {
            // Chosen once per creation; signing in or out later is not reflected until the
            // activity is recreated.
            var currentUser = AuthorizeHelper.GetCurrentUser();

            if (currentUser == null)
            {
                CreateLeftMenuWithoutUser();
                return;
            }

            CreateLeftMenuBasedOnUser();
        }

        /// <summary>
        /// Each call adds another handler, so this must run once per NavigationView to avoid
        /// duplicate activity starts.
        /// </summary>
        private void SetUpDrawerContent(NavigationView mLeftDrawer)
        {
            mLeftDrawer.NavigationItemSelected += (sender, e) =>
            {
                var menuItem = e.MenuItem;

                switch (menuItem.ItemId)
                {
                    case Resource.Id.nav_current:
                        var current = new Intent(this, typeof(CurrentOrdersActivity));
                        StartActivity(current);
                        break;

                    case Resource.Id.nav_cash:
                        var cabinet = new Intent(this, typeof(CabinetActivity));
                        StartActivity(cabinet);
                        break;

                    case Resource.Id.nav_home:
                        var quiz = new Intent(this, typeof(QuizActivity));
                        StartActivity(quiz);
                        break;

                    case Resource.Id.nav_calculator:
                        var calculator = new Intent(this, typeof(CalculatorActivity));
                        StartActivity(calculator);
                        break;

                    case Resource.Id.nav_nearest:
                        var terminals = new Intent(this, typeof(TerminalsActivity));
                        StartActivity(terminals);
                        break;

                    case Resource.Id.nav_find_order:
                        var findOrder = new Intent(this, typeof(FindOrderActivity));
                        StartActivity(findOrder);
                        break;

                    case Resource.Id.nav_notification:
                        var notif = new Intent(this, typeof(NotificationSettingsActivity));
                        StartActivity(notif);
                        break;

                    case Resource.Id.nav_log_out:

                        // Logout removes the user, stored push ids, saved recent searches, GCM
                        // registration and the saved registration id. FinishAffinity then closes
                        // the task's activities so back does not return to signed-in screens. A
                        // guest goes to login the same way.
                        if (AuthorizeHelper.GetCurrentUser() != null)
                        {
                            AuthorizeHelper.LogOut();
                            CommonDb.GetDb().DeleteAllPushIdModel();
                            var pref = GetSharedPreferences("LastFindOrders", FileCreationMode.Private);
                            var edit = pref.Edit();
                            edit.PutString("lastFinds", "");
                            edit.Commit();
                            GcmClient.UnRegister(this);
                            var prefe = PreferenceManager.GetDefaultSharedPreferences(this);
                            prefe.Edit().PutString("registrationID", "").Commit();
                            var login = new Intent(this, typeof(LoginActivity));
                            StartActivity(login);
                            FinishAffinity();
                        }
                        else
                        {
                            var login = new Intent(this, typeof(LoginActivity));
                            StartActivity(login);
                            FinishAffinity();
                        }

                        break;
                }

                // The drawer closes after any selection, including ids without a case.
                MDrawerLayout.CloseDrawers();
            };
        }

        protected virtual void SetDataAfterChangeCompany()
        {
        }
        /// <summary>
        /// Called after the user picks another debitor in the drawer header.
        /// </summary>
        protected virtual void AfterDebitorChanged(){}
    }
}
