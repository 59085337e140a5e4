/*
 * Manages an IIS application under an existing site through Microsoft.Web.Administration:
 * installing it with Windows authentication, removing it, and checking whether it exists. Each
 * method opens its own ServerManager and looks up the site by name and the application by a
 * "/name" path. When the site is missing, each method writes debug output and changes nothing.
 * Install and uninstall save their edits with a single CommitChanges, while the existence check
 * only reads.
 */
using System;
using System.Diagnostics;
using System.Security.Permissions;
using Microsoft.Web.Administration;

namespace Torritix.Services.PHome.Console.Common
{
    /// <summary>
    /// LinkDemand requires the immediate caller to have full trust.
    /// </summary>
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    public class Website
    {       
        /// <summary>
        /// Installs the Torritix Importer (DIS) application in OME website and configure for Windows Authentication
        /// </summary>        
        public void InstallDISApplication(string OMEWebSiteName, string DISWebAppPath, string DISApplicationName)
        {
            // Application paths inside a site are root-relative, so "app" becomes "/app".
            string applicationPath = string.Format("/{0}", DISApplicationName);

            Debug.WriteLine("");
            Debug.WriteLine("Website install started...");

            using (ServerManager serverManager = new ServerManager())
            {
                Site site = serverManager.Sites[OMEWebSiteName];

                if (site != null)
                {
                    Microsoft.Web.Administration.Application app = site.Applications[applicationPath];
                    if (app == null)
                    {
                        // Maps the new application path to the given physical folder.
                        app = site.Applications.Add(applicationPath, DISWebAppPath);
                    }
                    else
                    {
                        //Incase if the application was already installed
                        app.Path = applicationPath;
                    }

                    // Authentication is set at the location path "SiteName/app" in the
                    // applicationHost configuration. It is applied before CommitChanges so that
                    // the application and authentication edits are saved together.
                    ApplyWindowsAuthentication(serverManager, string.Format("{0}{1}", OMEWebSiteName, applicationPath));
                    serverManager.CommitChanges();
                }
                else
                {
                    Debug.WriteLine("");
                    Debug.WriteLine(String.Format("Could not locate OME Website: {0}", OMEWebSiteName));                    
                    Debug.WriteLine("");
                }
            }
      
            Debug.WriteLine("");
            Debug.WriteLine("Website install completed."); 
            Debug.WriteLine("");           
        }

        private void ApplyWindowsAuthentication(ServerManager serverManager, string applicationName)
        {
            Microsoft.Web.Administration.Configuration config = serverManager.GetApplicationHostConfiguration();

            // Turns anonymous access off and Windows authentication on for that location path
            // only.
            ConfigurationSection anonymousAuthenticationSection = config.GetSection("system.webServer/security/authentication/anonymousAuthentication", applicationName);
            anonymousAuthenticationSection["enabled"] = false;

            ConfigurationSection windowsAuthenticationSection = config.GetSection("system.webServer/security/authentication/windowsAuthentication", applicationName);
            windowsAuthenticationSection["enabled"] = true;
        }

        public void UninstallDISApplication(string OMEWebSiteName, string DISApplicationName)
        {
            string applicationPath = string.Format("/{0}", DISApplicationName);
            Debug.WriteLine("");
            Debug.WriteLine("Website uninstall started...");
            
            using (ServerManager serverManager = new ServerManager())
            {
                Site site = serverManager.Sites[OMEWebSiteName];
                if (site != null)
                {
                    Microsoft.Web.Administration.Application application = site.Applications[applicationPath];
                    if (application != null)
                    {
                        // A missing application is not treated as an error, and changes are still
                        // committed whenever the site exists.
                        site.Applications.Remove(application);
                    }
                    serverManager.CommitChanges();
                }
            }
            Debug.WriteLine("");
            Debug.WriteLine("Website install completed.");
            Debug.WriteLine("");
        }

        public bool DoesDISExists(string OMEWebSiteName, string DISApplicationName)
        {
            bool doesApplicationExists = false;
            string applicationPath = string.Format("/{0}", DISApplicationName);
            Debug.WriteLine("");
            Debug.WriteLine("Website exists started...");

            // Only reads: nothing is committed, and a missing site or application returns false.
            using (ServerManager serverManager = new ServerManager())
            {
                Site site = serverManager.Sites[OMEWebSiteName];
                if (site != null)
                {
                    Microsoft.Web.Administration.Application application = site.Applications[applicationPath];
                    if (application != null)
                    {
                        doesApplicationExists = true;
                    }
                }
            }
            Debug.WriteLine("");
            Debug.WriteLine("Website install completed.");
            Debug.WriteLine("");

            return doesApplicationExists;
        }
    }
}
