using System;
using UnityEngine;

// Memory profiling switch of the debug tools: while active, reports the managed heap when it
// starts and how it changed when it stops.
public static class MProfile {

	private static bool m_bActive = false;
	private static long m_lStartMemory = 0;
	private static DateTime m_StartTime;

	public static void Active(bool bActive) {
		if (m_bActive == bActive)
			return;
		m_bActive = bActive;

		long memory = GC.GetTotalMemory(false);
		if (bActive) {
			m_lStartMemory = memory;
			m_StartTime = DateTime.Now;
			Debug.Log("MProfile: on, managed memory " + (memory / 1024) + " KB");
		} else {
			Debug.Log("MProfile: off after " + (DateTime.Now - m_StartTime).TotalSeconds.ToString("0.0") + " s, managed memory "
				+ (memory / 1024) + " KB (" + ((memory - m_lStartMemory) / 1024) + " KB more)");
		}
	}
}
