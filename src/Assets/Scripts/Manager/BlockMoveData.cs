using UnityEngine;

// 블록 하나의 이동/합치기 정보 (BlockMoveNMergeCoroutine 인자)
public class BlockMoveData
{
    public Block tower;
    public TransformData<Vector3> trasformData;
    public Vector2 destCoord;
    public bool selfDestory;
    public int mergeValue;      // -1 : 합치지 않음
    public bool mergeWithZombie;
}
