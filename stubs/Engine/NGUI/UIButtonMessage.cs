// Stand-in for NGUI's UIButtonMessage with the project's patch (the guide's click hooks): sends functionName on its trigger.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;
    public TriggerClickHandler triggerClickHandler;
    public HookClickHandler hookClickHandler;

    void OnHover(bool isOver)
    {
        if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) Send();
    }

    void OnPress(bool isPressed)
    {
        if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
    }

    void OnDoubleClick()
    {
        if (enabled && trigger == Trigger.OnDoubleClick) Send();
    }

    // The patched click: triggerClickHandler may swallow it (true); hookClickHandler is told after it is sent.
    // A button whose collider is off (UIImageButton.isEnabled false) takes no click.
    void OnClick()
    {
        if (!enabled || trigger != Trigger.OnClick) return;
        foreach (Collider col in GetComponents<Collider>()) if (!col.enabled) return;
        if (triggerClickHandler != null && triggerClickHandler(gameObject)) return;
        Send();
        if (hookClickHandler != null) hookClickHandler();
    }

    // To the target, or to its own object when none is set, with the button as the value.
    void Send()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        GameObject receiver = target != null ? target : gameObject;
        receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}
