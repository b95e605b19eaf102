/*
 * Keeps the application's activation and usage counters and stores them as one UTF-8 text record
 * of semicolon-separated key=value pairs. Load builds an instance and calls Reload, which parses
 * the file and pushes each value through the property setters. Save writes ToString's record back
 * to the same file, but only while _NeedsSave is set. That flag starts set and is raised again by
 * any setter whose value actually changes. Parse failures keep the current value instead of
 * throwing.
 */
using System;
using System.Text;
using System.IO;
using System.Globalization;
using PDF_Scanner.Localization;

namespace Draridex.Mobile.Statistics
{
  public class ApplicationStatistics
  {
    /// <summary>
    /// Every key is one letter, which GetValue relies on when it skips two characters. The a key
    /// holds three 0/1 flags and w holds two counts. The e key receives the current time on every
    /// write and is not read back, and z stays empty. Example output:
    /// a=1,0,1;b=120;c=;d=6000;e=9600;f=5;g=1;w=3,2;x=0;y=0;z=.
    /// </summary>
    private const string APP_STATS = "a={0},{1},{2};b={3};c={4};d={5};e={6};f={7};g={8};w={9},{10};x={11};y={12};z=";

    /* 'a' is linked list of indications that the application is... [formt=1]
       a1: contains activation status[0=notactivated, 1=activated]
       a2: contain whether or not a activation key is active on the devie [0=not found, 1=found]
       a3: contain whether or not the application supports the BUY dialog [0=not-supported, 1=supported]
    */
    
    private string _Filename;
    private string _ProductCode;
    private bool _SupportsBuy;
    private bool _IsActivated;
    private ulong _TotalAppUptime;  //in minutes
    private ulong _FirstStarted;    // first started date/time in seconds
    private int _TimesStarted;    
    private int _Language;  
    private int _TotalNonHiddenCalls;
    private int _TotalHiddenCalls;
    private int _TotalRejectedCalls;
    private int _RejectedEntriesInMainScreen;
    
    
    /// <summary>
    /// Starts true, so the first Save after Load writes the file even when nothing changed.
    /// </summary>
    private bool _NeedsSave = true;
    private string _InstalledOnDrive = "";

    private ApplicationStatistics(string Filename, string ProductCode, bool SupportsBuy)
    {
      _Filename = Filename;
      _ProductCode = ProductCode;
      _SupportsBuy = SupportsBuy;
    }

    public bool IsActivated
    {
      get { return _IsActivated; }
      set
      {
        if (_IsActivated != value)
        {
          _IsActivated = value;
          _NeedsSave = true;
        }
      }
    }

    public bool IsLicenceFound
    {
      get
      {
        // Checked against the file system on every read, so the second a flag reflects the licence
        // file for this product code at the moment the record is built.
        return File.Exists(string.Format(@"\Application Data\TaldeFen_{0}_License.dat", _ProductCode));
      }
    }

    public bool SupportsBuy
    {
      get { return _SupportsBuy; }
    }

    public ulong TotalAppUptime
    {
      get { return _TotalAppUptime; }
      set
      {
        if (_TotalAppUptime != value)
        {
          _TotalAppUptime = value;
          _NeedsSave = true;
        }
      }
    }

    public string InstalledOnDrive
    {
      get { return _InstalledOnDrive; }
      set
      {
        if (_InstalledOnDrive != value)
        {
          _InstalledOnDrive = value;
          _NeedsSave = true;
        }
      }
    }

    public ulong FirstStarted
    {
      get { return _FirstStarted; }
      set
      {
        if (_FirstStarted != value)
        {
          _FirstStarted = value;
          _NeedsSave = true;
        }
      }
    }

    public ulong CurrentDateTime
    {
      // Whole seconds in local time: Ticks count 100 ns units, and integer division by 10,000,000
      // drops the fraction before Round sees it. Example: 12,345,678,901 ticks gives 1234.
      get { return (ulong)Math.Round((double)(System.DateTime.Now.Ticks/10000000)); }
    }

