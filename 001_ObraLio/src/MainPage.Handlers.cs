/*
 * Event handlers and helpers for the main page: they record crossed countries in the local
 * database, take the answer to a pending country question, toggle work and delegation periods, and
 * redraw the status panel. Work and delegation state live only in the Praca and Delegacja
 * settings, as start-time strings that are empty when inactive. Every toggle ends by calling
 * UstawIkony, which reads those settings together with the pDostepLoc and dostepDoNeta fields.
 * BackgroundTask starts a one-minute repeating timer that sends the status pack and, once, asks
 * for location permission.
 */
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using ObraLio.Helpers;
using ObraLio.Repo;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Forms;

namespace ObraLio
{
    public partial class MainPage
    {
        public async void DeleteItemCountry(object sender, EventArgs e)
        {
            var button = (Button)sender;
            // Each delete button carries its row ID as CommandParameter; the text must parse as an
            // int or this throws.
            int id = int.Parse(button.CommandParameter.ToString());

            var data = await App.Database.database.Table<ModelPrzejKraje>().FirstOrDefaultAsync(x => x.ID == id);
            if (data != null)
            {
                await App.Database.database.DeleteAsync(data);
            }

            // The list is reloaded even when no row matched the ID, so it always mirrors the
            // table.
            PrzejechaneKrajeLista.ItemsSource = App.Database.PrzejechaneKraje().Result;
        }

        public void Answer(object sender, EventArgs e)
        {
            var button = (Button)sender;
            // The colour is read before the reset so that a second tap on an already highlighted
            // answer can be detected.
            var poprzedniKolor = button.BackgroundColor;
            MainQuestAnswer1.BackgroundColor = Color.FromRgb(110, 110, 110);
            MainQuestAnswer2.BackgroundColor = Color.FromRgb(110, 110, 110);
            MainQuestAnswer3.BackgroundColor = Color.FromRgb(110, 110, 110);
            MainQuestAnswer4.BackgroundColor = Color.FromRgb(110, 110, 110);
            button.BackgroundColor = AccentColor;
            // The first tap only selects an answer; tapping the same button again submits it.
            if (poprzedniKolor == AccentColor)
            { ZatwierdzPytanie(sender, e); }
        }

        public async void DodajPrzejechanyKrajZatwierdz(object sender, EventArgs e)
        {
            var selecteditem = (ModelKraje)PrzejechaneKrajeDodajKraje.SelectedItem;
            // Nothing is added until a country is chosen in the list.
            if (selecteditem == null)
                return;
            await App.Database.SaveItemAsync(new ModelPrzejKraje()
            {
                Kraj = selecteditem.countrymark,
                status = (selecteditem.question != null && selecteditem.question != "") ? 0 : -1,
                CzasPrzejazdu = PrzejechaneKrajeDodajData.Date + PrzejechaneKrajeDodajczas.Time,
                Odpowiedz = 0,
                KrajPoprzeni = selecteditem.countrymark
            });
            MainView.IsVisible = true;
            PrzejechaneKrajeDodaj.IsVisible = false;
        }

        public async void ZatwierdzPytanie(object sender, EventArgs e)
        {
            var data = new Countries();
            // Only the first pending crossing (status 0) is answered; any others stay pending
            // until later submissions.
            data.ZmianStatusKraju = await App.Database.database.Table<ModelPrzejKraje>().Where(x => x.status == 0).FirstOrDefaultAsync();
            if (data.ZmianStatusKraju != null)
            {
                // The answer number comes from whichever button shows AccentColor. If none is
                // highlighted, Odpowiedz keeps its stored value, which is 0 for rows added in this
                // file.
                if (MainQuestAnswer1.BackgroundColor == AccentColor)
                {
                    data.ZmianStatusKraju.Odpowiedz = 1;
                }
                if (MainQuestAnswer2.BackgroundColor == AccentColor)
                {
                    data.ZmianStatusKraju.Odpowiedz = 2;
                }
                if (MainQuestAnswer3.BackgroundColor == AccentColor)
                {
                    data.ZmianStatusKraju.Odpowiedz = 3;
                }
                if (MainQuestAnswer4.BackgroundColor == AccentColor)
                {
                    data.ZmianStatusKraju.Odpowiedz = 4;
                }
                // Status 1 takes the row out of the pending set, so the next submission picks the
                // next status 0 row.
                data.ZmianStatusKraju.status = 1;
                await App.Database.SaveItemAsync(data.ZmianStatusKraju);
                MainShow();
            }
            else
            {
                MainShow();
            }
        }

