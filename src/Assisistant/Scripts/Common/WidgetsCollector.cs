/*
 * A component whose only content is a public, serialized array of Unity objects.
 */
using System;
using UnityEngine;


public class WidgetsCollector : MonoBehaviour {
	public UnityEngine.Object[] collects;
}
