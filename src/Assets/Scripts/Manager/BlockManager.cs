/*
 * Creates, upgrades and animates the numbered blocks on the tile board, and runs the
 * move-and-merge step of each swipe. Blocks come from GameObjectPool using prefabs keyed by value;
 * positive values get tower data, while zero or negative values are set up as zombie blocks.
 * MoveNMergeBlock starts one coroutine per moving block and tracks each one in
 * animationObjectList. Each coroutine places or merges its block on the destination tile after the
 * move time. The coroutine that finishes last posts the all-moves-ended notification and destroys
 * tracked blocks that no tile holds. Combo state carries over between successive MoveNMergeBlock
 * calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BlockManager : SceneSingleton<BlockManager>
{
    /// <summary>
    /// Prefab per block value, taken from Block.BlockPrefabDict in Awake; each create method
    /// returns null for a value with no entry here.
    /// </summary>
    public Dictionary<int, GameObject> blockPrefabSampleDic;
    public GameObject blockParent;

    /// <summary>
    /// Highest positive value created since the last Reset, raised by CreateRandomBlock and
    /// CreateBlock.
    /// </summary>
    private int maxBlockValue;

    /// <summary>
    /// Move data of each block coroutine still running; when this list empties, the swipe is over.
    /// </summary>
    List<BlockMoveData> animationObjectList = new List<BlockMoveData>();
    /// <summary>
    /// Seconds each move tween lasts; the move coroutine waits exactly this long before it merges
    /// or places the block.
    /// </summary>
    readonly float BLOCK_MOVE_TIME = 0.16f;

    private List<int> towerNewCollectionList;    // 새롭게 해금된 타워 리스트

    /// <summary>
    /// Top move of the previous MoveNMergeBlock call, compared with the current one to extend or
    /// break a combo.
    /// </summary>
    BlockMoveData lastComboMoveData;
    int comboCount;
    /// <summary>
    /// For each value from 2 to 65536, whether that value has been reached in this play; the first
    /// time a value is reached can trigger a tutorial zoom.
    /// </summary>
    private Dictionary<int, bool> blockCreatedInPlayDict = new Dictionary<int, bool>();
    /// <summary>
    /// Every block handed out by CreateBlock, so RemoveAbnormalBlocks can find those that no tile
    /// holds.
    /// </summary>
    private HashSet<Block> createdBlockHashSet = new HashSet<Block>();

    #region Unity Callback Methods
    void Awake()
    {
        towerNewCollectionList = new List<int>();
        LoadBlockPrefabs();
        InitBlockCreatedInPlayDict();
    }

    void Update()
    {
    }
    #endregion

    /// <summary>
    /// Warms the pool: for each power of two from 1 to 131072 (i from 0 to 17), it takes 8 blocks
    /// of that value and 4 of its negative, then returns them all so later instantiations reuse
    /// them. Values with no prefab are skipped.
    /// </summary>
    void PreLoadBlocks()
    {
        List<Block> blocks = new List<Block>();
        int blockValue = 1;
        for (int i = 0; i < 18; ++i)
        {
            blockValue = (int)Mathf.Pow(2, i);
            for (int k = 0; k < 8; ++k)
            {
                Block pooledObj = CreateBlockForPooling(blockValue);
                if (pooledObj != null)
                {
                    blocks.Add(pooledObj);
                }
            }

            for (int k = 0; k < 4; ++k)
            {
                Block pooledObj = CreateBlockForPooling(-blockValue);
                if (pooledObj != null)
                {
                    blocks.Add(pooledObj);
                }
            }
        }

        for (int i = 0; i < blocks.Count; ++i)
        {
            Block pooledObj = blocks[i];
            GameObjectPool.Destroy(pooledObj.gameObject);
        }
        blocks.Clear();
    }

    /// <summary>
    /// Replaces each tile's block with one of double the value, e.g. 8 becomes 16; if CreateBlock
    /// returns null for the new value, the old block stays.
    /// </summary>
    void ForceUpgradeAllBlock()
    {
        List<Tile> tileList = SceneSingleton<TileManager>.Instance.GetAllTiles();
        foreach (Tile tile in tileList)
        {
            if (tile.CurrentBlock != null)
            {
                Block paramBlock = tile.CurrentBlock;
                int nextBlockValue = paramBlock.Value * 2;
                Block newBlock = CreateBlock(nextBlockValue);
                if (newBlock != null)
                {
                    GameObjectPool.Destroy(paramBlock.gameObject);
                    newBlock.transform.localPosition = tile.transform.localPosition;
                    tile.SetBlock(newBlock);
                }
            }
        }
    }

    /// <summary>
    /// Halves each tile's block value with integer division, so 2 becomes 1 and -8 becomes -4; a
    /// null result leaves the old block in place.
    /// </summary>
    void ForceDowngradeAllBlock()
    {
        List<Tile> tileList = SceneSingleton<TileManager>.Instance.GetAllTiles();
        foreach (Tile tile in tileList)
        {
            if (tile.CurrentBlock != null)
            {
                Block paramBlock = tile.CurrentBlock;
                int nextBlockValue = paramBlock.Value / 2;
                Block newBlock = CreateBlock(nextBlockValue);
                if (newBlock != null)
                {
                    GameObjectPool.Destroy(paramBlock.gameObject);
                    newBlock.transform.localPosition = tile.transform.localPosition;
                    tile.SetBlock(newBlock);
                }
            }
        }
    }
    
    void LoadBlockPrefabs()
    {
        blockPrefabSampleDic = Block.BlockPrefabDict;
    }

    /// <summary>
    /// Starts a new play by forgetting the highest value and marking every value as unreached.
    /// </summary>
    public void Reset()
    {
        maxBlockValue = 0;
        InitBlockCreatedInPlayDict();
    }

    public void InitBlockCreatedInPlayDict()
    {
        // i runs from 1 to 16, so the keys are 2, 4, ... 65536; value 1 and larger values get no
        // entry.
        for (int i = 1; i < 17; ++i)
        {
            int blockValue = (int)Mathf.Pow(2, i);
            blockCreatedInPlayDict[blockValue] = false;
        }
    }

    /// <summary>
    /// Marks every tracked power of two up to value as reached, e.g. 32 marks 2, 4, 8, 16 and 32; a
    /// value below 2 marks none.
    /// </summary>
    public void SetBlockCreatedInPlay(int value)
    {
        for (int i = 1; i < 17; ++i)
        {
            int blockValue = (int)Mathf.Pow(2, i);
            if (blockValue <= value)
            {
                blockCreatedInPlayDict[blockValue] = true;
            }
        }
    }

    /// <summary>
    /// Spawns a 2 or a 4 with odds set by the two config ratios: a draw in [0, sum) that falls
    /// below the value-2 ratio gives 2, so ratios of 9 and 1 give a 2 nine times in ten.
    /// </summary>
    public Block CreateRandomBlock()
    {
        int valueSum = Config.BLOCK_RATIO_VALUE_2 + Config.BLOCK_RATIO_VALUE_4;
        int randValue = Random.Range(0, valueSum);

        int blockValue = 2;
        if (randValue < Config.BLOCK_RATIO_VALUE_2)
        {
            blockValue = 2;
        }
        else
        {
            blockValue = 4;
        }

        if (blockPrefabSampleDic.ContainsKey(blockValue) == false)
        {
            return null;
        }

        GameObject prefab = blockPrefabSampleDic[blockValue];
        Block block = GameObjectPool.Instantiate<Block>(prefab);
        block.transform.parent = blockParent.transform;
        block.transform.localScale = Vector3.one;

        TowerData towerData = Singleton<GameDataManager>.Instance.GetTowerData(blockValue);
        if (towerData == null)
        {
            return null;
        }
        block.SetTowerData(towerData);

        if (maxBlockValue < blockValue)
        {
            maxBlockValue = blockValue;
        }

        // The coroutine is started by its name, so the target method must keep that name and take
        // a single object parameter.
        base.StartCoroutine("BlockCreateAnimationCoroutine", block.gameObject);

        return block;
    }

    /// <summary>
    /// Used only for pool warm-up: no scale reset, tower data, tracking or animation.
    /// </summary>
    Block CreateBlockForPooling(int blockValue)
    {
        if (blockPrefabSampleDic.ContainsKey(blockValue) == false)
        {
            return null;
        }

        GameObject prefab = blockPrefabSampleDic[blockValue];
        Block blockObj = GameObjectPool.Instantiate<Block>(prefab);
        blockObj.transform.parent = blockParent.transform;
        return blockObj;
    }

    /// <summary>
    /// Main block factory for merges and forced changes. Positive values raise maxBlockValue and
    /// get tower data. They also report an achievement at 256 and above, and mark the tower as
    /// newly collected when they beat the stored max tower score. If a positive value has no tower
    /// data, the block goes back to the pool and null is returned.
    /// </summary>
    public Block CreateBlock(int blockValue)
    {
        if (blockPrefabSampleDic.ContainsKey(blockValue) == false)
        {
            return null;
        }

        GameObject prefab = blockPrefabSampleDic[blockValue];
        Block block = GameObjectPool.Instantiate<Block>(prefab);
        block.transform.parent = blockParent.transform;
        block.transform.localScale = Vector3.one;

        if (blockValue > 0)
        {
            if (maxBlockValue < blockValue)
            {
                maxBlockValue = blockValue;
            }

            TowerData towerData = Singleton<GameDataManager>.Instance.GetTowerData(blockValue);
            if (towerData == null)
            {
                GameObjectPool.Destroy(block.gameObject);
                return null;
            }
            block.SetTowerData(towerData);

            if (Singleton<AchievementExManager>.Instance != null)
            {
                if (blockValue >= 256)
                {
                    Singleton<AchievementExManager>.Instance.ReportAchievementCreateTower(blockValue);
                }
            }

            {
                int maxTowerScore = SceneSingleton<ScoreManager>.Instance.GetMaxTowerScore();

                if (maxTowerScore < blockValue)
                {
                    SceneSingleton<ScoreManager>.Instance.SaveMaxTowerScore();
                    AddNewCollectionTower(towerData.Index);
                }
            }
        }
        else
        {
            block.InitZombieBlock();
        }

        base.StartCoroutine("BlockCreateAnimationCoroutine", block.gameObject);
        // Tracked so that RemoveAbnormalBlocks can later release this block if it ends up on no
        // tile.
        if (!createdBlockHashSet.Contains(block))
        {
            createdBlockHashSet.Add(block);
        }

        return block;
    }

    public int GetMaxBlockValue()
    {
        return maxBlockValue;
    }

    #region Block Moving & Merging
    /// <summary>
    /// Animates one swipe. dicDestinationCoords maps each destination tile to the blocks moving
    /// there, and mergeDataDic holds the merged value for destinations where a merge happens. At a
    /// merge destination, every moving block is destroyed after its move and only the first one
    /// creates the merged block. Elsewhere, the block itself is placed on the tile.
    /// </summary>
    public void MoveNMergeBlock(Dictionary<Vector2, List<Block>> dicDestinationCoords, Dictionary<Vector2, int> mergeDataDic)
    {
        BlockMoveData maxBMoveData = null;
        foreach (KeyValuePair<Vector2, List<Block>> pair in dicDestinationCoords)
        {
            Vector2 destinationCoord = pair.Key;
            List<Block> blockList = pair.Value;

            Tile destinationTile = SceneSingleton<TileManager>.Instance.GetTile(destinationCoord);
            if (destinationTile == null)
            {
                Debug.LogError("Destination Coord is not valid!! => " + destinationCoord);
            }

            // Two blocks of opposite sign meeting on one tile are treated as a zombie merge, and
            // the flag is set on both moves.
            bool mergeWithZombie = false;
            if (blockList.Count == 2)
            {
                if ((blockList[0].Value < 0 && blockList[1].Value > 0) || (blockList[0].Value > 0 && blockList[1].Value < 0))
                {
                    mergeWithZombie = true;
                }
            }

            for (int i = 0; i < blockList.Count; ++i)
            {
                BlockMoveData bMoveData = new BlockMoveData();
                bMoveData.tower = blockList[i];
                bMoveData.trasformData = TransformData<Vector3>.Init(blockList[i].transform.localPosition, destinationTile.transform.localPosition, BLOCK_MOVE_TIME, TransformMethod.EaseOut);
                bMoveData.destCoord = destinationCoord;

                if (mergeDataDic.ContainsKey(destinationCoord))
                {
                    bMoveData.selfDestory = true;

                    if (i == 0)
                    {
                        // Only the first block creates the merged block; -1 means create nothing.
                        bMoveData.mergeValue = mergeDataDic[destinationCoord];
                    }
                    else
                    {
                        bMoveData.mergeValue = -1;
                    }
                }
                else
                {
                    bMoveData.selfDestory = false;
                    bMoveData.mergeValue = -1;
                }

                bMoveData.mergeWithZombie = mergeWithZombie;

                // The coroutine runs only up to its first wait before returning here, so it cannot
                // remove its entry before this Add.
                base.StartCoroutine("BlockMoveNMergeCoroutine", bMoveData);
                animationObjectList.Add(bMoveData);

                // Ties keep the first move seen, because only a strictly larger mergeValue
                // replaces it.
                if (maxBMoveData == null)
                {
                    maxBMoveData = bMoveData;
                }

                if (bMoveData.mergeValue > maxBMoveData.mergeValue)
                {
                    maxBMoveData = bMoveData;
                }
            }
        }

        Debug.Log(string.Format("ComboMergeValue = {0}", maxBMoveData.mergeValue));

        // On the first swipe, the move is compared with itself, so no combo starts.
        if (lastComboMoveData == null)
        {
            lastComboMoveData = maxBMoveData;
        }

        // A combo grows when the previous swipe merged and this swipe merges into a higher value.
        // For example, merges into 8, then 16, then 32 give comboCount 0, then 1, then 2, and the
        // reward starts at 2. Any other swipe resets the count to 0.
        if (lastComboMoveData.mergeValue > 0 && lastComboMoveData.mergeValue < maxBMoveData.mergeValue)
        {
            ++comboCount;

            Debug.Log(string.Format("comboCount = {0}", comboCount));

            if (comboCount > 1)
            {
                // A comboCount of 2 pays 1 plus PassiveData.COMBO_COIN coins.
                SceneSingleton<CoinManager>.Instance.AddCoin((comboCount - 1) + PassiveData.COMBO_COIN);
                SceneSingleton<EffectManager>.Instance.CoinEffect(maxBMoveData.tower.towerSleepEffectPoint.transform.position, comboCount - 1);
                SceneSingleton<UIDamageEffectPanel>.Instance.ComboEffect(comboCount, maxBMoveData.tower.gameObject);
                Singleton<MissionManager>.Instance.Check("combo", comboCount.ToString(), string.Empty);
            }
        }
        else
        {
            comboCount = 0;
        }

        lastComboMoveData = maxBMoveData;
    }
    #endregion

    /// <summary>
    /// Level is the base-2 log of the value truncated to int: 2 gives 1 and 16 gives 4.
    /// </summary>
    public static int GetTowerLvFromValue(int towerValue)
    {
        return (int)Mathf.Log(towerValue, 2);
    }

    #region TowerCollection
    /// <summary>
    /// Each index is stored once and stays until ClearNewCollectionTower.
    /// </summary>
    public void AddNewCollectionTower(int towerIndex)
    {
        if (!towerNewCollectionList.Contains(towerIndex))
            towerNewCollectionList.Add(towerIndex);
    }

    public bool IsNewCollectionTower(int towerIndex)
    {
        if (!towerNewCollectionList.Contains(towerIndex))
            return false;

        return true;
    }

    public bool ExistNewCollectionTower()
    {
        if (towerNewCollectionList.Count > 0)
            return true;

        return false;
    }

    public void ClearNewCollectionTower()
    {
        towerNewCollectionList.Clear();
    }
    #endregion

    /// <summary>
    /// Destroys every block from CreateBlock that no tile currently holds and stops tracking it. It
    /// loops over a copy because removing from createdBlockHashSet while iterating it would throw.
    /// </summary>
    void RemoveAbnormalBlocks()
    {
        List<Tile> allTiles = SceneSingleton<TileManager>.Instance.GetAllTiles();
        HashSet<Block> tmpHashSet = new HashSet<Block>();

        foreach (Block block in createdBlockHashSet)
        {
            tmpHashSet.Add(block);
        }

        foreach (Tile tile in allTiles)
        {
            if (tmpHashSet.Contains(tile.CurrentBlock))
            {
                tmpHashSet.Remove(tile.CurrentBlock);
            }
        }
        foreach (Block block in tmpHashSet)
        {
            createdBlockHashSet.Remove(block);
            GameObjectPool.Destroy(block.gameObject);
        }
    }

    #region Coroutine Methods
    /// <summary>
    /// Runs one block's move: it tweens the block, waits for the move time, then releases the block
    /// if its destination merges. The block that carries a merge value creates the merged block and
    /// places it on the tile. It also reports missions, score, tutorial zooms and zombie effects. A
    /// plain move places the same block on the tile instead.
    /// </summary>
    IEnumerator BlockMoveNMergeCoroutine(object obj)
    {
        BlockMoveData bMoveData = (BlockMoveData)obj;

        bMoveData.tower.PlayAnimation<Vector3>(bMoveData.tower.moveLocalFunc, bMoveData.trasformData);
        yield return new WaitForSeconds(BLOCK_MOVE_TIME);

        // Read before the block is returned to the pool, so the zombie-merge mission and effect
        // get the moving block's value.
        int originalValue = bMoveData.tower.Value;

        if (bMoveData.selfDestory)
        {
            GameObjectPool.Destroy(bMoveData.tower.gameObject);
        }

        if (bMoveData.mergeValue != -1)
        {
            // A positive merged value counts toward build_tower missions and score; a negative one
            // counts toward build_zombie_tower.
            Block mergedBlock = CreateBlock(bMoveData.mergeValue);

            if (mergedBlock.Value > 0)
            {
                Singleton<MissionManager>.Instance.Check("build_tower", mergedBlock.Value.ToString(), string.Empty);
                Singleton<MissionManager>.Instance.AddPassiveConditionKey("build_tower", mergedBlock.Value.ToString());
            }
            else if (mergedBlock.Value < 0)
            {
                Singleton<MissionManager>.Instance.Check("build_zombie_tower", mergedBlock.Value.ToString(), string.Empty);
            }

            Tile destinationTile = SceneSingleton<TileManager>.Instance.GetTile(bMoveData.destCoord);
            mergedBlock.transform.localPosition = destinationTile.transform.localPosition;

            destinationTile.SetBlock(mergedBlock);

            if (mergedBlock.Value > 0)
            {
                SceneSingleton<UIDamageEffectPanel>.Instance.BlockValueEffect(mergedBlock);
                SceneSingleton<ScoreManager>.Instance.AddScore(bMoveData.mergeValue);
            }

            // Fires only the first time a value is reached in this play; SetBlockCreatedInPlay
            // also marks all smaller values.
            if (blockCreatedInPlayDict.ContainsKey(mergedBlock.Value) && !blockCreatedInPlayDict[mergedBlock.Value])
            {
                SetBlockCreatedInPlay(mergedBlock.Value);

                if (SceneSingleton<TutorialManager>.Instance.tutorialMode && SceneSingleton<TutorialManager>.Instance.GetProcessingTutorialDataList().Count > 0)
                {
                    foreach (TutorialData data in SceneSingleton<TutorialManager>.Instance.GetProcessingTutorialDataList())
                    {
                        if (data.Type == TutorialType.Type_Swife)
                        {
                            SceneSingleton<CameraEffectController>.Instance.ZoomInTarget(mergedBlock.gameObject);
                        }
                    }
                }
            }

            if (SceneSingleton<TutorialManager>.Instance.tutorialMode && SceneSingleton<TutorialManager>.Instance.GetProcessingTutorialDataList().Count > 0)
            {
                foreach (TutorialData data in SceneSingleton<TutorialManager>.Instance.GetProcessingTutorialDataList())
                {
                    if (data.Type == TutorialType.Type_Swife && mergedBlock.Value < 0)
                    {
                        SceneSingleton<CameraEffectController>.Instance.ZoomInTarget(mergedBlock.gameObject);
                    }
                }
            }

            // Reaching the stage's max tower value zooms in only when the stage has no clear
            // target enabled or a continued game succeeded.
            if (mergedBlock.Value == SceneSingleton<GameManager>.Instance.stageData.MaxTowerValue)
            {
                if (SceneSingleton<GameManager>.Instance.stageData.IsEnableClearTarget == false ||
                    SceneSingleton<GameManager>.Instance.isSuccessContiueGame == true)
                {
                    SceneSingleton<CameraEffectController>.Instance.ZoomInTarget(mergedBlock.gameObject);
                }
            }
            // originalValue comes from the first block at the destination, which may be the tower
            // or the zombie, so the mission uses its absolute value.
            if (bMoveData.mergeWithZombie)
            {
                int absOriginalValue = Mathf.Abs(originalValue);
                Singleton<MissionManager>.Instance.Check("destroy_zombie_tower", absOriginalValue.ToString(), string.Empty);

                mergedBlock.CreateZombieMergeEffect(originalValue);
            }
        }
        else
        {
            if (!bMoveData.selfDestory)
            {
                Tile destinationTile = SceneSingleton<TileManager>.Instance.GetTile(bMoveData.destCoord);
                bMoveData.tower.transform.localPosition = destinationTile.transform.localPosition;

                destinationTile.SetBlock(bMoveData.tower);
            }
        }

        if (animationObjectList.Contains(bMoveData))
        {
            animationObjectList.Remove(bMoveData);
        }

        // The coroutine that empties the list ends the swipe: it notifies listeners, then releases
        // blocks that are on no tile.
        if (animationObjectList.Count == 0)
        {
            SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.BlockManager_AllBlockMoveEnded);
            RemoveAbnormalBlocks();
        }
    }

    /// <summary>
    /// Waits frame by frame until the pooled object is active, then plays a bounce scale from 1 to
    /// 1.3 over 0.15 seconds.
    /// </summary>
    IEnumerator BlockCreateAnimationCoroutine(object obj)
    {
        GameObject blockObj = (GameObject)obj;

        while (blockObj.activeSelf == false)
        {
            yield return null;
        }

        TransformBehaviour.PlayScaleAnimation(blockObj, new TransformData<float>(1f, 1.3f, 0.15f, TransformMethod.Bounce));
    }
    #endregion Coroutine Methods
}
