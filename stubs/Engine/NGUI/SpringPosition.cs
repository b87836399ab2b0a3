// Stand-in for NGUI's SpringPosition (the members the game calls: it is only switched off); it moves nothing.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
}
