/*
 * View model for the license trial dialog, which offers trial, monthly and yearly options.
 * Initialize fills a Customer from the stored profile, or from HttpLogic.CheckLicense when there
 * is none, adds the MAC address and preselects trial. Activate validates the input, picks the
 * LicenseType from the checked options, calls HttpLogic.CreateLicense with info log lines around
 * it, and closes the window with the LicenseCreate result on success or with null otherwise.
 * Cancel always closes with null, and errors are logged rather than thrown.
 */
using Fusion;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using TimberFrame.Framework.BaseLicensing.Enums;
using Newtonsoft.Json;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseLicensing.Models;
using TimberFrame.Framework.BaseLicensing.LicenseResult;
using Britemex.Logger.Windows.MessageWindows.Models;

namespace TimberFrame.Framework.BaseLicensing.TrialWindow
{
  public  class LicenseTrialWindowViewModel : WindowViewModel
    {
        //Variables
        private Customer _customer;
        /// <summary>
        /// Bound to the option controls; Activate tests trial, then monthly, then yearly, so the
        /// earliest checked option in that order wins.
        /// </summary>
        private bool _trialChecked;
        private bool _monthChecked;
        private bool _yearChecked;
        //Getters and Setters

        public Customer Customer
        {
            get => _customer;
            set => SetValue(ref _customer, value, nameof(Customer));
        }

        public bool TrialChecked { 
            get => _trialChecked; 
            set =>SetValue(ref _trialChecked, value, nameof(TrialChecked));
        }

        public bool MonthChecked 
        { 
        get => _monthChecked;
        set => SetValue(ref _monthChecked, value, nameof(MonthChecked));
        } 
        public bool YearChecked {
            get => _yearChecked;
        set => SetValue(ref _yearChecked ,value, nameof(YearChecked));
        }
        protected override void Initialize()
        {
            try
            {
                // A profile is used first and the license check is the fallback, with the same
                // field mapping as the purchase dialog.
                var UserProfile = LicenseLogic.GetProfile();
                var customer = new Customer();
                customer.MacAddress = HttpLogic.GetMacAddress();
                if(UserProfile != null)
                {
                    customer.Name = UserProfile.Name + " " + UserProfile.Surname;
                    customer.Email = UserProfile.Email;
                    customer.Company = UserProfile.Company;
                }
                else
                {
                    // If this call throws or returns null, the catch logs it and Customer and
                    // TrialChecked stay unset.
                    var trailCheckResult = HttpLogic.CheckLicense();
                    customer.Name = trailCheckResult.name;
                    customer.Email = trailCheckResult.email;
                    customer.Company = trailCheckResult.company;
                }
                
                this.Customer = customer;
                // Trial is the preselected option when the dialog opens.
                this.TrialChecked = true;
            }
            catch (Exception e)
            {
                this.LogError($"Error in {nameof(Initialize)} in {nameof(LicenseTrialWindowViewModel)}", e);
            }
        }

        [CommandHandler]
        public void Activate(object parameter)
        {
            try
            {
                this.LogInfo($"Activate button clicked in trial window.");
                // Validation runs in the order name, empty email, email format; any failure shows
                // a message and leaves the window open.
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


                // If no option is checked, LicenseType keeps its previous value, and a None value
                // is stopped by the next check.
                if (this.TrialChecked)
                {
                    this.Customer.LicenseType = Enums.LicenseType.Trial;
                }
                else if (this.MonthChecked)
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
                // These info lines bracket the CreateLicense call, so the log shows whether a stop
                // happened before, during or after it.
                this.LogInfo($"Checking license....");
                var result = HttpLogic.CreateLicense(this.Customer);
                this.LogInfo($"Done checking license....");
                // A null result shows a support message before the window closes with null.
                if (result == null)
                {
                    this.LogMessageWindow(new MessageWindowInput
                    {
                        Title = "Create license failed",
                        Message = $"Please contact support@licensing.example to solve this problem."
                    });
                    this.Window.Close(null);

                    return;
                }

                // Only a successful result reaches the caller; every other path below closes with
                // null.
                if (result.success)
                {
                    this.Window.Close(result);
                }
                else
                {
                    this.LogMessageWindow(new MessageWindowInput
                    {
                        Title = "Create license failed",
                        Message = $"{result.response}{Environment.NewLine}Please contact support@licensing.example to solve this problem."
                    });
                    // Closing after the message means the user has to open the dialog again to
                    // retry.
                    this.Window.Close(null);

                    return;
                }

            }
            catch (Exception e)
            {
                this.LogError($"Error in {nameof(Activate)} in {nameof(LicenseTrialWindowViewModel)}", e);
            }
        }

        [CommandHandler]
        public void Cancel(object parameter)
        {
            this.Window.Close(null);
        }



        /// <summary>
        /// Uses the same pattern as the purchase dialog; a.b@c-d.nl passes, a@b fails, and a null
        /// email is logged and returns false.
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
                this.LogError($"Error in {nameof(IsValidEmail)} in {nameof(LicenseTrialWindowViewModel)}", e);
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
                this.LogError($"Error in {nameof(Closing)} in {nameof(LicenseTrialWindowViewModel)}", e);
            }
        }
    }
}
