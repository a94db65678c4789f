/*
 * Talks to the licensing web service over HTTP: a ping, a license lookup and a license creation.
 * Each request sends a Basic Authorization header built from the username and password in
 * application settings. Every request method creates its own HttpClient and blocks on .Result. A
 * failed status or an exception becomes false or null rather than being thrown. CheckLicense keys
 * its first query on the MAC address from GetMacAddress, and when the service reports state
 * "NotFound" it repeats the query with the email from LicenseLogic.GetProfile. CreateLicense posts
 * the same MAC address and module value that CheckLicense queries with.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Text;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseLicensing.LicenseResult;
using TimberFrame.Framework.BaseLicensing.Models;

namespace TimberFrame.Framework.BaseLicensing
{
    public static class HttpLogic
    {
        /// <summary>
        /// Read from settings on every access. Endpoint names are appended with no separator, so
        /// the setting has to end with its slash: a base ending in "/" plus "ping" gives
        /// ".../ping".
        /// </summary>
        private static string _baseUrl => Properties.Settings.Default.LicenceApiUrl;

        /// <summary>
        /// Returns true only for a success status whose body contains "true" in any letter case,
        /// such as "True" or a JSON body holding true. Any other body, a failed status, or an
        /// exception in the request yields false.
        /// </summary>
        public static bool Ping()
        {
            try
            {
                using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
                {
                    try
                    {
                        // Set the Authorization header with the Basic Authentication credentials
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", GetAuthenticationHeader());

                        // Define the URL
                        string url = _baseUrl + "ping";

                        // Send a GET request
                        System.Net.Http.HttpResponseMessage response = client.GetAsync(url).Result;

                        // Check the response status
                        if (response.IsSuccessStatusCode)
                        {
                            string responseBody = response.Content.ReadAsStringAsync().Result;
                            if (responseBody.ToLower().Contains("true"))
                            {
                                return true;
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogError("Error in CheckLicense in HttpLogic", ex);
            }
            return false;
        }
        /// <summary>
        /// Check the license by checking first if license exists based on the mac address, if not check the license based on the email address
        /// </summary>
        /// <returns></returns>
        public static LicenseCheck CheckLicense()
        {
            try
            {
                using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
                {
                    try
                    {
                        // Set the Authorization header with the Basic Authentication credentials
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", GetAuthenticationHeader());

                        // Define the URL with query parameters
                        string url = _baseUrl + "checkLicense";

                        // The first lookup is keyed on the machine's MAC address, written as bare
                        // hex digits such as "001A2B3C4D5E". If GetMacAddress found none, the
                        // value is empty and the query carries "mac_address=" with nothing after
                        // it.
                        string query = url + "?mac_address=" + GetMacAddress() + "&module=TimberFrame";

                        // Send a GET request
                        System.Net.Http.HttpResponseMessage response = client.GetAsync(query).Result;

                        // Check the response status
                        if (response.IsSuccessStatusCode)
                        {
                            string responseBody = response.Content.ReadAsStringAsync().Result;
                            var licenseResult = JsonConvert.DeserializeObject<LicenseCheck>(responseBody);
                            // Only "NotFound" triggers the email fallback; every other state from
                            // the MAC lookup goes straight back. A body that deserializes to null
                            // makes this line throw, which the inner catch turns into a null
                            // result.
                            if (licenseResult.state.Equals("NotFound"))
                            {
                                // GetProfile returns null when no feature has a host; reading
                                // Email then throws and the method returns null. After a failed
                                // profile read it returns empty fields, so the query is sent with
                                // an empty email.
                                var user = LicenseLogic.GetProfile();

                                var query2 = url + "?email=" + user.Email + "&module=TimberFrame";

                                // Reuses the same client, so the Authorization header set above
                                // still applies to this second request.
                                System.Net.Http.HttpResponseMessage response2 = client.GetAsync(query2).Result;

                                // Check the response status
                                if (response2.IsSuccessStatusCode)
                                {
                                    responseBody = response2.Content.ReadAsStringAsync().Result;
                                    licenseResult = JsonConvert.DeserializeObject<LicenseCheck>(responseBody);
                                    // The email lookup's answer is returned whatever its state, so
                                    // a second "NotFound" reaches LicenseLogic.CheckLicense, which
                                    // shows the trial window for it. A failed status here falls
                                    // through to null.
                                    return licenseResult;
                                }
                            }
                            else
                            {
                                return licenseResult;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Request and parsing errors go to the console only and end in null; the
                        // outer catch logs just errors raised outside this block.
                        Console.WriteLine("Error: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogError("Error in CheckLicense in HttpLogic", ex);
            }
            return null;
        }

        private static string GetMailAddress()
        {
            return "info@licensing.example";
        }

        /// <summary>
        /// Builds the Basic credential as Base64 of UTF-8 "username:password": username "a" and
        /// password "b" give "a:b" and then "YTpi". If reading the settings throws, the error is
        /// logged and the header goes out with an empty parameter.
        /// </summary>
        private static string GetAuthenticationHeader()
        {
            try
            {
                var username = Properties.Settings.Default.ApiUsername;
                var password = Properties.Settings.Default.ApiPassword;
                var auth = username + ":" + password;
                var authentication = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                return authentication;
            }
            catch (Exception ex)
            {
                ex.LogError("Error in GetAuthenticationHeader in HttpLogic", ex);
                return string.Empty;
            }
        }

        public static LicenseCreate CreateLicense(Customer customer)
        {
            try
            {
                using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
                {
                    string url = _baseUrl + "createLicense";

                    string macAddress = GetMacAddress();

                    var licenseType = customer.LicenseType.GetDescriptionFromEnumValue();

                    // Combine all entries into a single dictionary
                    var keyValuePairs = new Dictionary<string, string>
                    {
                        { "mac_address", macAddress },
                        { "module", "TimberFrame" },
                        { "license_type", licenseType },
                        { "name", customer.Name },
                        { "company", customer.Company },
                        { "email", customer.Email }
                    };

                    // Encode the key-value pairs as form content
                    var content = new FormUrlEncodedContent(keyValuePairs);

                    // Set the Authorization header with the Basic Authentication credentials
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", GetAuthenticationHeader());
                    // Building the form and header sits outside this try, so an exception there,
                    // such as a null customer, is logged by the outer catch. Errors from sending
                    // or parsing only reach the console. Both paths return null.
                    try
                    {
                        // Send a POST request
                        System.Net.Http.HttpResponseMessage response = client.PostAsync(url, content).Result;

                        // Check the response status
                        if (response.IsSuccessStatusCode)
                        {
                            string responseBody = response.Content.ReadAsStringAsync().Result;
                            var licenseResult = JsonConvert.DeserializeObject<LicenseCreate>(responseBody);
                            return licenseResult;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("An error occurred: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogError("Error in CreateLicense in HttpLogic", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns the address of the first interface, in the order the system lists them, that is
        /// up and not loopback. When none qualifies or enumeration throws, it returns an empty
        /// string. With several active adapters the result depends on that order and on which
        /// adapters are up, and both CheckLicense and CreateLicense key on it.
        /// </summary>
        public static string GetMacAddress()
        {
            string macAddress = string.Empty;
            try
            {
                NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface nic in nics)
                {
                    if (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback && nic.OperationalStatus == OperationalStatus.Up)
                    {
                        macAddress = nic.GetPhysicalAddress().ToString();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogError("Error in GetMacAddress in HttpLogic", ex);
            }
            return macAddress;
        }
    }
}
