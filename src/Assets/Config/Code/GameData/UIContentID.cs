// 以名称取用的 UI 文字编号

/// <summary>
/// ui_content 表的编号 (CommonData.UIContent)
/// </summary>
public enum EUIContentID
{
    // 商城 (In-App Purchase)
    IAP_TAB_PACKAGE = 18026,
    IAP_TAB_GEM = 18027,
    IAP_TAB_CARD = 18028,
    IAP_TITLE_SEQUENCE = 18029,
    IAP_ITEM_REGUALR = 18030,
    IAP_ITEM_ACTUAL = 18031,
    IAP_ITEM_DESCRIPT = 18032,
    IAP_ITEM_BUY = 18033,
    IAP_MB_BTN_OK = 18034,
    IAP_MB_BTN_CANCEL = 18035,

    // 信件
    MAIL_DELETE_BUTTON = 26001,
}

/// <summary>
/// 本地 ui_content 表的编号 (CommonData.UIContentLocal, 连线前即可使用)
/// </summary>
public enum TextForMatID
{
    TXT_APP_MAINTENANCE = 100010,
    TXT_APP_APK_OBSOLETE = 100011,
}
