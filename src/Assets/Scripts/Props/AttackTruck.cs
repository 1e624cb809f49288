/*
 * Every 0.1 s of real time while enabled, kills each live outer-ring zombie within 2.5 local units
 * and plays a single shot sound and effect on any tick that killed at least one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using BezierSolution;



public class AttackTruck : MonoBehaviour
{

    public GameObject bulletPosObject;   //총알 나가는 지점

    bool enableAnimation;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnEnable()
    {
        //ShuT Bullet Start
        enableAnimation = true;
        // The loop keeps running until OnDisable clears enableAnimation; it then ends at the next
        // 0.1 s check.
        StartCoroutine(ShotBulletCoroutine());
    }

    void OnDisable()
    {
        //ShuT Bullet Stop
        enableAnimation = false;
    }


    public IEnumerator ShotBulletCoroutine()
    {
        List<Zombie> listZombie;
        bool existZombieOnShotRange;

        while (enableAnimation)
        {
            listZombie = SceneSingleton<ZombieManager>.Instance.ZombiesOnOuter;

            existZombieOnShotRange = false;

            foreach (Zombie zombie in listZombie)
            {
                // Distance is measured between localPosition values, not world positions.
                float dist = (Vector3.Distance(zombie.transform.localPosition, this.gameObject.transform.localPosition));
                Debug.Log("[DISTANCE] = " + dist);
                if (dist < 2.5 && zombie.status == Zombie.EZombieStatus.Live)
                {
                    zombie.HP = 0;
                    zombie.killbySkill = true;
                    zombie.Kill();

                    existZombieOnShotRange = true;
                }

            }

            if (existZombieOnShotRange == true)
            {
                GameSceneSound.Instance.PlaySound(EGameSceneSound.ShotRiffle);
                SceneSingleton<EffectManager>.Instance.RiffleShotEffect(bulletPosObject.transform.position, this.gameObject.transform.forward);

                SceneSingleton<EffectManager>.Instance.GunSmokeEffect(bulletPosObject.transform.position);
            }

            // Realtime waiting keeps the firing rate independent of Time.timeScale.
            yield return new WaitForSecondsRealtime(0.1f);
        }

    }
}
