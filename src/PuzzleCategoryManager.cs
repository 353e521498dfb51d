/// <summary>
/// The current category, title, season and episode selection, and titles looked up in the
/// catalog by id (empty when the catalog does not know the id).
/// </summary>
public class PuzzleCategoryManager : CSharpSingleton<PuzzleCategoryManager>
{
    public string Category { get; set; }
    public string SubCategory { get; set; }
    public string Season { get; set; }
    public string Episode { get; set; }

    public bool isPlayingTodaysPuzzle;

    public string GetCategoryTitle(string categoryId)
    {
        PuzzleCategory category = PuzzleCatalogService.Instance.GetCategory(categoryId);
        return category != null ? category.CategoryName : string.Empty;
    }

    public string GetSubCategoryTitle(string subCategoryId)
    {
        PuzzleTitle title = PuzzleCatalogService.Instance.GetTitle(subCategoryId);
        return title != null ? title.SubCategoryName : string.Empty;
    }

    public string GetSeasonTitle(string seasonId)
    {
        PuzzleTitleSeason season = PuzzleCatalogService.Instance.GetSeason(seasonId);
        return season != null ? season.Season_Name : string.Empty;
    }

    public string GetEpisodeTitle(string episodeId)
    {
        PuzzleMetadata episode = PuzzleCatalogService.Instance.GetEpisode(episodeId);
        return episode != null ? episode.FormatedName : string.Empty;
    }

    /// <summary>
    /// Purchases and unlocks add the season's category to the player's parent categories.
    /// </summary>
    public bool IsAnySeasonPurchasedInCategory(string categoryId)
    {
        return PlayerService.Instance.Player.parent_categories.Contains(categoryId);
    }

    public bool IsAnySeasonByInSubCategory(string titleId)
    {
        return PlayerService.Instance.Player.parent_titles.Contains(titleId);
    }
}
