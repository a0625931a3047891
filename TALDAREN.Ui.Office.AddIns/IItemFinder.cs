namespace TALDAREN.Ui.Office.AddIns
{
    /// <summary>
    /// Finds an Outlook item by its EntryID; the add-in hands it in.
    /// </summary>
    public interface IItemFinder
    {
        object GetItem(string entryId);
    } // interface IItemFinder
} // namespace TALDAREN.Ui.Office.AddIns
