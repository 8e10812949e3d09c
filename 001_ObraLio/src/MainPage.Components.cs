/*
 * Connects the page to its XAML layout and builds the row layouts for its country lists.
 * __InitComponentRuntime loads the markup into the page and then copies each named element into a
 * field of the same name, so any code that touches those controls needs it to have run first. The
 * two template factories return DataTemplate objects whose lambdas build a fresh ViewCell for each
 * list row, binding to properties of the row's item rather than to the page. Both templates share
 * AccentColor and the same outer margins, so rows of either list line up and restyle together.
 */
using System.Net.Http;
using Xamarin.Forms;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using SQLite;


namespace ObraLio
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Public and static, so this single four-entry array is shared by every page instance and
        /// by any other class; valid indexes are 0 to 3, and writing into an entry changes it for
        /// all readers.
        /// </summary>
        public static string[] st = new string[] { "przerwa", "jazda", "praca", "delegacja" };
        /// <summary>
        /// The lookups resolve names only after LoadFromXaml has built the element tree and its
        /// name scope, so LoadFromXaml has to stay first. Each lookup matches the x:Name string
        /// exactly and casts to the given control type, so renaming or retyping an element in the
        /// markup requires changing its matching line here.
        /// </summary>
        private void __InitComponentRuntime()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml ((global::Xamarin.Forms.ContentPage)this, typeof(global::ObraLio.MainPage));
            // No assignment below depends on another, so they can be reordered freely; only the
            // LoadFromXaml call has to precede them all.
            logowanie = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element)this, "logowanie");
            UInfo = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "UInfo");
            logFirmy = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>((global::Xamarin.Forms.Element)this, "logFirmy");
            LogKierowcy = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>((global::Xamarin.Forms.Element)this, "LogKierowcy");
            PrzejechaneKrajeDodaj = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element)this, "PrzejechaneKrajeDodaj");
            PrzejechaneKrajeDodajData = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.DatePicker>((global::Xamarin.Forms.Element)this, "PrzejechaneKrajeDodajData");
            PrzejechaneKrajeDodajczas = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.TimePicker>((global::Xamarin.Forms.Element)this, "PrzejechaneKrajeDodajczas");
            PrzejechaneKrajeDodajKraje = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>((global::Xamarin.Forms.Element)this, "PrzejechaneKrajeDodajKraje");
            PrzejechaneKrajeView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element)this, "PrzejechaneKrajeView");
            PrzejechaneKrajeBack = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>((global::Xamarin.Forms.Element)this, "PrzejechaneKrajeBack");
            PrzejechaneKrajeLista = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>((global::Xamarin.Forms.Element)this, "PrzejechaneKrajeLista");
            MainView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element)this, "MainView");
            PrzejechaneKraje = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>((global::Xamarin.Forms.Element)this, "PrzejechaneKraje");
            HeadLabel = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "HeadLabel");
            PracaIcoOff = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>((global::Xamarin.Forms.Element)this, "PracaIcoOff");
            PracaIcoOn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>((global::Xamarin.Forms.Element)this, "PracaIcoOn");
            PracaInfo = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "PracaInfo");
            StatusChangeManual = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element)this, "StatusChangeManual");
            StatusPrzerwa = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>((global::Xamarin.Forms.Element)this, "StatusPrzerwa");
            StatusPraca = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>((global::Xamarin.Forms.Element)this, "StatusPraca");
            StatusJazda = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>((global::Xamarin.Forms.Element)this, "StatusJazda");
            StatusInfo = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element)this, "StatusInfo");
            StatText = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "StatText");
            StatusImg1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>((global::Xamarin.Forms.Element)this, "StatusImg1");
            StatusImg2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>((global::Xamarin.Forms.Element)this, "StatusImg2");
            StatusImg3 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>((global::Xamarin.Forms.Element)this, "StatusImg3");
            statusTypeInfo = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "statusTypeInfo");
            czasTrwania = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "czasTrwania");
            czasInfo = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "czasInfo");
            NetIcoOn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>((global::Xamarin.Forms.Element)this, "NetIcoOn");
            NetIcoOff = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>((global::Xamarin.Forms.Element)this, "NetIcoOff");
            LocIcoOff = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>((global::Xamarin.Forms.Element)this, "LocIcoOff");
            LocIcoOn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>((global::Xamarin.Forms.Element)this, "LocIcoOn");
            LocInfo = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "LocInfo");
            NetInfo = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "NetInfo");
            MainQuest = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element)this, "MainQuest");
            MainQuestInfo = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "MainQuestInfo");
            MainQuestflaga = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>((global::Xamarin.Forms.Element)this, "MainQuestflaga");
            MainQuestText = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "MainQuestText");
            MainQuestAnswer1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>((global::Xamarin.Forms.Element)this, "MainQuestAnswer1");
            MainQuestAnswer2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>((global::Xamarin.Forms.Element)this, "MainQuestAnswer2");
            MainQuestAnswer3 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>((global::Xamarin.Forms.Element)this, "MainQuestAnswer3");
            MainQuestAnswer4 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>((global::Xamarin.Forms.Element)this, "MainQuestAnswer4");
            MainQuestZatwierdz = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>((global::Xamarin.Forms.Element)this, "MainQuestZatwierdz");
            vUstawienia = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element)this, "vUstawienia");
            nipFirmy = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>((global::Xamarin.Forms.Element)this, "nipFirmy");
            idKierowcy = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>((global::Xamarin.Forms.Element)this, "idKierowcy");
            vLokalizacja = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element)this, "vLokalizacja");
            PracownikImie = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "PracownikImie");
            PracownikID = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "PracownikID");
            FirmaNip = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "FirmaNip");
            KrajX = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "KrajX");
            Lon = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "Lon");
            Lat = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "Lat");
            Speed = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "Speed");
            Speed1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "Speed1");
            PaczkaDanych = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "PaczkaDanych");
            Alt = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "Alt");
            PerGSM = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "PerGSM");
            PerLoc = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "PerLoc");
            VdostepDoNeta = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "VdostepDoNeta");
        }

        /// <summary>
        /// This colour is shared by the headers, the buttons, the chosen answer, the country names
        /// and the delete buttons, so changing it restyles them all together.
        /// </summary>
        private static readonly Color AccentColor = Color.FromHex("#C51A44");

        /// <summary>
        /// Builds the row for a list whose items expose a countrymark property. The same value
        /// feeds both the flag image and the label, so an item with countrymark "DE" shows the
        /// image file rDE.png beside the text DE. The cell wires no events of its own.
        /// </summary>
        private DataTemplate CreateCountryMarkTemplate()
        {
            // The lambda runs each time the ListView needs a new cell, so every row gets its own
            // controls; any control created outside the lambda would be shared by all rows.
            return new DataTemplate(() =>
            {
                // A margin of 20 on the left and right and 10 on top matches the crossing
                // template, so both lists align when shown one after the other.
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(20, 10, 20, 0)
                };

                var grid = new Grid();
                // The Auto column sizes itself to the 30-unit flag, and the star column takes all
                // remaining width for the name.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var flag = new Image { HeightRequest = 30, WidthRequest = 30 };
                // stringFormat passes the bound value through String.Format before it reaches the
                // image source, turning a mark into a file name of the form r{mark}.png.
                flag.SetBinding(Image.SourceProperty, new Binding("countrymark", stringFormat: "r{0}.png"));
                Grid.SetColumn(flag, 0);
                grid.Children.Add(flag);

                // TextColor and FontSize are set directly, and in Xamarin.Forms a locally set
                // value outranks a style setter, so the style applied below can change only
                // properties left unset here.
                var name = new Label
                {
                    TextColor = AccentColor,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                };
                name.SetBinding(Label.TextProperty, new Binding("countrymark"));
                Grid.SetColumn(name, 1);
                // SetDynamicResource looks the style up by key in the resource dictionaries at
                // runtime and re-applies it if that resource is later replaced, rather than fixing
                // the style once when the cell is built.
                name.SetDynamicResource(VisualElement.StyleProperty, "LatoStyleLabelTop");
                grid.Children.Add(name);

                layout.Children.Add(grid);
                // ListView rows must be Cell objects, so the layout is wrapped in a ViewCell
                // instead of being returned directly.
                return new ViewCell { View = layout };
            });
        }

        /// <summary>
        /// Builds the row for items exposing CzasPrzejazdu, Kraj and ID. Kraj drives both the text
        /// and the flag file, so Kraj "DE" shows rDE.png next to DE, following the same file naming
        /// as the mark template.
        /// </summary>
        private DataTemplate CreateCountryCrossingTemplate()
        {
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(20, 10, 20, 0)
                };

                var grid = new Grid();
                // The time column sizes to its text, the country name and the flag split the
                // leftover width equally as two 1* columns, and the delete button gets a fixed 40
                // units. On a row 400 units wide with a 60-unit time, 300 units remain, giving 150
                // to each star column.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

                // Unlike the mark template, these labels get neither AccentColor nor a named
                // style, so they use the default label look.
                var time = new Label();
                time.SetBinding(Label.TextProperty, new Binding("CzasPrzejazdu"));
                Grid.SetColumn(time, 0);
                grid.Children.Add(time);

                var country = new Label();
                country.SetBinding(Label.TextProperty, new Binding("Kraj"));
                Grid.SetColumn(country, 1);
                grid.Children.Add(country);

                // The flag has no size request here, unlike the 30-unit flag in the mark template,
                // so its size comes from the image itself within the 1* column, centred both ways.
                var flag = new Image
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                flag.SetBinding(Image.SourceProperty, new Binding("Kraj", stringFormat: "r{0}.png"));
                Grid.SetColumn(flag, 2);
                grid.Children.Add(flag);

                // Each cell's button subscribes exactly once, when its cell is built, and every
                // button shares DeleteItemCountry. No Command is bound, so the row's ID travels in
                // CommandParameter as the value that lets the shared handler tell which row was
                // tapped.
                var delete = new Button();
                delete.SetBinding(Button.CommandParameterProperty, new Binding("ID"));
                delete.Clicked += DeleteItemCountry;
                Grid.SetColumn(delete, 3);
                delete.Text = "-";
                delete.VerticalOptions = LayoutOptions.End;
                // The delete button takes the same AccentColor as the headers, so changing that
                // colour restyles the delete buttons as well.
                delete.BackgroundColor = AccentColor;
                delete.HorizontalOptions = LayoutOptions.Center;
                grid.Children.Add(delete);

                layout.Children.Add(grid);
                return new ViewCell { View = layout };
            });
        }
    }
}
