/*
 * Holds an alignment direction on an object and runs in edit mode as well; the class has no
 * behaviour of its own.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AlignChild : MonoBehaviour
{
    public EAlignDirection align = EAlignDirection.Left;
}
