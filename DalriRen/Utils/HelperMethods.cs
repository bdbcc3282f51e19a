/*
 * Collects the program's system, network and web-service helpers behind one interface. Several
 * methods change the machine: they edit the Run key and IPv6 settings under HKEY_LOCAL_MACHINE, or
 * run netsh through Interaction.Shell to add firewall rules, toggle adapters and set DNS servers.
 * Other methods post forms or fetch JSON through the program's HttpClient and store the parsed
 * replies in Settings.Default or in the shared GlobalModels lists, which the rest of the program
 * reads. Login(email, password) hands its reply to ConvertJsonToList, and Logout deletes the temp
 * file through GlobalModels.utilsInstance. Most failures are sent to Exceptionless rather than
 * rethrown, so callers usually see a default value or no effect.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Exceptionless;
using DalriRen.Model;
using DalriRen.Model.Account;
using DalriRen.Model.Location;
using DalriRen.Properties;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalriRen.Utils
{
    internal class HelperMethods : IHelpherMethods
    {
        /// <summary>
        /// Undoes the start-at-boot setup: it deletes the copy of the executable kept in the
        /// roaming AppData folder, if one exists, and then removes the "DalriRen" value that
        /// AddToRegistry writes.
        /// </summary>
        public void RemoveToRegistry()
        {
            try
            {
                string backupPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                                    "\\DalriRen v7.0.exe";

                if (File.Exists(backupPath))
                    try
                    {
                            File.Delete(backupPath);
                    }
                    catch (FileNotFoundException f)
                    {
                        f.ToExceptionless().Submit();
                    }

                // Opening HKEY_LOCAL_MACHINE for writing needs administrator rights. Without them
                // this call throws SecurityException, which the outer filter catches and reports,
                // so the Run value stays in place.
                var setup = Registry.LocalMachine.OpenSubKey(
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);

                // Passing false means a missing value is not an error, so calling this method
                // twice is harmless.
                setup?.DeleteValue("DalriRen", false);
                setup?.Close();
            }
            catch (Exception i) when (i is IOException || i is SecurityException || i is UnauthorizedAccessException)
            {
                i.ToExceptionless().Submit();
            }
        }

        /// <summary>
        /// Registers the running assembly under the "DalriRen" Run value so it starts at logon. The
        /// path is wrapped in double quotes so that a folder name containing spaces still reads as
        /// one path. Because the value is set rather than added, a later call replaces the old
        /// path.
        /// </summary>
        public void AddToRegistry()
        {
            try
            {
                //Add or Update App to Run at Boot
                var path = Assembly.GetExecutingAssembly().Location;
                Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true)
                    ?.SetValue("DalriRen", "\"" + path + "\"");
            }
            catch (Exception i) when (i is IOException || i is SecurityException || i is UnauthorizedAccessException)
            {
                i.ToExceptionless().Submit();
            }
        }

        /// <summary>
        /// Adds an inbound firewall rule with the same name as the one EnableKillSwitch creates,
        /// but with action allow and enable=no. The rule's remote address list is the VPN host's
        /// address followed by LocalSubnet.
        /// </summary>
        public void DisableKillSwitch()
        {
            var vpnIpAddress = IPAddress.Parse("uk-ln-pptp-01.vpnhost.example");
            var firewallCommand = "netsh advfirewall firewall add rule name = \"Block All Traffic\" dir =in action = allow port " +
                                  " enable = no remoteip = " + vpnIpAddress + ",LocalSubnet profile = public";

            // With Wait set to false, Shell returns as soon as the process starts, so the rule may
            // not exist yet when this method returns.
            Interaction.Shell("cmd.exe /c" + firewallCommand, AppWinStyle.Hide, false, -1);
        }

        /// <summary>
        /// Lists one network-profile key under HKEY_LOCAL_MACHINE and shows the "KEY_NAME" value of
        /// each subkey in a message box. Subkeys that lack the value are skipped. If the profile
        /// key itself is absent, nothing is shown.
        /// </summary>
        public void EditRegistry()
        {
            try
            {
                var registy = Registry.LocalMachine;

                registy = registy.OpenSubKey(
                    "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\NetworkList\\Profiles\\{5169A029-C0AE-4597-A5C3-7D89EB2F8070}",
                    true);
                if (registy != null)
                {
                    var subKeyNames = registy.GetSubKeyNames();
                    foreach (var subKey in subKeyNames)
                    {
                        using (var key = registy.OpenSubKey(subKey))
                        {
                            var result = key?.GetValue("KEY_NAME")?.ToString();
                            if (result != null)
                                MessageBox.Show(result);
                        }
                    }
                }
            }
            catch (IOException e)
            {
                MessageBox.Show(e.Message, Resources.AppName);
            }
        }

        /// <summary>
        /// Returns the input parsed as a literal address when it is one. Otherwise it returns the
        /// first address DNS gives for the name, or null when the lookup raises SocketException.
        /// CalculatePing relies on the null to skip hosts it cannot resolve.
        /// </summary>
        public IPAddress ResolveAddress(string hostNameOrAddress)
        {
            IPAddress ipv4Address = null;
            try
            {
                if (!IPAddress.TryParse(hostNameOrAddress, out ipv4Address))
                    ipv4Address = Dns.GetHostAddresses(hostNameOrAddress)[0];
            }
            catch (SocketException)
            {
                //we are connected but the dns is private
            }

            return ipv4Address;
        }

        /// <summary>
        /// Treats a successful DNS lookup of a public host name as proof that the internet can be
        /// reached. Any SocketException, such as a failed lookup, yields false.
        /// </summary>
        public bool IsInternetAvailable
        {
            get
            {
                try
                {
                    
                    Dns.GetHostEntry("www.google.com");
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Runs a program with no window and collects its standard output as text. It returns true
        /// only if the program exits within maxMilliseconds (30 seconds by default). Standard error
        /// is read but not kept. After a timeout or an ArgumentException, the method returns false;
        /// result still holds whatever output arrived, or null if the exception came before any was
        /// read.
        /// </summary>
        public bool Execute(string filename, string arguments, out string result, int maxMilliseconds = 30 * 1000)
        {
            var exited = false;
            result = null;
            try
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = filename,
                    Arguments = arguments,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardError = true
                };
                var standardOut = new StringBuilder();
                using(var process = Process.Start(startInfo)) {
                    if(process != null)
                    {
                        // Each output line is appended as it arrives. The final null Data at end
                        // of stream adds one empty line.
                        process.OutputDataReceived += (s, ev) => standardOut.AppendLine(ev.Data);

                        process.BeginOutputReadLine();
                        // The error stream is drained too, so a full pipe cannot stall the child.
                        process.BeginErrorReadLine();
                        exited = process.WaitForExit(maxMilliseconds);
                        // The untimed wait is needed after the timed one succeeds: it blocks until
                        // the asynchronous output handlers have finished, so standardOut is
                        // complete before it is read.
                        if (exited) process.WaitForExit();
                    }
                   
                }

                result = standardOut.ToString();
            }
            catch (ArgumentException p)
            {
                p.ToExceptionless().Submit();
            }

            return exited;
        }


        /// <summary>
        /// Shows the tray icon with the app icon and tooltip text. For Info, Error and Warning it
        /// can also pop a five-second balloon with the matching Windows Forms icon. The previous
        /// Icon is disposed before it is replaced, so repeated calls do not leak handles. Other
        /// icon values only refresh the tray icon.
        /// </summary>
        public void BackgroundToolTip(bool showbaloon, string message, ToolTipIcon icon)
        {
            GlobalModels.ObjNotification.Icon?.Dispose();
            GlobalModels.ObjNotification.Icon = new Icon(GlobalVariables.RootPath + "Assets/favicon.ico");
            GlobalModels.ObjNotification.Visible = true;
            GlobalModels.ObjNotification.Text = "DalriRen";

            switch (icon)
            {
                case ToolTipIcon.Info:
                    if (showbaloon)
                        GlobalModels.ObjNotification.ShowBalloonTip(5000, Resources.AppName, message,
                            System.Windows.Forms.ToolTipIcon.Info);
                    break;
                case ToolTipIcon.Error:
                    icon = ToolTipIcon.Error;
                    if (showbaloon)
                        GlobalModels.ObjNotification.ShowBalloonTip(5000, Resources.AppName, message,
                            System.Windows.Forms.ToolTipIcon.Error);
                    break;
                case ToolTipIcon.Warning:
                    if (showbaloon)
                        GlobalModels.ObjNotification.ShowBalloonTip(5000, Resources.AppName, message,
                            System.Windows.Forms.ToolTipIcon.Warning);
                    break;
            }
        }

        /// <summary>
        /// Fetches the caller's location as JSON and saves country, city, address, coordinates and
        /// country code to the user settings. An empty reply leaves the settings untouched. If
        /// deserializing yields null, every field is formatted as an empty string, so
        /// CurrentLocation becomes two spaces.
        /// </summary>
        public void GetCurrentLocation()
        {
            var jsonString = string.Empty;
            try
            {
                jsonString = GlobalModels.ObjClient.GetData(new Uri(ApplicationUrls.Currentloaction));
                if (string.IsNullOrEmpty(jsonString))
                    return;
                var currentLocation = JsonConvert.DeserializeObject<CurrentLocationModel>(jsonString);
                Settings.Default.CurrentLocation = string.Format("{0} {1} {2}", currentLocation?.Country,
                    currentLocation?.City, currentLocation?.IpAddress);
                Settings.Default.Latitute = string.Format("{0}",
                    currentLocation?.Latitute);
                Settings.Default.Longitude = string.Format("{0}",
                    currentLocation?.Longitude);
                Settings.Default.CountryCode = string.Format("{0}",
                    currentLocation?.CountryCode);
                Settings.Default.Save();
            }
            catch (ArgumentNullException a)
            {
                a.ToExceptionless().Submit();
            }
        }

        /// <summary>
        /// Reports false only when the server answers and the "status" field under "product" lacks
        /// the substring "Active". For example, "Suspend" gives false and "Active" gives true. An
        /// empty reply, or an ArgumentNullException caught below, also yields true.
        /// </summary>
        public bool ProductIsActive()
        {
            var jsonString = string.Empty;
            try
            {
                 jsonString = GlobalModels.ObjClient.GetData(new Uri(ApplicationUrls.ActivePackage), true);
                if (!string.IsNullOrEmpty(jsonString))
                {
                    var o = JObject.Parse(jsonString);
                    // If the reply has no "product" object, the indexer returns null and the
                    // chained lookup throws NullReferenceException, which the catch below does not
                    // handle.
                    var status = o["product"]["status"].ToString();
                    if (!status.Contains("Active")) return false;
                }
                    

            }
            catch (ArgumentNullException n)
            {
                n.ToExceptionless().Submit();
            }

            return true;
        }

        /// <summary>
        /// Divides by 1024 twice and keeps two decimals in invariant format. For example, 1572864
        /// bytes gives "1.50". The result always uses a dot as the decimal mark, whatever the
        /// user's culture.
        /// </summary>
        public string BytesToMegabyte(double bytes)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.00}", bytes / 1024d / 1024d);
        }

        /// <summary>
        /// Posts a user id and a server list to the favourites address and returns the raw reply.
        /// It returns an empty string on WebException, so callers cannot tell a failure from an
        /// empty answer.
        /// </summary>
        public string PostFavorite(string id, string lstservers)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var data = new NameValueCollection {
                        {"user_id", id},
                        {"servers", lstservers}
};

                    return client.PostData(ApplicationUrls.Favourites, data);
                }
            }
            catch (WebException w)
            {
                w.ToExceptionless().Submit();
                return string.Empty;
            }
        }

        /// <summary>
        /// Sends the sign-up form and appends the parsed reply to GlobalModels.ObjRegister. Earlier
        /// entries are kept, so the list grows with every call.
        /// </summary>
        public void PostRegister(string name, string email, string ip)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var data = new NameValueCollection {
                        {"name", name},
                        {"email", email},
                        {"ip", ip}
};
                    var jsonString = client.PostData(ApplicationUrls.Signup, data);
                    var resultRegister = JsonConvert.DeserializeObject<RegisterModel>(jsonString);
                    GlobalModels.ObjRegister.Add(resultRegister);
                }
            }
            catch (WebException w)
            {
                w.ToExceptionless().Submit();
            }
        }

        /// <summary>
        /// Requests a password reset for the address given and appends the parsed reply to
        /// GlobalModels.ObjReset.
        /// </summary>
        public void PostReset(string email)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    var data = new NameValueCollection {
                        {"email", email},
};
                    var jsonString = client.PostData(ApplicationUrls.ResetPassword, data);
                    var resultRegister = JsonConvert.DeserializeObject<ResetPassword>(jsonString);
                    GlobalModels.ObjReset.Add(resultRegister);

                }
            }
            catch (WebException w)
            {
                w.ToExceptionless().Submit();
            }
        }

        /// <summary>
        /// Posts one server id to the same address as PostFavorite, passing the extra true flag to
        /// PostData. A non-empty reply is parsed and appended to GlobalModels.ObjFavourite; an
        /// empty one adds nothing.
        /// </summary>
        public void PostFavourite(string id)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    var data = new NameValueCollection {
                        {"server_id", id},
};
                    var jsonString = client.PostData(ApplicationUrls.Favourites, data,true);
                    if (string.IsNullOrEmpty(jsonString))
                        return;
                    FavouriteModel resultRegister = JsonConvert.DeserializeObject<FavouriteModel>(jsonString);
                    GlobalModels.ObjFavourite.Add(resultRegister);
                }
            }
            catch (WebException w)
            {
                w.ToExceptionless().Submit(); ;
            }
        }
        /// <summary>
        /// Signs out on the server. When the reply is not empty, ObjLogout is emptied first, so it
        /// holds only this reply, and the local temp file is then removed through TrashTempFile.
        /// </summary>
        public void Logout()
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    var jsonString = client.PostData(ApplicationUrls.Logout, true);
                    LogoutModel resultRegister = JsonConvert.DeserializeObject<LogoutModel>(jsonString);
                    if (!string.IsNullOrEmpty(jsonString))
                    {
                        GlobalModels.ObjLogout.Clear();
                        GlobalModels.ObjLogout.Add(resultRegister);
                        GlobalModels.utilsInstance.TrashTempFile();
                    }
                }
            }
            catch (WebException w)
            {
                w.ToExceptionless().Submit();
            }
        }

        /// <summary>
        /// Sends a saved token to a fixed login address and returns the raw reply, or an empty
        /// string on WebException. Unlike the email overload, it stores nothing.
        /// </summary>
        public string Login(string token)
        {
            try
            {
                
                using (HttpClient client = new HttpClient())
                {
                    var data = new NameValueCollection {
                        {"token", token},
};
                    return client.PostData("https://www.DalriRen.example/webservices/api/login", data);
                }
            }
            catch (WebException w)
            {
                w.ToExceptionless().Submit();
                return string.Empty;
            }
        }

        /// <summary>
        /// Posts a request naming a test file to the upload-speed address. The reply is discarded,
        /// so the method only makes the request.
        /// </summary>
        public void TestUploadSpeed()
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    var data = new NameValueCollection {
                        {"file", "10mb.test"},
};
                    client.PostData(ApplicationUrls.TestUploadSpeed, data,true);
                }
            }
            catch (WebException w)
            {
                w.ToExceptionless().Submit();
            }
        }

        /// <summary>
        /// Fetches the download-speed address and discards the body. As with the upload test,
        /// nothing is measured or returned here.
        /// </summary>
        public void TestDownloadSpeed()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.GetData(new Uri(ApplicationUrls.TestDownloadSpeed));
                }
            }
            catch (WebException w)
            {
                w.ToExceptionless().Submit();
            }
        }

        /// <summary>
        /// Trims both fields and posts them to the authenticate address. The reply is passed to
        /// ConvertJsonToList, which stores the token, user details and result code.
        /// </summary>
        public void Login(string email, string password)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var data = new NameValueCollection
                    {
                        {"email", email.Trim()},
                        {"password", password.Trim()}
                    };
                    var jsonString = client.PostData(ApplicationUrls.Authenticate, data);
                    ConvertJsonToList(jsonString);
                }
            }
            catch (WebException w)
            {
                w.ToExceptionless().Submit();
            }
        }



        /// <summary>
        /// Walks the top-level properties of a login reply and stores the token, user name, email
        /// and product fields in the user settings, saving after each one. The "error" and
        /// "message" values are then recorded as a single AuthenticateModel in
        /// GlobalModels.ObjAuth. For example, {"error":"1","message":"Wrong password"} changes no
        /// settings and records Error 1 with that message. An empty string returns before ObjAuth
        /// is touched.
        /// </summary>
        public void ConvertJsonToList(string json)
        {
            // A reply without an error field counts as no error.
            var error = "0";
            var message = string.Empty;

            try
            {
                if (string.IsNullOrEmpty(json))
                    return;
                var data = JObject.Parse(json);
                var elements = data.Children().ToList();
                foreach (var element in elements)
                {
                    // Children of a JObject are always JProperty, so this cast does not yield
                    // null.
                    var property = element as JProperty;
                    var value = property.CreateReader();
                    switch (property.Name)
                    {
                        case "token":
                            Settings.Default.Token = property.Value.ToString().Trim();
                            Settings.Default.Save();
                            break;
                        case "userinfo":

                            // The whole reply is parsed again so that nested fields can be read by
                            // path. A missing field throws inside the inner try, so the other
                            // properties are still handled.
                            var jObject = JObject.Parse(json);
                            try
                            {
                                var userinfo = new UserInfoModel
                                {
                                    Firstname = jObject["userinfo"]["firstname"].ToString(),
                                    Lastname = jObject["userinfo"]["lastname"].ToString(),
                                    Email = jObject["userinfo"]["email"].ToString()
                                };
                                Settings.Default.Username = userinfo.Firstname + " " + userinfo.Lastname;
                                Settings.Default.Email = userinfo.Email;
                                Settings.Default.Save();
                            }
                            catch (Exception u)
                            {
                                u.ToExceptionless().Submit(); ;
                            }
                            break;
                        case "product":

                            var jObject2 = JObject.Parse(json);
                            try
                            {
                                var product = new ProductModel
                                {
                                    ProductName = jObject2["product"]["productName"].ToString(),
                                    ProductId = jObject2["product"]["productId"].ToString(),
                                    Status = jObject2["product"]["status"].ToString()
                                };

                                Settings.Default.PackageTitle = product.ProductName;
                                Settings.Default.Status = product.Status;
                                Settings.Default.ProductId = product.ProductId;
                                Settings.Default.Save();
                            }
                            catch (Exception p)
                            {
                                p.ToExceptionless().Submit();
                            }

                            break;
                        case "error":

                            // The value is kept as text here and converted to a number only after
                            // the loop ends.
                            error = property.Value.ToString().Trim();

                            break;
                        case "message":

                            message = property.Value.ToString().Trim();

                            break;
                    }
                }

                try
                {
                    var authenticate = new AuthenticateModel
                    {
                        Error = Convert.ToInt32(error),
                        Message = message
                    };
                    var messageCode = Convert.ToInt32(error);

                    // Removes the head entry before adding the new one, so ObjAuth stays at a
                    // single, latest result as long as nothing else adds to it.
                    if (GlobalModels.ObjAuth.Count > 0)
                        GlobalModels.ObjAuth.RemoveAt(0);

                    GlobalModels.ObjAuth.Add(authenticate);
                }
                catch (NullReferenceException nll)
                {
                    MessageBox.Show(nll.Message, Resources.AppName);
                    nll.ToExceptionless().Submit();
                }
            }
            catch (NullReferenceException nll)
            {
                nll.ToExceptionless().Submit();
            }
        }
        /// <summary>
        /// Deletes the file at GlobalVariables.Temp_path if it exists. A failed delete is reported,
        /// and the method returns normally.
        /// </summary>
        public void TrashTempFile()
        {
            try
            {
                var tempFile = GlobalVariables.Temp_path;
                if (File.Exists(tempFile))
                {
                    try
                    {
                        File.Delete(tempFile);
                    }
                    catch (Exception t)
                    {
                        t.ToExceptionless().Submit();
                    }
                }

            }
            catch (IOException io)
            {
                io.ToExceptionless().Submit();
            }
        }
        /// <summary>
        /// Switches every adapter in GlobalModels.NetInterfaceList back to DNS from DHCP. The netsh
        /// commands are started without waiting, so they may still be running when the method
        /// returns.
        /// </summary>
        public void DnsAsDHCP()
        {
            try
            {
                foreach (var interfaceLstAdapter in GlobalModels.NetInterfaceList)
                {
                    // The adapter name is wrapped in quotes so that names containing spaces stay
                    // one argument.
                    var cmd2 = "netsh interface ip set dns \"" + interfaceLstAdapter.Name + "\" dhcp";
                    Interaction.Shell(cmd2, AppWinStyle.Hide, false, -1);
                }
            }
            catch (FileNotFoundException file)
            {
                file.ToExceptionless().Submit();
            }
        }
        /// <summary>
        /// Maps a status word to a code: "Active" 1, "Suspend" 2, "Terminate" 3, and any other
        /// text, including null, 0. The comparison is exact and case-sensitive.
        /// </summary>
        public int? CheckStatus(string v)
        {
            var id = 0;

            switch (v)
            {
                case "Active":
                    id = 1;
                    break;
                case "Suspend":
                    id = 2;
                    break;
                case "Terminate":
                    id = 3;
                    break;
            }
            return id;
        }

        public void AppendStatus(string value)
        {
        }

        /// <summary>
        /// Rebuilds one section of a server-list XML file from a JSON reply. Every existing child
        /// of DalriRen/element is removed, then one "data" element is added per item in the
        /// "server" array, and the file is saved. If that section does not exist, no nodes are
        /// added, but the file is still saved.
        /// </summary>
        public void ConvertJsonToXml(string json, string xmlFile, string element)
        {
            try
            {
                if (string.IsNullOrEmpty(json))
                    return;


                var data = JObject.Parse(json);
                var vpnDecode = data.Children().ToList();
                var doc = XDocument.Load(xmlFile);

                try
                {
                    var construct = doc.Element("DalriRen")?.Element(element);
                    if (construct != null)
                        construct.Elements().Remove();
                }
                catch (ArgumentNullException an)
                {
                    an.ToExceptionless().Submit();
                }

                // Only the property named "server" is read; all other top-level properties are
                // skipped.
                foreach (JProperty items in vpnDecode.Cast<JProperty>())
                {
                    items.CreateReader();

                    if (items.Name != "server") continue;
                    foreach (JObject vpn in items.Values())
                    {
                        
                        var dns = vpn["dns"].ToString().Trim();
                        try
                        {
                            // Latitude and longitude are parsed with the invariant culture, so
                            // "51.5" reads as 51.5 even where the comma is the decimal mark.
                            var newNode = new XElement("data",
                                new XAttribute("id", vpn["id"].ToString().Trim()),
                                new XAttribute("full_name", vpn["full_name"].ToString().Trim()),
                                new XAttribute("dns", dns),
                                new XAttribute("iso", vpn["iso"].ToString().Trim()),
                                new XAttribute("tags", vpn["tags"].ToString().Trim()),
                                new XAttribute("protocol", vpn["protocol"].ToString().Trim()),
                                new XAttribute("lt",
                                    Convert.ToDouble(vpn["lt"].ToString().Trim(), CultureInfo.InvariantCulture)),
                                new XAttribute("lg",
                                    Convert.ToDouble(vpn["lg"].ToString().Trim(), CultureInfo.InvariantCulture)));

                            // Extra attributes are chosen by substrings of the file path, so the
                            // file name decides the protocol. A path matching none of "l2tp",
                            // "udp" or "tcp" gets only the common attributes.
                            if (xmlFile.Contains("l2tp"))
                            {
                                newNode.Add(new XAttribute("key", "YOUR_L2TP_PRESHARED_KEY"));
                            }
                            if (xmlFile.Contains("udp"))
                            {
                                newNode.Add(new XAttribute("ca", "ca2.ca"));
                                newNode.Add(new XAttribute("tls", "udp.tls"));
                                // Only the first port of a comma-separated list is kept. For
                                // example, "1194,443" gives "1194".
                                newNode.Add(new XAttribute("port", vpn["port"].ToString().Split(',').ToList()[0]));
                            }
                            if (xmlFile.Contains("tcp"))
                            {
                                newNode.Add(new XAttribute("ca", "ca1.ca"));
                                newNode.Add(new XAttribute("tls", "tcp.tls"));
                                newNode.Add(new XAttribute("port", vpn["port"].ToString().Split(',').ToList()[0]));
                            }

                            doc.Element("DalriRen")?.Element(element)?.Add(newNode);
                        }
                        catch (Exception ee)
                        {
                            // A bad server entry is reported and skipped, and the loop carries on
                            // with the rest of the array.
                            MessageBox.Show(ee.Message);
                            ee.ToExceptionless().Submit();
                        }
                    }
                }

          
                
                doc.Save(xmlFile);
            }
            catch (Exception e)
            {
                e.ToExceptionless().Submit();
            }
        }

        /// <summary>
        /// Returns the round-trip time in milliseconds of one ping with a three-second timeout. It
        /// returns 0 when the host does not resolve, the reply is not Success, or a PingException
        /// occurs.
        /// </summary>
        public async Task<int> CalculatePing(string host)
        {
            var latency = 0;
            try
            {
                if (ResolveAddress(host) != null)
                    using (var pingSender = new Ping())
                    {
                        // ConfigureAwait(false) lets the rest of the method resume on any thread.
                        // This is fine here, because nothing after the await touches the UI.
                        var reply = await pingSender.SendPingAsync(host, 3000).ConfigureAwait(false);

                        latency = reply != null && reply.Status == IPStatus.Success
                            ? Convert.ToInt32(reply.RoundtripTime)
                            : latency;
                    }
            }
            catch (PingException p)
            {
                p.ToExceptionless().Submit();
            }

            return latency;
        }

        /// <summary>
        /// Enables every adapter in GlobalModels.LstNetworkInterfaceCard when istrue is set, and
        /// disables them otherwise. Each command runs without waiting for it to finish.
        /// </summary>
        public void ActiveKillSwitch(bool istrue)
        {
            foreach (var interfaceLstAdapter in GlobalModels.LstNetworkInterfaceCard)
            {
                var activeEnableDisableCommand = istrue
                    ? "netsh interface set interface \"" + interfaceLstAdapter.Name + "\" ENABLED"
                    : "netsh interface set interface \"" + interfaceLstAdapter.Name + "\" DISABLED";
                Interaction.Shell(activeEnableDisableCommand, AppWinStyle.Hide, false, -1);
            }
        }

        /// <summary>
        /// Adds an enabled inbound block rule named "Block All Traffic" for the public profile. It
        /// covers the listed remote ranges plus LocalSubnet. Calling it again adds another rule
        /// with the same name.
        /// </summary>
        public void EnableKillSwitch()
        {
            const string firewallCommand =
                "netsh advfirewall firewall add rule name = \"Block All Traffic\" dir =in action = block port " +
                " enable = yes remoteip = 5, 46, 48-1722, 1724-65535,LocalSubnet profile = public";
            Interaction.Shell("cmd.exe /c" + firewallCommand, AppWinStyle.Hide, false, -1);
        }

        /// <summary>
        /// Sets every adapter to take its DNS servers from DHCP.
        /// </summary>
        public void EnableAdblock()
        {
            foreach (var interfaceLstAdapter in GlobalModels.LstNetworkInterfaceCard)
            {
                //to enable adblock Dns comes from dhcp
                var dhcp = "netsh interface ip set dns \"" + interfaceLstAdapter.Name + "\" dhcp";
                Interaction.Shell(dhcp, AppWinStyle.Hide, false, -1);
            }
        }

        /// <summary>
        /// Points every adapter at a single static DNS server. DisableIpv4 issues the same command.
        /// </summary>
        public void DisableAdblock()
        {
            foreach (var interfaceLstAdapter in GlobalModels.LstNetworkInterfaceCard)
            {
                //to disable adblock Dns comes from google
                var dhs = "netsh interface ip set dns \"" + interfaceLstAdapter.Name + "\" static 8.8.8.8";
                Interaction.Shell(dhs, AppWinStyle.Hide, false, -1);
            }
        }

        /// <summary>
        /// Sets a fixed static DNS server on every adapter. DisableIpv4 reverses this by switching
        /// to the same server that DisableAdblock uses.
        /// </summary>
        public void EnableIpv4()
        {
            foreach (var interfaceLstAdapter in GlobalModels.LstNetworkInterfaceCard)
            {
                var ipv = "netsh interface ip set dns \"" + interfaceLstAdapter.Name + "\" static 172.16.31.1";
                Interaction.Shell(ipv, AppWinStyle.Hide, false, -1);
            }
        }

        public void DisableIpv4()
        {
            foreach (var interfaceLstAdapter in GlobalModels.LstNetworkInterfaceCard)
            {
                var dhs2 = "netsh interface ip set dns \"" + interfaceLstAdapter.Name + "\" static 8.8.8.8";
                Interaction.Shell(dhs2, AppWinStyle.Hide, false, -1);
            }
        }

        /// <summary>
        /// Adds an outbound block rule named 'DalriRen'. Its two ranges, ::/1 and 8000::/1,
        /// together cover every IPv6 address, so all outbound IPv6 traffic is matched.
        /// </summary>
        public void EnableIpv6()
        {
            const string netshCommand =
                "cmd.exe /cnetsh advfirewall firewall add rule name='DalriRen' dir=out action=block enable=yes remoteip=::/1,8000::/1";
            Interaction.Shell(netshCommand, AppWinStyle.Hide, false, -1);
        }

        /// <summary>
        /// Writes DisabledComponents as a DWORD under the TCPIP6 parameters. The unchecked cast
        /// stores 0xffffffff, which is above int.MaxValue, as the int -1 with every bit set. The
        /// key is absent or read-only only when OpenSubKey fails to return it, in which case
        /// nothing is written.
        /// </summary>
        public void DisableIpv6()
        {
            var parameters = Registry.LocalMachine.OpenSubKey(
                "SYSTEM\\CurrentControlSet\\services\\TCPIP6\\Parameters", true);
            parameters?.SetValue("DisabledComponents", unchecked((int)0xffffffff), RegistryValueKind.DWord);
        }

        /// <summary>
        /// Turns off the 'DalriRen' rule created by EnableIpv6 by matching its name, without
        /// deleting it.
        /// </summary>
        public void DisableIpv6onPhysical()
        {
            const string netshCommand = "netsh advfirewall firewall set rule name = 'DalriRen' new enable=no";
            Interaction.Shell("cmd.exe /c" + netshCommand, AppWinStyle.Hide, false, -1);
        }

        public bool IsValidIpAddress(string paddress)
        {
            if (string.IsNullOrWhiteSpace(paddress))
                return false;

            var splitValues = paddress.Split('.');
            if (splitValues.Length != 4)
            {
                return false;
            }
            return splitValues.All(r => byte.TryParse(r, out _));
        }

        #region INet

        /// <summary>
        /// Returns the first address of the local host that passes IsValidIpAddress, which in
        /// practice is a dotted IPv4 address. It returns an empty string when there is none.
        /// </summary>
        public string GetActiveIP
        {
            get
            {
                try
                {
                    var checkIpV4 = Dns.GetHostEntry(Dns.GetHostName())
                        .AddressList.Where(t => IsValidIpAddress(t.ToString()));

                    foreach (var ip in checkIpV4)
                    {
                        return ip.ToString();
                    }
                }
                catch (IndexOutOfRangeException i)
                {
                    i.ToExceptionless().Submit();
                }

                return string.Empty;
            }
        }

        public IPAddress GetDefaultGatewayIP
        {
            get
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up)
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .SelectMany(n => n.GetIPProperties()?.GatewayAddresses)
                    .Select(g => g?.Address).Where(a => a != null)
                    .Where(a => a.AddressFamily == AddressFamily.InterNetwork)
                    .FirstOrDefault(a => Array.FindIndex(a.GetAddressBytes(), b => b != 0) >= 0);
            }
        }

        /// <summary>
        /// Returns the first IPv4 unicast address of any Wi-Fi or Ethernet adapter, whether or not
        /// that adapter is up. It returns null if no such address exists.
        /// </summary>
        public IPAddress GetInterfaceIP
        {
            get
            {
                IPAddress ip = null;
                var adapter = NetworkInterface.GetAllNetworkInterfaces();
                foreach (var networkInterface in adapter.Where(a =>
                    a.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                    a.NetworkInterfaceType == NetworkInterfaceType.Ethernet))
                {
                    foreach (var uIp in networkInterface.GetIPProperties().UnicastAddresses
                        .Where(u => u.Address.AddressFamily == AddressFamily.InterNetwork))
                    {
                        return uIp.Address;
                    }
                }

                return ip;
            }
        }

        /// <summary>
        /// Sends one blocking ping to a public DNS server with the default timeout. It returns true
        /// only on a Success reply; a PingException is reported and gives false.
        /// </summary>
        public bool IsConnect
        {
            get
            {
                var connect = false;
                try
                {
                    using (var pingSender = new Ping()) {
                        var reply = pingSender.Send("8.8.8.8");
                        if (reply != null)
                            connect = reply.Status == IPStatus.Success;
                    }
                }
                catch (PingException i)
                {
                    i.ToExceptionless().Submit();
                }

                return connect;
            }
        }

        #endregion
    }
}
