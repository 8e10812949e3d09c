using System;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using SQLite;
using Xamarin.Forms;
using LANDANIX.Repo;
using ObraLio.Helpers;
using Newtonsoft.Json;
using ObraLio.Repo;
using System.Runtime.CompilerServices;
using System.Runtime;
using System.Linq;

namespace ObraLio
{
    [Xamarin.Forms.Xaml.XamlFilePath("MainPage.xaml")]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Captured once when the page object is created; it keeps that moment and does not
        /// advance.
        /// </summary>
        public DateTime czas = DateTime.Now;
        

        /// <summary>
        /// Strkraj1 and Strkraj2 both read and write the same Strkraj field, so a write through
        /// either one is seen by the other and by every status record.
        /// </summary>
        public string Strkraj1
        {
            get { return Strkraj; }
            set { Strkraj = value; }
        }

        public string Strkraj2
        {
            get { return Strkraj; }
            set { Strkraj = value; }
        }

        private bool OdczytGPS = true;
        /// <summary>
        /// Location availability flag: set from the permission check at startup, then from each
        /// position message, where a null position sets it to false.
        /// </summary>
        private bool pDostepLoc;

        /// <summary>
        /// Country value from the latest position message; ZmienStatus stores it with each status
        /// change, so it is empty until the first message arrives.
        /// </summary>
        private string Strkraj = "";
        private double OldLat = 0.0;
        private double OldLon = 0.0;
        private string Datapath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
        private DateTime OldLocale;

        /// <summary>
        /// Shared by GetVer and GetHttpData, so the constructor sets its timeout before either
        /// request starts.
        /// </summary>
        private HttpClient HttpClientData = new HttpClient();
        private double AvgSpeed;
        private DateTime OstatniOdczytGPS;
        private bool OstatniOdczytGPSBool = false;
        private Plugin.Geolocator.Abstractions.Position pPosition;

