/*
 * Enlarges the toolbar object it sits on to 1.3 times its size when it starts.
 */
using UnityEngine;

public class CUIDaemonToolbar : MonoBehaviour
{
    private void Start()
    {
        gameObject.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
    }
}
