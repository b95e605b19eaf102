namespace PDF_Scanner
{
    /// <summary>
    /// An item of SmoothListbox that wants to know its place in the list.
    /// </summary>
    public interface IExtendedListItem
    {
        void PositionChanged(int index);
    }
}
