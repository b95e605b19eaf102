namespace PDF_Scanner
{
    /// <summary>
    /// How a page lies: Portrait is taller than wide, Landscape wider than tall.
    /// </summary>
    public enum Orientation
    {
        Portrait,
        Landscape
    }
}
