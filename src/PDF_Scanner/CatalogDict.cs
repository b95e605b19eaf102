/*
 * Builds the PDF catalog object pointing at the page tree and returns its bytes and size.
 */
using System;


namespace PDF_Scanner
{
  public class CatalogDict : PdfObject
  {
    private string catalog;

    public CatalogDict()
    {
    }

    public byte[] GetCatalogDict(uint refPageTree, long filePos, out int size)
    {
      if (refPageTree < 1) throw new Exception(" In CatalogDict.GetCatalogDict(), PageTree.objectNum Invalid");
      // Example: objectNum 1 and refPageTree 2 give "1 0 obj<</Type /Catalog/Lang(EN-US)/Pages 2 0
      // R>>", then endobj.
      catalog = String.Format("{0} 0 obj<</Type /Catalog/Lang(EN-US)/Pages {1} 0 R>>\rendobj\r", objectNum, refPageTree);
      return GetUTF8Bytes(catalog, filePos, out size);
    }
  }
}
