/*
 * Turns a UIPanel into a marquee that slides one label from right to left across the panel's clip
 * width. It cycles through a list of strings copied from the scroll text table entry for UIID.
 * Each frame shows the first string. Once the label sits at the right edge it moves by m_speed per
 * second until its trailing end passes the left edge. The string is then moved to the back of the
 * list and the label jumps back to the right edge. Disabling the component stops the scroll and
 * puts the label back at the right edge.
 */
using System.Collections.Generic;
using UnityEngine;

public class CUIScrollText : MonoBehaviour
{
    public UILabel m_targetText;
    /// <summary>
    /// Multiplied by frame time, so this is a rate per second; a negative value moves the text
    /// left.
    /// </summary>
    public float m_speed = -0.1f;
    private UIPanel m_panel;
    private List<string> m_textList;

    private bool m_bScrolling;

    /// <summary>
    /// Set to -1 in Awake, meaning no table entry has been chosen yet.
    /// </summary>
    private int m_iUIID;

    public int UIID
    {
        get
        {
            return m_iUIID;
        }
        set
        {
            m_iUIID = value;
            // The setter uses m_textList, which is created in Awake, so UIID must be set after
            // Awake. An id missing from the table leaves the list empty, and Update then does
            // nothing.
            m_textList.Clear();

            if (CDaemon<CommonData>.Instance.m_pUIScrollTextTable.m_mapEntry.ContainsKey(m_iUIID))
            {
                List<string> tempList = CDaemon<CommonData>.Instance.m_pUIScrollTextTable.m_mapEntry[m_iUIID].m_scrollTextList;

                for (int i = 0; i < tempList.Count; i++)
                {
                    m_textList.Add(tempList[i]);
                }
            }
        }
    }

    private void Awake()
    {
        m_panel = gameObject.GetComponent<UIPanel>();

        if (m_targetText == null)
        {
            m_targetText = gameObject.GetComponentInChildren<UILabel>();
        }

        m_textList = new List<string>();

        m_bScrolling = false;

        m_iUIID = -1;
    }

    private void OnDisable()
    {
        m_bScrolling = false;

        // Half the clip width is taken as the right edge, so the next scroll starts from off the
        // right side.
        float totleTextRight = m_panel.clipRange.z / 2;
        m_targetText.transform.localPosition = new Vector3(totleTextRight, m_targetText.transform.localPosition.y, m_targetText.transform.localPosition.z);
    }

    void Update()
    {
        if ( m_textList.Count == 0)
        {
            return;
        }

        if (m_targetText != null)
        {
            m_targetText.text = m_textList[0];

            float totleTextRight = m_panel.clipRange.z / 2;

            // The left limit is the left clip edge minus the label's width, so a string ends only
            // after it has fully left the panel. For example, a clip width of 400 and a label 200
            // wide give a right edge of 200 and a left limit of -400.
            float totleTextLeft = m_panel.clipRange.z / 2 *-1 - m_targetText.transform.localScale.x * m_targetText.relativeSize.x;

            if (!m_bScrolling)
            {
                // Scrolling starts only once the label is at or beyond the right edge. A label
                // placed anywhere else first goes through the else branch, which resets it.
                if (m_targetText.transform.localPosition.x >= totleTextRight)
                {
                    m_bScrolling = true;
                }
            }

            if (m_bScrolling)
            {
                if (m_targetText.transform.localPosition.x <= totleTextLeft)
                {
                    m_bScrolling = false;
                }
            }

            if (m_bScrolling)
            {
                float tempPosition = m_targetText.transform.localPosition.x;
                m_targetText.transform.Translate(Time.deltaTime * m_speed, 0, 0);

                // If the label's distance from the center grows by more than 100 in a single step,
                // it is snapped back to the right edge instead of skipping ahead.
                if (System.Math.Abs(m_targetText.transform.localPosition.x) - System.Math.Abs(tempPosition) > 100)
                {
                    // Resetting also forces the label's y to -1.
                    m_targetText.transform.localPosition = new Vector3(totleTextRight, -1, m_targetText.transform.localPosition.z);
                }
                
            }
            else
            {
                // Rotates the list so the finished string moves to the end; with a single entry,
                // that entry simply repeats.
                m_textList.Add(m_textList[0]);
                m_textList.RemoveAt(0);
                m_targetText.text = string.Empty;
                m_targetText.transform.localPosition = new Vector3(totleTextRight, -1, m_targetText.transform.localPosition.z);
            }
           
        }
    }

    private void OnDestroy()
    {
        // Empties and releases the list and drops the panel reference before
        // MRelease.ClearAllObjectPoint.
        m_textList.Clear();
        m_textList = null;
        m_panel = null;

        MRelease.ClearAllObjectPoint(this);
    }
}
