/*
 * Turns the licensing service's answer into a LicenseCreate the caller can act on, and supplies
 * the profile that HttpLogic.CheckLicense uses for its email fallback. CheckLicense stores the raw
 * answer in StartUpFeature.License and then branches on its state. It either returns the start and
 * end dates with a success flag, or opens the trial or buy window through the host UI and returns
 * whatever that dialog yields. PingServer only forwards to HttpLogic.Ping.
 */
using System;
using System.Linq;
using System.Security.Principal;
using Britemex.Logger.BaseLogger.Extensions;
using Brimeto.Auth;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseLicensing.BuyWindow;
using TimberFrame.Framework.BaseLicensing.LicenseResult;
using TimberFrame.Framework.BaseLicensing.Models;
using TimberFrame.Framework.BaseLicensing.TrialWindow;

namespace TimberFrame.Framework.BaseLicensing
{
    public static class LicenseLogic
    {
        public static bool PingServer()
        {
            return HttpLogic.Ping();
        }

        /// <summary>
        /// Returns null when the service gave no answer, the state is not one of the six handled,
        /// or anything throws. Dialog results are cast through object. A dialog that returns
        /// something other than a LicenseCreate or null throws InvalidCastException here, which is
        /// logged and ends in null.
        /// </summary>
        public static LicenseCreate CheckLicense(Fusion.IHost host)
        {
            try
            {
                var license = HttpLogic.CheckLicense();

                if (license == null)
                {
                    return null;
                }

                // Dates are copied before the state is examined so the cases without a dialog
                // return them; only success differs between those cases.
                var licenseResult = new LicenseCreate()
                    {
                        start_date = license.start_date,
                        end_date = license.end_date
                    };

                // Set before the switch, so the latest answer is stored even for dialog cases and
                // unknown states.
                TimberFrame.PanelCode.StartUpFeature.License = license;
                switch (license.state)
                {
                    case "NotFound":
                        return (LicenseCreate)(object)host.UI.ShowDialog("Britemex.Timber.Frame.Windows.LicenseTrialWindow", new TimberFrame.Framework.BaseLicensing.TrialWindow.LicenseTrialWindowViewModel());
                    case "TrialValid":
                        licenseResult.success = true;
                        return licenseResult;
                    case "TrialExpired":
                        return (LicenseCreate)(object)host.UI.ShowDialog("Britemex.Timber.Frame.Windows.LicenseBuyWindow", new TimberFrame.Framework.BaseLicensing.BuyWindow.LicenseBuyWindowViewModel());
                    // A forthcoming trial returns failure with its dates but opens no window.
                    case "TrialForthcoming":
                        licenseResult.success = false;
                        return licenseResult;
                    case "LicenseValid":
                        licenseResult.success = true;
                        return licenseResult;
                    case "LicenseExpired":
                        return (LicenseCreate)(object)host.UI.ShowDialog("Britemex.Timber.Frame.Windows.LicenseBuyWindow", new TimberFrame.Framework.BaseLicensing.BuyWindow.LicenseBuyWindowViewModel());
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.LogError("Error in CheckLicense in LicenseLogic", ex);
            }
            return null;
        }

        /// <summary>
        /// Reads the signed-in user's profile through Brimeto Identity, using the token cache in
        /// the application data folder. Returns null when no feature has a host, and a profile with
        /// all fields empty when any step throws.
        /// </summary>
        public static UserProfile GetProfile()
        {
            try
            {
                // Takes the host of the first feature that has one. The casts to object make these
                // reference comparisons, so no overloaded equality operator on the host type is
                // involved.
                Fusion.IHost host = Fusion.App.Current.Features.FirstOrDefault(feature => (object)feature.Host != null)?.Host;
                if ((object)host != null)
                {
                    string path = System.IO.Path.Combine(Fusion.App.DataFolder, "SupportToolAuth.cache");
                    AuthManager authManager = new AuthManager(new AuthManagerConfiguration(path, Microsoft.Win32.Registry.CurrentUser, Fusion.App.SettingsPath, "http://localhost"));
                    authManager.Authentication.RefreshTokenAsync();
                    var profileResponse = authManager.Profile.GetProfileAsync(authManager.Authentication.Token).Result;
                    var user = new UserProfile
                    {
                        Name = profileResponse.Fields["FirstName"],
                        Surname = profileResponse.Fields["LastName"],
                        Company = profileResponse.Fields["Organization"],
                        SupportEmail = profileResponse.Fields["ResellerId"],
                        Email = profileResponse.Fields["EmailAddress"]
                    };
                    return user;
                }
            }
            catch (Exception ex)
            {
                ex.LogError("Error in GetProfile in LicenseLogic", ex);
                return new TimberFrame.Framework.BaseLicensing.Models.UserProfile()
                {
                    Name = string.Empty,
                    Surname = string.Empty,
                    Company = string.Empty,
                    SupportEmail = string.Empty,
                    Email = string.Empty
                };
            }
            return null;
        }
    }
}
