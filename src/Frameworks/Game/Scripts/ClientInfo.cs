/*
 * Builds download addresses for assets under one fixed base path. Templates containing {0} are
 * meant to be filled with string.Format. Most addresses end with timeToken, the clock ticks read
 * once when the class initializes, so the query string stays constant within a run and changes
 * between runs. AssetBundle is the only address without it.
 */
using System;

public static class GamePaths
{
    public static readonly string timeToken = DateTime.Now.Ticks.ToString();
    public static readonly string basePath = "http://assets.example/assets/Android/";
    
    public static string AssetBundle
    {
        get
        {
            return basePath + "{0}.unity3d";
        }
    }

    public static string AssetMap
    {
        get
        {
            return basePath + "assetMap.txt?" + timeToken;
        }
    }

    public static string BundleTable
    {
        get
        {
            return basePath + "bundleTable.txt?" + timeToken;
        }
    }

    public static string UpdateList
    {
        get
        {
            return basePath + "updateList.txt?" + timeToken;
        }
    }

    public static string Texture
    {
        get
        {
            return basePath + "Textures/{0}.png?" + timeToken;
        }
    }

    public static string Table
    {
        get
        {
            return basePath + "Tables/{0}.txt?" + timeToken;
        }
    }

    public static string Bsc
    {
        get
        {
            return basePath + "Bsc/{0}?" + timeToken;
        }
    }

    public static string Icon
    {
        get
        {
            return basePath + "Icons/{0}.png?" + timeToken;
        }
    }
}
