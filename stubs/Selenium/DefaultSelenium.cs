// Stand-in for the Selenium RC .NET client's DefaultSelenium and its command processor
// (ThoughtWorks.Selenium.Core). No Selenium RC server is run: the Selenese commands are carried out
// through Selenium.WebDriver on Debian's headless chromium. When the server host is this machine
// (127.0.0.1/localhost) the chromium driver is started on the server port; any other host is taken
// to be a WebDriver server at host:port. Every browser string gets chromium, the only browser here.
// Settings (environment): SELENIUM_CHROMIUM (default /usr/bin/chromium) and SELENIUM_CHROMEDRIVER
// (default /usr/bin/chromedriver). What a session starts (driver, browser) ends with Stop, or with the
// process when Stop is not called.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Remote;

namespace Selenium
{
    public class DefaultSelenium : ISelenium
    {
        private readonly WebDriverCommandProcessor processor;

        public DefaultSelenium(string serverHost, int serverPort, string browserString, string browserURL)
        {
            processor = new WebDriverCommandProcessor(serverHost, serverPort, browserString, browserURL);
        }

        public ICommandProcessor Processor { get { return processor; } }

        public void Start() { processor.Start(); }
        public void Stop() { processor.Stop(); }
        public void SetSpeed(string value) { processor.DoCommand("setSpeed", new[] { value }); }
        public void SetTimeout(string timeout) { processor.DoCommand("setTimeout", new[] { timeout }); }
        public bool IsTextPresent(string pattern) { return processor.DoCommand("isTextPresent", new[] { pattern }) == "OK,true"; }
        public string GetText(string locator) { return processor.DoCommand("getText", new[] { locator }).Substring(3); }
    }

    public class WebDriverCommandProcessor : ICommandProcessor
    {
        private readonly string serverHost, browserURL;
        private readonly int serverPort;
        private ChromeDriverService service;
        private IWebDriver driver;
        private string profileDir;
        private int speed;
        private int timeout = 30000;

        public WebDriverCommandProcessor(string serverHost, int serverPort, string browserString, string browserURL)
        {
            this.serverHost = serverHost;
            this.serverPort = serverPort;
            this.browserURL = browserURL;
        }

        /// <summary>
        /// Unlike the Selenium RC client, which asks the server for a new browser session, Start
        /// here launches headless chromium itself. Each call gets a fresh temporary profile folder,
        /// and that folder is how Stop later finds the browser's processes.
        /// </summary>
        public void Start()
        {
            var options = new ChromeOptions();
            options.BinaryLocation = Environment.GetEnvironmentVariable("SELENIUM_CHROMIUM") ?? "/usr/bin/chromium";
            profileDir = Path.Combine(Path.GetTempPath(), "selenium-" + Guid.NewGuid().ToString("N"));
            options.AddArguments("--headless", "--no-sandbox", "--disable-gpu", "--disable-background-networking",
                "--disable-component-update", "--no-first-run", "--disable-sync", "--user-data-dir=" + profileDir);
            if (serverHost == "localhost" || serverHost == "127.0.0.1")
            {
                string driverPath = Environment.GetEnvironmentVariable("SELENIUM_CHROMEDRIVER") ?? "/usr/bin/chromedriver";
                service = ChromeDriverService.CreateDefaultService(Path.GetDirectoryName(driverPath), Path.GetFileName(driverPath));
                service.Port = serverPort;
                service.SuppressInitialDiagnosticInformation = true;
                driver = new ChromeDriver(service, options, TimeSpan.FromMilliseconds(timeout));
            }
            else
                driver = new RemoteWebDriver(new Uri("http://" + serverHost + ":" + serverPort + "/wd/hub"), options.ToCapabilities());
            // What the session started ends with the process when the session is not stopped (a
            // failing test skips its teardown): a driver and browser left running would keep the
            // caller's output open.
            AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
        }

        private void OnProcessExit(object sender, EventArgs e)
        {
            try { Stop(); } catch (Exception) { }
        }

