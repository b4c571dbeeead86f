/*
 * Classifies a texture name into a surface type by case-insensitive keyword substrings, checking
 * groups in a fixed priority and falling back to Forest. It then maps the result to a display
 * name. Only static data and methods are held, with no mutable state.
 */
using UnityEngine;

/// <summary>
/// A collection of all relevant surface types an some utility functions.
/// </summary>
public class WorldSurfaces
{
    private WorldSurfaces() {} // Prevent instaniation.


    /// <summary>
    /// Keywords are matched against a lowercased name, so they must stay lowercase to ever match.
    /// </summary>
    private static string[] ForestKeywords = { "forest", "ground", "cthru" };
    private static string[] RockKeywords = { "rock", "cliff", "stein" };
    private static string[] WoodKeywords = { "wood", "hus", "del", "log", "viking", "gulv", "tak", "brygge", "pier", "hytte" };
    private static string[] SnowKeywords = { "snow" };
    private static string[] WaterKeywords = { "water" };
    private static string[] PuddleKeywords = { "puddle" };
    private static string[] MossKeywords = { "mire" };

    public enum SurfaceType
    {
        Invalid,
        Forest,
        Rock,
        Wood,
        Snow,
        Water,
        Puddle,
        Moss
    };

    public static SurfaceType TextureNameToType(string texName)
    {
        SurfaceType type = SurfaceType.Invalid;

        // Lowercasing first makes matching case-insensitive, e.g. Rock_Cliff01 becomes
        // rock_cliff01; a null name throws here.
        texName = texName.ToLower();

        // Groups are tried in the order puddle, water, forest, rock, wood, moss, snow, and each
        // later group runs only while nothing has matched yet. So water_ground gives Water, and
        // ground_model gives Forest even though model contains the wood keyword del.
        if (type == SurfaceType.Invalid)
            for (int i = 0; i < PuddleKeywords.Length; i++)
                if (texName.Contains(PuddleKeywords[i]))
                    type = SurfaceType.Puddle;

        if (type == SurfaceType.Invalid)
            for (int i = 0; i < WaterKeywords.Length; i++)
                if (texName.Contains(WaterKeywords[i]))
                    type = SurfaceType.Water;

        if (type == SurfaceType.Invalid)
            for (int i = 0; i < ForestKeywords.Length; i++)
                if (texName.Contains(ForestKeywords[i]))
                    type = SurfaceType.Forest;

        if (type == SurfaceType.Invalid)
            for (int i = 0; i < RockKeywords.Length; i++)
                if (texName.Contains(RockKeywords[i]))
                    type = SurfaceType.Rock;

        if (type == SurfaceType.Invalid)
            for (int i = 0; i < WoodKeywords.Length; i++)
                if (texName.Contains(WoodKeywords[i]))
                    type = SurfaceType.Wood;

        if (type == SurfaceType.Invalid)
            for (int i = 0; i < MossKeywords.Length; i++)
                if (texName.Contains(MossKeywords[i]))
                    type = SurfaceType.Moss;

        if (type == SurfaceType.Invalid)
            for (int i = 0; i < SnowKeywords.Length; i++)
                if (texName.Contains(SnowKeywords[i]))
                    type = SurfaceType.Snow;

        // Names matching no keyword, such as metal_plate, become Forest, so Invalid is never
        // returned.
        if (type == SurfaceType.Invalid)
        {
            type = SurfaceType.Forest;
        }

        return type;
    }

    public static string TextureNameToSurfaceName(string textureName)
    {
        SurfaceType type = WorldSurfaces.TextureNameToType(textureName);
        switch (type)
        {
            // Forest shares the default branch, so Invalid or any unlisted value also yields
            // Forest.
            case SurfaceType.Forest:
            default:
                return "Forest";
            case SurfaceType.Rock:
                return "Rock";
            case SurfaceType.Wood:
                return "Wood";
            case SurfaceType.Snow:
                return "Snow";
            case SurfaceType.Water:
                return "Water";
            case SurfaceType.Puddle:
                return "Puddle";
            case SurfaceType.Moss:
                return "Moss";

        }
    }
}
