using System;


namespace PDF_Scanner
{
  /// <summary>
  /// Turns 0–255 channel values into 0–1 fractions rounded to three places and stored as strings.
  /// Example: 128 gives 0.502.
  /// </summary>
  public struct ColorSpec
  {
    private double red1;
    private double green1;
    private double blue1;
    public string red;
    public string green;
    public string blue;

    public ColorSpec(uint R, uint G, uint B)
    {
      red1 = R;
      green1 = G;
      blue1 = B;

      red1 = System.Math.Round((red1 / 255), 3);
      green1 = System.Math.Round((green1 / 255), 3);
      blue1 = System.Math.Round((blue1 / 255), 3);

      // PDF operands always take a point, whatever the culture's decimal separator.
      red = (red1).ToString(System.Globalization.CultureInfo.InvariantCulture);
      green = (green1).ToString(System.Globalization.CultureInfo.InvariantCulture);
      blue = (blue1).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
  }

  public struct PageSize
  {
    public uint xWidth;      // The width of the Page
    public uint yHeight;      // The height of the page

    public uint leftMargin;
    public uint rightMargin;
    public uint topMargin;
    public uint bottomMargin;

    /// <summary>
    /// All margins start at 0 until SetMargins is called.
    /// </summary>
    public PageSize(uint width, uint height)
    {
      xWidth = width;
      yHeight = height;
      leftMargin = 0;
      rightMargin = 0;
      topMargin = 0;
      bottomMargin = 0;
    }

    //
    // Setting the four margins... default is 0
    //
    public void SetMargins(uint L, uint T, uint R, uint B)
    {
      leftMargin = L;
      rightMargin = R;
      topMargin = T;
      bottomMargin = B;
    }
  }  

  //
  // A Class for maintaining table of Xref entries
  // Used by the Class PDF when building the table of xref entries
  //
  class XrefEntries
  {
    /// <summary>
    /// The list is static, so each new XrefEntries replaces the list that all users share.
    /// </summary>
    internal static System.Collections.ArrayList offsetArray;

    internal XrefEntries()
    {
      offsetArray = new System.Collections.ArrayList();
    }
  }

  //
  // A class for handling the list of objects. Objects are stored
  // For use with sorting the list of objects in ascending order as is required
  // for the table of xref entries in a PDF
  //
  class ObjectList : IComparable
  {
    internal long offset;
    internal uint objNum;

    internal ObjectList(uint objectNum, long fileOffset)
    {
      offset = fileOffset;
      objNum = objectNum;
    }

    /// <summary>
    /// Orders by object number only, ascending, as the xref table needs. Comparing with anything
    /// other than ObjectList throws InvalidCastException.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.objNum.CompareTo(((ObjectList)obj).objNum);
    }
  }
}