        private void UstawIkony()
        {
            // Controls are updated on the UI thread because this runs after timer and permission
            // callbacks as well.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    bool pracaRozpoczeta = CzyJestWPracy();
                    bool delegacja = CzyJestWDelegacji();

                    if (newversion)
                    {
                        HeadLabel.Text = "Aplikacja wymaga aktualizacji";
                    }
                    else
                    {
                        HeadLabel.Text = "Dzień dobry, " + Helpers.Settings.ImieKierowcy;
                    }
                    //GPS
                    LocIcoOn.IsVisible = pDostepLoc;
                    LocIcoOff.IsVisible = !pDostepLoc;
                    LocInfo.Text = pDostepLoc ? "SYGNAŁ LOKALIZACJA OK" : "BRAK SYGNAŁU LOKALIZACJI";
                    //NET
                    NetIcoOn.IsVisible = dostepDoNeta;
                    NetIcoOff.IsVisible = !dostepDoNeta;
                    NetInfo.Text = dostepDoNeta ? "DOSTĘP DO  INTERNET SIECI OK" : "BRAK DOSTĘPU DO SIECI INTERNET";
                    //Praca
                    PracaIcoOff.IsVisible = !pracaRozpoczeta;
                    PracaIcoOn.IsVisible = pracaRozpoczeta;
                    PracaInfo.Text = pracaRozpoczeta ? "ZAKOŃCZ PRACĘ" : "START PRACA";
                    DelegacjaInfo.Text = delegacja ? "ZAKOŃCZ DELEGACJĘ" : "START DELEGACJA";
                    //Status   
                    StatusImg1.IsVisible = Helpers.Settings.StatusId == 0 || Helpers.Settings.StatusId == -1;
                    StatusImg2.IsVisible = Helpers.Settings.StatusId == 2;
                    StatusImg3.IsVisible = Helpers.Settings.StatusId == 1;

                    if (pracaRozpoczeta)
                    {
                        DateTime dt = ParsujCzas(Helpers.Settings.StatusTime);
                        // The stored start time is in the past, so the span is negative. The
                        // custom format omits the sign: a start 26 h 5 min ago shows "01 dni
                        // 02:05".
                        TimeSpan ts = dt.Subtract(DateTime.Now);
                        czasInfo.Text = ts.ToString("dd") + " dni " + ts.ToString(@"hh\:mm");
                    }
                    switch (Helpers.Settings.StatusId)
                    {
                        case 1:
                            statusTypeInfo.Text = "JAZDA";
                            break;

                        case 2:
                            statusTypeInfo.Text = "PRACA INNA";
                            break;

                        default:
                            // While working, any StatusId other than 1 or 2 is shown as a break.
                            statusTypeInfo.Text = pracaRozpoczeta ? "PRZERWA" : "WOLNE";
                            break;
                    }
                    czasTrwania.IsVisible = pracaRozpoczeta;
                    czasInfo.IsVisible = pracaRozpoczeta;
                    if (!pracaRozpoczeta)
                    {
                        // When no work is running this overrides JAZDA or PRACA INNA, even if
                        // StatusId is still 1 or 2.
                        statusTypeInfo.Text = "WOLNE";
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        public void BackgroundTask()
        {
            // Returning true keeps the timer repeating every minute. The work goes to the thread
            // pool so the UI thread is not blocked during sending.
            Device.StartTimer(TimeSpan.FromMinutes(1), () =>
            {
                Task.Run(() =>
                {
                    try
                    {
                        StatusData.sendPack();
                        // The permission prompt is shown once, on the third tick, about three
                        // minutes after the timer starts, from the UI thread as its alert needs.
                        if (firstrun && cykl == 2)
                        {
                            firstrun = false;
                            Device.BeginInvokeOnMainThread(() => Perm_Clicked(null, null));
                        }
                        // cykl counts ticks from 0; it is read only together with firstrun for the
                        // one-time prompt.
                        cykl++;
                    }
                    catch (Exception)
                    {
                    }
                });
                return true;
            });
        }

        private void ExecuteCode(long obj)
        {
        }

        public bool CzyJestWPracy()
        {
            return !Helpers.Settings.Praca.Equals("");
        }

        private bool CzyJestWDelegacji()
        {
            return Helpers.Settings.Delegacja != "";
        }

        private void PracaStartStop()
        {
            // Stopping work first ends an active delegation, so a delegation never outlasts the
            // work period.
            if (CzyJestWPracy())
            {
                if (CzyJestWDelegacji())
                {
                    DelegacjaStartStop();
                }
                StatusData.KoniecPracy();
                ZmienStatus(-1);
                Helpers.Settings.Praca = "";
            }
            else
            {
                // Starting stores the current time in czasFormat, which ParsujCzas later reads
                // back for the duration display.
                Helpers.Settings.Praca = DateTime.Now.ToString(czasFormat);
                ZmienStatus(0);
            }
            UstawIkony();
        }

        private void DelegacjaStartStop()
        {
            if (CzyJestWDelegacji())
            {
                Helpers.Settings.Delegacja = "";
                StatusData.DelegacjaKoniec();
            }
            else
            {
                // A delegation needs running work, so work is started first. That call takes
                // PracaStartStop's start branch and does not call back here.
                if (!CzyJestWPracy())
                {
                    PracaStartStop();
                }
                // One timestamp is used both for the stored setting and for the compact
                // yyyyMMddHHmmss value sent to StatusData.
                DateTime time = DateTime.Now;
                Helpers.Settings.Delegacja = time.ToString(czasFormat);
                StatusData.DelegacjaStart(time.ToString("yyyyMMddHHmmss"));
            }
            UstawIkony();
        }

        private async void Perm_Clicked(object sender, EventArgs e)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
            // pDostepLoc is only updated when permission was not already granted; a granted status
            // leaves the field and the icons as they are.
            if(status!= PermissionStatus.Granted)
            {
                // The explanatory alert is shown only when the platform says a rationale should be
                // displayed, before the system request.
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                {
                    await DisplayAlert("GPS", "Zezwolenie na odczyt lokalizacji", "OK");
                }

                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                pDostepLoc = (results[Permission.Location] == PermissionStatus.Granted);
                status = results[Permission.Location];
                UstawIkony();
            }
        }

        private void Ustawienia_Clicked(object sender, EventArgs e)
        {
            // Settings here is a page pushed on the navigation stack, not the Helpers.Settings
            // store used elsewhere in this file.
            Navigation.PushAsync(new Settings());
        }

        private void Logowanie_Clicked(object sender, EventArgs e)
        {
            GetHttpData();
        }
    }
}
