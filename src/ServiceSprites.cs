/*
 * Loads the preview sprites of each folder under Sprites/Previews once and caches the list. Skin
 * sprites are loaded by name on each call and can be unloaded again. All preview getters go
 * through GetPreviews, so repeated calls for one folder return the same cached list object.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Preview sprites (named after item ids) and skin part sprites from Resources/Sprites.
/// </summary>
public class ServiceSprites
{
    public static ServiceSprites Instance { get; } = new ServiceSprites();

    /// <summary>
    /// Keyed by folder below Sprites/Previews, for example "Balls/Colored". An entry is filled on
    /// the first request and never cleared.
    /// </summary>
    private Dictionary<string, List<Sprite>> previews = new Dictionary<string, List<Sprite>>();

    public List<Sprite> GetTeamColoredPreviews() { return GetPreviews("Teams/Colored"); }
    public List<Sprite> GetTeamBWPreviews() { return GetPreviews("Teams/BW"); }
    public List<Sprite> GetCrazyTeamColoredPreviews() { return GetPreviews("CrazyTeams/Colored"); }
    public List<Sprite> GetCrazyTeamBWPreviews() { return GetPreviews("CrazyTeams/BW"); }
    public List<Sprite> GetBallColoredPreviews() { return GetPreviews("Balls/Colored"); }
    public List<Sprite> GetBallBWPreviews() { return GetPreviews("Balls/BW"); }
    public List<Sprite> GetFieldColoredPreviews() { return GetPreviews("Fields/Colored"); }
    public List<Sprite> GetFieldBWPreviews() { return GetPreviews("Fields/BW"); }

    public Sprite GetTeamSkinByName(string name)
    {
        return Resources.Load<Sprite>("Sprites/TeamSkins/" + name);
    }

    public Sprite GetZombieSkinByName(string name)
    {
        return Resources.Load<Sprite>("Sprites/ZombieSkins/" + name);
    }

    public void UnloadTeamSkinSprite(string name)
    {
        Unload("Sprites/TeamSkins/" + name);
    }

    public void UnloadZombieSkinSprite(string name)
    {
        Unload("Sprites/ZombieSkins/" + name);
    }

    private List<Sprite> GetPreviews(string folder)
    {
        if (!previews.ContainsKey(folder))
        {
            // LoadAll returns an array, which is copied into a new list for the cache.
            previews[folder] = new List<Sprite>(Resources.LoadAll<Sprite>("Sprites/Previews/" + folder));
        }
        return previews[folder];
    }

    private void Unload(string path)
    {
        // Loading the sprite again gives the asset to release. Nothing is unloaded if the path
        // finds no sprite.
        Sprite sprite = Resources.Load<Sprite>(path);
        if (sprite != null)
        {
            Resources.UnloadAsset(sprite);
        }
    }
}
