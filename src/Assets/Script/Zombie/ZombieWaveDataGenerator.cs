/*
 * Builds a wave's zombie list from an HP budget equal to total turns times a fixed tower damage of
 * 7 times the wave's balance. Zombie types are sorted from highest Hp down and packed greedily
 * into the budget, skipping types that have an item or option. The picks are shuffled and set on
 * the wave, which is changed in place and returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ZombieWaveDataGenerator
{
    private static readonly int towerDamage = 7;

    public static ZombieWaveData GeneratorZombieWaveData(ZombieWaveData zombieWaveData)
    {
        // result is the same object as the argument, so the caller's wave gets the new list.
        var result = zombieWaveData;
        var totalHp = Mathf.FloorToInt(SceneSingleton<GameManager>.Instance.GetTotalTurns() * towerDamage *
                                       zombieWaveData.Balance);
        var tempZombieDataList = Singleton<GameDataManager>.Instance.GetAllZombieDataList();
        
        tempZombieDataList.Sort((a, b) =>
        {
            // Equal Hp values also return 1, so zombies with the same Hp end up in no fixed order.
            return a.Hp <= b.Hp ? 1 : -1;
        });
        List<ZombieIndexCount> resultList = new List<ZombieIndexCount>();
        for (int i = 0; i < tempZombieDataList.Count; i++)
        {
            var zombieData = tempZombieDataList[i];
            if (!string.IsNullOrEmpty(zombieData.Item))
            {
                continue;
            }
            if (!string.IsNullOrEmpty(zombieData.Option))
            {
                continue;
            }
            // The list is in descending order, so the first Hp of 0 is followed only by zero or
            // negative values, and the loop stops before any division by zero.
            if (zombieData.Hp == 0)
            {
                break;
            }
            if (zombieData.Hp > totalHp)
            {
                continue;
            }

            // Greedy packing: a budget of 250 with Hp 100 gives 2 of that type, leaving 50. A next
            // type with Hp 30 then gives 1, leaving 20. Any budget left below the smallest Hp is
            // dropped.
            var count = totalHp / zombieData.Hp;
            totalHp = totalHp % zombieData.Hp;
            
            var data = new ZombieIndexCount(zombieData.Index, count);
            resultList.Add(data);
        }
        
        // Sorting by a random key per element shuffles the order of the picks.
        resultList = resultList.OrderBy(data => UnityEngine.Random.value).ToList();

        result.WaveDataList = resultList;
        return result;
    }

    /// <summary>
    /// Returns the same budget formula as GeneratorZombieWaveData, without building a list.
    /// </summary>
    public static int GeneratorZombieHpFromWaveData(ZombieWaveData zombieWaveData)
    {
        return Mathf.FloorToInt(SceneSingleton<GameManager>.Instance.GetTotalTurns() * towerDamage *
                                zombieWaveData.Balance);
    }
}
