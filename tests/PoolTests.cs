/*
 * Checks two pools. PoolBase spawns named objects, reuses inactive ones and grows when all are in
 * use. CarPoolEnemy hands out inactive cars of a kind by index and activates them.
 */
using UnityEngine;
using Xunit;

public class PoolTests : Scene
{
    [Fact]
    public void SpawnHandsOutFreeObjectsAndGrowsWhenAllAreInUse()
    {
        var pool = new GameObject("Pool").AddComponent<PoolBase>();
        pool.CreatePool(pool.gameObject);
        // The Bullet pool starts with a single object, so the second spawn below must grow it.
        pool.Add("Bullet", 1);

        GameObject first = pool.spawnAtPoint("Bullet", new Vector3(1, 2, 3));
        Assert.True(first.activeSelf);
        Assert.Equal(new Vector3(1, 2, 3), first.transform.position);

        // With the only bullet still active, the pool makes a new one under its own transform; a
        // name it was never given yields null.
        GameObject second = pool.spawnAtPoint("Bullet", Vector3.zero);
        Assert.NotSame(first, second);
        Assert.Same(pool.transform, second.transform.parent);
        Assert.Null(pool.spawnAtPoint("Missile_1", Vector3.zero));
        // Once the first bullet is switched off, the next spawn gives that same object back
        // instead of a new one.
        first.SetActive(false);
        Assert.Same(first, pool.spawnAtPoint("Bullet", Vector3.zero));
    }

    [Fact]
    public void EnemyPoolGivesAFreeCarOfTheKindAndActivatesIt()
    {
        var enemies = new GameObject("CarPoolEnemy").AddComponent<CarPoolEnemy>();
        var kind = new TypeCarInPool();
        var busy = new GameObject("busy");
        var free = new GameObject("free");
        free.SetActive(false);
        kind.stackGameObject.Add(new TypeCarInPool.CarInPool { GO = busy });
        kind.stackGameObject.Add(new TypeCarInPool.CarInPool { GO = free });
        enemies.Pool.Add(new TypeCarInPool());
        enemies.Pool.Add(kind);

        Assert.Same(enemies, CarPoolEnemy.Instance);
        // Kind 0 has no cars, so it yields null. Kind 1 skips its active car and returns the
        // inactive one, switched on. With none inactive left, the next request yields null.
        Assert.Null(CarPoolEnemy.Instance.GetCarInPool(0));
        Assert.Same(free, CarPoolEnemy.Instance.GetCarInPool(1));
        Assert.True(free.activeSelf);
        Assert.Null(CarPoolEnemy.Instance.GetCarInPool(1));
    }
}
