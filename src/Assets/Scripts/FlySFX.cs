/*
 * Groups the fields of a flying effect: its object, character, speed, active flag, hit effect and
 * sound, and damage.
 */
using System;
using UnityEngine;

public class FlySFX
{
    public GameObject m_SFX = null;
    public CCharacter m_Char = null;
    public float m_fSpeed = 0.0f;
    public bool m_bActive = true;
    public String m_sHitSFX = String.Empty;
    public String m_sHitSound = String.Empty;
    public Damage m_Damage;
    
} // end of FlySFX
