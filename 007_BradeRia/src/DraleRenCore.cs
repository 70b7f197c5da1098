/*
 * Runs browser tests stored as XHTML tables through a Selenium server and checks the results with
 * NUnit. The caller builds the object with "host[:port]", calls Setup to start a browser session,
 * may call SetupDBConnection, then runs one or more test files and finally calls Teardown.
 * RunWebTest goes through the rows of the file's first table body, and ExecuteCommandXMLLine turns
 * each row into a command name plus arguments, replacing any "[SQL]"-prefixed cell with the first
 * value a query returns. The two verify commands are handled here and add failures to a shared
 * buffer instead of throwing, while every other command goes to the Selenium command processor.
 * That buffer is asserted empty at the end of each file and again in Teardown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Selenium;
using System.Xml;
using NUnit.Framework;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
namespace BradeRia
{
    public class DraleRenCore : IDisposable
    {
        /// <summary>
        /// Null until Setup runs, and every command uses it, so Setup must come before any test
        /// run.
        /// </summary>
        private ISelenium selenium;
        /// <summary>
        /// Created in Setup and never cleared, so a failure recorded in one file also fails the
        /// end-of-file assertion of each later file and Teardown.
        /// </summary>
        private StringBuilder myVerificationErrors;
        protected string mySQLUsername;
        protected string mySQLPassword;

        protected string mySeleniumServer;
        protected int mySeleniumPort;

        /// <summary>
        /// Defaults used until SetupDBConnection replaces them.
        /// </summary>
        protected string mySQLServerName = "(local)";
        protected bool mySQLUseTrustedConnection = true;
        protected string myDatabaseName = "WH_Demo_DE";

        /// <summary>
        /// Splits at the first colon, so "grid:5555" gives host "grid" and port 5555, and a plain
        /// "grid" gets port 4444. A port that is not a number makes int.Parse throw.
        /// </summary>
        public DraleRenCore(string seleniumServer)
        {
            if (seleniumServer.Contains(":"))
            {
                int portindex = seleniumServer.IndexOf(":");
                mySeleniumServer = seleniumServer.Substring(0, portindex);
                mySeleniumPort = int.Parse(seleniumServer.Substring(portindex + 1));
            }
            else
            {
                mySeleniumServer = seleniumServer;
                mySeleniumPort = 4444;
            }
        }

        /// <summary>
        /// setup for hte test
        /// </summary>
        /// <param name="websiteURL">URL for the website to test. This is just added to the baseURL given in the HTML test and should include the schema eg. http://</param>
        /// <param name="speed">Speed that selenium should run at (0 is the fastest)</param>
        public void Setup(string websiteURL, int speed)
        {
            // "*chrome" picks the browser launcher, and websiteURL is the base URL that relative
            // paths in the tests resolve against.
            selenium = new DefaultSelenium(mySeleniumServer, mySeleniumPort, "*chrome", websiteURL);
            selenium.Start();
            selenium.SetSpeed(speed.ToString());
            // Timeout is in milliseconds, so commands wait up to 60 seconds.
            selenium.SetTimeout("60000");
            myVerificationErrors = new StringBuilder();
        }

        public void Teardown()
        {
            try
            {
                selenium.Stop();
            }
            //the stop method will always generate an exception as the connection closes when it stops the test so we catch it out
            catch (Exception )
            {
            }
            // Fails the test if any verify command recorded a failure.
            Assert.AreEqual("", myVerificationErrors.ToString());
        }

        #region DBConnection

        /// <summary>
        /// Setsup the connection to the database for the simple funtionality provided within the xml extensions
        /// or sets up if verifying that the database returns of value or doesn't return a value
        /// </summary>
        /// <param name="servername">servername \ \ instancename</param>
        /// <param name="username">username for the SQL instance</param>
        /// <param name="password">password for the SQL instance</param>
        /// <param name="useTrustedConnection">If a trusted connection should be used</param>
        /// <param name="databaseName">Name of the database with instance</param>
        public void SetupDBConnection(string servername, string username, string password, bool useTrustedConnection, string databaseName)
        {
            mySQLServerName = servername;
            mySQLUsername = username;
            mySQLPassword = password;
            mySQLUseTrustedConnection = useTrustedConnection;
            myDatabaseName = databaseName;
        }

        /// <summary>
        /// Built fresh on each read, so a later SetupDBConnection call takes effect on the next
        /// query.
        /// </summary>
        protected string DBConnectionString
        {
            get
            {
                //ConnectionStringBuilder
                SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder();
                stringBuilder.DataSource = mySQLServerName;
                stringBuilder.InitialCatalog = myDatabaseName;
                stringBuilder.IntegratedSecurity = mySQLUseTrustedConnection;
                // With a trusted connection the stored user name and password are left out.
                if (!stringBuilder.IntegratedSecurity)
                {
                    stringBuilder.UserID = mySQLUsername;
                    stringBuilder.Password = mySQLPassword;
                }
                return stringBuilder.ConnectionString;
            }
        }

        /// <summary>
        /// Returns 0 when the query gives no rows (parsing null throws and is caught) or a value
        /// that is not an integer: "42" gives 42, and "4.5" gives 0.
        /// </summary>
        protected int RunSQLQueryToInt(string sql)
        {
            string result = RunSQLQuery(sql);
            int number = 0;
            try
            {
                number = int.Parse(result);
            }
            catch { }
            return number;
        }

        /// <summary>
        /// Reads only the first column of the first row and returns null when there are no rows. A
        /// DBNull value becomes an empty string through ToString.
        /// </summary>
        protected string RunSQLQuery(string sql)
        {
            string result = null;
            using (SqlConnection myConnection = new SqlConnection(DBConnectionString))
            {
                myConnection.Open();
                try
                {
                    SqlCommand myCommand = new SqlCommand(sql, myConnection);
                    SqlDataReader reader = myCommand.ExecuteReader();
                    if (reader.HasRows)
                    {
                        reader.Read();
                        result = reader.GetValue(0).ToString();
                    }
                    else
                    {
                        result = null;
                    }
                    WriteLine("SQL: " + sql + " result: " + result);
                    reader.Close();
                }
                finally
                {
                    myConnection.Close();
                }

            }

            return result;
        }
        #endregion DBConnection

        /// <summary>
        /// The prefix check is case-sensitive: "[SQL]SELECT 1" runs "SELECT 1" and returns "1", and
        /// text without the prefix comes back unchanged.
        /// </summary>
        public string SubstituteText(string text)
        {
            if (text.StartsWith("[SQL]"))
            {
                string sql = text.Substring("[SQL]".Length);
                text = RunSQLQuery(sql);
            }
            return text;
        }

        /// <summary>
        /// args[0] is the text to look for. A failed check is recorded, not thrown, so the test
        /// keeps running.
        /// </summary>
        protected void VerifyTextPresent(List<string> args)
        {
            try
            {
                Assert.IsTrue(selenium.IsTextPresent(args[0]));
            }
            catch (AssertionException e)
            {
                // Messages are appended with no separator between them.
                myVerificationErrors.Append(e.Message);
            }
        }
        /// <summary>
        /// args[0] is the element locator and args[1] the expected text.
        /// </summary>
        protected void VerifyText(List<string> args)
        {
            try
            {
                Assert.AreEqual(args[1], selenium.GetText(args[0]));
            }
            catch (AssertionException e)
            {
                myVerificationErrors.Append(e.Message);
            }
        }

        protected void WriteLine(string text)
        {
            Debug.WriteLine(text);
            Console.WriteLine(text);
        }

        /// <summary>
        /// Cell 0 of a row is the command name, and the remaining cells are its arguments after SQL
        /// substitution. Rows with fewer than two cells are skipped.
        /// </summary>
        protected void ExecuteCommandXMLLine(int lineNo, XmlNode node)
        {
            //Add Extended commands here
            if (node.ChildNodes.Count < 2)
                return;
            string commandname = node.ChildNodes[0].InnerText;
            List<string> commands = new List<string>();
            for (int index = 1; index < node.ChildNodes.Count; index++)
            {
                commands.Add(SubstituteText(node.ChildNodes[index].InnerText));
            }
            // Logs, for example, "3 => click: id=x", with the row number first.
            WriteLine(string.Format("{2} => {0}: {1}", commandname, string.Join(", ", commands.ToArray()), lineNo));

            if (commandname == "verifyText")
            {
                VerifyText(commands);
                return;
            }
            // Any command other than the two verify names falls through to the Selenium command
            // processor with the substituted arguments.
            if (commandname == "verifyTextPresent")
            {
                VerifyTextPresent(commands);
                return;
            }


            ((DefaultSelenium)selenium).Processor.DoCommand(commandname, commands.ToArray());
        }


        public void RunWebTest(string filename)
        {
            XmlTextReader reader = new XmlTextReader(filename);
            // Allows the DOCTYPE that XHTML test files carry, and the null resolver keeps the
            // external DTD from being fetched.
            reader.ProhibitDtd = false;
            reader.XmlResolver = null;
            var document = new XmlDocument();
            try
            {
                document.Load(reader);
            }
            finally
            {
                reader.Close();
            }

            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(document.NameTable);
            // The elements are in the XHTML namespace, so the XPath needs a bound prefix to match
            // them.
            namespaceManager.AddNamespace("xhtml", "http://www.w3.org/1999/xhtml");

            var element = document.DocumentElement;
            XmlNodeList nodes = element.SelectNodes("/xhtml:html/xhtml:body/xhtml:table/xhtml:tbody", namespaceManager);
            int lineNo = 0;
            // Only the first matching table body is used.
            XmlNode mainNode = nodes[0];
            foreach (XmlNode node in mainNode.ChildNodes)
            {
                // Counts every child node, not only rows, so the logged number is the node's
                // position in the body.
                lineNo++;
                if (node.Name.ToLower() == "tr")
                {
                    ExecuteCommandXMLLine(lineNo, node);
                }
                else
                    WriteLine("> " + node.InnerText);

            }
            Assert.AreEqual("", myVerificationErrors.ToString());
        }

        /// <summary>
        /// Runs the files in order and stops at the first one whose final assertion throws.
        /// </summary>
        public void RunWebTests(List<string> filenames)
        {
            foreach (var filename in filenames)
            {
                RunWebTest(filename);
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion IDisposable Members


    }
}
