/*
 * Builds and runs the square board of a 2048-style merge game. The board is a MAX_TILE by MAX_TILE
 * grid of Tile objects, keyed in dicTiles by (column, row). Positive blocks merge by doubling,
 * while negative (zombie) blocks either double with each other or cancel against a positive block
 * of the same magnitude. Start calls Init to lay out and centre the grid, after Awake has fixed
 * MAX_TILE at 4. A swipe goes through MoveNMergeBlock, which plans every block's destination with
 * CanMergeBlock and then either returns false (picking an alert or game-over popup when a full
 * board is stuck) or empties the tiles and hands the plan to BlockManager. Each frame Update
 * raycasts under the pointer and starts hold coroutines that pause the game and show attack ranges
 * and tower info, while the remaining methods snapshot and rebuild the board as flat value lists,
 * clear blocks for items and report whether an item can be used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TileManager : SceneSingleton<TileManager>
{
    /// <summary>
    /// Target point for the grid: MakeTiles shifts every tile so that the average of their local
    /// positions equals this object's localPosition.
    /// </summary>
    public GameObject centerOfTiles;

    /// <summary>
    /// Prefab cloned for each board tile via AddChild under tileParent; each clone must carry a
    /// Tile component, because MakeTiles reads it without a null check.
    /// </summary>
    public GameObject tilePrefabSample;
    public GameObject tileParent;

    /// <summary>
    /// Prefab and parent for the ring of BattleFieldTile cells built by MakeBattleField; each clone
    /// must carry a BattleFieldTile component.
    /// </summary>
    public GameObject battleFieldPrefabSample;
    public GameObject battleFieldParent;

    /// <summary>
    /// Board tiles keyed by Vector2(column, row), with both values from 0 to MAX_TILE - 1. The
    /// dictionary is created in Init, so it is null until Start runs, and the CanUse checks return
    /// false in that case.
    /// </summary>
    Dictionary<Vector2, Tile> dicTiles;
    /// <summary>
    /// Battle field cells keyed by (column, row); keys include -1 and MAX_TILE because the ring
    /// surrounds the board.
    /// </summary>
    Dictionary<Vector2, BattleFieldTile> dicBattleFieldTiles;

    public TowerInfoUI towerInfoUI;

    /// <summary>
    /// Board side length. Awake forces it to 4 whatever the Inspector holds, and every loop, flat
    /// archive index and fullness test (MAX_TILE * MAX_TILE) depends on it.
    /// </summary>
    public int MAX_TILE = 4;

    /// <summary>
    /// Set by MoveNMergeBlock: true when the last planned swipe shifts or merges at least one
    /// block.
    /// </summary>
    public bool isExistMoveBlock = false;
    /// <summary>
    /// Result of the last CheckGameOverCondition call; cleared by Reset and at the start of each
    /// MoveNMergeBlock.
    /// </summary>
    public bool isGameOverState = false;

    /// <summary>
    /// True while InfoButtonCoroutine runs; it keeps Update from restarting that coroutine on
    /// another press before release.
    /// </summary>
    private bool isShowingInfo = false;

    public GameObject rewardAdsObject_IceCreamTruck;

    private void Awake()
    {
        // Awake runs before Start, so Init in Start builds a 4 by 4 grid.
        MAX_TILE = 4;
    }

    // Use this for initialization
    private void Start()
    {
        // The tower info panel stays hidden until a tile is held long enough in TileInfoCoroutine.
        if (towerInfoUI != null)
            towerInfoUI.gameObject.SetActive(false);

        Init();
    }

    // Update is called once per frame
    private void Update()
    {
        // Casts from the main camera through the pointer every frame; nothing below runs when the
        // ray hits no collider.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            // An open popup blocks both hold interactions.
            if (SceneSingleton<PopupManager>.Instance.currentPopup != null)
                return;

            Tile tile = hit.collider.GetComponent<Tile>();
            if (tile != null)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // Stopping by name first means only one hold check runs at a time, and each
                    // new press on a tile restarts the one-second timer.
                    StopCoroutine("TileInfoCoroutine");
                    StartCoroutine("TileInfoCoroutine");
                }
            }

            // The button is recognised by its collider name. The isShowingInfo test keeps a second
            // press from restarting the coroutine while the first is still waiting for release.
            if (hit.collider.name == "InfoButton" && isShowingInfo == false)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    StopCoroutine("InfoButtonCoroutine");
                    StartCoroutine("InfoButtonCoroutine");
                }
            }
        }
    }

    /// <summary>
    /// Turns a press on a tile into press-and-hold. It waits until the button has been held over
    /// the same tile for more than one second, then pauses the game and shows block values, the
    /// tile's attack range and tower info until the button is released.
    /// </summary>
    IEnumerator TileInfoCoroutine()
    {
        // Only frames where the ray hits a tile while the button is down add to the timer; frames
        // over other colliders or empty space neither add time nor cancel the hold.
        float timer = 0.0f;
        Tile firstTile = null;
        while (true)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                Tile tile = hit.collider.GetComponent<Tile>();
                if (tile != null)
                {
                    // The first tile under the pointer is locked in; sliding onto a different tile
                    // ends the coroutine with nothing shown.
                    if (firstTile == null)
                        firstTile = tile;
                    else if (tile != firstTile)
                        yield break;

                    if (Input.GetMouseButton(0))
                    {
                        timer += Time.deltaTime;

                        if (timer > 1.0f)
                            break;
                        else
                            yield return null;
                    }
                    else
                    {
                        // Releasing before one second ends quietly, so a short tap shows nothing
                        // and never pauses.
                        yield break;
                    }
                }
                else
                {
                    yield return null;
                }
            }
            else
            {
                yield return null;
            }
        }

        // After the first loop breaks, firstTile is always set, so Pause below always runs and the
        // release loop's Resume balances it.
        if (firstTile != null)
        {
            SceneSingleton<UIDamageEffectPanel>.Instance.ShowBlockValue(true);

            // Range and info panel apply only to a tile holding a block; holding an empty tile
            // still pauses the game and shows block values.
            if (firstTile.CurrentBlock != null)
            {
                firstTile.DrawAttackRange(0.5f);

                // Adds a LineRenderer on first use and reuses it afterwards, drawing it
                // half-transparent red at width 0.05.
                LineRenderer lineRenderer = firstTile.GetComponent<LineRenderer>();
                if (lineRenderer == null)
                    lineRenderer = firstTile.gameObject.AddComponent<LineRenderer>();

                Color c1 = new Color(1, 0, 0, 0.5f);
                Color c2 = new Color(1, 0, 0, 0.0f);
                lineRenderer.startWidth = 0.05f;
                lineRenderer.endWidth = 0.05f;
                lineRenderer.startColor = c1;
                lineRenderer.endColor = c1;

                firstTile.StopDrawAttackRangeCoroutine();

                if (towerInfoUI != null)
                {
                    towerInfoUI.gameObject.SetActive(true); towerInfoUI.Set(firstTile.CurrentBlock);
                }
            }

            SceneSingleton<GameSpeedManager>.Instance.Pause();
        }

        // Waits for release, then undoes each effect shown above: resumes speed, hides the range,
        // the block values and the info panel.
        while (true)
        {
            if (Input.GetMouseButtonUp(0))
            {
                SceneSingleton<GameSpeedManager>.Instance.Resume();
                if (firstTile != null)
                {
                    firstTile.HideAttackRange();
                }

                SceneSingleton<UIDamageEffectPanel>.Instance.HideBlockValue();
                if (towerInfoUI != null)
                {
                    towerInfoUI.gameObject.SetActive(false);
                }

                break;
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Shows block values and the attack range of every tile, then pauses the game until the button
    /// is released; isShowingInfo stays true for the whole run.
    /// </summary>
    IEnumerator InfoButtonCoroutine()
    {
        isShowingInfo = true;
        SceneSingleton<UIDamageEffectPanel>.Instance.ShowBlockValue(true);
        DrawAttakRange();

        SceneSingleton<GameSpeedManager>.Instance.Pause();

        while (true)
        {
            if (Input.GetMouseButtonUp(0))
            {
                SceneSingleton<GameSpeedManager>.Instance.Resume();
                SceneSingleton<UIDamageEffectPanel>.Instance.HideBlockValue();

                isShowingInfo = false;
                yield break;
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Recreates both dictionaries and builds the board; Reset and GetBattleFieldTile work with
    /// dicBattleFieldTiles whether or not it has entries.
    /// </summary>
    private void Init()
    {
        dicTiles = new Dictionary<Vector2, Tile>();
        dicBattleFieldTiles = new Dictionary<Vector2, BattleFieldTile>();
        MakeTiles(MAX_TILE);
    }

    void OnDestory()
    {
    }

    // Every Tile create function
    // [tileParent] is a parent gameObject for all tiles.
    // dictionary dicTiles are all tiles in this game.
    // [squareN] is a size of grid.
    void MakeTiles(int squareN)
    {
        dicTiles.Clear();

        // Pitch between tile centres is tileSize + interval = 1.075 on both axes; theta is the
        // extra gap used only in Stage_04.
        float tileSize = 1;
        float tileInterval_x = 0.075f;
        float tileInterval_y = 0.075f;
        float theta = 0.5f;

        // Running sum of raw positions, averaged after the loops.
        Vector3 center = Vector3.zero;

        if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_04)
        {
            //전장의 오른쪽 상단에서 왼쪽 하단으로 타일을 재배치하고, 세로로 타일 사이이 간격을 띄워서 경사로를 만든다.
            for (int i = 0; i < squareN; i++)
            {
                for (int j = 0; j < squareN; j++)
                {
                    GameObject tileObject = tileParent.AddChild(tilePrefabSample);
                    tileObject.name = string.Format("Tile({0},{1})", j, i);

                    // Columns 0 and 1 keep the normal pitch, while columns 2 and up are pushed 0.5
                    // further along z, so a 4 by 4 board gets z = 0, 1.075, 2.65, 3.725.
                    if (j < 2)
                    {
                        tileObject.transform.localPosition = new Vector3(-1 * i * (tileSize + tileInterval_x), 0.0f, j * (tileSize + tileInterval_y));
                    }
                    else
                    {
                        tileObject.transform.localPosition = new Vector3(-1 * i * (tileSize + tileInterval_x), 0.0f, j * (tileSize + tileInterval_y) + theta);
                    }


                    center = center + tileObject.transform.localPosition;

                    Tile tile = tileObject.GetComponent<Tile>();
                    tile.SetCoord(j, i);
                    // Dictionary.Add throws on a duplicate key, so this relies on the Clear at the
                    // top of the method.
                    dicTiles.Add(new Vector2(j, i), tile);
                }
            }
        }
        else
        {
            //전장의 오른쪽 하단에서 왼쪽 상단으로 타일을 재배치 한다.
            for (int i = 0; i < squareN; i++)
            {
                for (int j = 0; j < squareN; j++)
                {
                    GameObject tileObject = tileParent.AddChild(tilePrefabSample);
                    tileObject.name = string.Format("Tile({0},{1})", j, i);
                    tileObject.transform.localPosition = new Vector3(-1 * i * (tileSize + tileInterval_x), 0.0f, j * (tileSize + tileInterval_y));

                    center = center + tileObject.transform.localPosition;

                    Tile tile = tileObject.GetComponent<Tile>();
                    tile.SetCoord(j, i);
                    dicTiles.Add(new Vector2(j, i), tile);
                }
            }
        }

        // Average of the 16 raw positions. For the normal layout it is (-1.6125, 0, 1.6125); in
        // Stage_04 the z average is 1.8625 because of the gap.
        center = center / (squareN * squareN);
        // Adding the same offset to every tile keeps the layout and moves its centre onto
        // centerOfTiles; tile local positions are compared directly with the centerOfTiles
        // localPosition.
        Vector3 centerCorrection = centerOfTiles.transform.localPosition - center;
        foreach (Tile t in dicTiles.Values)
        {
            t.transform.localPosition += centerCorrection;
        }
    }

    /// <summary>
    /// Builds the one-cell ring around an N by N board. Every cell with row and column in -1..N is
    /// made except the inner N by N, so N = 4 yields 36 - 16 = 20 cells. They use the same axis
    /// layout as MakeTiles at a pitch of 1.1, with no centring.
    /// </summary>
    void MakeBattleField(int squareN)
    {
        dicBattleFieldTiles.Clear();

        float tileSize = 1;
        float tileInterval = 0.1f;

        for (int i = -1; i < squareN + 1; i++)
        {
            for (int j = -1; j < squareN + 1; j++)
            {
                // Skips the inner cells, that is rows 0..N-1 combined with columns 0..N-1. Rows -1
                // and N are kept whole; in the other rows only columns -1 and N are kept.
                if (i != -1 && i != squareN && j >= 0 && j < squareN)
                    continue;

                GameObject tileObject = battleFieldParent.AddChild(battleFieldPrefabSample);
                tileObject.name = string.Format("BattleFieldTile({0},{1})", j, i);
                tileObject.transform.localPosition = new Vector3(-1 * i * (tileSize + tileInterval), 0.0f, j * (tileSize + tileInterval));

                BattleFieldTile battleFieldTile = tileObject.GetComponent<BattleFieldTile>();
                battleFieldTile.SetCoord(j, i);
                dicBattleFieldTiles.Add(new Vector2(j, i), battleFieldTile);
            }
        }
    }

    // Block만 삭제하는 역할
    public void Reset()
    {
        // Each block is returned through GameObjectPool before its tile is marked empty, since
        // CurrentBlock is read first.
        foreach (var v in dicTiles.Values)
        {
            if (v.IsEmpty() == false)
            {
                GameObjectPool.Destroy(v.CurrentBlock.gameObject);
                v.MakeEmpty();
            }
        }

        // Besides removing blocks, Reset clears zombies from the battle field cells and turns off
        // every tower-select marker.
        foreach (var v in dicBattleFieldTiles.Values)
        {
            if (v != null)
            {
                v.ClearAllZombie();
            }
        }

        isGameOverState = false;

        // With enable false, SetTowerSelectUI turns the marker off on every tile and block,
        // whatever the item type.
        SetTowerSelectUI(EItemType.Item_Unknown, false);
    }

    /// <summary>
    /// Draws the attack range on every tile, with the same 0.5 argument the single-tile hold view
    /// uses.
    /// </summary>
    public void DrawAttakRange()
    {
        foreach (var v in dicTiles.Values)
        {
            v.DrawAttackRange(0.5f);
        }
    }

    /// <summary>
    /// Returns null for coordinates off the board, including negative or non-integer vectors.
    /// </summary>
    public Tile GetTile(Vector2 coords)
    {
        if (dicTiles.ContainsKey(coords))
            return dicTiles[coords];

        return null;
    }

    /// <summary>
    /// Returns a new list on each call; its order follows the dictionary, not the grid.
    /// </summary>
    public List<Tile> GetAllTiles()
    {
        return dicTiles.Values.ToList();
    }

    /// <summary>
    /// Picks uniformly among empty tiles. The int overload of Random.Range excludes its upper
    /// bound, so rand is 0..Count-1. Returns null when the board is full.
    /// </summary>
    public Tile GetEmptyTile()
    {
        List<Tile> emptyList = new List<Tile>();
        foreach (var v in dicTiles.Values)
        {
            if (v.IsEmpty()) emptyList.Add(v);
        }

        if (emptyList.Count == 0) return null;

        int rand = UnityEngine.Random.Range(0, emptyList.Count);

        Tile emptyTile = emptyList[rand];

        return emptyTile;
    }

    /// <summary>
    /// Returns a fresh list of the empty tiles, which is empty when the board is full.
    /// </summary>
    public List<Tile> GetEmptyTileList()
    {
        List<Tile> emptyList = new List<Tile>();
        foreach (var v in dicTiles.Values)
        {
            if (v.IsEmpty()) emptyList.Add(v);
        }

        return emptyList;
    }

    public BattleFieldTile GetBattleFieldTile(Vector2 coords)
    {
        if (dicBattleFieldTiles.ContainsKey(coords))
            return dicBattleFieldTiles[coords];

        return null;
    }

    /// <summary>
    /// Zombie blocks are those with a negative Value.
    /// </summary>
    public List<Tile> GetZombieBlockTileList()
    {
        List<Tile> zombieList = new List<Tile>();
        foreach (var v in dicTiles.Values)
        {
            if (v.IsEmpty() == false)
            {
                if (v.CurrentBlock != null && v.CurrentBlock.Value < 0)
                {
                    zombieList.Add(v);
                }
            }
        }

        return zombieList;
    }

    /// <summary>
    /// Decides whether the moving currentBlock can merge into targetBlock, which is already planned
    /// at the destination, and writes mergeValue only when it returns true. Equal magnitudes of
    /// opposite sign cancel to 0 (8 meets -8). Equal zombies double (-4 and -4 give -8). Equal
    /// positives double unless they are already at MaxTowerValue. Zero-valued blocks never merge.
    /// </summary>
    bool CanMergeBlock(Block currentBlock, Block targetBlock, ref int mergeValue)
    {
        //좀비 블록에 대한 처리
        if (targetBlock.Value < 0 && currentBlock.Value > 0)
        {
            if (Mathf.Abs(targetBlock.Value) == currentBlock.Value)
            {
                mergeValue = 0;
                return true;
            }
            else
            {
                return false;
            }
        }
        else if (targetBlock.Value > 0 && currentBlock.Value < 0)
        {
            if (Mathf.Abs(currentBlock.Value) == targetBlock.Value)
            {
                mergeValue = 0;
                return true;
            }
            else
            {
                return false;
            }
        }
        else if (targetBlock.Value < 0 && currentBlock.Value < 0)
        {
            // Zombie pairs merge only below half of MaxTowerValue. If MaxTowerValue were 2048, two
            // -512 blocks could still make -1024, but two -1024 blocks could not.
            if (targetBlock.Value == currentBlock.Value && Mathf.Abs(currentBlock.Value) < SceneSingleton<GameManager>.Instance.stageData.MaxTowerValue / 2)
            {
                //좀비 블록은 일반 블록*2 의 체력을 가진다. 
                mergeValue = targetBlock.Value * 2;
                return true;
            }
            return false;
        }
        else if (targetBlock.Value == 0 || currentBlock.Value == 0)
        {
            return false;
        }

        // Both values are positive here. A block at MaxTowerValue never merges, so the largest
        // tower stays at that value.
        if (targetBlock.Value == currentBlock.Value && currentBlock.Value != SceneSingleton<GameManager>.Instance.stageData.MaxTowerValue)
        {
            mergeValue = targetBlock.Value * 2;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Plans one swipe without touching the scene, then commits it. Occupied tiles are grouped into
    /// lines along the move axis, and each line is walked from the block nearest the edge it moves
    /// toward, so blocks closer to that edge claim cells first. Returns true only when some block
    /// moves or merges; on false no tile is emptied and nothing is handed to BlockManager.
    /// </summary>
    public bool MoveNMergeBlock(MoveDirection direction)
    {
        List<Tile> currentAllTileList = new List<Tile>();

        foreach (var v in dicTiles.Values)
        {
            if (v.IsEmpty() == false)
            {
                currentAllTileList.Add(v);
            }
        }

        // Despite the name, this is keyed by row (Coord.y) for horizontal moves and by column
        // (Coord.x) for vertical ones. Each list holds only occupied tiles, sorted ascending along
        // the move axis.
        Dictionary<int, List<Tile>> dicRow_IndexList = new Dictionary<int, List<Tile>>();
        if (direction == MoveDirection.Right || direction == MoveDirection.Left)
        {
            foreach (var v in currentAllTileList)
            {
                int row = (int)v.Coord.y;

                List<Tile> tileList = null;
                if (dicRow_IndexList.ContainsKey(row) == false)
                {
                    tileList = new List<Tile>();
                    dicRow_IndexList.Add(row, tileList);
                }
                else
                {
                    tileList = dicRow_IndexList[row];
                }

                tileList.Add(v);
            }

            foreach (var v in dicRow_IndexList.Values)
            {
                v.Sort(SortCol);
            }
        }
        else if (direction == MoveDirection.Bottom || direction == MoveDirection.Top)
        {
            foreach (var v in currentAllTileList)
            {
                int col = (int)v.Coord.x;

                List<Tile> tileList = null;
                if (dicRow_IndexList.ContainsKey(col) == false)
                {
                    tileList = new List<Tile>();
                    dicRow_IndexList.Add(col, tileList);
                }
                else
                {
                    tileList = dicRow_IndexList[col];
                }

                tileList.Add(v);
            }

            foreach (var v in dicRow_IndexList.Values)
            {
                v.Sort(SortRow);
            }
        }
        
        // The plan, mapping each destination coord to the blocks that end there. Element 0 is the
        // block that claimed the cell, and a second element is the block merging into it.
        Dictionary<Vector2, List<Block>> targetCoordDic = new Dictionary<Vector2, List<Block>>();

        //★★★★★ 합쳐지는 타일에 대한 Move 정보를 가지는 자료구조 신규 생성
        Dictionary<Vector2, int> mergeTileDic = new Dictionary<Vector2, int>();

        // Both flags are reset before planning; isGameOverState is set again only if the board
        // turns out to be stuck.
        isExistMoveBlock = false;
        isGameOverState = false;

        foreach (var list in dicRow_IndexList.Values)
        {
            for (var i = 0; i < list.Count; i++)
            {
                if (direction == MoveDirection.Right)
                {
                    //☆☆☆ 변환
                    var input = list[list.Count - 1 - i];

                    // Scans from the far edge back toward the block's own column. The block's
                    // current cell is always a candidate, so it stays put when every cell ahead is
                    // taken. For the row 2 _ 2 4: the 4 claims x 3; the 2 at x 2 fails to merge
                    // with the 4 and keeps x 2; the 2 at x 0 skips x 3 and x 2, stops at x 1, and
                    // merges into the 2 at x 2, recording 4 there.
                    for (int j = MAX_TILE - 1; j >= (int)input.Coord.x; j--)
                    {
                        //방향성에 부합하는 명시되지 않은 타일인 경우
                        if (targetCoordDic.ContainsKey(new Vector2(j, input.Coord.y)))
                            continue;

                        //이동이 추가된 타일에 대한 검증 !!! ==> 같은 숫자가 4개가 있는 로얄차줌을 막기 위함

                        if (targetCoordDic.ContainsKey(new Vector2(j + 1, input.Coord.y)))
                        {
                            // The cell just past the first free one holds the block claimed last
                            // in this line. A merge is tried only if that cell has not merged yet,
                            // so 2 2 2 2 moving right ends as _ _ 4 4 rather than a single 8.
                            if (mergeTileDic.ContainsKey(new Vector2(j + 1, input.Coord.y)) == false)
                            {
                                var targetBlockList = targetCoordDic[new Vector2(j + 1, input.Coord.y)];

                                int mergeValue = 0;
                                if (CanMergeBlock(input.CurrentBlock, targetBlockList[0], ref mergeValue))
                                {
                                    // The merging block joins that list instead of claiming cell
                                    // j, which stays free for the next block in the line.
                                    targetBlockList.Add(input.CurrentBlock);

                                    mergeTileDic.Add(new Vector2(j + 1, input.Coord.y), mergeValue);

                                    isExistMoveBlock = true;
                                    break;
                                }
                            }
                        }

                        if (targetCoordDic.ContainsKey(new Vector2(j, input.Coord.y)) == false)
                        {
                            List<Block> targetBlockList = new List<Block>();
                            targetBlockList.Add(input.CurrentBlock);
                            targetCoordDic.Add(new Vector2(j, input.Coord.y), targetBlockList);
                        }
                        else
                        {
                            var targetBlockList = targetCoordDic[new Vector2(j, input.Coord.y)];
                            targetBlockList.Add(input.CurrentBlock);
                        }

                        // A block that stays in place does not count as a move.
                        if (input.Coord != new Vector2(j, input.Coord.y))
                            isExistMoveBlock = true;

                        break;
                    }
                }

                else if (direction == MoveDirection.Left)
                {
                    // Left mirrors Right: tiles go in ascending x, the scan runs from x 0 toward
                    // the block, and merges go into the cell at j - 1.
                    var input = list[i];
                        
                    for (int j = 0; j <= (int)input.Coord.x; j++)
                    {
                        if (targetCoordDic.ContainsKey(new Vector2(j, input.Coord.y)))
                            continue;

                        if (targetCoordDic.ContainsKey(new Vector2(j - 1, input.Coord.y)))
                        {
                            if (mergeTileDic.ContainsKey(new Vector2(j - 1, input.Coord.y)) == false)
                            {
                                var targetBlockList = targetCoordDic[new Vector2(j - 1, input.Coord.y)];

                                int mergeValue = 0;
                                if (CanMergeBlock(input.CurrentBlock, targetBlockList[0], ref mergeValue))
                                {
                                    targetBlockList.Add(input.CurrentBlock);

                                    mergeTileDic.Add(new Vector2(j - 1, input.Coord.y), mergeValue);

                                    isExistMoveBlock = true;
                                    break;
                                }
                            }
                        }

                        if (targetCoordDic.ContainsKey(new Vector2(j, input.Coord.y)) == false)
                        {
                            List<Block> targetBlockList = new List<Block>();
                            targetBlockList.Add(input.CurrentBlock);
                            targetCoordDic.Add(new Vector2(j, input.Coord.y), targetBlockList);
                        }
                        else
                        {
                            var targetBlockList = targetCoordDic[new Vector2(j, input.Coord.y)];
                            targetBlockList.Add(input.CurrentBlock);
                        }

                        if (input.Coord != new Vector2(j, input.Coord.y))
                            isExistMoveBlock = true;

                        break;
                    }
                }
                else if (direction == MoveDirection.Top)
                {
                    //☆☆☆ 변환
                    var input = list[list.Count - 1 - i];

                    // Top mirrors Right along the column: highest y first, scanning down from
                    // MAX_TILE - 1, with merges into j + 1.
                    for (int j = MAX_TILE - 1; j >= (int)input.Coord.y; j--)
                    {
                        if (targetCoordDic.ContainsKey(new Vector2(input.Coord.x, j)))
                            continue;

                        if (targetCoordDic.ContainsKey(new Vector2(input.Coord.x, j + 1)))
                        {
                            if (mergeTileDic.ContainsKey(new Vector2(input.Coord.x, j + 1)) == false)
                            {
                                var targetBlockList = targetCoordDic[new Vector2(input.Coord.x, j + 1)];

                                int mergeValue = 0;
                                if (CanMergeBlock(input.CurrentBlock, targetBlockList[0], ref mergeValue))
                                {
                                    targetBlockList.Add(input.CurrentBlock);
                                    mergeTileDic.Add(new Vector2(input.Coord.x, j + 1), mergeValue);

                                    isExistMoveBlock = true;
                                    break;
                                }
                            }
                        }

                        if (targetCoordDic.ContainsKey(new Vector2(input.Coord.x, j)) == false)
                        {
                            List<Block> targetBlockList = new List<Block>();
                            targetBlockList.Add(input.CurrentBlock);
                            targetCoordDic.Add(new Vector2(input.Coord.x, j), targetBlockList);
                        }
                        else
                        {
                            var targetBlockList = targetCoordDic[new Vector2(input.Coord.x, j)];
                            targetBlockList.Add(input.CurrentBlock);
                        }

                        if (input.Coord != new Vector2(input.Coord.x, j))
                            isExistMoveBlock = true;

                        break;
                    }
                }
                else if (direction == MoveDirection.Bottom)
                {
                    // Bottom mirrors Left along the column: lowest y first, with merges into j -
                    // 1.
                    var input = list[i];

                    for (int j = 0; j <= (int)input.Coord.y; j++)
                    {
                        if (targetCoordDic.ContainsKey(new Vector2(input.Coord.x, j)))
                            continue;

                        if (targetCoordDic.ContainsKey(new Vector2(input.Coord.x, j - 1)))
                        {
                            if (mergeTileDic.ContainsKey(new Vector2(input.Coord.x, j - 1)) == false)
                            {
                                var targetBlockList = targetCoordDic[new Vector2(input.Coord.x, j - 1)];

                                int mergeValue = 0;
                                if (CanMergeBlock(input.CurrentBlock, targetBlockList[0], ref mergeValue))
                                {
                                    targetBlockList.Add(input.CurrentBlock);
                                    mergeTileDic.Add(new Vector2(input.Coord.x, j - 1), mergeValue);

                                    isExistMoveBlock = true;
                                    break;
                                }
                            }
                        }

                        if (targetCoordDic.ContainsKey(new Vector2(input.Coord.x, j)) == false)
                        {
                            List<Block> targetBlockList = new List<Block>();
                            targetBlockList.Add(input.CurrentBlock);
                            targetCoordDic.Add(new Vector2(input.Coord.x, j), targetBlockList);
                        }
                        else
                        {
                            var targetBlockList = targetCoordDic[new Vector2(input.Coord.x, j)];
                            targetBlockList.Add(input.CurrentBlock);
                        }

                        if (input.Coord != new Vector2(input.Coord.x, j))
                            isExistMoveBlock = true;

                        break;
                    }
                }
            }
        }

        // Nothing can move in this direction. The stuck check runs only when all MAX_TILE *
        // MAX_TILE cells hold blocks, and a full board that can still move another way returns
        // false without a popup.
        if (!isExistMoveBlock)
        {
            if (currentAllTileList.Count == MAX_TILE * MAX_TILE && CheckGameOverCondition() == true)
            {
                // Popup choice when stuck. Tutorial mode offers another chance. A largest block
                // below the stage or wave threshold offers auto-align. The first real stuck state
                // may offer an auto-align ad before the game-over alert. Once that alert has been
                // shown, the tutorial stage ends the game and other modes show the give-up popup.
                if (SceneSingleton<TutorialManager>.Instance.tutorialMode)
                {
                    SceneSingleton<GameManager>.Instance.ShowTutorialMoreChanceAlertPopup();
                }
                else 
                {
                    if(Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01
                        && SceneSingleton<BlockManager>.Instance.GetMaxBlockValue() < Config.STAGE1_MIN_TOWER_VALUE)
                    {
                        SceneSingleton<EventTrackingManager>.Instance.EventTileFullStage01(SceneSingleton<GameManager>.Instance.GetTotalTurns());
                        SceneSingleton<GameManager>.Instance.ShowAutoAlignAlertPopup();
                    }
                    else if (Singleton<GameModeManager>.Instance.CurrentGameMode != EGameMode.Stage_01
                        && SceneSingleton<BlockManager>.Instance.GetMaxBlockValue() < Config.WAVE_START_MIN_TOWER_VALUE)
                    {
                        SceneSingleton<EventTrackingManager>.Instance.EventTileFull(SceneSingleton<GameManager>.Instance.GetTotalTurns(), SceneSingleton<GameManager>.Instance.GetWaveIndex());
                        SceneSingleton<GameManager>.Instance.ShowAutoAlignAlertPopup();
                    }
                    else if (!SceneSingleton<GameManager>.Instance.isNotifyGameOverAlert)
                    {
                        SceneSingleton<EventTrackingManager>.Instance.EventTileFull(SceneSingleton<GameManager>.Instance.GetTotalTurns(), SceneSingleton<GameManager>.Instance.GetWaveIndex());

                        // The ad offer needs a mode other than Stage_01, no earlier auto-align
                        // alert, a current wave index below the config limit and no auto-align ad
                        // shown yet; otherwise the game-over alert is shown.
                        if (Singleton<GameModeManager>.Instance.CurrentGameMode != EGameMode.Stage_01 && SceneSingleton<GameManager>.Instance.isNotifyAutoAlignAlert == false
                            && SceneSingleton<GameManager>.Instance.GetCurrentZombieWaveData().Index < Config.AUTO_ALIGN_ADS_LIMIT_WAVE && SceneSingleton<GameManager>.Instance.alreadyShowAutoAlignAds == false)
                        {
                            SceneSingleton<GameManager>.Instance.ShowAutoAlignAdsAlertPopup();
                        }
                        else
                        {
                            SceneSingleton<GameManager>.Instance.ShowGameOverAlertPopup();
                        }
                    }
                    else
                    {
                        if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_Tutorial)
                        {
                            SceneSingleton<GameManager>.Instance.GameOver();
                        }
                        else
                        {
                            SceneSingleton<GameManager>.Instance.ShowGameGiveUpPopup();
                        }
                    }
                    
                }
                return false;
            }

            return false;
        }
        else
        {
            // Runs while the tiles still hold their pre-move blocks, before the loop below empties
            // them.
            SceneSingleton<GameManager>.Instance.MakeTileArchiveData();
        }

        // Every occupied tile is emptied without destroying its block, because the plan still
        // references those blocks for BlockManager.
        foreach (var tile in dicTiles.Values)
        {
            if (!tile.IsEmpty())
                tile.MakeEmpty();
        }

        // Passes the destination lists and merge results together; mergeTileDic keys are always
        // also keys of targetCoordDic.
        SceneSingleton<BlockManager>.Instance.MoveNMergeBlock(targetCoordDic, mergeTileDic);
        return true;
    }

    /// <summary>
    /// 결과 체크 밑 로직 처리
    /// </summary>
    public bool CheckGameSuccessCondition()
    {
        foreach (var v in dicTiles.Values)
        {
            if (v.IsEmpty())
                continue;

            if (v.CurrentBlock.Value == SceneSingleton<GameManager>.Instance.stageData.ClearValue)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first tile in dictionary order whose block equals ClearValue, or null, using the
    /// same test as CheckGameSuccessCondition.
    /// </summary>
    public Tile GetFinalTowerTile()
    {
        foreach (var v in dicTiles.Values)
        {
            if (v.IsEmpty())
                continue;

            if (v.CurrentBlock.Value == SceneSingleton<GameManager>.Instance.stageData.ClearValue)
            {
                return v;
            }
        }
        return null;
    }

    /// <summary>
    /// 게임 오버 Cycle
    /// </summary>
    public bool CheckGameOverCondition()
    {
        isGameOverState = false;
        foreach (var v in dicTiles.Values)
        {
            if (v.IsEmpty())
                continue;

            // A block at MaxTowerValue can never merge, so it is left out, matching CanMergeBlock.
            if (v.CurrentBlock.Value == SceneSingleton<GameManager>.Instance.stageData.MaxTowerValue)
                continue;

            Vector2 rightCoord = new Vector2(v.Coord.x + 1, v.Coord.y);
            if (dicTiles.ContainsKey(rightCoord))
            {
                Tile checkTile = dicTiles[rightCoord];
                if (!checkTile.IsEmpty())
                {
                    // Equal magnitudes merge when either side is positive (a double or a cancel),
                    // or when both are zombies below half of MaxTowerValue, the same limits
                    // CanMergeBlock uses. Two zero-valued blocks pass the magnitude test but fail
                    // this one.
                    if (Mathf.Abs(v.CurrentBlock.Value) == Mathf.Abs(checkTile.CurrentBlock.Value))
                    {
                        //하나라도 0보다 크거나, 합칠 수 있는 좀비 블록끼리면..
                        if (v.CurrentBlock.Value > 0 || checkTile.CurrentBlock.Value > 0
                            || (v.CurrentBlock.Value < 0 && Mathf.Abs(v.CurrentBlock.Value) < SceneSingleton<GameManager>.Instance.stageData.MaxTowerValue / 2))
                            return false;
                    }
                }
            }

            Vector2 topCoord = new Vector2(v.Coord.x, v.Coord.y + 1);
            if (dicTiles.ContainsKey(topCoord))
            {
                Tile checkTile = dicTiles[topCoord];
                if (!checkTile.IsEmpty())
                {
                    if (Mathf.Abs(v.CurrentBlock.Value) == Mathf.Abs(checkTile.CurrentBlock.Value))
                    {
                        //하나라도 0보다 크거나, 합칠 수 있는 좀비 블록끼리면..
                        if (v.CurrentBlock.Value > 0 || checkTile.CurrentBlock.Value > 0
                            || (v.CurrentBlock.Value < 0 && Mathf.Abs(v.CurrentBlock.Value) < SceneSingleton<GameManager>.Instance.stageData.MaxTowerValue / 2))
                            return false;
                    }
                }
            }
        }
        isGameOverState = true;
        return true;
    }

    /// <summary>
    /// Flattens the board into MAX_TILE * MAX_TILE values at index x * MAX_TILE + y, with the outer
    /// loop walking columns; tile (1, 2) lands at index 6. Empty tiles are written as 0, and so is
    /// any block whose value is 0.
    /// </summary>
    public List<int> SaveArchiveData()
    {
        int totalTile = MAX_TILE;
        List<int> archiveDatas = new List<int>();
        for (int i = 0; i < totalTile; i++)
        {
            for (int j = 0; j < totalTile; j++)
            {
                Tile tile = GetTile(new Vector2(i, j));
                if (tile == null)
                {
                    archiveDatas.Add(0);
                }
                else
                {
                    if (tile.IsEmpty())
                        archiveDatas.Add(0);
                    else
                        archiveDatas.Add(tile.CurrentBlock.Value);
                }
            }
        }

        return archiveDatas;
    }

    /// <summary>
    /// Rebuilds the board from a list in the SaveArchiveData layout. It reads indices up to
    /// MAX_TILE * MAX_TILE - 1, so a shorter list throws. Current blocks are pooled away first, so
    /// every nonzero entry gets a freshly created block.
    /// </summary>
    public void RestoreArchiveData(List<int> archiveData)
    {
        //기존에 흩어져있던 Tile 조각 다시 붙인다.
        foreach (var v in dicTiles.Values)
        {
            if (v.IsEmpty() == false)
            {
                GameObjectPool.Destroy(v.CurrentBlock.gameObject);
                v.MakeEmpty();
            }
        }

        int maxValue = 0;
        int totalTile = MAX_TILE;
        List<int> archiveDatas = new List<int>();
        for (int i = 0; i < totalTile; i++)
        {
            for (int j = 0; j < totalTile; j++)
            {
                int dataIndex = i * totalTile + j;
                int data = archiveData[dataIndex];

                Tile tile = GetTile(new Vector2(i, j));
                // 0 means empty; the tile was already emptied by the first loop.
                if (data == 0)
                {
                    tile.MakeEmpty();
                }
                else
                {
                    Block block = SceneSingleton<BlockManager>.Instance.CreateBlock(data);
                    if (block == null)
                    {
                        Debug.LogError("Fail to create block");
                        // A failed create leaves this tile empty while the rest of the board still
                        // restores.
                        continue;
                    }

                    // maxValue starts at 0, so only positive values raise it; an all-zombie board
                    // passes 0 to SetBlockCreatedInPlay after the loops.
                    maxValue = Mathf.Max(maxValue, block.Value);
                    // Registers a build_tower key for the value and for each halving down to 2, so
                    // 16 gives 16, 8, 4 and 2. Negative zombie values register nothing.
                    for (int value = block.Value; value > 1; value /= 2)
                    {
                        //PassiveCondition Key 생성
                        Singleton<MissionManager>.Instance.AddPassiveConditionKey("build_tower", value.ToString());
                    }

                    block.transform.localPosition = tile.transform.localPosition;
                    tile.SetBlock(block);
                }
            }
        }

        //★★★ 경우에 따른 Reset기능
        SceneSingleton<BlockManager>.Instance.SetBlockCreatedInPlay(maxValue);
    }

    /// <summary>
    /// Turns tower-selection markers on or off. Empty tiles follow enable. When enabling, occupied
    /// tiles are marked only for the constructor item, and only when their block equals the current
    /// largest block value or is a zombie; the hammer and other items leave occupied tiles
    /// unmarked. When disabling, every block's marker is turned off.
    /// </summary>
    public void SetTowerSelectUI(EItemType itemType, bool enable)
    {
        foreach (var v in dicTiles.Values)
        {
            if (v.IsEmpty() == true)
            {
                v.SetTowerSelectUI(enable);
            }
            else if (enable == true)
            {
                if (itemType == EItemType.Item_Constructor)
                {
                    if (v.CurrentBlock.Value == SceneSingleton<BlockManager>.Instance.GetMaxBlockValue()
                        || v.CurrentBlock.Value < 0)
                        v.CurrentBlock.SetTowerSelectUI(enable);
                }
                else if (itemType == EItemType.Item_Hammer)
                {
                }
            }
            else
            {
                v.CurrentBlock.SetTowerSelectUI(enable);
            }
        }
    }

    /// <summary>
    /// Removes every positive block of value 4 or less. If that empties the board, two random
    /// blocks are placed on random empty tiles so play can continue, and then the game-over flag is
    /// recomputed.
    /// </summary>
    public void ClearAllLowBlocks()
    {
        foreach (var v in dicTiles.Values)
        {
            if (v.IsEmpty() == false && v.CurrentBlock.Value <= 4 && v.CurrentBlock.Value > 0)
            {
                GameObjectPool.Destroy(v.CurrentBlock.gameObject);
                v.MakeEmpty();
            }
        }

        if (GetEmptyTileList().Count == MAX_TILE * MAX_TILE)
        {
            for (int i = 0; i < 2; i++)
            {
                // The board is fully empty here, so the first pick has all MAX_TILE * MAX_TILE
                // tiles to choose from.
                Tile emptyTile = GetEmptyTile();
                Block block = SceneSingleton<BlockManager>.Instance.CreateRandomBlock();
                block.transform.localPosition = emptyTile.transform.localPosition;
                emptyTile.SetBlock(block);
            }
        }

        // Only refreshes isGameOverState; the return value is not used here.
        CheckGameOverCondition();
    }

    /// <summary>
    /// Removes every block of value 0 or below, that is zombies and zero-valued building blocks. If
    /// nothing is left, it refills two random blocks, logging and skipping any failed pick, then
    /// refreshes the game-over flag.
    /// </summary>
    public void ClearAllZombieBlocks()
    {
        foreach (var v in dicTiles.Values)
        {
            if (v.IsEmpty() == false && v.CurrentBlock.Value <= 0)
            {
                GameObjectPool.Destroy(v.CurrentBlock.gameObject);
                v.MakeEmpty();
            }
        }

        bool isAllEmpty = true;
        foreach (var v in dicTiles.Values)
        {
            if (v.IsEmpty() == false)
            {
                isAllEmpty = false;
                break;
            }
        }

        if (isAllEmpty == true)
        {
            for (int i = 0; i < 2; i++)
            {
                Tile emptyTile = GetEmptyTile();
                if (emptyTile == null)
                {
                    Debug.Log("Not Exist Empty Tile!!");
                    continue;
                }

                Block block = SceneSingleton<BlockManager>.Instance.CreateRandomBlock();
                if (block == null)
                {
                    Debug.Log("Fail to create Random block");
                    continue;
                }

                block.transform.localPosition = emptyTile.transform.localPosition;
                emptyTile.SetBlock(block);
            }
        }

        CheckGameOverCondition();
    }


    /// <summary>
    /// Advances each zero-valued block that has a DestoryBuildingBlock component by one turn. The
    /// TowerTurnHP tests run in order: at DESTORY_TOWER_RESTORE_TURNS - 1 the building animation
    /// starts, at 1 the building completes, at 0 or below the block is destroyed with an effect and
    /// sound, and otherwise HP just drops. With a restore count of 4 and HP 3, successive calls
    /// show the animation (HP 2), decrement (1), complete (0), then destroy.
    /// </summary>
    public void ClearOrDecreaseHpDestoryBuildingLowBlocks()
    {
        foreach (var v in dicTiles.Values)
        {
            if (v.IsEmpty() == false && v.CurrentBlock.Value == 0)
            {
                DestoryBuildingBlock destoryBlock = v.CurrentBlock.GetComponent<DestoryBuildingBlock>();
                if (destoryBlock != null)
                {
                    //n회의 턴 동안 타워 생성불가 타워인 경우 
                    //첫 번째, 마지막으로 처리
                    if (destoryBlock.TowerTurnHP == Config.DESTORY_TOWER_RESTORE_TURNS - 1)
                    {
                        destoryBlock.ShowBuildingAnimationObject();
                        destoryBlock.DecreaseHP();
                    }
                    else if(destoryBlock.TowerTurnHP == 1)
                    {
                        destoryBlock.CompleteBuildingObject();
                        destoryBlock.DecreaseHP();
                    }
                    else if (destoryBlock.TowerTurnHP <= 0)
                    {
                        // The value is read before the block goes back to the pool because the
                        // destroy effect needs it afterwards.
                        int value = v.CurrentBlock.Value;
                        GameObjectPool.Destroy(v.CurrentBlock.gameObject);
                        v.MakeEmpty();

                        SceneSingleton<EffectManager>.Instance.BlockDestroyEffect(v.transform.position, value);
                        GameSceneSound.Instance.PlaySound(EGameSceneSound.DestroyTower);
                    }
                    else
                    {
                        destoryBlock.DecreaseHP();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tile에 블록(타워) 있는 상태에서 낚시기를 사용하는 경우 
    /// </summary>
    public bool CanUseContructTower()
    {
        bool enableConstructItem = false;

        if (dicTiles == null)
            return false;

        foreach (var v in dicTiles.Values)
        {
            //타일에 블록이 존재하는 경우
            if (v.IsEmpty() == false && v.CurrentBlock.Value != SceneSingleton<BlockManager>.Instance.GetMaxBlockValue() &&
                v.CurrentBlock.Value > 0)
            {
                enableConstructItem = true;
                break;
            }
        }

        return enableConstructItem;
    }

    /// <summary>
    /// The cleaner needs a positive block above 4 to survive and at least one positive block from 1
    /// to 4 to remove, so blocks 2 and 4 give false while 2 and 8 give true. Zombies never raise
    /// maxBlockValue because it starts at 0.
    /// </summary>
    public bool CanUseCleaner()
    {
        bool canUseCleaner = false;

        if (dicTiles == null)
            return false;

        int maxBlockValue = 0;
        foreach (var v in dicTiles.Values)
        {
            if (v.IsEmpty() == false && v.CurrentBlock.Value > maxBlockValue)
            {
                maxBlockValue = v.CurrentBlock.Value;
            }
        }

        if (maxBlockValue <= 4)
            return false;

        foreach (var v in dicTiles.Values)
        {
            if (v.IsEmpty() == false && v.CurrentBlock.Value <= 4 && v.CurrentBlock.Value > 0)
            {
                canUseCleaner = true;
                break;
            }
        }

        return canUseCleaner;
    }

    /// <summary>
    /// True when any block has value 0 or below, the same set ClearAllZombieBlocks removes.
    /// </summary>
    public bool CanUseVaccine()
    {
        bool canUseVaccine = false;

        if (dicTiles == null)
            return false;

        foreach (var v in dicTiles.Values)
        {
            if (v.IsEmpty() == false && v.CurrentBlock.Value <= 0)
            {
                canUseVaccine = true;
                break;
            }
        }

        return canUseVaccine;
    }

    /// <summary>
    /// Re-lays every block in descending value along a snake path: row 0 runs left to right from
    /// (0, 0), row 1 runs right to left from (3, 1), and so on. Values 16, 8, 4, 2, 2 end at (0,0),
    /// (1,0), (2,0), (3,0) and (3,1).
    /// </summary>
    public void AutoAlignBlock()
    {
        // The snapshot is taken before the blocks are destroyed below. SortDecrease then orders
        // positives, then zeros (empty cells), then zombie values, so zombies land on the last
        // cells of the path, ending at (0, 3).
        List<int> datas = SaveArchiveData();

        //Block 2048 -> 1024
        datas.Sort(SortDecrease);

        foreach (var v in dicTiles.Values)
        {
            if (v.IsEmpty() == false)
            {
                GameObjectPool.Destroy(v.CurrentBlock.gameObject);
                v.MakeEmpty();
            }
        }

        // Odd rows mirror the column as MAX_TILE - 1 - j.
        int intervalX = MAX_TILE - 1;
        int maxValue = 0;
        for (int i = 0; i < MAX_TILE; i++)
        {
            for (int j = 0; j < MAX_TILE; j++)
            {
                // Here dataIndex is the position along the snake path, not the SaveArchiveData
                // layout, because the list has already been sorted.
                int dataIndex = i * MAX_TILE + j;
                int data = datas[dataIndex];

                Tile tile = null;
                if (i % 2 == 0)
                {
                    tile = GetTile(new Vector2(j, i));
                }
                else
                {
                    tile = GetTile(new Vector2(intervalX - j, i));
                }

                if (data == 0)
                {
                    tile.MakeEmpty();
                }
                else
                {
                    Block block = SceneSingleton<BlockManager>.Instance.CreateBlock(data);
                    if (block == null)
                    {
                        Debug.LogError("Fail to create block");
                        continue;
                    }
                    maxValue = Mathf.Max(maxValue, block.Value);

                    block.transform.localPosition = tile.transform.localPosition;
                    tile.SetBlock(block);
                }
            }
        }
    }

    /// <summary>
    /// Orders tiles by row (Coord.y) ascending for vertical moves; tiles in one column never share
    /// a row, so no ties occur there.
    /// </summary>
    static int SortRow(Tile a, Tile b)
    {
        var aRow = (int)a.Coord.y;
        var bRow = (int)b.Coord.y;

        if (aRow < bRow) return -1;
        else if (aRow > bRow) return 1;
        else return 0;
    }

    /// <summary>
    /// Orders tiles by column (Coord.x) ascending for horizontal moves; tiles in one row have
    /// distinct columns.
    /// </summary>
    static int SortCol(Tile a, Tile b)
    {
        var aCol = (int)a.Coord.x;
        var bCol = (int)b.Coord.x;

        if (aCol < bCol) return -1;
        else if (aCol > bCol) return 1;
        else return 0;
    }

    /// <summary>
    /// Comparator for descending integers, used by AutoAlignBlock so the largest values come first.
    /// </summary>
    static int SortDecrease(int a, int b)
    {
        if (a < b) return 1;
        else if (a > b) return -1;
        else return 0;
    }
}
