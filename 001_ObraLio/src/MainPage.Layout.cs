/*
 * Builds the whole page in code as one root StackLayout of stacked panels (login, add-country
 * form, crossed-country list, main status view, question view, settings, location details). Only
 * the login panel starts visible, and the fields keep the controls that event handlers later fill
 * or show.
 */
using SQLite;
using Xamarin.Forms;
using Plugin.Geolocator;
using System.Net.NetworkInformation;
using Xamarin.Forms.Xaml;

namespace ObraLio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        private Button MainQuestAnswer1, MainQuestAnswer2, MainQuestAnswer3, MainQuestAnswer4, MainQuestZatwierdz;
        private DatePicker PrzejechaneKrajeDodajData;
        private Entry logFirmy, LogKierowcy, nipFirmy, idKierowcy;
        /// <summary>
        /// The On/Off icon pairs and StatusImg1–3 share grid cells, so toggling IsVisible picks
        /// which one shows.
        /// </summary>
        private Image PrzejechaneKrajeBack, PrzejechaneKraje, PracaIcoOff, PracaIcoOn, StatusPrzerwa, StatusPraca, StatusJazda, StatusImg1, StatusImg2, StatusImg3, NetIcoOn, NetIcoOff, LocIcoOff, LocIcoOn, MainQuestflaga;
        private Label DelegacjaInfo, UInfo, HeadLabel, PracaInfo, StatText, statusTypeInfo, czasTrwania, czasInfo, LocInfo, NetInfo, MainQuestInfo, MainQuestText, PracownikImie, PracownikID, FirmaNip, KrajX, Lon, Lat, Speed, Speed1, PaczkaDanych, Alt, PerGSM, PerLoc, VdostepDoNeta;
        private ListView PrzejechaneKrajeDodajKraje, PrzejechaneKrajeLista;
        private StackLayout logowanie, PrzejechaneKrajeDodaj, PrzejechaneKrajeView, MainView, StatusChangeManual, StatusInfo, MainQuest, vUstawienia, vLokalizacja;
        private TimePicker PrzejechaneKrajeDodajczas;

        private void InitializeComponent()
        {
            var light = Color.FromRgb(235, 235, 235);
            var answerGray = Color.FromRgb(110, 110, 110);
            double mediumLabel = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            double mediumButton = Device.GetNamedSize(NamedSize.Medium, typeof(Button));

            BackgroundImage = "srwbg.png";
            var ustawienia = new ToolbarItem { Text = "Ustawienia" };
            ustawienia.Clicked += Ustawienia_Clicked;
            ToolbarItems.Add(ustawienia);
            var root = new StackLayout();

            // login
            logowanie = new StackLayout { Padding = new Thickness(20, 20, 20, 20) };
            logowanie.Children.Add(new Image
            {
                Source = "logo.png",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            });
            UInfo = new Label
            {
                Text = "",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            logowanie.Children.Add(UInfo);

            var companyRow = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10) };
            logFirmy = new Entry { Placeholder = "NIP firmy" };
            logFirmy.SetDynamicResource(VisualElement.StyleProperty, "LatoStyleEntry");
            logFirmy.TextColor = Color.White;
            logFirmy.PlaceholderColor = Color.White;
            companyRow.Children.Add(logFirmy);
            logowanie.Children.Add(companyRow);

            var driverRow = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10) };
            LogKierowcy = new Entry { Placeholder = "ID kierowcy" };
            LogKierowcy.SetDynamicResource(VisualElement.StyleProperty, "LatoStyleEntry");
            LogKierowcy.TextColor = Color.White;
            LogKierowcy.PlaceholderColor = Color.White;
            driverRow.Children.Add(LogKierowcy);
            logowanie.Children.Add(driverRow);

            var loginRow = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10) };
            var loginButton = new Button { Text = "logowanie" };
            loginButton.SetDynamicResource(VisualElement.StyleProperty, "LatoStyleButton");
            loginButton.Clicked += Logowanie_Clicked;
            loginButton.BackgroundColor = AccentColor;
            loginButton.TextColor = Color.White;
            loginRow.Children.Add(loginButton);
            logowanie.Children.Add(loginRow);
            root.Children.Add(logowanie);

            // adding a crossed country
            PrzejechaneKrajeDodaj = new StackLayout
            {
                IsVisible = false,
                BackgroundColor = light,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var addHeader = new StackLayout { HeightRequest = 100, WidthRequest = 100, Orientation = StackOrientation.Vertical };
            var addHeaderFrame = new Frame { BackgroundColor = AccentColor };
            var addHeaderGrid = new Grid();
            addHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            addHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            addHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            addHeaderGrid.Children.Add(new Image
            {
                Source = "icoChlopekNag.png",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            });
            var addTitle = new Label
            {
                Text = "Dodaj Kraj ",
                Margin = new Thickness(10),
                TextColor = Color.White,
                FontSize = mediumLabel
            };
            addTitle.SetDynamicResource(VisualElement.StyleProperty, "LatoStyleLabelTop");
            addHeaderGrid.Children.Add(addTitle, 1, 0);
            addHeaderFrame.Content = addHeaderGrid;
            addHeader.Children.Add(addHeaderFrame);
            PrzejechaneKrajeDodaj.Children.Add(addHeader);

            var entryTime = new StackLayout();
            entryTime.Children.Add(new Label { Text = "Data wjazdu" });
            PrzejechaneKrajeDodajData = new DatePicker();
            entryTime.Children.Add(PrzejechaneKrajeDodajData);
            entryTime.Children.Add(new Label { Text = "Czas wjazdu" });
            PrzejechaneKrajeDodajczas = new TimePicker();
            entryTime.Children.Add(PrzejechaneKrajeDodajczas);
            PrzejechaneKrajeDodaj.Children.Add(entryTime);

            var countryChoice = new StackLayout { WidthRequest = 100, Orientation = StackOrientation.Vertical };
            countryChoice.Children.Add(new Label { Text = "Kraj" });
            PrzejechaneKrajeDodajKraje = new ListView { ItemTemplate = CreateCountryMarkTemplate() };
            countryChoice.Children.Add(PrzejechaneKrajeDodajKraje);
            PrzejechaneKrajeDodaj.Children.Add(countryChoice);

            var addConfirmRow = new StackLayout { WidthRequest = 100, Orientation = StackOrientation.Vertical };
            var addConfirmButton = new Button { Text = "Dodaj do listy" };
            addConfirmButton.Clicked += DodajPrzejechanyKrajZatwierdz;
            addConfirmButton.HorizontalOptions = LayoutOptions.Center;
            addConfirmButton.VerticalOptions = LayoutOptions.Center;
            addConfirmButton.BackgroundColor = AccentColor;
            addConfirmButton.TextColor = Color.White;
            addConfirmRow.Children.Add(addConfirmButton);
            PrzejechaneKrajeDodaj.Children.Add(addConfirmRow);
            root.Children.Add(PrzejechaneKrajeDodaj);

            // list of crossed countries
            PrzejechaneKrajeView = new StackLayout
            {
                IsVisible = false,
                BackgroundColor = light,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var listHeader = new StackLayout { HeightRequest = 100, WidthRequest = 100, Orientation = StackOrientation.Vertical };
            var listHeaderFrame = new Frame { BackgroundColor = AccentColor };
            var listHeaderGrid = new Grid();
            listHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            listHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            listHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            PrzejechaneKrajeBack = new Image
            {
                Source = "icoChlopekNag.png",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            listHeaderGrid.Children.Add(PrzejechaneKrajeBack);
            var listTitle = new Label
            {
                Text = "Przejechane kraje ",
                Margin = new Thickness(10),
                TextColor = Color.White,
                FontSize = mediumLabel
            };
            listTitle.SetDynamicResource(VisualElement.StyleProperty, "LatoStyleLabelTop");
            listHeaderGrid.Children.Add(listTitle, 1, 0);
            var addCountryButton = new Button { Text = "+" };
            addCountryButton.Clicked += DodajPrzejechanyKraj;
            addCountryButton.TextColor = AccentColor;
            addCountryButton.HorizontalOptions = LayoutOptions.End;
            addCountryButton.FontSize = mediumButton;
            addCountryButton.SetDynamicResource(VisualElement.StyleProperty, "LatoStyleLabelTop");
            listHeaderGrid.Children.Add(addCountryButton, 2, 0);
            listHeaderFrame.Content = listHeaderGrid;
            listHeader.Children.Add(listHeaderFrame);
            PrzejechaneKrajeView.Children.Add(listHeader);

            var countryListRow = new StackLayout { WidthRequest = 100, Orientation = StackOrientation.Vertical };
            PrzejechaneKrajeLista = new ListView { ItemTemplate = CreateCountryCrossingTemplate() };
            countryListRow.Children.Add(PrzejechaneKrajeLista);
            PrzejechaneKrajeView.Children.Add(countryListRow);

            var backRow = new StackLayout { VerticalOptions = LayoutOptions.End };
            var backButton = new Button { Text = "Wstecz" };
            backButton.Clicked += Doprogramu;
            backButton.HorizontalOptions = LayoutOptions.Center;
            backButton.VerticalOptions = LayoutOptions.Center;
            backButton.BackgroundColor = AccentColor;
            backButton.TextColor = Color.White;
            backRow.Children.Add(backButton);
            PrzejechaneKrajeView.Children.Add(backRow);
            root.Children.Add(PrzejechaneKrajeView);

            // main view
            MainView = new StackLayout
            {
                IsVisible = false,
                BackgroundColor = light,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var mainHeader = new StackLayout { HeightRequest = 100, WidthRequest = 100, Orientation = StackOrientation.Vertical };
            var mainHeaderFrame = new Frame { BackgroundColor = AccentColor };
            var mainHeaderGrid = new Grid();
            mainHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            mainHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            PrzejechaneKraje = new Image
            {
                Source = "icoChlopekNag.png",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            mainHeaderGrid.Children.Add(PrzejechaneKraje);
            HeadLabel = new Label
            {
                Text = "EVTERO Lokalizator",
                TextColor = Color.White,
                FontSize = mediumLabel
            };
            HeadLabel.SetDynamicResource(VisualElement.StyleProperty, "LatoStyleLabelTop");
            mainHeaderGrid.Children.Add(HeadLabel, 1, 0);
            mainHeaderFrame.Content = mainHeaderGrid;
            mainHeader.Children.Add(mainHeaderFrame);
            MainView.Children.Add(mainHeader);

            var workRow = new StackLayout { BackgroundColor = light, Padding = new Thickness(20, 20) };
            var workGrid = new Grid();
            workGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            PracaIcoOff = new Image
            {
                Source = "pracaOff.png",
                IsVisible = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            workGrid.Children.Add(PracaIcoOff);
            PracaIcoOn = new Image
            {
                Source = "pracaOn.png",
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            workGrid.Children.Add(PracaIcoOn);
            PracaInfo = new Label
            {
                Text = "START PRACA",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            workGrid.Children.Add(PracaInfo, 0, 1);
            DelegacjaInfo = new Label { Text = "START DELEGACJA", HorizontalOptions = LayoutOptions.Center };
            workGrid.Children.Add(DelegacjaInfo, 0, 2);
            workRow.Children.Add(workGrid);
            MainView.Children.Add(workRow);

            StatusChangeManual = new StackLayout
            {
                BackgroundColor = Color.White,
                IsVisible = false,
                HeightRequest = 180,
                MinimumHeightRequest = 100
            };
            var statusChangeFrame = new Frame();
            var statusChangeContent = new StackLayout { BackgroundColor = Color.White };
            var statusChangeGrid = new Grid();
            statusChangeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            statusChangeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            statusChangeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            StatusPrzerwa = new Image
            {
                Source = "a1.png",
                ClassId = "0",
                WidthRequest = 80,
                MinimumHeightRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            statusChangeGrid.Children.Add(StatusPrzerwa, 0, 0);
            StatusPraca = new Image
            {
                Source = "a2.png",
                ClassId = "2",
                WidthRequest = 80,
                MinimumHeightRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            statusChangeGrid.Children.Add(StatusPraca, 1, 0);
            StatusJazda = new Image
            {
                Source = "a3.png",
                ClassId = "1",
                WidthRequest = 80,
                MinimumHeightRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            statusChangeGrid.Children.Add(StatusJazda, 2, 0);
            statusChangeGrid.Children.Add(new Label
            {
                Text = "PRZERWA",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            }, 0, 1);
            statusChangeGrid.Children.Add(new Label
            {
                Text = "PRACA",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            }, 1, 1);
            statusChangeGrid.Children.Add(new Label
            {
                Text = "JAZDA",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            }, 2, 1);
            statusChangeContent.Children.Add(statusChangeGrid);
            statusChangeFrame.Content = statusChangeContent;
            StatusChangeManual.Children.Add(statusChangeFrame);
            MainView.Children.Add(StatusChangeManual);

            StatusInfo = new StackLayout
            {
                BackgroundColor = Color.White,
                IsVisible = true,
                HeightRequest = 180,
                MinimumHeightRequest = 100
            };
            var statusInfoFrame = new Frame();
            var statusInfoContent = new StackLayout { BackgroundColor = Color.White };
            StatText = new Label
            {
                FontSize = mediumLabel,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Twój status"
            };
            statusInfoContent.Children.Add(StatText);
            var statusInfoGrid = new Grid();
            statusInfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            statusInfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            StatusImg1 = new Image
            {
                Source = "a1.png",
                WidthRequest = 80,
                IsVisible = true,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End
            };
            statusInfoGrid.Children.Add(StatusImg1, 0, 0);
            StatusImg2 = new Image
            {
                Source = "a2.png",
                WidthRequest = 80,
                IsVisible = false,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End
            };
            statusInfoGrid.Children.Add(StatusImg2, 0, 0);
            StatusImg3 = new Image
            {
                Source = "a3.png",
                WidthRequest = 80,
                IsVisible = false,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End
            };
            statusInfoGrid.Children.Add(StatusImg3, 0, 0);
            statusTypeInfo = new Label
            {
                FontSize = mediumLabel,
                VerticalOptions = LayoutOptions.Center,
                Text = "JAZDA"
            };
            statusInfoGrid.Children.Add(statusTypeInfo, 1, 0);
            czasTrwania = new Label
            {
                FontSize = mediumLabel,
                HorizontalOptions = LayoutOptions.End,
                Text = "CZAS TRWANIA"
            };
            statusInfoGrid.Children.Add(czasTrwania, 0, 1);
            czasInfo = new Label
            {
                FontSize = mediumLabel,
                HorizontalOptions = LayoutOptions.Start,
                Text = "00:00"
            };
            statusInfoGrid.Children.Add(czasInfo, 1, 1);
            statusInfoContent.Children.Add(statusInfoGrid);
            statusInfoFrame.Content = statusInfoContent;
            StatusInfo.Children.Add(statusInfoFrame);
            MainView.Children.Add(StatusInfo);

            var signalRow = new StackLayout { BackgroundColor = light, Padding = new Thickness(20, 30) };
            var signalGrid = new Grid();
            signalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            signalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            NetIcoOn = new Image
            {
                Source = "netOn.png",
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            signalGrid.Children.Add(NetIcoOn);
            NetIcoOff = new Image
            {
                Source = "netOff.png",
                IsVisible = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            signalGrid.Children.Add(NetIcoOff);
            LocIcoOff = new Image
            {
                Source = "locationOff.png",
                IsVisible = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            signalGrid.Children.Add(LocIcoOff, 1, 0);
            LocIcoOn = new Image
            {
                Source = "locationOn.png",
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            signalGrid.Children.Add(LocIcoOn, 1, 0);
            LocInfo = new Label
            {
                Text = "BRAK SYGNAŁU LOKALIZACJI",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            signalGrid.Children.Add(LocInfo, 1, 1);
            NetInfo = new Label
            {
                Text = "BRAK DOSTĘPU DO SIECI INTERNET",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            signalGrid.Children.Add(NetInfo, 0, 1);
            signalRow.Children.Add(signalGrid);
            MainView.Children.Add(signalRow);
            root.Children.Add(MainView);

            // question view
            MainQuest = new StackLayout
            {
                IsVisible = false,
                BackgroundColor = light,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var questGrid = new Grid
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            questGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            questGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            questGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            questGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var questHeader = new StackLayout { HeightRequest = 100, WidthRequest = 100, Orientation = StackOrientation.Vertical };
            var questHeaderFrame = new Frame { BackgroundColor = AccentColor };
            var questHeaderLabel = new Label
            {
                Text = "UWAGA",
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = mediumLabel
            };
            questHeaderLabel.SetDynamicResource(VisualElement.StyleProperty, "LatoStyleLabelTop");
            questHeaderFrame.Content = questHeaderLabel;
            questHeader.Children.Add(questHeaderFrame);
            questGrid.Children.Add(questHeader, 0, 0);

            var questInfoRow = new StackLayout { BackgroundColor = light, Padding = new Thickness(20, 20) };
            MainQuestInfo = new Label
            {
                Text = "Witaj w FRrrrr",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            questInfoRow.Children.Add(MainQuestInfo);
            MainQuestflaga = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 48,
                WidthRequest = 48,
                Source = "rpl.png"
            };
            questInfoRow.Children.Add(MainQuestflaga);
            questGrid.Children.Add(questInfoRow, 0, 1);

            var answersRow = new StackLayout
            {
                BackgroundColor = Color.White,
                IsVisible = true,
                MinimumHeightRequest = 100
            };
            var answersFrame = new Frame();
            var answersContent = new StackLayout { BackgroundColor = Color.White, Padding = new Thickness(10, 20) };
            MainQuestText = new Label
            {
                Text = "Określ cel",
                VerticalOptions = LayoutOptions.Center,
                TextColor = AccentColor,
                FontSize = mediumLabel,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            answersContent.Children.Add(MainQuestText);
            MainQuestAnswer1 = new Button { Text = "asdasdasd", BackgroundColor = answerGray, TextColor = Color.White };
            MainQuestAnswer1.Clicked += Answer;
            answersContent.Children.Add(MainQuestAnswer1);
            MainQuestAnswer2 = new Button { Text = "asdasdasd", BackgroundColor = answerGray, TextColor = Color.White };
            MainQuestAnswer2.Clicked += Answer;
            answersContent.Children.Add(MainQuestAnswer2);
            MainQuestAnswer3 = new Button { Text = "asdasdasd", BackgroundColor = answerGray, TextColor = Color.White };
            MainQuestAnswer3.Clicked += Answer;
            answersContent.Children.Add(MainQuestAnswer3);
            MainQuestAnswer4 = new Button { Text = "asdasdasd", BackgroundColor = answerGray, TextColor = Color.White };
            MainQuestAnswer4.Clicked += Answer;
            answersContent.Children.Add(MainQuestAnswer4);
            answersFrame.Content = answersContent;
            answersRow.Children.Add(answersFrame);
            questGrid.Children.Add(answersRow, 0, 2);

            var questConfirmRow = new StackLayout
            {
                VerticalOptions = LayoutOptions.End,
                Padding = new Thickness(10, 20)
            };
            MainQuestZatwierdz = new Button { Text = "Zatwierdź", BackgroundColor = AccentColor, TextColor = Color.White };
            MainQuestZatwierdz.Clicked += ZatwierdzPytanie;
            questConfirmRow.Children.Add(MainQuestZatwierdz);
            questGrid.Children.Add(questConfirmRow, 0, 3);
            MainQuest.Children.Add(questGrid);
            root.Children.Add(MainQuest);

            var hiddenFrame = new Frame
            {
                IsVisible = false,
                Padding = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                OutlineColor = Color.Black,
                HasShadow = true
            };
            var hiddenFrameContent = new StackLayout { HeightRequest = 50, BackgroundColor = Color.White };
            hiddenFrameContent.Children.Add(new Label { Text = "A label for my stacklayout" });
            hiddenFrame.Content = hiddenFrameContent;
            root.Children.Add(hiddenFrame);

            // settings
            vUstawienia = new StackLayout { Margin = new Thickness(5, 5), IsVisible = false };
            var nipRow = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10) };
            nipRow.Children.Add(new Label { Text = "Podaj NIP firmy" });
            nipFirmy = new Entry { Placeholder = "NIP firmy" };
            nipRow.Children.Add(nipFirmy);
            vUstawienia.Children.Add(nipRow);
            var idRow = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10) };
            idRow.Children.Add(new Label { Text = "ID kierowcy" });
            idKierowcy = new Entry { Placeholder = "ID kierowcy" };
            idRow.Children.Add(idKierowcy);
            vUstawienia.Children.Add(idRow);
            root.Children.Add(vUstawienia);

            // location details
            vLokalizacja = new StackLayout { Margin = new Thickness(5, 5), IsVisible = false };
            PracownikImie = new Label { Text = "Pracownik: --" };
            vLokalizacja.Children.Add(PracownikImie);
            PracownikID = new Label { Text = "Pracownik ID: --" };
            vLokalizacja.Children.Add(PracownikID);
            FirmaNip = new Label { Text = "NIP firmy: --" };
            vLokalizacja.Children.Add(FirmaNip);
            KrajX = new Label { Text = "Kraj: --" };
            vLokalizacja.Children.Add(KrajX);
            Lon = new Label { Text = "Długość: --" };
            vLokalizacja.Children.Add(Lon);
            Lat = new Label { Text = "Szerokość: --" };
            vLokalizacja.Children.Add(Lat);
            Speed = new Label { Text = "Szybkość: --" };
            vLokalizacja.Children.Add(Speed);
            Speed1 = new Label { Text = "Szybkość: --" };
            vLokalizacja.Children.Add(Speed1);
            PaczkaDanych = new Label { Text = "dane: --" };
            vLokalizacja.Children.Add(PaczkaDanych);
            Alt = new Label { Text = "Wysokość: --" };
            vLokalizacja.Children.Add(Alt);
            PerGSM = new Label { Text = "Dostęp do GSM: --" };
            vLokalizacja.Children.Add(PerGSM);
            PerLoc = new Label { Text = "Dostęp do lokalizacji: --" };
            vLokalizacja.Children.Add(PerLoc);
            VdostepDoNeta = new Label { Text = "" };
            vLokalizacja.Children.Add(VdostepDoNeta);
            root.Children.Add(vLokalizacja);

            Content = root;
        }
    }
}
