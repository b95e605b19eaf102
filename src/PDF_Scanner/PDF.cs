/*
 * Writes the PDF in one forward pass and counts the bytes as it goes, because the xref table at
 * the end needs each object's offset. Object numbers come from PdfObject's shared counter.
 * GetBytes records each object's offset as the object is written, and these offsets become the
 * xref table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;


namespace PDF_Scanner
{
  /// <summary>
  /// Writes pages into one PDF: each page's large JPEG is embedded as it is (DCTDecode) and fills
  /// an A4 page turned after the page's orientation.
  /// </summary>
  public static class PDF
  {
    private const uint A4Width = 595;
    private const uint A4Height = 842;

    /// <summary>
    /// True when the whole file was written; false when reading a page or writing the file
    /// failed.
    /// </summary>
    public static bool CreatePDF(List<PageFile> pages, string fileName)
    {
      try
      {
        // The counter is reset before any object is created, so each new file numbers its objects
        // from 1, which the xref table's entry count relies on.
        PdfObject.inUse = 0;
        new XrefEntries();
        CatalogDict catalog = new CatalogDict();
        TextObject pageTree = new TextObject();
        TextObject[] pageDicts = new TextObject[pages.Count];
        TextObject[] images = new TextObject[pages.Count];
        TextObject[] contents = new TextObject[pages.Count];
        StringBuilder kids = new StringBuilder();
        for (int i = 0; i < pages.Count; i++)
        {
          pageDicts[i] = new TextObject();
          images[i] = new TextObject();
          contents[i] = new TextObject();
          // Every page's three objects are numbered before any output, so the page tree can list
          // the page dictionaries here; the images and contents are reached through each page.
          kids.AppendFormat("{0} 0 R ", pageDicts[i].objectNum);
        }

        using (FileStream file = new FileStream(fileName, FileMode.Create))
        {
          // filePos adds up the lengths returned by Write, so it equals the stream position from
          // the header on.
          long filePos = 0;
          int size;
          filePos += Write(file, Encoding.GetEncoding("iso-8859-1").GetBytes("%PDF-1.4\r%\xE2\xE3\xCF\xD3\r\n"));
          filePos += Write(file, catalog.GetCatalogDict(pageTree.objectNum, filePos, out size));
          filePos += Write(file, pageTree.GetBytes("{0} 0 obj<</Type /Pages/Count {1}/Kids [{2}]>>\rendobj\r", filePos, out size, pages.Count, kids.ToString().Trim()));

          for (int i = 0; i < pages.Count; i++)
          {
            // Landscape swaps the A4 sides to 842 by 595 points, and both the MediaBox and the
            // drawing below use that size.
            PageSize pageSize = pages[i].orientation == Orientation.Landscape ? new PageSize(A4Height, A4Width) : new PageSize(A4Width, A4Height);
            byte[] jpeg = File.ReadAllBytes(pages[i].NameBig);
            Size imageSize = pages[i].getSize();

            filePos += Write(file, pageDicts[i].GetBytes("{0} 0 obj<</Type /Page/Parent {1} 0 R/MediaBox [0 0 {2} {3}]/Resources<</XObject<</I{4} {4} 0 R>>>>/Contents {5} 0 R>>\rendobj\r",
              filePos, out size, pageTree.objectNum, pageSize.xWidth, pageSize.yHeight, images[i].objectNum, contents[i].objectNum));

            // The JPEG bytes go in unchanged, so Width and Height must match that file and Length
            // is its byte count.
            filePos += Write(file, images[i].GetBytes("{0} 0 obj<</Type /XObject/Subtype /Image/Width {1}/Height {2}/ColorSpace /DeviceRGB/BitsPerComponent 8/Filter /DCTDecode/Length {3}>>stream\r\n",
              filePos, out size, imageSize.Width, imageSize.Height, jpeg.Length));
            filePos += Write(file, jpeg);
            filePos += Write(file, Encoding.ASCII.GetBytes("\r\nendstream\rendobj\r"));

            // The image is scaled to the page less its margins and drawn from the bottom-left.
            string draw = string.Format(CultureInfo.InvariantCulture, "q {0} 0 0 {1} {2} {3} cm /I{4} Do Q",
              pageSize.xWidth - pageSize.leftMargin - pageSize.rightMargin,
              pageSize.yHeight - pageSize.topMargin - pageSize.bottomMargin,
              pageSize.leftMargin, pageSize.bottomMargin, images[i].objectNum);
            // Length uses the string's char count, which equals its byte count because the drawing
            // text is all ASCII.
            filePos += Write(file, contents[i].GetBytes("{0} 0 obj<</Length {1}>>stream\r\n{2}\r\nendstream\rendobj\r", filePos, out size, draw.Length, draw));
          }

          // The xref table lists the objects by number, each offset in a 20-byte entry.
          ArrayList entries = XrefEntries.offsetArray;
          entries.Sort();
          StringBuilder xref = new StringBuilder();
          // Entry 0 is the free head of the list, hence Count + 1 entries, and each line below is
          // exactly 20 bytes.
          xref.AppendFormat("xref\r\n0 {0}\r\n0000000000 65535 f\r\n", entries.Count + 1);
          foreach (ObjectList entry in entries)
          {
            xref.AppendFormat("{0:0000000000} 00000 n\r\n", entry.offset);
          }
          // At this point filePos is the offset where the xref keyword begins, which is what
          // startxref needs.
          xref.AppendFormat("trailer\r\n<</Size {0}/Root {1} 0 R>>\r\nstartxref\r\n{2}\r\n%%EOF\r\n", entries.Count + 1, catalog.objectNum, filePos);
          Write(file, Encoding.ASCII.GetBytes(xref.ToString()));
        }
        return true;
      }
      catch (Exception)
      {
        // Any exception, whether from reading a page's JPEG or size or from writing the file,
        // gives false.
        return false;
      }
    }

    private static long Write(Stream stream, byte[] bytes)
    {
      stream.Write(bytes, 0, bytes.Length);
      return bytes.Length;
    }
  }
}
