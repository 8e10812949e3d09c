/*
 * Starts the app with MainPage inside a NavigationPage and hands out one shared dataBase on
 * localedata.db in the local application data folder, created on first access. When the app goes
 * to sleep and Settings.Praca is non-empty, it stores the current time in Settings.LastStatusTime.
 */
using Xamarin.Forms;
using System;
using System.IO;
using ObraLio.Helpers;

namespace ObraLio
{
    public partial class App : Application
    {
        /// <summary>
        /// A 24-hour, zero-padded pattern, so the stored times sort correctly as plain text.
        /// </summary>
        const string czasFormat = "yyyy-MM-dd HH:mm:ss";

        static dataBase database;
        public static dataBase Database
        {
            get
            {
                var localAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (database == null)
                {
                    database = new Helpers.dataBase(Path.Combine(localAppDataFolder, "localedata.db"));
                }
                return database;
            }
        }

        public App()
        {
            InitializeComponent();
            MainPage = new NavigationPage(new MainPage());
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
            if (!Helpers.Settings.Praca.Equals(""))
            {   // jeśli rozpoczęty czas pracy
                Helpers.Settings.LastStatusTime = DateTime.Now.ToString(czasFormat); // zapisz czas belki
            }
        }

        void DoSomethingElse()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
