using System;
using System.Globalization;

/// <summary>
/// 表格的一行: 子类重载 _Update 读取各栏
/// </summary>
public class GUtTableEntry
{
    /// 处理一行数据 (第 0 栏是 Key, 仍留在 sRow 中)
    public virtual void _Update(String[] sRow)
    {
    }

    protected int ToInt32(String[] sRow, int iIndex)
    {
        return ToInt32(sRow, iIndex, 0);
    }

    /// 栏位不存在或不是整数时返回 iDefault
    protected int ToInt32(String[] sRow, int iIndex, int iDefault)
    {
        int iValue;
        if (null == sRow || iIndex < 0 || iIndex >= sRow.Length)
        {
            return iDefault;
        }
        if (!int.TryParse(sRow[iIndex].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue))
        {
            return iDefault;
        }
        return iValue;
    }

    /// 栏位不存在或不是数字时返回 fDefault
    protected float ToFloat(String[] sRow, int iIndex, float fDefault)
    {
        float fValue;
        if (null == sRow || iIndex < 0 || iIndex >= sRow.Length)
        {
            return fDefault;
        }
        if (!float.TryParse(sRow[iIndex].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
        {
            return fDefault;
        }
        return fValue;
    }
}

/// <summary>
/// 表格的载入
/// <para>格式: 每行一笔, 栏位以 Tab 分隔; 第一行是栏位名称, 不读入; 空行略过</para>
/// <para>每行以第 0 栏为 Key 向 _MakeEntry 要一个 Entry, 再交给 Entry._Update;</para>
/// <para>_MakeEntry 返回 null 时略过这一行 (重复的 Key 返回已有的 Entry 即可累加)</para>
/// </summary>
public class GUtTableLoader
{
    const char ColumnSeparator = '\t';

    /// 解析整个表格文本, 有任何一行失败时返回 false (其余行照常读入)
    public bool ParseText(String sText)
    {
        if (String.IsNullOrEmpty(sText))
        {
            return false;
        }

        bool bResult = true;
        String[] sLines = sText.TrimStart('\uFEFF').Split('\n');
        // 第 0 行是栏位名称
        for (int iLine = 1; iLine < sLines.Length; ++iLine)
        {
            String sLine = sLines[iLine].TrimEnd('\r');
            if (sLine.Trim().Length == 0)
            {
                continue;
            }

            String[] sRow = sLine.Split(ColumnSeparator);
            try
            {
                GUtTableEntry Entry = _MakeEntry(sRow[0].Trim());
                if (null != Entry)
                {
                    Entry._Update(sRow);
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning(GetType().Name + ": bad row " + (iLine + 1) + " (" + e.Message + "): " + sLine);
                bResult = false;
            }
        }
        return bResult;
    }

    /// Key 为文字的表格重载这个方法; 预设把 Key 转成整数交给 _MakeEntry(int), 不是整数的行略过
    protected virtual GUtTableEntry _MakeEntry(String sKey)
    {
        int iKey;
        if (!int.TryParse(sKey, NumberStyles.Integer, CultureInfo.InvariantCulture, out iKey))
        {
            return null;
        }
        return _MakeEntry(iKey);
    }

    protected virtual GUtTableEntry _MakeEntry(int iKey)
    {
        return null;
    }
}
