using System.IO;
using System.Reflection;

namespace Draridex.Mobile.Info
{
    /// <summary>
    /// Facts about the running program's assembly.
    /// </summary>
    public class AssemblyInfo
    {
        private static AssemblyInfo _Instance;

        public static AssemblyInfo Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new AssemblyInfo();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// The folder of the running assembly.
        /// </summary>
        public string CodeBase
        {
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        }
    }
}
