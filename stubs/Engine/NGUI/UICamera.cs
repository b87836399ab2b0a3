// Stand-in for NGUI's UICamera (the members the game calls): the event state of the touch in progress and the selection.
using UnityEngine;

// No input is raycast here: the player sends the messages NGUI would.
public class UICamera : MonoBehaviour
{
    public enum ClickNotification { None, Always, BasedOnDelta }

    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
        public GameObject current;
        public GameObject pressed;
        public GameObject dragged;
        public ClickNotification clickNotification = ClickNotification.Always;
    }

    public static MouseOrTouch currentTouch = new MouseOrTouch();
    public static RaycastHit lastHit;
    public static GameObject hoveredObject;
    public static bool isOverUI;

    static Camera mCamera;
    static GameObject mSelected;

    // The camera of the UI: the last one an event came through, else that of any UICamera in the scene.
    public static Camera currentCamera
    {
        get
        {
            if (mCamera == null)
            {
                var ui = Object.FindObjectOfType(typeof(UICamera)) as UICamera;
                if (ui != null) mCamera = ui.GetComponent<Camera>();
            }
            return mCamera;
        }
    }

    // A touch pressed on one object, dragged and let go over another, told as NGUI tells it: OnPress(true) and
    // OnDrag to the object pressed, then OnPress(false) to the one pressed by then and OnDrop to the one under it.
    public static void Drag(GameObject from, GameObject to)
    {
        currentTouch = new MouseOrTouch { current = from, pressed = from, dragged = from };
        hoveredObject = from;
        from.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        currentTouch.dragged.SendMessage("OnDrag", Vector2.zero, SendMessageOptions.DontRequireReceiver);
        lastHit = new RaycastHit { collider = to.GetComponent<BoxCollider>(), point = to.transform.position };
        hoveredObject = currentTouch.current = to;
        currentTouch.pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        to.SendMessage("OnDrop", currentTouch.dragged, SendMessageOptions.DontRequireReceiver);
    }

    // The object with the keyboard focus; it is told OnSelect(false) as it loses it and the new one OnSelect(true).
    public static GameObject selectedObject
    {
        get { return mSelected; }
        set
        {
            if (mSelected == value) return;
            GameObject old = mSelected;
            mSelected = value;
            if (old != null) old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
            if (mSelected != null && mSelected == value) mSelected.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
        }
    }
}
