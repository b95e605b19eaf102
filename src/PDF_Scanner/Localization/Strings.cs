/*
 * Supplies the localised resource manager and the language choice it depends on. The language code
 * is the first two letters of the current culture, unless a Language value is stored under the
 * current user's PDF Scanner registry key, which then wins. The Language property loads the
 * matching file-based resources from the assembly folder once and caches them. On that first load
 * it also copies the matching help page into the Windows folder.
 */
using System.IO;
using Microsoft.Win32;


namespace PDF_Scanner.Localization
{
  internal static class Strings
  {

#pragma warning disable 1591

    public static string choosenLang
    {
      get 
      { 
        // Each read opens the key afresh and creates it when absent, so the first read leaves an
        // empty key behind. With no Language value stored, the result is an empty string, meaning
        // no choice was made.
        RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"PDF Scanner",true); 
        // False means read-only, true = read&write
        if (regKey == null) regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"PDF Scanner");
        using (regKey)
          return regKey.GetValue("Language", string.Empty).ToString();
      }
      // A new value reaches the resources only when Language next loads, since that property keeps
      // its cached manager.
      set
      {
        using (RegistryKey myKey = Registry.CurrentUser.OpenSubKey(@"PDF Scanner", true))
        {
          myKey.SetValue("Language", value);
        }
      }
    }

    /// <summary>
    /// This is the folder of the running assembly with a trailing separator, worked out once and
    /// cached.
    /// </summary>
    private static string AppPath
    {
      get
      {
        if (_AppPath == null)
        {
          _AppPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar;
        }
        return _AppPath;
      }
    }  
    private static string _AppPath;

		public static string Language_Menu = "Language";
		public static string string1 = "String1";
		public static string Scan = "Scan";
		public static string Menu = "Menu";
		public static string New_Project = "New_Project";
		public static string Send_Via_Email = "Send_Via_Email";
		public static string Save_As = "Save_As";
		public static string More_Apps = "More_Apps";
		public static string Check_For_Update = "Check_For_Update";
		public static string Activate = "Activate";
		public static string About = "About";
		public static string Help = "Help";
		public static string Exit = "Exit";
		public static string To_Add_Pages_Click_Scan = "To_Add_Pages_Click_Scan";
		public static string Buy_Online = "Buy_Online";
		public static string PDF_Scanner_Str = "PDF_Scanner_Str";
		public static string Max_Pages = "Max_Pages";
		public static string Warning = "Warning";
		public static string Scan_Window = "Scan_Window";
		public static string Are_You_Sure_Exit = "Are_You_Sure_Exit";
		public static string Please_Add_Pages = "Please_Add_Pages";
		public static string PDF_Successfuly_Created = "PDF_Successfuly_Created";
		public static string Success = "Success";
		public static string Error = "Error";
		public static string All_Pages_Will_Be_Deleted = "All_Pages_Will_Be_Deleted";
		public static string Connect_To_Internet = "Connect_To_Internet";
		public static string Back = "Back";
		public static string Delete_question = "Delete_question";
		public static string Delete = "Delete";
		public static string Low_Memory = "Low_Memory";
		/// <summary>
		/// Null until Language is first read. Assigning null through the setter makes the next read
		/// load again from the current culture and registry choice.
		/// </summary>
		private static PDF_Scanner.Localization.Resources.ResourceManager _Language = null; 
		public static PDF_Scanner.Localization.Resources.ResourceManager Language
		{
			get
			{
                if ( _Language == null) 
				{
          string loc = System.Globalization.CultureInfo.CurrentCulture.Name;
          // The invariant culture has an empty name, which falls back to "en" below.
          if (loc.Length >= 2) loc = loc[0] + "" + loc[1];

                    if (choosenLang != string.Empty)
                    {
                      loc = choosenLang;
                    }
                    
                    // Example: culture fr-CA with no registry choice becomes fr and loads
                    // Language.fr. A culture such as nl-NL falls to default, where loc is also
                    // reset to en, so the help page copied below is help_en.htm.
                    switch (loc)
                  {
                    default:
                          loc = "en";
                          _Language = Resources.ResourceManager.LoadFileBasedResources("Language.en", AppPath, "en");
                      break;
                    case "pt":
                        _Language = Resources.ResourceManager.LoadFileBasedResources("Language.pt", AppPath, "en");
                      break;
                    case "de":
                      _Language = Resources.ResourceManager.LoadFileBasedResources("Language.de", AppPath, "en");
                      break;
                    case "fr":
                      _Language = Resources.ResourceManager.LoadFileBasedResources("Language.fr", AppPath, "en");
                      break;
                    case "es":
                      _Language = Resources.ResourceManager.LoadFileBasedResources("Language.es", AppPath, "en");
                      break;
                    case "zh":
                      _Language = Resources.ResourceManager.LoadFileBasedResources("Language.zh", AppPath, "en");
                      break; 
                    case "it":
                      _Language = Resources.ResourceManager.LoadFileBasedResources("Language.it", AppPath, "en");
                      break;
                  }
                try
                {
                  // Overwrites PDF_Scanner.htm in the Windows folder with the help page for the
                  // chosen code. A missing source file or a failed copy is ignored, and this runs
                  // only on the load that fills the cache.
                  System.IO.File.Copy(AppPath + "help_" + loc + ".htm", "\\Windows\\PDF_Scanner.htm", true);
                }
                catch
                {
                }
				}
				return _Language;
			}
			set
			{
				_Language = value;
			}
		}
		#pragma warning restore 1591
  }
}
