/*
 * These are the outcomes the bridge's filing operations return; None, being zero, is also the
 * unset default.
 */
namespace TALDAREN.Ui.Office.AddIns
{
    public enum RecommendationFilingResult
    {
        None,
        Accepted,
        Cancelled,
        Duplicate,
        Error,
        Filed,
        ManuallyFiled
    } // enum RecommendationFilingResult
} // namespace TALDAREN.Ui.Office.AddIns
