// Replacement for Microsoft's Microsoft.Web.Administration (IIS administration), which NuGet does not serve and
// whose IIS does not run here: only the members Website.cs calls, working on IIS's own applicationHost.config,
// the file the environment variable IIS_APPLICATIONHOST_CONFIG names (default: applicationHost.config in the working directory).
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class ServerManager : IDisposable
    {
        private readonly string configPath;
        private readonly XDocument document;

        public ServerManager()
        {
            configPath = Environment.GetEnvironmentVariable("IIS_APPLICATIONHOST_CONFIG") ?? "applicationHost.config";
            document = XDocument.Load(configPath);
        }

        public SiteCollection Sites
        {
            get { return new SiteCollection(document.Root.Element("system.applicationHost").Element("sites")); }
        }

        public Configuration GetApplicationHostConfiguration()
        {
            return new Configuration(document.Root);
        }

        public void CommitChanges()
        {
            document.Save(configPath);
        }

        /// <summary>
        /// Disposing does nothing in this stub, while the real ServerManager releases the native
        /// configuration objects it holds.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SiteCollection
    {
        private readonly XElement sites;

        internal SiteCollection(XElement sites)
        {
            this.sites = sites;
        }

        public Site this[string name]
        {
            get { return sites.Elements("site").Where(site => (string)site.Attribute("name") == name).Select(site => new Site(site)).FirstOrDefault(); }
        }
    }

    public class Site
    {
        internal Site(XElement site)
        {
            Applications = new ApplicationCollection(site);
        }

        public ApplicationCollection Applications { get; private set; }
    }

    public class ApplicationCollection
    {
        private readonly XElement site;

        internal ApplicationCollection(XElement site)
        {
            this.site = site;
        }

        public Application this[string path]
        {
            get { return site.Elements("application").Where(application => (string)application.Attribute("path") == path).Select(application => new Application(application)).FirstOrDefault(); }
        }

        public Application Add(string path, string physicalPath)
        {
            XElement application = new XElement("application", new XAttribute("path", path),
                new XElement("virtualDirectory", new XAttribute("path", "/"), new XAttribute("physicalPath", physicalPath)));
            site.Add(application);
            return new Application(application);
        }

        public void Remove(Application application)
        {
            application.Element.Remove();
        }
    }

    public class Application
    {
        internal Application(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; private set; }

        public string Path
        {
            get { return (string)Element.Attribute("path"); }
            set { Element.SetAttributeValue("path", value); }
        }
    }

    public class Configuration
    {
        private readonly XElement root;

        internal Configuration(XElement root)
        {
            this.root = root;
        }

        /// <summary>
        /// The section of a location, as configuration/location[@path]/system.webServer/..., made where it is missing
        /// </summary>
        public ConfigurationSection GetSection(string sectionPath, string locationPath)
        {
            // Any section path is built here element by element, with none of the schema check by
            // which the real Configuration.GetSection throws for an unknown section.
            XElement location = root.Elements("location").FirstOrDefault(element => (string)element.Attribute("path") == locationPath);
            if (location == null)
            {
                location = new XElement("location", new XAttribute("path", locationPath));
                root.Add(location);
            }

            XElement section = location;
            foreach (string name in sectionPath.Split('/'))
            {
                if (section.Element(name) == null)
                {
                    section.Add(new XElement(name));
                }
                section = section.Element(name);
            }
            return new ConfigurationSection(section);
        }
    }

    public class ConfigurationSection
    {
        private readonly XElement section;

        internal ConfigurationSection(XElement section)
        {
            this.section = section;
        }

        /// <summary>
        /// Only a setter, and it writes any attribute name, while the real indexer can also read
        /// values and throws for an attribute its schema does not define.
        /// </summary>
        public object this[string attributeName]
        {
            set { section.SetAttributeValue(attributeName, value); }
        }
    }
}