    public int TimesStarted
    {
      get { return _TimesStarted; }
      set
      {
        if (_TimesStarted != value)
        {
          _TimesStarted = value;
          _NeedsSave = true;
        }
      }
    }

    public int Language
    {
      get
      {
        // The getter reads no field. It maps the culture's two-letter prefix, or the registry
        // choice when one is stored, to a code. Example: de-DE gives de and 3, and any unlisted
        // language returns 1, like en.
        string loc = CultureInfo.CurrentCulture.Name;
        // The invariant culture has an empty name and counts as unknown.
        if (loc.Length >= 2) loc = loc[0] + "" + loc[1];
        //check if a language is choosen in options menu
        if (Strings.choosenLang != string.Empty)
        {
          // The registry value is used as it stands, so only an exact code such as fr matches a
          // case.
          loc = Strings.choosenLang;
        }
        switch (loc)
        {
          default:
            return 1;
          case "en":
            return 1;
          case "de":
            return 3;
          case "fr":
            return 2;
          case "es":
            return 4;
          case "zh":
            return 31;
        }
      }
      set
      {
        if (_Language != value)
        {
          _Language = value;
          _NeedsSave = true;
        }
      }
    }

    public int TotalNonHiddenCalls
    {
      get { return _TotalNonHiddenCalls; }
      set
      {
        if (_TotalNonHiddenCalls != value)
        {
          _TotalNonHiddenCalls = value;
          _NeedsSave = true;
        }
      }
    }

    public int TotalHiddenCalls
    {
      get { return _TotalHiddenCalls; }
      set
      {
        if (_TotalHiddenCalls != value)
        {
          _TotalHiddenCalls = value;
          _NeedsSave = true;
        }
      }
    }
    
    public int TotalRejectedCalls
    {
      get { return _TotalRejectedCalls; }
      set
      {
        if (_TotalRejectedCalls != value)
        {
          _TotalRejectedCalls = value;
          _NeedsSave = true;
        }
      }
    }

    public int RejectedEntriesInMainScreen
    {
      get { return _RejectedEntriesInMainScreen; }
      set
      {
        if (_RejectedEntriesInMainScreen != value)
        {
          _RejectedEntriesInMainScreen = value;
          _NeedsSave = true;
        }
      }
    }

    /// <summary>
    /// A missing or unparsable field keeps the current value because the To* helpers fall back to
    /// their default. Any exception ends the reload silently, and fields already set keep their new
    /// values.
    /// </summary>
    public void Reload()
    {
      try
      {                  
        byte[] buffer = HelperMethods.Files.ReadToEnd(_Filename);
        string theData = Decode(buffer);
        string[] stats = theData.Split(';');
        string stat = string.Empty;

        //Get the IsActivation flags... 1st char of a bit rapped and look at has is ON flags
        stat = GetValue(stats, "a");
        // The a value must be exactly five characters, three flags and two commas such as 1,1,0.
        // Only the first flag is read back: the licence flag is recomputed and SupportsBuy comes
        // from the caller.
        if (stat.Length == 5) IsActivated = ToBoolean(stat[0], _IsActivated);

        TotalAppUptime = ToUInt64(GetValue(stats, "b"), _TotalAppUptime);
        InstalledOnDrive = GetValue(stats, "c");
        FirstStarted = ToUInt64(GetValue(stats, "d"), _FirstStarted);
        TimesStarted = ToInt32(GetValue(stats, "f"), _TimesStarted);
        Language = ToInt32(GetValue(stats, "g"), _Language);
        stat = GetValue(stats, "w");
        // Example: w=3,2 gives 3 non-hidden and 2 hidden calls. A value that does not split into
        // exactly two parts, including an empty one, leaves both counts unchanged.
        if (stat.Split(',').Length == 2)
        {
          TotalNonHiddenCalls = ToInt32(stat.Split(',')[0], _TotalNonHiddenCalls);
          TotalHiddenCalls = ToInt32(stat.Split(',')[1], _TotalHiddenCalls);
        }
        TotalRejectedCalls = ToInt32(GetValue(stats, "x"), _TotalRejectedCalls);
        RejectedEntriesInMainScreen = ToInt32(GetValue(stats, "y"), _RejectedEntriesInMainScreen);
      }
      catch (Exception)
      { }
    }

