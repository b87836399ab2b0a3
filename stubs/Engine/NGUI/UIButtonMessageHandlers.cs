// Stand-in for the project's patch to NGUI: the delegate types of UIButtonMessage's click hooks (the new-player guide's).
using UnityEngine;

// They are the game's own types, kept here because the engine library cannot see the game's code.
// Asked before a click is passed on; true means the click is swallowed.
public delegate bool TriggerClickHandler(GameObject sender);

// Told after a click has been passed on.
public delegate void HookClickHandler();
