/*
 * Drives one board cell that can hold a Block: it tracks the block and its grid coordinate, tints
 * the plate, and keeps links to battlefield tiles. Placing an attacking block starts a per-frame
 * loop over three ZombieManager lists, and the block attacks the first live zombie in range in
 * each list. A separate coroutine draws the range circle with a LineRenderer and fades it out. The
 * radius is the tower's range times PassiveData.ATTACK_RANGE, and times 1.5 in Stage_01.
 */
using ArabicSupport;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Tile : MonoBehaviour
{
    [SerializeField]
    private Block currentBlock;
    
    [SerializeField]
    private Vector2 coord;

    [SerializeField]
    private List<BattleFieldTile> linkedBattleFieldTileList;

    public MeshRenderer plateMeshRender;
    public List<Material> materialList;
    private Material attackRangeMaterial;
    protected readonly Color colorTile = Color.white;
    /// <summary>
    /// Darker tint applied by SetTowerSelectUI(true); colorTile restores the plain plate.
    /// </summary>
    protected readonly Color colorDisableTile = new Color(0.38431373f, 0.4117647f, 0.07450981f);
    public List<BattleFieldTile> LinkedBattleFieldTiles
    {
        get { return linkedBattleFieldTileList; }
    }

    public Vector2 Coord
    {
        get { return coord; }
    }

    public Block CurrentBlock
    {
        get { return currentBlock; }
    }

    /// <summary>
    /// The link list is created here, so AddBattleFieldTile depends on Awake having run first.
    /// </summary>
    private void Awake()
    {
        linkedBattleFieldTileList = new List<BattleFieldTile>();
    }

    /// <summary>
    /// Picks the plate material by game mode. Stage_01 uses entry 0, Stage_03 uses entry 2, and
    /// Stage_02 and every other mode use entry 1, so Stage_03 needs at least three entries in the
    /// list.
    /// </summary>
    private void OnEnable()
    {
        if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01)
        {
            plateMeshRender.material = materialList[0];
        }
        else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_02)
        {
            plateMeshRender.material = materialList[1];
        }
        else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_03)
        {
            plateMeshRender.material = materialList[2];
        }
        else
        {
            plateMeshRender.material = materialList[1];
        }

        // Reading .material gives this renderer its own material instance, so the tint changes
        // only this tile; each enable resets it to white.
        plateMeshRender.material.color = colorTile;
    }

    private void Update()
    {
    }

    public void SetCoord(int col, int row)
    {
        coord = new Vector2(col, row);
    }

    public bool IsEmpty()
    {
        if (currentBlock == null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The block is cleared before the draw call, so the range coroutine finds no block and hides
    /// the line instead of drawing it.
    /// </summary>
    public void MakeEmpty()
    {
        currentBlock = null;
        DrawAttackRange(0.3f);
    }

    /// <summary>
    /// block must not be null, since CanAttack is read at once. Stopping before starting keeps at
    /// most one attack loop per tile; that loop ends by itself once the tile's block is null or
    /// cannot attack.
    /// </summary>
    public void SetBlock(Block block)
    {
        currentBlock = block;
        
        if (currentBlock.CanAttack)
        {
            StopCoroutine(nameof(ZombieAttackCoroutine));
            StartCoroutine(nameof(ZombieAttackCoroutine));
            block.DestoryTowerSleepEffect();
        }
        else
        {
            // A non-attacking block only stops any loop left over from the previous block.
            StopCoroutine(nameof(ZombieAttackCoroutine));
            block.DestoryTowerSleepEffect();
        }
   
        block.SetCoord(coord);
    }

    /// <summary>
    /// Skips duplicates, so each battlefield tile appears at most once in the list.
    /// </summary>
    public void AddBattleFieldTile(BattleFieldTile battleFieldTile)
    {
        if (!linkedBattleFieldTileList.Contains(battleFieldTile))
        {
            linkedBattleFieldTileList.Add(battleFieldTile);
        }
    }

    public void SetTowerSelectUI(bool enable)
    {
        if (!enable)
        {
            plateMeshRender.material.color = colorTile;
        }
        else
        {
            plateMeshRender.material.color = colorDisableTile;
        }

    }

    /// <summary>
    /// Restarts the circle. The time in seconds is boxed and passed by name, and sets how long the
    /// fade takes.
    /// </summary>
    public void DrawAttackRange(float time)
    {
        StopCoroutine(nameof(DrawAttackRangeCoroutine));
        StartCoroutine(nameof(DrawAttackRangeCoroutine), time);
    }

    public void StopDrawAttackRangeCoroutine()
    {
        StopCoroutine(nameof(DrawAttackRangeCoroutine));
    }

    /// <summary>
    /// Adds a LineRenderer if none exists, so there is always one to disable; it stays hidden until
    /// the next draw turns it on again.
    /// </summary>
    public void HideAttackRange()
    {
        StopCoroutine(nameof(DrawAttackRangeCoroutine));

        LineRenderer lineRenderer = GetComponent<LineRenderer>();

        if (lineRenderer == null)
        {
            lineRenderer = gameObject.AddComponent<LineRenderer>();
        }

        lineRenderer.enabled = false;
    }

    IEnumerator DrawAttackRangeCoroutine(object obj)
    {
        float time = (float)obj;

        // create line renderer component
        LineRenderer lineRenderer = GetComponent<LineRenderer>();

        if (lineRenderer == null)
        {
            lineRenderer = gameObject.AddComponent<LineRenderer>();
        }

        // With no block there is nothing to draw, so the line is hidden and the coroutine ends.
        if (currentBlock == null)
        {
            lineRenderer.enabled = false;
            yield break;
        }

        lineRenderer.enabled = true;

        // determines the smoothness of the curve
        // set circle precision value
        float circlePrecision = 0.1f;

        // set number of points to show inside circle
        float pointsNumber = (2 * Mathf.PI) / circlePrecision;


        // set line renderer material
        if (attackRangeMaterial == null)
            attackRangeMaterial = new Material(Shader.Find("Particles/Additive"));
        lineRenderer.material = attackRangeMaterial;

        // set line color
        Color blockColor = new Color(1.0f, 1.0f, 1.0f, 0.3f);
        Color tailColor = new Color(1.0f, 1.0f, 1.0f, 0f);

        // set line width
        lineRenderer.startWidth = 0.01f;
        lineRenderer.endWidth = 0.01f;

        // set position count
        lineRenderer.positionCount = (int)pointsNumber;
        lineRenderer.startColor = blockColor;
        lineRenderer.endColor = blockColor;
        lineRenderer.loop = true;
        // draw shape
        int positionCount = 0;
        // Example: AttackRange 2 with ATTACK_RANGE 1.0 gives 2, and Stage_01 raises it to 3.
        float radius = currentBlock.TowerData.AttackRange * PassiveData.ATTACK_RANGE;

        // 스테이지 1은 사거리 x 1.5
        if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01)
        {
            radius *= 1.5f;
        }

        // Steps 0.1 radians around the tile in the XZ plane. 2π/0.1 is about 62.8, so
        // positionCount is 62 while the loop yields about 63 points; the guard drops any point
        // past the count, and loop closes the circle.
        for (float i = 0; i < 2 * Mathf.PI; i = i + circlePrecision)
        {
            // determine x and y points
            float xPos = (radius * Mathf.Cos(i));
            float yPos = (radius * Mathf.Sin(i));

            // combine them in a Vector3
            Vector3 circlePos = transform.position + new Vector3(xPos, 0f, yPos);

            // create circle
            if (positionCount < lineRenderer.positionCount)
            {
                lineRenderer.SetPosition(positionCount, circlePos);
            }

            positionCount++;
        }

        var timer = 0.0f;

        // Fades alpha from 0.3 to 0 over time seconds. On the last pass timer/time is at least 1,
        // and Lerp clamps, so the tail color is reached. The line stays enabled but transparent.
        while (timer < time)
        {
            timer += Time.deltaTime;
            var tempColor = Color.Lerp(blockColor, tailColor, timer / time);

            lineRenderer.startColor = tempColor;
            lineRenderer.endColor = tempColor;
            yield return null;
        }

        // set line color
        if (lineRenderer != null)
        {
            // Also covers time at or below zero, where the fade loop never runs.
            lineRenderer.startColor = tailColor;
            lineRenderer.endColor = tailColor;
        }
        yield return null;
    }

    /// <summary>
    /// Runs once per frame while the tile's block exists and can attack. The radius is recomputed
    /// on every pass, so changes to PassiveData.ATTACK_RANGE or to the block take effect at once.
    /// </summary>
    IEnumerator ZombieAttackCoroutine()
    {
        ZombieManager zombieManager = SceneSingleton<ZombieManager>.Instance;
        SkillManager skillManager = SceneSingleton<SkillManager>.Instance;
        float radius;

        while (currentBlock != null && currentBlock.CanAttack)
        {
            radius = currentBlock.TowerData.AttackRange * PassiveData.ATTACK_RANGE;

            // 스테이지 1은 사거리 x 1.5
            if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01)
            {
                radius *= 1.5f;
            }

            // Each list is scanned in order and stops at its first live zombie in range, so one
            // frame can make up to three Attack calls, one per list. A true result flashes the
            // range circle for 0.2 seconds.
            for (int i = 0; i < zombieManager.ZombiesOnWaveList.Count; i++)
            {
                var zombie = zombieManager.ZombiesOnWaveList[i];
                float distance = Vector3.Distance(transform.position, zombie.transform.position);

                if (zombie.status == Zombie.EZombieStatus.Live && currentBlock != null && distance <= radius)
                {
                    bool isAtkBlock = currentBlock.Attack(zombie);

                    if (isAtkBlock)
                    {
                        DrawAttackRange(0.2f);
                    }

                    break;
                }
            }

            for (int i = 0; i < zombieManager.InfectedOnWaveList.Count; i++)
            {
                var zombie = zombieManager.InfectedOnWaveList[i];
                float distance = Vector3.Distance(transform.position, zombie.transform.position);

                if (zombie.status == Zombie.EZombieStatus.Live && currentBlock != null && distance <= radius)
                {
                    bool isAtkBlock = currentBlock.Attack(zombie);

                    if (isAtkBlock)
                    {
                        DrawAttackRange(0.2f);
                    }

                    break;
                }
            }

            for (int i = 0; i < zombieManager.ZombiesOnOuter.Count; i++)
            {
                var zombie = zombieManager.ZombiesOnOuter[i];
                float distance = Vector3.Distance(transform.position, zombie.transform.position);

                if (zombie.status == Zombie.EZombieStatus.Live && currentBlock != null && distance <= radius)
                {
                    bool isAtkBlock = currentBlock.Attack(zombie);

                    if (isAtkBlock)
                    {
                        DrawAttackRange(0.2f);
                    }

                    break;
                }
            }

            yield return null;
        }
    }
}
