/*
 * Debug overlay that counts every loaded object of several Unity types and lists the names of one
 * type at a time. Update only records key presses into the page, Count and next_count fields, and
 * OnGUI reads them on its next call. Every OnGUI call rebuilds the arrays from
 * Resources.FindObjectsOfTypeAll, so the figures follow whatever is loaded at that moment.
 */
using UnityEngine;

public class MDetected : MonoBehaviour {

	/// <summary>
	/// Selects which list OnGUI draws. The wrap in Update keeps it in 0..5, and each value matches
	/// one switch case.
	/// </summary>
	private int page = 0;
	/// <summary>
	/// Index of the first listed entry. F5 raises it in steps of 20, and it returns to 0 on a page
	/// change or when it reaches the list's length.
	/// </summary>
	private int Count = 0;
	/// <summary>
	/// F5 sets this and OnGUI clears it after applying the step, so one key press moves Count once
	/// even though OnGUI runs several times per frame.
	/// </summary>
	private bool next_count = false;

	void Start () {
		MProfile.Active (true);
	}
	
	void Update () {
		if (Input.GetKeyUp (KeyCode.F5)) {
			next_count = true;
		}
		if (Input.GetKeyUp (KeyCode.F9)) {
			// Wraps below zero to the last page, so F9 on page 0 shows page 5.
			if( --page < 0 ) page = 5;
			Count = 0;
		}
		if (Input.GetKeyUp (KeyCode.F10)) {
			if( ++page > 5 ) page = 0;
			Count = 0;
		}
		if (Input.GetKeyUp (KeyCode.F12)) {
			Application.LoadLevel("LogoPage");
		}
	}

	void OnGUI() {
		GUI.backgroundColor = Color.black;

		Object[] objArray = Resources.FindObjectsOfTypeAll (typeof(Object));
		GameObject[] objectArray = (GameObject[]) Resources.FindObjectsOfTypeAll (typeof(GameObject));
		Texture[] textureArray = (Texture[]) Resources.FindObjectsOfTypeAll (typeof(Texture));
		Component[] componentArray = (Component[]) Resources.FindObjectsOfTypeAll (typeof(Component));
		AudioClip[] audioArray = (AudioClip[]) Resources.FindObjectsOfTypeAll (typeof(AudioClip));
		Mesh[] meshArray = (Mesh[]) Resources.FindObjectsOfTypeAll (typeof(Mesh));
		Material[] materialArray = (Material[]) Resources.FindObjectsOfTypeAll (typeof(Material));
		GUISkin[] guiSkinArray = (GUISkin[]) Resources.FindObjectsOfTypeAll (typeof(GUISkin));

		GUILayout.Label("All Objs = "+objArray.Length);
		GUILayout.Label ("All GameObjs = " + objectArray.Length);
		GUILayout.Label ("All Material = " + materialArray.Length);
		GUILayout.Label ("All Texs = "+textureArray.Length);
		GUILayout.Label ("All Componets = "+componentArray.Length);
		GUILayout.Label ("All Audio Clip = "+audioArray.Length);
		GUILayout.Label ("All Mesh = "+meshArray.Length);
		GUILayout.Label ("All GUISkin = "+guiSkinArray.Length);

		if (next_count) {
			Count += 20;
			next_count = false;
		}

		// Meshes are counted above but have no page of their own.
		switch(page) {
		case 0:
			// With 45 game objects, two F5 presses give Count 40 and list O40 to O44. A third
			// press makes it 60, which is not below 45, so the list restarts at O0.
			if(Count >= objectArray.Length) Count = 0;
			GUILayout.Label("[ All Game Objs ]");
			for(int i=Count;i<objectArray.Length;i++) {
				GUILayout.Label("O"+i+": "+objectArray[i].name);
			}
			break;
		case 1:
			if(Count >= materialArray.Length) Count = 0;
			GUILayout.Label("[ All Materials ]");
			for(int i=Count;i<materialArray.Length;i++) {
				GUILayout.Label("O"+i+": "+materialArray[i].name);
			}
			break;
		case 2:
			if(Count >= textureArray.Length) Count = 0;
			GUILayout.Label("[ All Textures ]");
			for(int i=Count;i<textureArray.Length;i++) {
				GUILayout.Label("O"+i+": "+textureArray[i].name);
			}
			break;
		case 3:
			if(Count >= componentArray.Length) Count = 0;
			GUILayout.Label("[ All Scripts ]");
			for(int i=Count;i<componentArray.Length;i++) {
				GUILayout.Label("O"+i+": "+componentArray[i].name);
			}
			break;
		case 4:
			if(Count >= audioArray.Length) Count = 0;
			GUILayout.Label("[ All Audio Clips ]");
			for(int i=Count;i<audioArray.Length;i++) {
				GUILayout.Label("O"+i+": "+audioArray[i].name);
			}
			break;
		case 5:
			if(Count >= guiSkinArray.Length) Count = 0;
			GUILayout.Label("[ All GUISkins ]");
			for(int i=Count;i<guiSkinArray.Length;i++) {
				GUILayout.Label("O"+i+": "+guiSkinArray[i].name);
			}
			break;
		}
	}
}
