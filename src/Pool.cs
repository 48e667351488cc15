/*
 * Provides a scene-wide object pool on top of PoolBase, keyed by strings built from eTypePool
 * member names. The instance is found lazily with FindObjectOfType, and the static Element and
 * RocketMissile helpers return null when no Pool exists in the scene. Init is a coroutine: it
 * clears poolList, destroys the child objects, waits one frame, registers each key with a number,
 * then calls CopyToSerializedList. Start calls CreatePool, initializes every IInit component among
 * the children, then calls ReadFromSerializedList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Pool : PoolBase
{

    /// <summary>
    /// The trailing numbers match each member's integer value, counting None as 0. shot_granate_dcr
    /// is an alias with the same value as Dump_Explosion_Dcr, so the two compare equal.
    /// </summary>
    public enum eTypePool
    {
        None,
        Bullet,//1
        Missile_1,//2
        Boom_Enemy_Dcr,//3
        Boom_Rocket_Dcr,//4
        Ololololololo,//5
        RocketSmoke,//6
        Bike_OBS,//7
        Carriage_OBS,//8
        Jeep_OBS,//9
        Passenger_Obs,//10
        Car_5_OBS,//11
        Shoot_Scrap_Dcr,//12
        Health_Booster_Reward,//13
        Rocket_Booster_Reward,//14
        Oil_Booster_Reward,//15
        Wheel_Scrap_Obs,//16
        LowHP_Scrap_Obs,//17
        Box_Scrap_Obs,//18
        Boom_Box_dcr,//19
        Boom_Mine_dcr,//20
        rust1_car_pool,//21
        Granade,//22
        Bomb,//23
        Baggy_Scrap_Obs,//24
        Missile_2,//25
        Missile_3,//26
        Missile_4,//27
        Missile_5,//28
        Shoot_Spark_1,//29
        Shoot_Spark_2,//30
        Shoot_Spark_3,//31
        Shoot_Spark_4,//32
        Sleeve,//33
        boom_big_dcr,//34
        boom_boom_dcr,//35
        boom_barrel_dcr,//36
        boom_box_dcr_1,//37
        Health_Booster_On,//38
        Rocket_Booster_On,//39
        Oil_Booster_On,//40
        Car_6_OBS,//41
        Bomb_enemy,//42
        Truck_OBS,//43
        Tank_OBS,//44
        Bullet_shot,//45 
        Bullet_shotgun,//46 
        Car_7_OBS,//47
        Ram_efc,//48
        boom_missile_dcr,//49
        boom_start_dcr,//50
        Car_8_OBS,//51
        boom_car_dcr,//52
        boom_kamikaze_dcr,//53
        Boom_Mine_Ttutorial_dcr,//54
        Car_9_scrap,//55
        Dump_Explosion_Dcr,//56
        shot_granate_dcr = Dump_Explosion_Dcr//56
    }

    [SerializeField]
    private bool initialize;
    private static Pool _instance;
    private bool generated;

    /// <summary>
    /// Caches the first Pool found in the scene. When none exists it stays null and the scene is
    /// searched again on each access. The setter replaces the cached instance.
    /// </summary>
    public static Pool instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<Pool>();
            }
            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    public static IEnumerator Init(GameObject gameObject)
    {
        instance.poolList.Clear();
        // Destroy is deferred to the end of the frame, so childCount stays fixed while this loop
        // runs and each index still refers to a child.
        for(int i = 0; i < instance.transform.childCount;i ++)
        {
            Destroy(instance.transform.GetChild(i).gameObject);
        }
        // Waiting one frame lets the destroyed children be removed before registration starts.
        yield return null;
        // Keys are the enum member names from ToString, so renaming a member changes the key
        // registered here.
        instance.Add(Pool.eTypePool.Bullet.ToString(), 25);
        instance.Add(Pool.eTypePool.Missile_1.ToString(), 4);
        instance.Add(Pool.eTypePool.Missile_2.ToString(), 4);
        instance.Add(Pool.eTypePool.Missile_3.ToString(), 4);
        instance.Add(Pool.eTypePool.Missile_4.ToString(), 4);
        instance.Add(Pool.eTypePool.Missile_5.ToString(), 4); 
        instance.Add(Pool.eTypePool.Shoot_Spark_1.ToString(), 4);
        instance.Add(Pool.eTypePool.Shoot_Spark_2.ToString(), 4);
        instance.Add(Pool.eTypePool.Shoot_Spark_3.ToString(), 4);
        instance.Add(Pool.eTypePool.Shoot_Spark_4.ToString(), 4);
        instance.Add(Pool.eTypePool.Ololololololo.ToString(), 0);
        instance.Add(Pool.eTypePool.Boom_Enemy_Dcr.ToString(), 0);
        instance.Add(Pool.eTypePool.Boom_Rocket_Dcr.ToString(), 0);
        instance.Add(Pool.eTypePool.RocketSmoke.ToString(), 6);
        instance.Add(Pool.eTypePool.Bike_OBS.ToString(), 5);
        instance.Add(Pool.eTypePool.Carriage_OBS.ToString(), 3);
        instance.Add(Pool.eTypePool.Jeep_OBS.ToString(), 2);
        instance.Add(Pool.eTypePool.Passenger_Obs.ToString(), 2);
        instance.Add(Pool.eTypePool.Car_5_OBS.ToString(), 1);
        instance.Add(Pool.eTypePool.Shoot_Scrap_Dcr.ToString(), 0);
        instance.Add(Pool.eTypePool.Health_Booster_Reward.ToString(), 2);
        instance.Add(Pool.eTypePool.Rocket_Booster_Reward.ToString(), 2);
        instance.Add(Pool.eTypePool.Oil_Booster_Reward.ToString(), 2);
        instance.Add(Pool.eTypePool.Wheel_Scrap_Obs.ToString(), 12);
        instance.Add(Pool.eTypePool.LowHP_Scrap_Obs.ToString(), 5);
        instance.Add(Pool.eTypePool.Box_Scrap_Obs.ToString(), 0);
        instance.Add(Pool.eTypePool.Boom_Box_dcr.ToString(), 0);
        instance.Add(Pool.eTypePool.Boom_Mine_dcr.ToString(), 6);
        instance.Add(Pool.eTypePool.rust1_car_pool.ToString(), 6);
        instance.Add(Pool.eTypePool.Granade.ToString(), 0); 
        instance.Add(Pool.eTypePool.Bomb.ToString(), 8);
        instance.Add(Pool.eTypePool.Baggy_Scrap_Obs.ToString(), 3);
        instance.Add(Pool.eTypePool.Sleeve.ToString(), 25);
        instance.Add(Pool.eTypePool.boom_big_dcr.ToString(), 5);
        instance.Add(Pool.eTypePool.boom_boom_dcr.ToString(), 10);
        instance.Add(Pool.eTypePool.boom_barrel_dcr.ToString(), 14);
        instance.Add(Pool.eTypePool.boom_box_dcr_1.ToString(), 0);
        instance.Add(Pool.eTypePool.Health_Booster_On.ToString(), 2);
        instance.Add(Pool.eTypePool.Rocket_Booster_On.ToString(), 2);
        instance.Add(Pool.eTypePool.Oil_Booster_On.ToString(), 2);
        instance.Add(Pool.eTypePool.Car_6_OBS.ToString(), 1);
        instance.Add(Pool.eTypePool.Bomb_enemy.ToString(), 6);
        instance.Add(Pool.eTypePool.Truck_OBS.ToString(), 1);
        instance.Add(Pool.eTypePool.Tank_OBS.ToString(), 2);
        instance.Add(Pool.eTypePool.Bullet_shot.ToString(), 10);
        instance.Add(Pool.eTypePool.Bullet_shotgun.ToString(), 20);
        instance.Add(Pool.eTypePool.Car_7_OBS.ToString(), 1);
        instance.Add(Pool.eTypePool.Ram_efc.ToString(), 10);
        instance.Add(Pool.eTypePool.boom_missile_dcr.ToString(), 7);
        instance.Add(Pool.eTypePool.boom_start_dcr.ToString(), 0);
        instance.Add(Pool.eTypePool.Car_8_OBS.ToString(), 1);
        instance.Add(Pool.eTypePool.boom_car_dcr.ToString(), 7);
        instance.Add(Pool.eTypePool.boom_kamikaze_dcr.ToString(), 3);
        instance.Add(Pool.eTypePool.Boom_Mine_Ttutorial_dcr.ToString(), 1);
        instance.Add(Pool.eTypePool.Car_9_scrap.ToString(), 1);
        instance.Add(Pool.eTypePool.Dump_Explosion_Dcr.ToString(), 1);
        instance.Add(Pool.eTypePool.Dump_Explosion_Dcr.ToString(), 5);
        // Runs after every Add, so it sees all the keys registered above.
        instance.CopyToSerializedList();
    }
    /// <summary>
    /// return pooled component
    /// </summary>
    /// <param name="position"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public static GameObject Element(Vector3 position, eTypePool type)
    {
        if(instance == null)
        {
            return null;
        }
        // Unlike Init, which keys by ToString, this overload passes type.StringValue() to
        // spawnAtPoint.
        GameObject pooled = instance.spawnAtPoint(type.StringValue(), position);
        return pooled;
    }
    /// <summary>
    /// return pooled componen (converter to enum)
    /// </summary>
    /// <param name="position"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public static GameObject Element(Vector3 position, string type)
    {
        if(instance == null)
        {
            return null;
        }
        // The string goes to spawnAtPoint unchanged, so callers pass a registered key such as
        // "Bullet".
        GameObject pooled = instance.spawnAtPoint(type, position);
        return pooled;
    }
    /// <summary>
    /// return missile missile set
    /// </summary>
    /// <param name="type"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    public static GameObject RocketMissile(int type, Vector3 position)
    {
        if (instance == null)
        {
            return null;
        }
        // Builds the key from the number: type 3 gives "Missile_3", one of the Missile_1 to
        // Missile_5 keys registered in Init.
        GameObject pooled = instance.spawnAtPoint( "Missile_" + type.ToString(), position);
        // A null result is logged as an error and still returned to the caller.
        if (pooled == null)
        {
            Debug.LogError("Pool haven't " + type.ToString() + " type of Missile");
        } 
        return pooled;
    }

    void Start()
    {
        CreatePool(gameObject);
        Initialize();
        ReadFromSerializedList();
    }

    void Initialize()
    {
        // Passing true includes inactive children, so components on disabled child objects are
        // initialized too.
        foreach (IInit component in GetComponentsInChildren<IInit>(true))
        {
            component.Initialize();
        }
    }
}
