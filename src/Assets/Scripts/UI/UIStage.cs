/*
 * One stage node on the stage map. It holds its stage id and the managers assigned to it, shows a
 * level-requirement label, and handles clicks. The guide's trigger handler may consume a click;
 * otherwise the path manager moves to this node and, on success, the stage manager is notified.
 */
using UnityEngine;

/// <summary>
/// 关卡节点类。
/// </summary>
public class UIStage : MonoBehaviour
{
    public TriggerClickHandler triggerClickHandler;
    public HookClickHandler hookClickHandler;

    public UILabel Text;

    private int mStageID;
    private UIStageManager mStageManager;
    private UIStagePathManager mPathManager;

    #region Properties

    public int StageID
    {
        get { return mStageID; }
        set { mStageID = value; }
    }

    public UIStageManager StageManager
    {
        set { mStageManager = value; }
    }

    public UIStagePathManager PathManager
    {
        set { mPathManager = value; }
    }

    #endregion

    #region MonoBehaviour

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    void Start()
    {
        // StageID must already be set when Start runs, or the label name will not carry the right
        // id.
        Text.gameObject.name = string.Format("Text:{0}", mStageID);
    }

    #endregion

    public void ShowTips()
    {
        // A fallback of -1 puts a missing stage on the hidden branch, the same as a limit of 0.
        int levelLimit = StageData.GetLevelLimit(mStageID, -1);
        if (levelLimit > 0)
        {
            Text.text = string.Format("{0}:{1}", CDaemon<CommonData>.Instance.UIContent(2016), levelLimit);
            var player = CDaemon<GameApp>.Instance.GetMainPlayer();
            if (player.LV >= levelLimit)
                Text.color = Color.green;
            else
                Text.color = Color.red;
            Text.gameObject.SetActive(true);
        }
        else
            Text.gameObject.SetActive(false);
    }

    public void HideTips()
    {
        Text.gameObject.SetActive(false);
    }

    #region 处理用户操作

    private void OnClick()
    {
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            bool bTriggered = false;
            if (triggerClickHandler != null)
            {
                bTriggered = triggerClickHandler.Invoke(gameObject);
            }
            // A consumed click stops here, so neither the movement nor the hook below runs.
            if (bTriggered)
            {
                // NewGuide给出了响应,那么UI不应再响应此事件
                return;
            }
        }
        if (mPathManager.MoveTo(this))
        {
            // 移动结束后通知Manager关卡选中
            mStageManager._NotifyStageSelected(mStageID);

            mStageManager._UpdateUIStageData(StageID);
        }
        // Runs whether or not MoveTo succeeded.
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null && hookClickHandler != null)
        {
            hookClickHandler();
        }
    }
    #endregion
}