        private Driver user;
        /// <summary>
        /// Sends each position record; the bool it returns becomes dostepDoNeta.
        /// </summary>
        private ActualPos ap = new ActualPos();
        /// <summary>
        /// Network flag: GetHttpData sets it to true at start and to false on an exception, and
        /// each position upload overwrites it with the send result.
        /// </summary>
        private bool dostepDoNeta = false;
        private DateTime DTStatus;
        private int StatusID = 0;
        /// <summary>
        /// Single layout for writing and reading StatusTime and LastStatusTime; ParseExact with the
        /// invariant culture throws on any other layout.
        /// </summary>
        private const string czasFormat = "yyyy-MM-dd HH:mm:ss";
        public StatusyDane StatusData = new StatusyDane();
        public bool newversion = false;
        /// <summary>
        /// Counts processed position messages for the one-time prompt in the message handler.
        /// </summary>
        private int cykl = 0;
        public bool firstrun = true;
        private DateTime ostatniPomiar = DateTime.Parse("2000-01-01");
        /// <summary>
        /// Builds the page in a fixed order: shows the login or main view, starts the login
        /// request, wires the tap handlers, trims old data, closes a work period left open too
        /// long, subscribes to position messages, then starts the version check and permission
        /// prompt. The try/catch drops any exception, so a failure part-way leaves the later steps
        /// undone without stopping the page from opening.
        /// </summary>
        public MainPage()
        {

            InitializeComponent();
            try {

                HttpClientData.Timeout = TimeSpan.FromSeconds(5);
                UstawienieEkranow();
                // GetHttpData is async void and is not awaited, so the constructor goes on while
                // the login request runs; UstawienieEkranow runs again once it finishes.
                GetHttpData();
                var GestureHandlerLoc = new TapGestureRecognizer();
                GestureHandlerLoc.Tapped += (sender, e) =>
                {
                    this.Perm_Clicked(sender, e);
                };
                LocIcoOff.GestureRecognizers.Add(GestureHandlerLoc);

                // Runs before the stale-work check below, so it sees StatusId and StatusTime as
                // stored by the previous session; its table resets block this thread until they
                // finish.
                CzyszczenieBazy();
                var GestureHandlerEvteroPraca = new TapGestureRecognizer();
                GestureHandlerEvteroPraca.Tapped += (sender, e) =>
                {
                    PracaStartStop();
                };
                PracaIcoOff.GestureRecognizers.Add(GestureHandlerEvteroPraca);
                PracaIcoOn.GestureRecognizers.Add(GestureHandlerEvteroPraca);

                var GestureHandlerEvteroManual = new TapGestureRecognizer();
                GestureHandlerEvteroManual.Tapped += (sender, e) =>
                {
                    // The manual status picker opens only while the driver is at work.
                    if (CzyJestWPracy())
                        StatusChangeManualClick();
                };
                StatusInfo.GestureRecognizers.Add(GestureHandlerEvteroManual);

                var GestureHandlerEvteroManualSel = new TapGestureRecognizer();
                GestureHandlerEvteroManualSel.Tapped += (sender, e) =>
                {
                    // The sender is the tapped status image, whose ClassId carries the status
                    // number.
                    StatusChangeManualSelClick(sender, e);
                };
                StatusJazda.GestureRecognizers.Add(GestureHandlerEvteroManualSel);
                StatusPrzerwa.GestureRecognizers.Add(GestureHandlerEvteroManualSel);
                StatusPraca.GestureRecognizers.Add(GestureHandlerEvteroManualSel);
                // When work is open, StatusTime must hold a czasFormat string; otherwise
                // ParseExact throws and the outer catch skips every later setup step.
                if (CzyJestWPracy())
                {
                    DateTime stat = DateTime.ParseExact(Helpers.Settings.StatusTime, czasFormat, CultureInfo.InvariantCulture);
                    // If LastStatusTime is empty, the reference time is 2000-01-01, so the
                    // five-hour limit is always exceeded and the open work period is closed.
                    // Otherwise the stored LastStatusTime is parsed with czasFormat.
                    DateTime ostatniCzas = Helpers.Settings.LastStatusTime.Equals("") ? DateTime.Parse("2000-01-01"):DateTime.ParseExact(Helpers.Settings.LastStatusTime, czasFormat, CultureInfo.InvariantCulture);
                    // A work period left open for more than five hours is closed at the last
                    // recorded time rather than now. For example, a last record at 08:00 with the app
                    // reopened at 14:00 ends the work at 08:00.
                    if ((DateTime.Now-ostatniCzas)>TimeSpan.FromHours(5))
                    {
                        // Ends work at the last recorded time; the add=true passed to ZmienStatus
                        // then records status -1 at that same time, even if StatusId is already
                        // -1.
                        StatusData.KoniecPracy(ostatniCzas);
                        ZmienStatus(-1, ostatniCzas, true);
                        Helpers.Settings.Praca = "";

                    }
                }

                // Fetched once and captured by the position handler below for the version and
                // permission values in each record.
                IDependencyApp dependency = DependencyService.Get<IDependencyApp>();
                var GestureHandlerEvteroDeleg = new TapGestureRecognizer();
                GestureHandlerEvteroDeleg.Tapped += (sender, e) =>
                {
                    DelegacjaStartStop();
                   
                };               
                DelegacjaInfo.GestureRecognizers.Add(GestureHandlerEvteroDeleg);

                // Each position message stamps LastStatusTime on the sending thread and moves the
                // rest of the work to a thread-pool task; that stamp is what the five-hour check
                // compares against on the next start.
                MessagingCenter.Subscribe<EVTEROPosition>(this, "EVTEROPosition", (pozycjaGPS) =>
                {
                    Helpers.Settings.LastStatusTime = DateTime.Now.ToString(czasFormat);    
                    Task.Run(() =>
                    {
                        try
                        {
                            // The country is updated even when the message carries no position.
                            this.Strkraj = pozycjaGPS.country;
                            pDostepLoc = pozycjaGPS.position != null;
                            
                            // Not awaited, so the country-question check runs alongside the
                            // position upload.
                            KomunikatOZmianieKraju();
                            {


                                Plugin.Geolocator.Abstractions.Position pozycja = pozycjaGPS.position;

                                if (pozycja != null)
                                {
                                    Strkraj = pozycjaGPS.country;
                                    
                                    // Builds one record from the position, the stored company and
                                    // driver ids, the current status and the delegation state.
                                    ModelLoc WpisDoBazy = new ModelLoc()
                                    {
                                        Altitude = pozycja.Altitude,
                                        Latitude = pozycja.Latitude,
                                        Longitude = pozycja.Longitude,
                                        CompanyId = Helpers.Settings.IdFirmy,
                                        Country = pozycjaGPS.country,
                                        Delegation = CzyJestWDelegacji(),
                                        Speed = pozycja.Speed,
                                        Status = Helpers.Settings.StatusId,
                                        UserId = Helpers.Settings.IdKierowcy,
                                        verApp = dependency.GetVersion(),
                                        gpsperm = dependency.LocalizationPermission(),
                                        CreatedAt = DateTime.Now
                                    };

                                    dostepDoNeta = ap.SendPosition(WpisDoBazy);
                                }
                                // Runs only once per page instance, on the third position message,
                                // because cykl is 2 only after two earlier messages; the permission
                                // prompt and its alert run on the UI thread.
                                if(firstrun && cykl == 2)
                                {
                                    firstrun = false;
                                    Device.BeginInvokeOnMainThread(() => Perm_Clicked(null, null));
                                }
                                cykl++;
                                    UstawIkony();

                            }
                        }
                        catch (Exception ex1)
                        {

                        }
                    });

                }, null);

                var GestureHandlerEvteroKraje = new TapGestureRecognizer();
                GestureHandlerEvteroKraje.Tapped += (sender, e) =>
                {
                    PrzejechaneKrajeOnView();
                };
                PrzejechaneKraje.GestureRecognizers.Add(GestureHandlerEvteroKraje);

                BackgroundTask();
                GetVer();
                // Takes the starting permission state from the platform; when it is denied, the
                // prompt opens at once instead of waiting for the third position message.
                pDostepLoc = dependency.LocalizationPermission();

                if (!pDostepLoc)
                    Perm_Clicked(this,null);

                UstawIkony();
                // A fresh Countries instance starts its own download, and this page keeps no
                // reference to it.
                Countries saveCountries = new Countries();
                saveCountries.GetHttpData();
                
            }
            catch (Exception ex2)
            {

            }


        }

