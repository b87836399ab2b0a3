using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// 与原生端 (装置、商店) 的接口
/// <para>商店的结果如同原生端, 在之后的帧以讯息送给 "AppStore" 物件 (QueryItemSuccess / RequestFailed / PurchaseSuccessful / PurchaseFailed)</para>
/// <para>这里没有 App Store, 查询与购买交给 GooglePlayIAB 的商店处理</para>
/// </summary>
public static class ServerInterface
{
    /// 客户端版本 (System.Version 格式)
    const string ClientVersion = "0.0.33";

    public static string Version()
    {
        return ClientVersion;
    }

    /// 装置的语言代码, 与 MutiLanguage.CheckLanguage 相同的写法: "zh-Hant", "zh-Hans", "en" ...
    public static string GetLanguage()
    {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        string sName = culture.Name;
        if (sName.StartsWith("zh", StringComparison.OrdinalIgnoreCase))
        {
            if (sName.Contains("Hans") || sName.EndsWith("CN") || sName.EndsWith("SG"))
            {
                return "zh-Hans";
            }
            return "zh-Hant";
        }
        if (String.IsNullOrEmpty(sName))
        {
            // 不指定文化
            return "en";
        }
        return culture.TwoLetterISOLanguageName;
    }

    public static void OpenURL(string sURL)
    {
        Application.OpenURL(sURL);
    }

    /// 查询商品价格, 结果送给 "AppStore" 物件
    public static void QueryProduct(string sProductID)
    {
        CDaemon<GooglePlayIAB>.Instance.queryProduct(sProductID);
    }

    /// 购买商品, 结果送给 "AppStore" 物件
    public static void PurchaseItem(string sProductID)
    {
        CDaemon<GooglePlayIAB>.Instance.PurchaseItem(sProductID);
    }
}
