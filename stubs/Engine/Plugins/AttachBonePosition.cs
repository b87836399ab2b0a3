// Stand-in for the AttachBonePosition plug-in component (an effect that follows a model).
using UnityEngine;

// Each frame, after the others have moved, the object is put where its target is.
public class AttachBonePosition : MonoBehaviour
{
    public GameObject Target;

    void LateUpdate()
    {
        if (Target != null) transform.position = Target.transform.position;
    }
}