        /// <summary>
        /// Returning true consumes the hardware back press, so the page stays open.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Shows crossed countries sorted by CzasPrzejazdu, oldest first, in place of the main
        /// view; Doprogramu switches back.
        /// </summary>
        private async void PrzejechaneKrajeOnView()
        {
            PrzejechaneKrajeLista.ItemsSource = await App.Database.database.Table<ModelPrzejKraje>().OrderBy(e => e.CzasPrzejazdu).ToListAsync();

            MainView.IsVisible = false;
            PrzejechaneKrajeView.IsVisible = true;
        }

        /// <summary>
        /// Switches to the question only from the main view, so it never covers the country list or
        /// the login view; MainShow reverses only when the question is showing.
        /// </summary>
        public void QuestShow()
        {
            if (MainView.IsVisible)
            {
                MainView.IsVisible = false;
                MainQuest.IsVisible = true;
            }
        }

        public void MainShow()
        {
            if (MainQuest.IsVisible)
            {
                MainView.IsVisible = true;
                MainQuest.IsVisible = false;
            }
        }

        /// <summary>
        /// Logged in means that both NipFirmy and UserCode are non-empty; exactly one of MainView
        /// and logowanie is then visible.
        /// </summary>
        private void UstawienieEkranow()
        {

            UstawIkony();
            var czyZalogowany = (Helpers.Settings.NipFirmy != "") && (Helpers.Settings.UserCode != "");
            MainView.IsVisible = czyZalogowany;
            logowanie.IsVisible = !czyZalogowany;
        }

        

        /// <summary>
        /// ClassId must hold an integer, or Int32.Parse throws; after the change the picker is
        /// hidden and the status label is shown again.
        /// </summary>
        private void StatusChangeManualSelClick(object sender, EventArgs e)
        {
            Image button = (Image)sender;

            ZmienStatus(Int32.Parse(button.ClassId));
            StatusInfo.IsVisible = true;
            StatusChangeManual.IsVisible = false;
            UstawIkony();
        }

        /// <summary>
        /// Shows the picker in place of the status label; StatusChangeManualSelClick reverses this.
        /// </summary>
        private void StatusChangeManualClick()
        {

            StatusInfo.IsVisible = false;
            StatusChangeManual.IsVisible = true;

        } //zmiana statusu przy recznym kliknieciu

