/*
 * Moves a dropped object in two phases, driven by UpdateTransform being called each frame. During
 * the first m_fWaitTime seconds it stays where it is. Then it is reparented under the UI parent
 * given to ChangePositionToUI, with its position converted. After that it steps toward m_TargetPos
 * until it arrives.
 */
using UnityEngine;

public class DropController : MonoBehaviour
{
	public int m_iType;

	private float m_fTimer = 0;
	public Vector3 m_TargetPos = Vector3.zero;
	private Transform m_Parent = null;
	private float m_fMoveSpeed = 0.05f;

	private Camera m_Camera = null;
	private float m_fWaitTime = 2;
	private Vector3 m_Scale = Vector3.zero;
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint( this );
	}

	/// <summary>
	/// Only stores the values; the actual reparenting is deferred until the wait phase ends.
	/// </summary>
	public void ChangePositionToUI( Transform parent, Camera cam, Vector3 scale )
	{
		m_Parent = parent;
		m_Camera = cam;
		m_Scale = scale;
	}

	private void _ChangePositionToUI()
	{
		// If ChangePositionToUI was never called, the object stays in world space but still moves
		// afterward.
		if( m_Parent != null && m_Camera != null )
		{
			transform.parent = m_Parent;
			transform.localPosition = CDaemon<CommonData >.Instance.WorldToNGUIPosition( transform.position, m_Camera );
			transform.localScale = m_Scale;
		}
	}

	public bool UpdateTransform()
	{
		m_fTimer += Time.deltaTime;
		if( m_fWaitTime > 0 )
		{
			if( m_fTimer >= m_fWaitTime )
			{
				// Carries leftover time into the movement phase instead of discarding it.
				m_fTimer -= m_fWaitTime;
				m_fWaitTime = 0;
				_ChangePositionToUI();
			}
		}
		else
		{
			// Fixed-step movement: with m_fTimer 0.07 the loop runs twice (0.07→0.04→0.01), moving
			// 0.05 units each step, and carries 0.01 over.
			while( m_fTimer > 0.03f )
			{
				m_fTimer -= 0.03f;
				transform.position += ( m_TargetPos - transform.position ).normalized * m_fMoveSpeed;
				// Snaps to the target once the remaining distance is under one step, so it cannot
				// overshoot and oscillate.
				if( ( m_TargetPos - transform.position ).magnitude < m_fMoveSpeed )
				{
					transform.position = m_TargetPos;
					return true;
				}
			}
		}
		return false;
	}
}
