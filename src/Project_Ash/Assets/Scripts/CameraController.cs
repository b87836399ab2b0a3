/*
 * Shakes the GameObject this component is on by adding an offset to its position each frame,
 * through a fade-in phase, a hold phase and a fade-out phase. DoShake passes its settings to
 * Shake, which records the starting state and arms the effect. While the effect is armed,
 * LateUpdate runs _Shaking every frame. _Shaking steps through a fixed 30-row table of disturbance
 * values, scales the chosen axes by the current amplitude, and remembers the applied offset so the
 * next frame can recover the unshaken position. A call to DoShake while a shake is running is
 * ignored.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
	public void DoShake()
	{
		// Default shake: mode 2 is SHAKE_Z, with no fade-in or fade-out and a 0.3 s hold. The
		// amplitude of 0.01 applies at once, and a new table row is used whenever 0.01 s has built
		// up, which at 60 fps is every frame.
		this.DoShake(2, 0.0f, 0.3f, 0.0f, 0.01f, 0.01f);
	}

	public void DoShake(int iMode, float fFadeIn, float fDuration, float fFadeOut, float fAmp, float fFreq)
	{
		Shake(iMode, fFadeIn, fDuration, fFadeOut, fAmp, fFreq);
	}

	// eCameraShakeMode:	shake mode
	// fTimeInSecFadeIn:	total shaking time (in second) of fadein phrase
	// fTimeInSec:			total shaking time (in second)
	// fTimeInSecFadeOut:	total shaking time (in second) of fadeout phrase
	// fAmplitude:			amplitude (in unit scale)
	// fTimePerShake:		time (in second) for each shake
						
	private enum ECameraShakeMode
	{
		SHAKE_X,
		SHAKE_Y,
		SHAKE_Z,
		SHAKE_XY,
		SHAKE_XZ,
		SHAKE_YZ,
		SHAKE_XYZ
	};

	private float m_fShakeTime;
	private float m_fShakeTimeCountDown;	
	private float m_fAmplitude; 
	private float m_fAmpRatio;
	private int	m_iShakeCountIdx; 
	private bool m_bEnableShake;
	/// <summary>
	/// Base position that the offset is added to; it is rebuilt on every shaking frame.
	/// </summary>
	private Vector3 m_vOriginalPos;
	/// <summary>
	/// Kept as an int and compared with ECameraShakeMode values cast to int.
	/// </summary>
	private int m_eCameraShakeMode;
	private float m_fAmpRatioFadeIn;
	private float m_fAmpRatioFadeOut;
	private float m_fTempAmplitude;
	private float m_fTimePerShake;
	private float m_fShakeTimeCount;
	private float m_fShakeTimeFadeInCountDown;
	private float m_fShakeTimeFadeOutCountDown;
	private Vector3 m_vShakeOffset;

	// pre-defined shake disturbance unit which is used to influence shaking result dynamically (while each component range is from -1.0 to 1.0)
	private float [,] m_fShakeDisturbance = new float[,] {{1.0f,0.0f,0.5f},{-0.35f,0.105f,0.7f},{0.378f,0.908f,-0.7f},{0.951f,-0.309f,0.4f}
		,{0.114f,-0.4f,0.3f},{-0.76f,0.5f,0.0f},{0.49f,-0.588f,-0.3f},{-0.73f,-0.89f,-0.4f},{0.669f,0.743f,0.0f},{0.08f,-0.809f,0.1f}
		,{0.5f,0.866f,-0.9f},{-0.47f,-0.114f,0.4f},{0.309f,0.51f,0.7f},{-0.208f,0.28f,-0.3f},{-0.75f,0.095f,0.8f},{0.0f,0.4f,-0.2f}
		,{-0.104f,-0.55f,-0.7f},{0.308f,0.278f,0.2f},{-0.309f,0.41f,-0.7f},{0.407f,0.214f,-0.3f},{0.5f,-0.466f,0.0f},{0.88f,-0.59f,0.6f}
		,{0.369f,0.243f,-0.3f},{-0.743f,0.269f,0.57f},{-0.29f,-0.18f,0.32f},{0.86f,-0.5f,-0.42f},{0.24f,0.207f,0.7f},{-0.81f,-0.79f,-0.32f}
		,{-0.21f,0.208f,-0.89f},{-0.9f,-0.55f,0.4f}};

	void Shake(int eCameraShakeMode, float fTimeInSecFadeIn, float fTimeInSec, float fTimeInSecFadeOut ,float fAmplitude, float fTimePerShake)
	{
		// A new shake starts only when none is running; a call made during a shake changes no
		// setting.
		if (m_bEnableShake == false)
		{
			m_bEnableShake = true;
			m_vOriginalPos = this.transform.position;
			m_eCameraShakeMode = eCameraShakeMode;
			m_fTempAmplitude = fAmplitude;
			m_fTimePerShake = fTimePerShake;

			// Without a fade-in, the full amplitude applies from the first frame. Otherwise the
			// amplitude ramps up from its current value, which is zero after any finished shake.
			if (fTimeInSecFadeIn <= 0.0f)
				m_fAmplitude = m_fTempAmplitude;

			// Ratios are amplitude per second. A 0.5 s fade-in to 0.2 gives 0.4 per second, so
			// after 0.5 s of frames the amplitude is about 0.2.
			m_fAmpRatioFadeIn = (fTimeInSecFadeIn <= 0.0f)? 0.0f : m_fTempAmplitude / fTimeInSecFadeIn;
			m_fAmpRatioFadeOut = (fTimeInSecFadeOut <= 0.0f)? 0.0f : m_fTempAmplitude / fTimeInSecFadeOut;
			m_fShakeTimeFadeInCountDown = fTimeInSecFadeIn;
			m_fShakeTimeCountDown = fTimeInSec;

			// A zero fade-out still gets a 0.03 s tail. Because the fade-out ratio is then zero,
			// the amplitude stays constant during that tail.
			if(fTimeInSecFadeOut != 0.0f)
				m_fShakeTimeFadeOutCountDown = fTimeInSecFadeOut;
			else
				m_fShakeTimeFadeOutCountDown = 0.03f;
		}
	}

	void _Shaking() // LateUpdate
	{
		float fTimePassed = Time.deltaTime;

		if (m_bEnableShake == true)
		{
			// Subtracting last frame's offset gives back the unshaken position, so any move that
			// other code makes to the transform during the shake becomes the new base.
			m_vOriginalPos = this.transform.position - m_vShakeOffset;

			// At or above -1, the row index moves on once the built-up time reaches
			// m_fTimePerShake; below -1, it moves on every frame.
			if (m_fTimePerShake >= -1.0f) 
			{
				m_fShakeTimeCount += fTimePassed;

				if (m_fShakeTimeCount >= m_fTimePerShake) 
				{
					++ m_iShakeCountIdx;
					m_fShakeTimeCount = 0.0f;
				}
			}
			else // fixed the error that shake with (-2, -3, ...)
				++ m_iShakeCountIdx;
	
			// The disturbance table has 30 rows, so an index of 30 wraps back to 0.
			if (m_iShakeCountIdx >= 30) 
				m_iShakeCountIdx -= 30;
			
			// Only one phase counts down per frame: fade-in first, then the hold, then fade-out.
			if (m_fShakeTimeFadeInCountDown > 0.0f)
			{
				m_fShakeTimeFadeInCountDown -= fTimePassed;
				m_fAmplitude += m_fAmpRatioFadeIn * fTimePassed;
			}
			else if (m_fShakeTimeFadeInCountDown <= 0.0f && m_fShakeTimeCountDown > 0.0f)
			{
				m_fShakeTimeCountDown -= fTimePassed;
			}
			else if (m_fShakeTimeCountDown <= 0.0f)	// start fadeout
			{				
				m_fShakeTimeFadeOutCountDown -= fTimePassed;
				m_fAmplitude -= m_fAmpRatioFadeOut * fTimePassed;
			}
				
			Vector3 ShakePos;
			ShakePos = new Vector3();
			
			// Each table column matches an axis enum value (X=0, Y=1, Z=2). Combined modes read
			// more than one column, and a mode outside 0 to 6 leaves the offset at zero.
			switch ((int)m_eCameraShakeMode)
			{
				case (int)ECameraShakeMode.SHAKE_X:
					ShakePos.x = m_fShakeDisturbance[m_iShakeCountIdx, (int)ECameraShakeMode.SHAKE_X] * m_fAmplitude;
					break;

				case (int)ECameraShakeMode.SHAKE_Y:
					ShakePos.y = m_fShakeDisturbance[m_iShakeCountIdx, (int)ECameraShakeMode.SHAKE_Y] * m_fAmplitude;
					break;

				case (int)ECameraShakeMode.SHAKE_Z:
					ShakePos.z = m_fShakeDisturbance[m_iShakeCountIdx, (int)ECameraShakeMode.SHAKE_Z] * m_fAmplitude;
					break;
					
				case (int)ECameraShakeMode.SHAKE_XY:
					ShakePos.x = m_fShakeDisturbance[m_iShakeCountIdx, (int)ECameraShakeMode.SHAKE_X] * m_fAmplitude;
					ShakePos.y = m_fShakeDisturbance[m_iShakeCountIdx, (int)ECameraShakeMode.SHAKE_Y] * m_fAmplitude;
					break;
					
				case (int)ECameraShakeMode.SHAKE_XZ:
					ShakePos.x = m_fShakeDisturbance[m_iShakeCountIdx, (int)ECameraShakeMode.SHAKE_X] * m_fAmplitude;
					ShakePos.z = m_fShakeDisturbance[m_iShakeCountIdx, (int)ECameraShakeMode.SHAKE_Z] * m_fAmplitude;
					break;
					
				case (int)ECameraShakeMode.SHAKE_YZ:
					ShakePos.y = m_fShakeDisturbance[m_iShakeCountIdx, (int)ECameraShakeMode.SHAKE_Y] * m_fAmplitude;
					ShakePos.z = m_fShakeDisturbance[m_iShakeCountIdx, (int)ECameraShakeMode.SHAKE_Z] * m_fAmplitude;
					break;
					
				case (int)ECameraShakeMode.SHAKE_XYZ:
					ShakePos.x = m_fShakeDisturbance[m_iShakeCountIdx, (int)ECameraShakeMode.SHAKE_X] * m_fAmplitude;
					ShakePos.y = m_fShakeDisturbance[m_iShakeCountIdx, (int)ECameraShakeMode.SHAKE_Y] * m_fAmplitude;
					ShakePos.z = m_fShakeDisturbance[m_iShakeCountIdx, (int)ECameraShakeMode.SHAKE_Z] * m_fAmplitude;
					break;
			}
						
			// The offset applies while any phase has time left. Once all three have run out, the
			// shake ends and the transform returns to the base position.
			if(m_fShakeTimeFadeInCountDown > 0.0f)
			{
				ShakePos = ShakePos + m_vOriginalPos;
			}
			else if (m_fShakeTimeCountDown > 0.0f)
			{
				ShakePos = ShakePos + m_vOriginalPos;
			}
			else if(m_fShakeTimeFadeOutCountDown > 0.0f)
			{
				ShakePos = ShakePos + m_vOriginalPos;
			}
			else
			{
				m_fAmplitude = 0.0f;
				m_bEnableShake = false;
				ShakePos = m_vOriginalPos;
			}

			// Stored so the next _Shaking call can subtract it; after the final frame it is zero.
			m_vShakeOffset = ShakePos - m_vOriginalPos;
			transform.position = ShakePos;
		}
	}

	/// <summary>
	/// LateUpdate runs after every Update, so the offset sits on top of whatever position other
	/// scripts set this frame.
	/// </summary>
	void LateUpdate ()
	{
		if (m_bEnableShake == true)
			_Shaking (); // must execute before the position be rendered
	}
}
