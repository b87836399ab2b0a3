/*
 * Keeps a rolling list of lines and shows them joined by newlines in one UILabel, oldest first.
 * Start calls the overridable OnControlStart, which by default runs Init to find a child label and
 * draw the current lines.
 */
using System.Collections.Generic;
using UnityEngine;

// A list of text lines shown in one label, newest last; the oldest lines go past maxEntries.
public class NGUITextList : MonoBehaviour
{
	public UILabel textLabel;
	public int maxEntries = 50;

	protected List<string> m_Lines = new List<string>();

	void Start()
	{
		OnControlStart();
	}

	protected virtual void OnControlStart()
	{
		Init();
	}

	public void Init()
	{
		if (textLabel == null)
		{
			textLabel = GetComponentInChildren<UILabel>();
		}
		UpdateVisibleText();
	}

	public virtual void Add(string text)
	{
		Add(text, true);
	}

	protected void Add(string text, bool updateVisible)
	{
		if (text == null)
			return;

		m_Lines.Add(text);
		if (maxEntries > 0)
		{
			while (m_Lines.Count > maxEntries)
			{
				m_Lines.RemoveAt(0);
			}
		}

		// Subclasses can add several lines with updateVisible false and then redraw once.
		if (updateVisible)
		{
			UpdateVisibleText();
		}
	}

	protected void UpdateVisibleText()
	{
		if (textLabel == null)
			return;

		textLabel.text = string.Join("\n", m_Lines.ToArray());
	}
}
