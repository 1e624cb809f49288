/*
 * Drives a block for a destroyed tower that is rebuilt over several turns. Each enable resets the
 * turn counter to Config.DESTORY_TOWER_RESTORE_TURNS, hides every building visual and rolls
 * whether the rebuilt tower will be worth 2 or 4. The merge effect plays the destruction effects,
 * blinks the plate, then shows the tower object and the construction gauge. DecreaseHP advances
 * the gauge one step per call, and CompleteBuildingObject shows the building that matches the
 * rolled value.
 */
using UnityEngine;
using System.Collections;

public class DestoryBuildingBlock : Block {

    public GameObject animationParentObject;
    public GameObject buildingAnimationObject;
    public GameObject towerObject;
    public GameObject building2Object;
    public GameObject building4Object;
	
    private int towerTurnHP;
    public int TowerTurnHP{ get{ return towerTurnHP; } }
    
    /// <summary>
    /// Overwritten by the roll in OnEnable.
    /// </summary>
    private int afterRandomTowerValue = Config.DESTORY_TOWER_RESTORE_TURNS;
    public int BuildingTowerValue{ get{ return afterRandomTowerValue; } }
    
    public ConstructionGauge constructionGauge;
    protected void OnEnable() {
        base.OnEnable();

        towerTurnHP = Config.DESTORY_TOWER_RESTORE_TURNS;
        towerObject.SetActive( false );
        buildingAnimationObject.SetActive( false );
        building2Object.SetActive( false );
        building4Object.SetActive( false );
        constructionGauge.gameObject.SetActive( false );
        constructionGauge.SetStep( 0 );

        // 타워를 파괴하면 2, 4 중 하나의 값이 결정. 2, 4의 비율은 Config를 참조한다.
        var ratioWeightSum = Config.BLOCK_RATIO_VALUE_2 + Config.BLOCK_RATIO_VALUE_4;
        // Random.Range with int arguments excludes the maximum. With weights 3 and 1 the sum is 4,
        // so rolls 0 to 2 give 2 and a roll of 3 gives 4, which is 75% and 25%.
        var randomWeight = Random.Range( 0, ratioWeightSum );
        if( randomWeight < Config.BLOCK_RATIO_VALUE_2 ) {
            afterRandomTowerValue = 2;
        } else {
            afterRandomTowerValue = 4;
        }
    }

    public void DecreaseHP() 
    {
        towerTurnHP--;
        // The gauge step counts the turns used so far. With 3 restore turns, the first call leaves
        // HP at 2 and sets step 1.
        constructionGauge.SetStep( Config.DESTORY_TOWER_RESTORE_TURNS - towerTurnHP );
    }
    public override IEnumerator ZombieMergeEffectCoroutine(object obj)
    {
        this.towerObject.SetActive( false );
        this.buildingAnimationObject.SetActive( false );

        // 파괴되는 좀비 타워 수치 
        var zombieTowerValue = (int)obj;

        // 블록이 터지는 이펙트
        SceneSingleton<EffectManager>.Instance.BlockDestroyEffect( this.gameObject.transform.position, zombieTowerValue );
        // The burst effect gets the signed value, but the prefab lookup uses its magnitude.
        zombieTowerValue = Mathf.Abs( zombieTowerValue );
        // 좀비 타워값에 맞는 이펙트 생성 확인
        var effectPrefab = SceneSingleton<EffectManager>.Instance.GetDestoryBuildingObjectEffectPrefab( zombieTowerValue );
        DestoryBuildingObjectEffect effect = null;
        if( effectPrefab != null ) {
            var effectObj = GameObjectPool.Instantiate( effectPrefab );
            effectObj.transform.parent = this.animationParentObject.transform;
            effectObj.transform.localPosition = Vector3.zero;
            effectObj.transform.localScale = Vector3.one;
            
            effect = effectObj.GetComponent<DestoryBuildingObjectEffect>();
            if( effect != null ) {
                effect.PlayEffect();
            }
        }

        // Five 0.2 s blink cycles, 1 s in all, before the tower and gauge appear.
        for( int i = 0; i < 5; i++ ) 
        {
            this.plateMeshRender.material.color = colorZombie;
            yield return new WaitForSeconds(0.1f);

            this.plateMeshRender.material.color = colorTower;
            yield return new WaitForSeconds(0.1f);
        }
        GameSceneSound.Instance.PlaySound( EGameSceneSound.DestroyTower );
        
        this.towerObject.SetActive( true );
        this.constructionGauge.gameObject.SetActive( true );
        if( effect != null ) {
            GameObjectPool.Destroy( effect.gameObject );
        }
        yield return null;
    }
    
    public void CompleteBuildingObject() 
    {
        towerObject.SetActive( false );
        building2Object.SetActive( false );
        building4Object.SetActive( false );

        if( afterRandomTowerValue == 2 ) {
            building2Object.SetActive( true );
        } else {
            building4Object.SetActive( true );
        }
    }
    public void ShowBuildingAnimationObject() 
    {
        buildingAnimationObject.SetActive( true );
    }
}
