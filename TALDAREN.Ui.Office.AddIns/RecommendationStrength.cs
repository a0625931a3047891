namespace TALDAREN.Ui.Office.AddIns
{
    public enum RecommendationStrength
    {
        Uncertain
    } // enum RecommendationStrength
} // namespace TALDAREN.Ui.Office.AddIns
