using System;
using System.Text;
using System.Resources;
using System.Globalization;
using System.Reflection;
using System.Drawing;


namespace PDF_Scanner.Localization.Resources
{
    /// <summary>
    /// This class wraps a ResourceManager object to simplify accessing resource strings in different cultures
    /// </summary>
    public class ResourceManager : IDisposable
    {

        public delegate void Set(object value);

        #region Static Properties

        /// <summary>
        /// Gets the CLE resource manager.
        /// </summary>
        public static ResourceManager TaldeFenCore
        {
            get
            {
                // Built on first access and cached for the process. The resource base name is
                // "TaldeFenCore.Resources" and the culture is fixed to "en". If Assembly.Load
                // throws, the field stays null and the next access tries again.
                if (_TaldeFenCore == null)
                {
                    _TaldeFenCore = LoadAssemblyResources("TaldeFenCore");
                }
                return _TaldeFenCore;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the culture info.
        /// </summary>
        /// <value>The culture info.</value>
        public CultureInfo CultureInfo
        {
            get { return cultureInfo; }
            // Applies to later lookups only. A null value makes the underlying manager use the
            // thread's CurrentUICulture.
            set { cultureInfo = value; }
        }

        #endregion

        #region Private Members

        static private ResourceManager _TaldeFenCore;

        System.Resources.ResourceManager resourceManager;
        CultureInfo cultureInfo;

        #endregion

        #region Factory Methods

        /// <summary>
        /// Creates resource manager based upon file resources
        /// </summary>
        /// <param name="resourceBaseName">Name of the resource.</param>
        /// <param name="resourcePath">The resource path.</param>
        /// <param name="cultureName">Name of the culture.</param>
        public static ResourceManager CreateFileBasedResourceManager(string resourceBaseName, 
            string resourcePath, string cultureName)
        {
            ResourceManager rm = new ResourceManager();

            // Throws for an unknown culture name before any resource manager is created.
            rm.cultureInfo = new CultureInfo(cultureName);
            // A null ResourceSet type makes the manager use the default ResourceSet type for the
            // .resources files in resourcePath.
            rm.resourceManager = System.Resources.ResourceManager.CreateFileBasedResourceManager(
                resourceBaseName, resourcePath, null);
            // Resource names then match regardless of letter case.
            rm.resourceManager.IgnoreCase = true;
            return rm;
        }

        /// <summary>
        /// Creates resource manager based upon file resources
        /// </summary>
        /// <param name="resourceBaseName">Name of the resource.</param>
        /// <param name="resourcePath">The resource path.</param>
        public static ResourceManager CreateFileBasedResourceManager(string resourceBaseName, 
            string resourcePath)
        {
            // Uses the invariant culture, so only the neutral resources are looked up.
            return CreateFileBasedResourceManager(resourceBaseName, resourcePath, CultureInfo.InvariantCulture.Name);
        }

        /// <summary>
        /// Creates resource manager from specified resource assembly
        /// </summary>
        /// <param name="resourceName">Name of the resource.</param>
        /// <param name="assembly">The assembly.</param>
        /// <param name="cultureName">Name of the culture.</param>
        public static ResourceManager CreateFromSatteliteAssembly(string resourceName,
            Assembly assembly, string cultureName)
        {
            ResourceManager rm = new ResourceManager();

            rm.cultureInfo = new CultureInfo(cultureName);
            rm.resourceManager = new System.Resources.ResourceManager(resourceName, assembly);
            rm.resourceManager.IgnoreCase = true;
            return rm;
        }

        /// <summary>
        /// Creates resource manager from specified resource assembly
        /// </summary>
        /// <param name="resourceBaseName">Name of the resource base.</param>
        /// <param name="assembly">The assembly.</param>
        public static ResourceManager CreateFromSatteliteAssembly(string resourceBaseName,
            Assembly assembly)
        {
            return CreateFromSatteliteAssembly(resourceBaseName, assembly, CultureInfo.InvariantCulture.Name);
        }

        /// <summary>
        /// Loads the assembly resources.
        /// </summary>
        /// <param name="assemblyName">Name of the assembly.</param>
        /// <param name="resourceName">Name of the resource.</param>
        public static ResourceManager LoadAssemblyResources(string assemblyName, string resourceName)
        {
            // The base name is the assembly name and the resource name joined by a dot. The
            // culture is always "en", whatever the current UI culture.
            return CreateFromSatteliteAssembly(
                    assemblyName + "." + resourceName,
                    Assembly.Load(assemblyName), "en");
        }

        /// <summary>
        /// Loads the assembly resources.
        /// </summary>
        /// <param name="assemblyName">Name of the assembly.</param>
        public static ResourceManager LoadAssemblyResources(string assemblyName)
        {
            return LoadAssemblyResources(assemblyName, "Resources");
        }
        /// <summary>
        /// Loads the file based resources.
        /// </summary>
        /// <param name="resourceName">Name of the resource.</param>
        /// <param name="resourcePath">The resource path.</param>
        /// <param name="cultureName">Name of the culture.</param>
        public static ResourceManager LoadFileBasedResources(string resourceName,
            string resourcePath, string cultureName)
        {
            return CreateFileBasedResourceManager(resourceName, resourcePath, cultureName);
        }

        #endregion

        #region Public Methods


        /// <summary>
        /// Gets the specified resources.
        /// </summary>
        /// <param name="name">Name of the resource.</param>
        public object GetObject(string name)
        {
            // Returns null when the name is missing or the lookup throws, for example when the
            // resource file cannot be found.
            object obj = null;
            try
            {
                obj = resourceManager.GetObject(name, cultureInfo);
            }
            catch { ;}
            return obj;
        }

        /// <summary>
        /// Gets the specified resources.
        /// </summary>
        /// <param name="name">Name of the resource.</param>
        public string GetString(string name)
        {
            // Falls back to the name itself when the entry is missing, null or empty. A null entry
            // throws on Length and lands in the catch. So a missing "Exit" returns "Exit", and the
            // result is never null unless name is.
            string txt = name;
            try
            {
                txt = resourceManager.GetString(name, cultureInfo);
                if (txt.Length == 0)
                {
                    throw new ArgumentException();
                }
            }
            catch (Exception)
            {
                if (txt == null || txt.Length == 0)
                {
                    txt = name;
                }
                string.Concat("\"", name, "\" not found in ", cultureInfo.NativeName);
            }
            return txt;
        }

        /// <summary>
        /// Asynchronously gets the string.
        /// 
        /// NOTE: This method is experimental and is intended for batch loading when
        ///       working with a resource manager that is using local resources (no Web interaction).
        /// 
        /// </summary>
        /// <param name="name">Name of the resource.</param>
        /// <param name="text">Called with the string, on a pool thread.</param>
        public void GetStringAsync(string name, Set text)
        {
            // Create my set text method
            Set _set = delegate(object obj)
            {
                ((Set)obj)(GetString(name));
            };

            // Start an async operation to set the text property
            _set.BeginInvoke(text, null, null);
        }


        /// <summary>
        /// Gets the specified icon.
        /// </summary>
        /// <param name="name">Name of the resource.</param>
        public System.Drawing.Icon GetIcon(string name)
        {
            // Returns a clone, so disposing the result leaves the object returned by the lookup
            // untouched. Returns null when the entry is missing or is not an Icon.
            System.Drawing.Icon icon = null;
            try
            {
                object oIcon = GetObject(name);
                if (oIcon != null && oIcon is System.Drawing.Icon)
                {
                    icon = (System.Drawing.Icon)((System.Drawing.Icon)oIcon).Clone();
                }
            }
            catch { ;}
            return icon;
        }

        /// <summary>
        /// Asynchronously gets the icon.
        /// 
        /// NOTE: This method is experimental and is intended for batch loading when
        ///       working with a resource manager that is using local resources (no Web interaction).
        /// 
        /// </summary>
        /// <param name="name">Name of the resource.</param>
        /// <param name="icon">Called with the icon, on a pool thread; it then owns the icon.</param>
        public void GetIconAsync(string name, Set icon)
        {
            // Create my set icon method
            Set _set = delegate(object obj)
            {
                ((Set)obj)(GetIcon(name));
            };

            // Start an async operation to set the icon property
            _set.BeginInvoke(icon, null, null);
        }

        #endregion


        #region IDisposable Members

        /// <summary>
        /// Releases all resources and suppresses the finalization of this object.
        /// </summary>
        public void Dispose()
        {
            // ReleaseAllResources closes the loaded resource sets. Later lookups on this instance
            // load them again instead of failing.
            if (resourceManager != null)
                resourceManager.ReleaseAllResources();
        }

        #endregion
    }
}
