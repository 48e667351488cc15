/*
 * Driving, shooting enemy with no behaviour beyond CONEnemyVehicle.
 */
using UnityEngine;

public class CONEnemyMotorcycleShoot : CONEnemyVehicle
{

}