    public static ApplicationStatistics Load(string Filename, string ProductCode, bool SupportsBuy)
    {
      ApplicationStatistics result = new ApplicationStatistics(Filename, ProductCode, SupportsBuy);
      result.Reload();
      return result;
    }

    public bool Save()
    {
      if (!_NeedsSave) return true;

      bool result = false;      
      try
      {
        // This setter raises _NeedsSave again, and the success path below clears it.
        if (FirstStarted == 0) FirstStarted = CurrentDateTime; // ensure that is not '0'
        string theData = ToString();
        byte[] buffer = Encode(theData);
        HelperMethods.Files.SaveBinaryDataToFile(buffer, _Filename);
        // Cleared only once the write returns. On an exception the method returns false and the
        // flag stays set, so the next Save retries.
        _NeedsSave = false;
        result = true;
      }
      catch (Exception)
      {
      }
      return result;
    }

    public override string ToString()
    {
      string result = string.Empty;
      // If formatting throws, the empty string is returned, and Save would encode it to zero
      // bytes.
      try
      {
                                // ACBDEFGWX
      result = string.Format(APP_STATS,
                                // a
                                Convert.ToInt32(IsActivated),
                                Convert.ToInt32(IsLicenceFound),
                                Convert.ToInt32(SupportsBuy),
                                // b
                                TotalAppUptime,
                                //c
                                InstalledOnDrive,
                                // d
                                FirstStarted,
                                CurrentDateTime,
                                // f
                                TimesStarted,
                                // g
                                Language,
                                // w
                                TotalNonHiddenCalls,
                                TotalHiddenCalls,
                                // x
                                TotalRejectedCalls,
                                // y
                                RejectedEntriesInMainScreen);
      }
      catch 
      { }
      return result;
    }

    private string Decode(byte[] value)
    {
      string result = string.Empty;
      try
      {
        result = System.Text.Encoding.UTF8.GetString(value, 0, value.Length);
      }
      catch 
      {}
      return result;
    }

    private byte[] Encode(string value)
    {
      byte[] result = new byte[0];
      try 
      {
        result = Encoding.UTF8.GetBytes(value);
      }
      catch 
      {}
      return result;
    }

    private string GetValue(string[] stats, string key)
    {
      string result = string.Empty;
      foreach (string stat in stats)
      {
        if (stat.StartsWith(key + "="))
        {
          // Skips the key letter and the equals sign, and the first matching entry wins. No match
          // yields an empty string, which the numeric To* helpers fail to convert, so they keep
          // their default.
          result = stat.Substring(2);
          return result;
        }
      }
      return result;
    }

    private char ToChar(string value, char defValue)
    {
      char result = defValue;
      try { result = Convert.ToChar(value); }
      catch { }
      return result;
    }

    private ulong ToUInt64(string value, ulong defValue)
    {
      ulong result = defValue;
      try { result = Convert.ToUInt64(value); }
      catch { }
      return result;
    }

    private bool ToBoolean(char value, bool defValue)
    {
      bool result = defValue;
      // The character passes through string and int, so '0' gives false and any other digit gives
      // true. A non-digit throws and keeps defValue.
      try { result = Convert.ToBoolean(Convert.ToInt32(value.ToString())); }
      catch { }
      return result;
    }

    private int ToInt32(string value, int defValue)
    {
      int result = defValue;
      try { result = Convert.ToInt32(value); }
      catch { }
      return result;
    }

  }
}
