/*
 * Static helpers that put vehicles into the running level. An enemy comes from the enemy car pool
 * when a pool exists and returns a car, and otherwise from the configured prefab. It is then
 * positioned, given its difficulty data, grounded, announced to MANBaseManager, initialised and
 * registered, in that order. The companion path turns on the player manager's existing companion
 * and wires it to the HUD.
 */
using UnityEngine;

public class MANSpawnerManager : MonoBehaviour {

    /// <summary>
    /// choosenIndex selects the EnemyDifficulty item, asks the pool for that car and is stored as
    /// difficultyItem. The method returns null when the item has no prefab or the object has no
    /// CONEnemyControllerBase. It also returns null when the controller is not a CONEnemyVehicle,
    /// although that enemy has already been initialised and registered.
    /// </summary>
    public static CONEnemyVehicle SpawnEnemyVehicle(int choosenIndex, int difficulty, Vector3 spawnPos, float offset = 0f, bool isBoss = false)
    {
        UnitDifficultItem currentEnemy = ConfigLoader.EnemyDifficulty.Items[choosenIndex];
        if (currentEnemy.go == null)
        {
            Debug.LogError("In " + currentEnemy.name + " no GameObject");
            return null;
        }

        GameObject vehicle;
        if (CarPoolEnemy.Instance != null)
        {
            vehicle = CarPoolEnemy.Instance.GetCarInPool(choosenIndex);
            if (vehicle == null)
                vehicle = (GameObject)GameObject.Instantiate(currentEnemy.go);
        }
        else
            vehicle = (GameObject)GameObject.Instantiate(currentEnemy.go);

        vehicle.transform.position = spawnPos;
        CONEnemyControllerBase enemyController = vehicle.GetComponent<CONEnemyControllerBase>();
        if (enemyController == null)
        {
            Debug.LogError(vehicle.name + " has no Enemy Controller");
            return null;
        }
        enemyController.difficulty = difficulty;
        enemyController.difficultyItem = choosenIndex;
        enemyController.isDifficultItem = true;
        // offset reaches only vehicle controllers, as their playerActivationDist; other controller
        // types ignore it.
        if (enemyController is CONEnemyVehicle)
            (enemyController as CONEnemyVehicle).playerActivationDist = offset;
        Helpers.SetOnGround(enemyController.transform, enemyController.transform.position);
        // EnemyAdded runs before Init and RegisterEnemy after it, both with the same isBoss flag.
        MANBaseManager.Instance.EnemyAdded(enemyController, isBoss);
        enemyController.Init();
        MANBaseManager.Instance.RegisterEnemy(enemyController, isBoss);
        return enemyController as CONEnemyVehicle;
    }
    public static void SpawnCompanionVehicle(Vector3 position, float activationPosition)
    {
        // The companion is not created here; the object already held by the player manager is
        // switched on, given its activation distance and grounded at position.
        MANBaseManager.Instance._playerManager.companionControlls.gameObject.SetActive(true);
        MANBaseManager.Instance._playerManager.companionControlls.GetComponent<CONCompanionController>().activationDistance = activationPosition;
        LogicHUDController.Instance.HUD.friendHp.Init(MANBaseManager.Instance._playerManager.companionControlls.GetComponent<CONDamageActor>());
        LogicHUDController.Instance.HUD.friendHp.Active = true;
        Helpers.SetOnGround(MANBaseManager.Instance._playerManager.companionControlls.gameObject.transform, position);
    }
}
