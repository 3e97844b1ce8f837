/*
 * Groups a user's name, settings, licence summary and an optional rating flag into one account
 * object.
 */
using SyreBex.BindingModels;

namespace SyreBex.ViewModels
{
    public class User_AccountViewModel
    {
        public string Name { get; set; }

        public User_SettingsBindingModel Settings { get; set; }

        public User_LicenseViewModel License { get; set; }

        public bool? Rated_LanteTor { get; set; }
    }
}
