/*
 * Keeps int, float and string values by key in three separate in-memory dictionaries, so one key
 * can hold a value of each type at once. Setters add or overwrite. Getters fall back to a default
 * when the key is absent from that type's dictionary. HasKey, DeleteKey and DeleteAll act across
 * all three.
 */
using UnityEngine;
using System.Collections.Generic;

public class MPlayerPrefab : CDaemon<MPlayerPrefab> {

	enum ValueType {
		INT = 0,
		FLOAT ,
		STRING 
	}

	Dictionary<string, int> m_vIntKeys = new Dictionary<string, int>();
	Dictionary<string, float> m_vFloatKeys = new Dictionary<string, float>();
	Dictionary<string, string> m_vStringKeys = new Dictionary<string, string>();

	public void SetInt(string key, int value) {
		// Overwrites an existing key, since Dictionary.Add would throw on a duplicate.
		if (m_vIntKeys.ContainsKey(key)) {
			m_vIntKeys[key] = value;
		}
		else {
			m_vIntKeys.Add(key, value);
		}
	}
	
	public void SetFloat(string key, float value) {
		if (m_vFloatKeys.ContainsKey(key)) {
			m_vFloatKeys[key] = value;
		}
		else {
			m_vFloatKeys.Add(key, value);
		}		
	}
	
	public void SetString(string key, string value) {
		if (m_vStringKeys.ContainsKey(key)) {
			m_vStringKeys[key] = value;
		}
		else {
			m_vStringKeys.Add(key, value);
		}		
	}
	
	public int GetInt(string key) {
		// A key stored only as a float or a string still reads here as 0.
		return GetInt (key, 0);
	}
	
	public int GetInt(string key, int defaultValue) {
		if (m_vIntKeys.ContainsKey(key))
			return m_vIntKeys[key];
		
		return defaultValue;
	}
	
	public float GetFloat(string key) {
		return GetFloat (key, 0.0f);
	}
	
	public float GetFloat(string key, float defaultValue) {
		if (m_vFloatKeys.ContainsKey(key))
			return m_vFloatKeys[key];
		
		return defaultValue;
	}
	
	public string GetString(string key) {
		return GetString (key, string.Empty);
	}
	
	public string GetString(string key, string defaultValue) {
		if (m_vStringKeys.ContainsKey(key))
			return m_vStringKeys[key];
		
		return defaultValue;
	}
	
	public bool HasKey(string key) {
		if(m_vIntKeys.ContainsKey(key) || m_vFloatKeys.ContainsKey(key) || m_vStringKeys.ContainsKey(key))
		{
			return true;
		}	
		
		return false;
	}
	
	public void DeleteKey(string key) {
		// Remove returns false instead of throwing when the key is absent, so each call is
		// harmless for types that never held the key.
		m_vIntKeys.Remove(key);
		m_vFloatKeys.Remove(key);
		m_vStringKeys.Remove(key);
	}
	
	public void DeleteAll() {
		m_vIntKeys.Clear();
		m_vFloatKeys.Clear();
		m_vStringKeys.Clear();
	}

}
