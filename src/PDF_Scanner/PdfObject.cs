using System.Text;


namespace PDF_Scanner
{
  /// <summary>
  /// Base of every object written into the PDF. Each new object takes the next object number.
  /// </summary>
  public class PdfObject
  {
    /// <summary>
    /// The last object number handed out. PDF.CreatePDF sets it back to 0 for each new file.
    /// </summary>
    internal static uint inUse;
    internal uint objectNum;

    public PdfObject()
    {
      objectNum = ++inUse;
    }

    /// <summary>
    /// Records where this object starts in the file, for the xref table, and returns the text as
    /// UTF-8 with its byte count in size.
    /// </summary>
    protected byte[] GetUTF8Bytes(string text, long filePos, out int size)
    {
      XrefEntries.offsetArray.Add(new ObjectList(objectNum, filePos));
      byte[] bytes = Encoding.UTF8.GetBytes(text);
      size = bytes.Length;
      return bytes;
    }
  }

  /// <summary>
  /// Any PDF object whose text is given whole, such as the page tree, a page or a content stream.
  /// </summary>
  internal class TextObject : PdfObject
  {
    public byte[] GetBytes(string format, long filePos, out int size, params object[] args)
    {
      object[] all = new object[args.Length + 1];
      all[0] = objectNum;
      args.CopyTo(all, 1);
      return GetUTF8Bytes(string.Format(format, all), filePos, out size);
    }
  }
}
