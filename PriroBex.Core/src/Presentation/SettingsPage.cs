/*
 * Builds the settings menu and sends each selected entry either to a pushed sub-page or, for the
 * language entry, to a confirmation dialog. LoadView fills the inherited _MenuCollection after
 * base.LoadView runs, and DidSelectMenuEntry matches the chosen entry's Key against the same
 * private key strings.
 */
using PriroBex.Core.Conf;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public class SettingsPage : MenuDetailPageBase
    {
        /// <summary>
        /// These keys link the entries created in LoadView to the branches in DidSelectMenuEntry.
        /// string.Equals compares them ordinally, so matching is case-sensitive.
        /// </summary>
        private static readonly string DebugSettingsEntry = "DEBUG_SETTINGS";
        private static readonly string ScheduleEntry = "SCHEDULE";
        private static readonly string CampusbussEntry = "CAMPUSBUSS";
        private static readonly string SpecialNeedsEntry = "SPECIAL_NEEDS";
        private static readonly string ChangeLanguageEntry = "CHANGE_LANGUAGE";

        public SettingsPage()
        {
        }

        protected override void LoadView()
        {
            Title = PriroBexResources.Label_Settings;

            base.LoadView();

            // The debug entry is added first, so when the flag is on it heads the list; the other
            // entries follow in the order of these Add calls.
            if (PriroBexProdConf.IsDebugMenuAvailable)
            {
                _MenuCollection.Add(new MenuEntry
                {
                    Key = DebugSettingsEntry,
                    Name = "Debug"
                });
            }

            _MenuCollection.Add(new MenuEntry
            {
                Key = ScheduleEntry,
                Name = SchemaResources.Label_Schedule
            });


            _MenuCollection.Add(new MenuEntry
            {
                Key = SpecialNeedsEntry,
                Name = PriroBexResources.Label_ExaminationAidsMenu
            });

            _MenuCollection.Add(new MenuEntry
            {
                Key = ChangeLanguageEntry,
                Name = PriroBexResources.Settings_ToggleLanguage
            });
        }

        protected override async Task DidSelectMenuEntry(MenuEntry menuEntry)
        {
            if (menuEntry == null)
            {
                return;
            }

            Page page = null;

            // The flag is checked again here, so a debug key opens nothing while the flag is off.
            if (PriroBexProdConf.IsDebugMenuAvailable
                 && DebugSettingsEntry.Equals(menuEntry.Key))
            {
                page = new DebugSettingsPage();
            }

            // The language entry pushes no page. It asks for confirmation, calls ToggleLanguage
            // only when the user confirms, and returns before the navigation step.
            if (ChangeLanguageEntry.Equals(menuEntry.Key))
            {
                bool doToggle = await DisplayAlert("Info",
                    PriroBexResources.Settings_ToggleLanguageConfirm,
                    PriroBexResources.Settings_ToggleLanguageOk, 
                    PriroBexResources.Settings_ToggleLanguageCancel);
                
                if (doToggle)
                {
                    await ServiceFactory.Instance.SettingsService.ToggleLanguage();
                }

                return;
            }

            if (SpecialNeedsEntry.Equals(menuEntry.Key))
            {
                page = new ExamArrangementsSettingsPage();
            }

            if (ScheduleEntry.Equals(menuEntry.Key))
            {
                page = new ScheduleSettingsPage();
            }

            if (CampusbussEntry.Equals(menuEntry.Key))
            {
                page = new CampusbussSettingsPage(false);
            }

            // Keys with no matching branch leave page null, so selecting them does nothing.
            if (page != null)
            {
                await Navigation.PushAsync(page);
            }
        }
    }
}