        /// <summary>
        /// Unlike the RC client, which only ends the session on the server, Stop here also kills
        /// any chromium processes still running under this session's profile, found through /proc,
        /// and deletes the profile folder. A second call does no harm: driver and service are
        /// already null, and the failed delete throws an IOException that is caught.
        /// </summary>
        public void Stop()
        {
            AppDomain.CurrentDomain.ProcessExit -= OnProcessExit;
            try
            {
                if (driver != null) driver.Quit();
            }
            finally
            {
                driver = null;
                if (service != null) service.Dispose();
                service = null;
                if (profileDir != null) EndBrowser(profileDir);
                try { if (profileDir != null) Directory.Delete(profileDir, true); } catch (IOException) { }
            }
        }

        /// <summary>Ends the browser processes of this session that are still running (known by their own profile folder).</summary>
        private static void EndBrowser(string profile)
        {
            if (!Directory.Exists("/proc")) return;
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(dir), out pid)) continue;
                try
                {
                    if (File.ReadAllText(Path.Combine(dir, "cmdline")).Contains("--user-data-dir=" + profile))
                        System.Diagnostics.Process.GetProcessById(pid).Kill();
                }
                catch (Exception) { }
            }
        }

        public string DoCommand(string command, string[] args)
        {
            try
            {
                string result = Execute(command, args);
                if (speed > 0) Thread.Sleep(speed);
                return result;
            }
            catch (WebDriverException e)
            {
                throw new SeleniumException("ERROR: " + command + ": " + e.Message);
            }
        }

        private string Execute(string command, string[] args)
        {
            string arg0 = args.Length > 0 ? args[0] : "", arg1 = args.Length > 1 ? args[1] : "";
            switch (command)
            {
                case "setSpeed": speed = int.Parse(arg0); return "OK";
                case "setTimeout":
                    timeout = int.Parse(arg0);
                    if (driver != null) driver.Manage().Timeouts().PageLoad = TimeSpan.FromMilliseconds(timeout);
                    return "OK";
                case "open": driver.Navigate().GoToUrl(new Uri(new Uri(browserURL), arg0)); return "OK";
                case "pause": Thread.Sleep(int.Parse(arg0)); return "OK";
                case "waitForPageToLoad": return "OK";   // the driver waits for a page load itself
            }
            // The AndWait suffix is only cut off. The Selenium RC server waits for the new page to
            // load after such an action, but here nothing waits beyond what the driver's own click
            // or typing does.
            string action = command.EndsWith("AndWait") ? command.Substring(0, command.Length - "AndWait".Length) : command;
            switch (action)
            {
                case "click": Find(arg0).Click(); return "OK";
                case "type":
                    var input = Find(arg0);
                    input.Clear();
                    input.SendKeys(arg1);
                    return "OK";
                case "select": SelectOption(Find(arg0), arg1); return "OK";
            }
            if (command.StartsWith("get") || command.StartsWith("is"))
            {
                object value = Accessor(command.Substring(command.StartsWith("get") ? 3 : 2), arg0);
                return "OK," + (value is bool ? value.ToString().ToLower() : value);
            }
            foreach (string prefix in new[] { "verify", "assert", "waitFor" })
            {
                if (!command.StartsWith(prefix)) continue;
                string name = command.Substring(prefix.Length);
                bool negate = name.StartsWith("Not");
                if (negate) name = name.Substring(3);
                Func<bool> check = () => Check(name, arg0, arg1) != negate;
                if (prefix == "waitFor")
                {
                    var until = DateTime.Now.AddMilliseconds(timeout);
                    while (!check())
                    {
                        if (DateTime.Now > until) throw new SeleniumException("ERROR: Timed out after " + timeout + "ms");
                        Thread.Sleep(100);
                    }
                }
                else if (!check())
                    throw new SeleniumException("ERROR: " + command + " failed: " + string.Join(", ", args));
                return "OK";
            }
            throw new SeleniumException("ERROR: Unknown command: '" + command + "'");
        }

        // getX/isX: TextPresent(pattern), Text, Value, ElementPresent, Visible (locator), Title.
        private object Accessor(string name, string arg)
        {
            // Only these six accessors exist in this stub. Any other getX, isX, verifyX, assertX
            // or waitForX name throws an unknown-command SeleniumException, whereas Selenium RC
            // supports many more.
            switch (name)
            {
                case "Title": return driver.Title;
                case "TextPresent": return Matches(arg, driver.FindElement(By.TagName("body")).Text, true);
                case "ElementPresent": return Locate(arg).Count > 0;
                case "Text": return Find(arg).Text;
                case "Value": return Find(arg).GetAttribute("value");
                case "Visible": return Find(arg).Displayed;
            }
            throw new SeleniumException("ERROR: Unknown command: '" + name + "'");
        }

        // A boolean accessor must be true; a string accessor must match the pattern (the last argument).
        private bool Check(string name, string arg0, string arg1)
        {
            bool bare = name == "Title";
            object value = Accessor(name, arg0);
            return value is bool ? (bool)value : Matches(bare ? arg0 : arg1, (string)value, false);
        }

        // Selenese patterns: glob: (the default), exact:, regexp:. Text present looks for the pattern anywhere.
        private static bool Matches(string pattern, string actual, bool anywhere)
        {
            if (pattern.StartsWith("exact:"))
                return anywhere ? actual.Contains(pattern.Substring(6)) : actual == pattern.Substring(6);
            if (pattern.StartsWith("regexp:"))
                return Regex.IsMatch(actual, pattern.Substring(7));
            string regex = Regex.Escape(pattern.StartsWith("glob:") ? pattern.Substring(5) : pattern).Replace("\\*", ".*").Replace("\\?", ".");
            return Regex.IsMatch(actual, anywhere ? regex : "^" + regex + "$", RegexOptions.Singleline);
        }

        private IWebElement Find(string locator)
        {
            var found = Locate(locator);
            if (found.Count == 0) throw new SeleniumException("ERROR: Element " + locator + " not found");
            return found[0];
        }

        // Selenese locators: id=, name=, css=, xpath= (or a leading //), link=, identifier= (the default: id, then name).
        private IList<IWebElement> Locate(string locator)
        {
            if (locator.StartsWith("//")) return driver.FindElements(By.XPath(locator));
            int eq = locator.IndexOf('=');
            string kind = eq > 0 ? locator.Substring(0, eq) : "identifier", value = eq > 0 ? locator.Substring(eq + 1) : locator;
            switch (kind)
            {
                case "id": return driver.FindElements(By.Id(value));
                case "name": return driver.FindElements(By.Name(value));
                case "css": return driver.FindElements(By.CssSelector(value));
                case "xpath": return driver.FindElements(By.XPath(value));
                case "link": return driver.FindElements(By.LinkText(value));
                case "identifier": return driver.FindElements(By.Id(value)).Concat(driver.FindElements(By.Name(value))).ToList();
            }
            return driver.FindElements(By.Id(locator)).Concat(driver.FindElements(By.Name(locator))).ToList();
        }

        // Option locators: label= (the default), value=, index=.
        private static void SelectOption(IWebElement select, string optionLocator)
        {
            var options = select.FindElements(By.TagName("option"));
            IWebElement option;
            if (optionLocator.StartsWith("value="))
                option = options.FirstOrDefault(o => o.GetAttribute("value") == optionLocator.Substring(6));
            else if (optionLocator.StartsWith("index="))
                option = options.ElementAtOrDefault(int.Parse(optionLocator.Substring(6)));
            else
            {
                string label = optionLocator.StartsWith("label=") ? optionLocator.Substring(6) : optionLocator;
                option = options.FirstOrDefault(o => o.Text.Trim() == label);
            }
            if (option == null) throw new SeleniumException("ERROR: Option with " + optionLocator + " not found");
            option.Click();
        }
    }
}
