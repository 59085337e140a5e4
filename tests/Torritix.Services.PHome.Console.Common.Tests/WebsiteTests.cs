/*
 * Tests Website against the stub ServerManager on a temporary applicationHost.config that holds a
 * site OME with a root application. xUnit makes a new instance for each test, so each test gets
 * its own file. The constructor points IIS_APPLICATIONHOST_CONFIG at that file, and Dispose
 * deletes it.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Torritix.Services.PHome.Console.Common.Tests
{
    public class WebsiteTests : IDisposable
    {
        private readonly string configPath = Path.GetTempFileName();
        /// <summary>
        /// Field initializers run before the constructor body, so this Website exists before the
        /// variable is set, and the tests depend on the configuration being opened only when a
        /// method is called.
        /// </summary>
        private readonly Website website = new Website();

        public WebsiteTests()
        {
            File.WriteAllText(configPath, "<configuration><system.applicationHost><sites><site name=\"OME\"><application path=\"/\" /></site></sites></system.applicationHost></configuration>");
            Environment.SetEnvironmentVariable("IIS_APPLICATIONHOST_CONFIG", configPath);
        }

        public void Dispose()
        {
            File.Delete(configPath);
        }

        [Fact]
        public void InstallDISApplicationAddsTheApplicationWithWindowsAuthenticationOnce()
        {
            website.InstallDISApplication("OME", "/srv/dis", "DIS");
            // The second install must add nothing, because Single below throws if there are two
            // /DIS applications.
            website.InstallDISApplication("OME", "/srv/dis", "DIS");

            Assert.True(website.DoesDISExists("OME", "DIS"));
            XElement configuration = XElement.Load(configPath);
            XElement application = configuration.Descendants("application").Single(element => (string)element.Attribute("path") == "/DIS");
            Assert.Equal("/srv/dis", (string)application.Element("virtualDirectory").Attribute("physicalPath"));
            // The location path joins site and application as OME/DIS, while the application path
            // is /DIS.
            XElement authentication = configuration.Elements("location").Single(element => (string)element.Attribute("path") == "OME/DIS").Element("system.webServer").Element("security").Element("authentication");
            Assert.Equal("false", (string)authentication.Element("anonymousAuthentication").Attribute("enabled"));
            Assert.Equal("true", (string)authentication.Element("windowsAuthentication").Attribute("enabled"));
        }

        [Fact]
        public void UninstallDISApplicationRemovesTheApplication()
        {
            website.InstallDISApplication("OME", "/srv/dis", "DIS");
            website.UninstallDISApplication("OME", "DIS");

            Assert.False(website.DoesDISExists("OME", "DIS"));
        }

        [Fact]
        public void AnUnknownSiteIsLeftAlone()
        {
            // The whole text is compared, and saving through XDocument would change it, so equal
            // text shows nothing was committed.
            string before = File.ReadAllText(configPath);
            website.InstallDISApplication("Other", "/srv/dis", "DIS");

            Assert.Equal(before, File.ReadAllText(configPath));
            Assert.False(website.DoesDISExists("Other", "DIS"));
        }
    }
}
