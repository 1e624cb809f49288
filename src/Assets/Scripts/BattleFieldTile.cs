/*
 * Keeps the list of zombies standing on one battlefield grid cell, along with the cell's column
 * and row. Callers add and remove zombies explicitly. Each frame, Update also drops any zombie
 * whose HP is zero or below or whose GameObject is inactive.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleFieldTile : MonoBehaviour
{
    [SerializeField]
    private Vector2 coord;
    public Vector2 Coord { get { return coord; } }
    [SerializeField]
    private List<Zombie> zombieList; 
    public List<Zombie> ZombiesOnTile { get { return zombieList; } } 

    void Awake() 
    {
        zombieList = new List<Zombie>();
    }
    void Start()
    {
    }

    void Update() 
    {
        // Removing an item shifts the later items down one index, so i-- makes the next pass
        // recheck the same index and no zombie is skipped.
        for( var i = 0; i < zombieList.Count; i++ ) {
            var zombie = zombieList[i];
            if( zombie.HP <= 0 ) {
                zombieList.Remove( zombie );
                i--;
                continue;
            }
            // 파괴되어 화면에 보이지 타일에 존재하고 있던 경우 삭제.
            if( !zombie.gameObject.activeSelf ) {
                zombieList.Remove( zombie );
                i--;
            }
        }
    }

    public void SetCoord( int col, int row ) 
    {
        this.coord = new Vector2( (float)col, (float)row );
    }

    public void RemoveZombie( Zombie zombie ) 
    {
        if( zombieList.Contains( zombie ) ) {
            zombieList.Remove( zombie );
        }
    }
    public void AddZombie( Zombie zombie ) 
    {
        if( !zombieList.Contains( zombie ) ) {
            zombieList.Add( zombie );
        }
    }

    public void ClearAllZombie() 
    {
        zombieList.Clear();
    }
}
