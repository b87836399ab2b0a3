/*
 * Exposes the live drag-card root for the battle formation screen through the static Instance.
 * Awake stores itself there and destroys the component if no DragCardPrefab is assigned, and
 * OnDestroy clears the prefab reference and the static handle.
 */
using UnityEngine;

/// <summary>
/// UIBattleFormationDragCardRoot
/// 战棋系统的拖拽卡牌的逻辑跟父节点
/// </summary>
public class UIBattleFormationDragCardRoot : UIDragCardRoot
{
    private static UIBattleFormationDragCardRoot m_Instance;
    void Awake()
    {
        if (DragCardPrefab == null)
        {
            Debug.LogError("unassigned DragCardPrefab, self destroy");
            Destroy(this);
        }
        m_Instance = this;
    }

    void OnDestroy()
    {
        DragCardPrefab = null;
        m_Instance = null;

        MRelease.ClearAllObjectPoint(this);
    }

    public static UIBattleFormationDragCardRoot Instance
    {
        get
        {
            return m_Instance;
        }
    }
}
