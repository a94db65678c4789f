/*
 * View model for the license purchase dialog. Initialize builds a Customer from the stored user
 * profile, or from HttpLogic.CheckLicense when no profile exists, adds the MAC address, and
 * preselects the monthly option. Activate validates name and email, maps the checked option to a
 * LicenseType, calls HttpLogic.CreateLicense, and closes the window with the LicenseCreate result
 * on success or with null otherwise. Cancel always closes with null, and errors in these steps are
 * logged rather than thrown.
 */
using Fusion;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Britemex.Logger.BaseLogger.Extensions;
using Britemex.Logger.Windows.MessageWindows.Models;
using TimberFrame.Framework.BaseLicensing.Enums;
using TimberFrame.Framework.BaseLicensing.LicenseResult;
using TimberFrame.Framework.BaseLicensing.Models;

namespace TimberFrame.Framework.BaseLicensing.BuyWindow
{
    public class LicenseBuyWindowViewModel : WindowViewModel
    {
        //Variables
        private Customer _customer;
        /// <summary>
        /// Bound to the option controls; Activate reads MonthChecked before YearChecked, so monthly
        /// wins if both are true.
        /// </summary>
        private bool _monthChecked;
        private bool _yearChecked;

        //Getters and Setters

        public Customer Customer
        {
            get => _customer;
            set => SetValue(ref _customer, value, nameof(Customer));
        }

        public bool MonthChecked
        {
            get => _monthChecked;
            set => SetValue(ref _monthChecked, value, nameof(MonthChecked));
        }
        public bool YearChecked
        {
            get => _yearChecked;
            set => SetValue(ref _yearChecked, value, nameof(YearChecked));
        }
        protected override void Initialize()
        {
            try
            {
                // A stored profile takes priority; first name and surname are joined with one
                // space, so A and B give "A B".
                var UserProfile = LicenseLogic.GetProfile();
                var customer = new Customer();
                customer.MacAddress = HttpLogic.GetMacAddress();
                if (UserProfile != null)
                {
                    customer.Name = UserProfile.Name + " " + UserProfile.Surname;
                    customer.Email = UserProfile.Email;
                    customer.Company = UserProfile.Company;
                }
                else
                {
                    // If this call throws or returns null, the catch below logs it and Customer
                    // and MonthChecked stay unset.
                    var trailCheckResult = HttpLogic.CheckLicense();
                    customer.Name = trailCheckResult.name;
                    customer.Email = trailCheckResult.email;
                    customer.Company = trailCheckResult.company;
                }

                this.Customer = customer;
                this.MonthChecked = true;
                // base.Initialize runs only after the fields are set, and is skipped when anything
                // above throws.
                base.Initialize();
            }
            catch (Exception e)
            {
                this.LogError($"Error in {nameof(Initialize)} in {nameof(LicenseBuyWindowViewModel)}", e);
            }
        }

        [CommandHandler]
        public void Activate(object parameter)
        {
            try
            {
                // Checks run in the order name, empty email, email format; the first failure shows
                // a message and returns without closing the window.
                if (string.IsNullOrEmpty(this.Customer.Name))
                {
                    this.LogMessageWindow(new MessageWindowInput
                    {
                        Title = "Lege naam",
                        Message = "Vul een naam in."
                    });
                    return;
                }

                if (string.IsNullOrEmpty(this.Customer.Email))
                {
                    this.LogMessageWindow(new MessageWindowInput
                    {
                        Title = "Ongeldig emailadres",
                        Message = "Vul een geldig email adres in."
                    });
                    return;
                }

                if (!IsValidEmail(this.Customer.Email))
                {
                    this.LogMessageWindow(new MessageWindowInput
                    {
                        Title = "Ongeldig emailadres",
                        Message = "Vul een geldig email adres in."
                    });
                    return;

                }



                // If neither option is checked, LicenseType keeps its previous value, and a None
                // value is stopped below.
                if (this.MonthChecked)
                {
                    this.Customer.LicenseType = Enums.LicenseType.Monthly;
                }
                else if (this.YearChecked)
                {
                    this.Customer.LicenseType = Enums.LicenseType.Yearly;
                }

                if (this.Customer.LicenseType == LicenseType.None)
                {

                    this.LogMessageWindow(new MessageWindowInput
                    {
                        Title = "Geen licentie gekozen",
                        Message = "Kies een licentie optie."
                    });
                    return;
                }
                // The result decides how the window closes: a successful LicenseCreate is passed
                // back as the dialog result, while a null or failed result closes with null.
                var result = HttpLogic.CreateLicense(this.Customer);
                // A null result closes the window without showing any message.
                if (result == null)
                {
                    this.Window.Close(null);

                    return;
                }

                if (result.success)
                    this.Window.Close(result);
                else
                {

                    this.LogMessageWindow(new MessageWindowInput
                    {
                        Title = "Create license failed",
                        Message = $"{result.response}{Environment.NewLine}Please contact support@licensing.example to solve this problem."
                    });
                    // The window closes after the message, so the user has to open the dialog
                    // again to retry.
                    this.Window.Close(null);

                    return;
                }

            }
            catch (Exception e)
            {
                this.LogError($"Error in {nameof(Activate)} in {nameof(LicenseBuyWindowViewModel)}", e);
            }

        }

        [CommandHandler]
        public void Cancel(object parameter)
        {
            this.Window.Close(null);
        }



        /// <summary>
        /// The pattern needs word characters with single - + . or ' separators, an @, then a domain
        /// with - or . separators containing at least one dot followed by word characters;
        /// a.b@c-d.nl matches, a@b does not. A null email throws inside IsMatch, gets logged, and
        /// ends as false.
        /// </summary>
        bool IsValidEmail(string email)
        {
            try
            {
                string emailPattern = @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";

                return Regex.IsMatch(email, emailPattern);
            }
            catch (Exception e)
            {
                this.LogError($"Error in {nameof(IsValidEmail)} in {nameof(LicenseBuyWindowViewModel)}", e);
            }

            return false;
        }
        /// <summary>
        /// The try block is empty, so closing the window runs nothing here.
        /// </summary>
        [CommandHandler]
        public void Closing()
        {
            try
            {
            }
            catch (Exception e)
            {
                this.LogError($"Error in {nameof(Closing)} in {nameof(LicenseBuyWindowViewModel)}", e);
            }
        }
    }
}
