/*
 * Shows the stored NipFirmy and UserCode in two fields; the save handler writes both fields back
 * to Helpers.Settings and then leaves the page.
 */
using System;
using ObraLio.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObraLio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Settings : ContentPage
    {
        public Settings()
        {
            InitializeComponent();
			nipFirmy.Text = Helpers.Settings.NipFirmy;
			idKierowcy.Text = Helpers.Settings.UserCode;
        }

		void ZapiszButton(object sender, EventArgs e)
		{
			Helpers.Settings.NipFirmy = nipFirmy.Text;
			Helpers.Settings.UserCode = idKierowcy.Text;
			Navigation.PopAsync();

		}
	}
}