        /// <summary>
        /// Accepts only the exact czasFormat layout, so a value without seconds throws; callers
        /// such as CzyszczenieBazy check for an empty string first.
        /// </summary>
        public DateTime ParsujCzas(string czas)
        {
            try
            {
                return DateTime.ParseExact(czas, czasFormat, CultureInfo.InvariantCulture);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads a bare integer from Host plus /appver.htm and compares it with the installed
        /// version: a server value of 12 against an installed 11 sets newversion and refreshes the
        /// icons, while an equal or lower value changes nothing. newversion is never set back to
        /// false here.
        /// </summary>
        public async void GetVer()
        {
            IDependencyApp dependency = DependencyService.Get<IDependencyApp>();

            var connectionstr = Helpers.Settings.Host + "/appver.htm";

            int actualver = 0;

            try
            {
                var HttpDataConnect = await HttpClientData.GetStringAsync(connectionstr);
                // No network or a non-numeric body leaves actualver at 0, so newversion stays
                // false.
                actualver = int.Parse(HttpDataConnect);
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (actualver > dependency.GetVersion())
                {
                    newversion = true;
                    UstawIkony();
                }
            }

        }
        /// <summary>
        /// Logs in through the driver login URL and keeps the returned identity in Settings; any
        /// outcome other than a driver with a non-zero id clears the stored identity.
        /// </summary>
        public async void GetHttpData()
        {
            dostepDoNeta = true;
            try
            {
                IDependencyApp dependency = DependencyService.Get<IDependencyApp>();
                
                string HttpDataConnect = "";
                var connectionstr = "";
                // The two URL cases exclude each other: this one needs text in both login fields,
                // and the next needs both fields null plus stored non-zero ids, which replays the
                // saved UserCode and NipFirmy at startup.
                if((LogKierowcy.Text != null) &&
                    !LogKierowcy.Text.Equals("") &&
                    !string.IsNullOrEmpty(logFirmy.Text))
                {

                        connectionstr = Helpers.Settings.Host + "/api/driver/login/" +
                        LogKierowcy.Text + "/" + logFirmy.Text + "?system=" + dependency.getSystem() + "_app_" + dependency.GetVersion();
                }
                if (Helpers.Settings.IdFirmy != 0 &&
                    Helpers.Settings.IdKierowcy != 0 &&
                    LogKierowcy.Text == null &&
                    logFirmy.Text == null)
                {
                    connectionstr = Helpers.Settings.Host + "/api/driver/login/" +
                        Helpers.Settings.UserCode + "/" + Helpers.Settings.NipFirmy + "?system=" + dependency.getSystem() + "_app_" + dependency.GetVersion();
                }


                // With no URL chosen, for example fields left as empty strings, no request is made
                // and user keeps its earlier value, which is null on first use, so the else branch
                // below clears the login.
                if (!connectionstr.Equals(""))
                {
                    HttpDataConnect = await HttpClientData.GetStringAsync(connectionstr);
                    user = JsonConvert.DeserializeObject<Driver>(HttpDataConnect);
                }

                dostepDoNeta = true;

                // Success needs a driver with a non-zero id from a request made in this call.
                if ((user != null) && (user.id != 0) && !connectionstr.Equals(""))
                {
                    dostepDoNeta = true;
                    Helpers.Settings.IdFirmy = user.companyId;
                    Helpers.Settings.IdKierowcy = user.id;
                    Helpers.Settings.ImieKierowcy = user.name;

                    // NipFirmy changes only when the company was typed in; an automatic login
                    // keeps the stored value.
                    if (logFirmy.Text != null)
                        Helpers.Settings.NipFirmy = logFirmy.Text;

                    Helpers.Settings.UserCode = user.usercode;

                    // A fresh manual login while at work clears the stored work and delegation
                    // state.
                    if (LogKierowcy.Text != null && CzyJestWPracy())
                    {
                        Helpers.Settings.Praca = "";
                        Helpers.Settings.Delegacja = "";
                    }


                    UstawienieEkranow();

                }
                else
                {
                    // A response with id 0, or no request at all, wipes the stored identity, and
                    // UstawienieEkranow then shows the login view.
                    Helpers.Settings.IdFirmy = 0;
                    Helpers.Settings.IdKierowcy = 0;
                    Helpers.Settings.ImieKierowcy = "";
                    Helpers.Settings.NipFirmy = "";
                    Helpers.Settings.UserCode = "";
                    UstawienieEkranow();
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                });
            }
            catch (Exception ex)
            {
                // A failed or timed-out request, after 5 seconds, lands here; only the network
                // flag is cleared and the stored credentials are kept.
                dostepDoNeta = false;
            }
        }

        /// <summary>
        /// Records a status only when it differs from StatusId, unless add is true: with StatusId
        /// 2, a new 2 is skipped, but 2 with add=true is recorded. The time defaults to now and is
        /// stored in czasFormat for the constructor and CzyszczenieBazy to parse back.
        /// </summary>
        public void ZmienStatus(int NowyStatus, DateTime? statusTime = null,bool add=false)
        {
            if ((Helpers.Settings.StatusId != NowyStatus)|| add)
            {
                var czasDoStatusu = statusTime == null? DateTime.Now : statusTime.GetValueOrDefault();
                StatusData.dodajStatus(NowyStatus, Strkraj, czasDoStatusu);
                Helpers.Settings.StatusId = NowyStatus;
                Helpers.Settings.StatusTime = czasDoStatusu.ToString(czasFormat);
            }
        }

        /// <summary>
        /// When the last status is -1 and it was recorded on an earlier date, drops and recreates
        /// the ModelLoc, ModelKraje and ModelStatusy tables, leaving them empty; ModelPrzejKraje is
        /// not touched. An empty StatusTime skips the check.
        /// </summary>
        public void CzyszczenieBazy()
        {
            if (Helpers.Settings.StatusTime == "")
                return;

                var StatusCzas = ParsujCzas(Helpers.Settings.StatusTime);

            if (Helpers.Settings.StatusId == -1)
            {
                // The whole date is compared, so a status from 5 March of one year, seen on 5 March
                // of the next year, also triggers a reset.
                if (StatusCzas.Date != DateTime.Now.Date)
                {
                    App.Database.database.DropTableAsync<ModelLoc>().Wait();
                    App.Database.database.CreateTableAsync<ModelLoc>().Wait();

                    App.Database.database.DropTableAsync<ModelKraje>().Wait();
                    App.Database.database.CreateTableAsync<ModelKraje>().Wait();

                    App.Database.database.DropTableAsync<ModelStatusy>().Wait();
                    App.Database.database.CreateTableAsync<ModelStatusy>().Wait();
                }
            }

        }
        
        /// <summary>
        /// Takes the first crossed-country record with status 0 and looks up the ModelKraje entry
        /// whose countrymark equals its Kraj. When one is found, the question is filled in and
        /// shown; when none is, the record is marked 1 and saved, so a later position message moves
        /// on to the next pending record.
        /// </summary>
        public async void KomunikatOZmianieKraju()
        {
            await Task.Run(async()=>
            {
                try
                {
                    var CountryCountQuest = await App.Database.database.Table<ModelPrzejKraje>().Where(e => e.status == 0).CountAsync();
                    ModelPrzejKraje ZmianStatusKraju = await App.Database.database.Table<ModelPrzejKraje>().Where(e => e.status == 0).FirstOrDefaultAsync();

                    if (CountryCountQuest > 0 && ZmianStatusKraju != null && ZmianStatusKraju.status == 0)
                    {

                        ModelKraje pytanie = await App.Database.database.Table<ModelKraje>().FirstOrDefaultAsync(e => e.countrymark.Equals(ZmianStatusKraju.Kraj));

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (pytanie != null)
                        {
                            MainQuestInfo.Text = pytanie.welcometext;
                            MainQuestAnswer1.Text = pytanie.answer1;
                            MainQuestAnswer2.Text = pytanie.answer2;
                            MainQuestAnswer3.Text = pytanie.answer3;
                            MainQuestAnswer4.Text = pytanie.answer4;
                            MainQuestText.Text = pytanie.question;

                            // An answer button is shown only when its text is neither null nor
                            // empty, so a question can show from zero to four answers.
                            MainQuestAnswer1.IsVisible = pytanie.answer1 != "" && pytanie.answer1 != null;
                            MainQuestAnswer2.IsVisible = pytanie.answer2 != "" && pytanie.answer2 != null;
                            MainQuestAnswer3.IsVisible = pytanie.answer3 != "" && pytanie.answer3 != null;
                            MainQuestAnswer4.IsVisible = pytanie.answer4 != "" && pytanie.answer4 != null;


                            // Flag image name is built from the country mark, for example DE gives
                            // rDE.png.
                            MainQuestflaga.Source = "r" + pytanie.countrymark + ".png";

                            QuestShow();
                        }
                        else
                        {
                            ZmianStatusKraju.status = 1;
                            // The save is not awaited, so the record may still read as status 0 if
                            // another message arrives first.
                            App.Database.SaveItemAsync(ZmianStatusKraju);

                        }
                    });
                    }

                }
                catch (Exception ex)
                {

                }
            });
            
        }

        /// <summary>
        /// Returns from the crossed-country list to the main view.
        /// </summary>
        public void Doprogramu(object sender, EventArgs e)
        {
            MainView.IsVisible = true;
            PrzejechaneKrajeView.IsVisible = false;
        }

        /// <summary>
        /// Loads the country list from KrajePytania into the add picker and shows the add view in
        /// place of the crossed-country list.
        /// </summary>
        public async void DodajPrzejechanyKraj(object sender, EventArgs e)
        {
            var Kraje = await App.Database.KrajePytania();
            PrzejechaneKrajeDodajKraje.ItemsSource = Kraje;

            PrzejechaneKrajeDodaj.IsVisible = true;
            PrzejechaneKrajeView.IsVisible = false;
        }
    }

    
}
