/*
 * Sends store and unlock actions to the server and applies their results to the player data held
 * by PlayerService. The unlock methods mark a puzzle as unlocked locally before sending the
 * request, then apply the server's ids and update time when it answers. The purchase methods
 * change local data only after a successful response. Each applied response is cached and raises
 * OnPlayerDataChanged, and any callback receives the request whether it succeeded or not.
 */
using Purchasing;
using System;
using UnityEngine;

public class PlayerStoreService : CSharpSingleton<PlayerStoreService>
{
    public void UnlockToday(PuzzleMetadata puzzle)
    {
        // Added locally first so the episode shows as unlocked while the request is outstanding;
        // since AddUnlockedPuzzle skips ids already listed, the re-add from the response only adds
        // ids that differ.
        PlayerService.Instance.AddUnlockedPuzzle(puzzle.ID, puzzle.CategoryID, puzzle.SubCategoryID, puzzle.SeasonID);
        
        var request = new APIUnlockToday(puzzle.ID);
        request.AutoRetry(() =>
        {
            // This is the update time that UpdateLastMyPuzzlesOpenTime later copies into
            // PlayerPrefs.
            PlayerService.Instance.Player.player.puzzles_update_time = request.Response.puzzles_update_time;
            
            PlayerService.Instance.AddUnlockedPuzzle(request.Response.puzzle_id, request.Response.category_id, request.Response.subcategory_id, request.Response.season_id);
            PlayerService.Instance.SavePlayerContext();
            
            PlayerService.Instance.RaisePlayerDataChanged();
        });
    }

    public void SubscriberUnlockEpisode(PuzzleMetadata puzzle)
    {
        // Same flow as UnlockToday, except the whole metadata is sent to the subscriber request.
        PlayerService.Instance.AddUnlockedPuzzle(puzzle.ID, puzzle.CategoryID, puzzle.SubCategoryID, puzzle.SeasonID);
        
        var request = new APISubscriberUnlockEpisode(puzzle);
        request.AutoRetry(() =>
        {
            PlayerService.Instance.Player.player.puzzles_update_time = request.Response.puzzles_update_time;
            
            PlayerService.Instance.AddUnlockedPuzzle(request.Response.puzzle_id, request.Response.category_id, request.Response.subcategory_id, request.Response.season_id);
            PlayerService.Instance.SavePlayerContext();

            PlayerService.Instance.RaisePlayerDataChanged();
        });
    }

    public void Subscribe(string platform, string receipt, string product_id, Action<BaseAPI> callback)
    {
        var request = new APISubscribe(platform, receipt, product_id);
        request.Send(() =>
        {
            if (request.Success)
            {
                // Only the subscription field is replaced; the rest of the cached context is kept.
                PlayerService.Instance.Player.subscription = request.Response.subscription;
                
                PlayerService.Instance.SavePlayerContext();
                
                PlayerService.Instance.RaisePlayerDataChanged();
            }

            if (callback != null)
            {
                callback(request);
            }
        });
    }

    public void PurchaseSeasonPass(string platform, string receipt, string product_id, Action<BaseAPI> callback)
    {
        var request = new APIPurchaseSeasonPass(platform, receipt, product_id);
        request.Send(() =>
        {
            if (request.Success)
            {
                PlayerService.Instance.Player.player.balance.season_pass = request.Response.season_pass;
                
                PlayerService.Instance.SavePlayerContext();
                
                PlayerService.Instance.RaisePlayerDataChanged();
            }

            if (callback != null)
            {
                callback(request);
            }
        });
    }

    public void PurchaseSeason(string categoryId, PuzzleTitleSeason season, Action<BaseAPI> callback)
    {
        // Category, title and season are recorded before the request; AddUnlockedPuzzle skips the
        // null puzzle id.
        PlayerService.Instance.AddUnlockedPuzzle(null, categoryId, season.SubCategoryID, season.SeasonID);
        
        var request = new APIPurchaseSeason(categoryId, season);
        request.Send(() =>
        {
            if (request.Success)
            {
                PlayerService.Instance.Player.player.balance.season_pass = request.Response.season_pass;
                PlayerService.Instance.Player.player.puzzles_update_time = request.Response.puzzles_update_time;
                // AddPurchasedSeason ignores an empty or already listed season; IsSeasonPurchased
                // reads this list.
                PlayerService.Instance.AddPurchasedSeason(request.Response.purchased_season);
                
                PlayerService.Instance.SavePlayerContext();
                
                PlayerService.Instance.RaisePlayerDataChanged();
            }

            if (callback != null)
            {
                callback(request);
            }
        });
    }

    public bool IsSeasonPurchased(string seasonId)
    {
        // Reads the purchased list filled by AddPurchasedSeason, not the parent_seasons list that
        // unlocks fill.
        return PlayerService.Instance.Player.seasons.Contains(seasonId);
    }

    public bool IsEpisodeUnlocked(string puzzleId)
    {
        // True for episodes added by any unlock, including the local add made before the server
        // answers.
        return PlayerService.Instance.Player.puzzles.Contains(puzzleId);
    }
}
