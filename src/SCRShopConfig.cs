/*
 * Asset of shop offers split into coin, premium, fuel and blueprint arrays, each item pairing a
 * count with a price.
 */
using UnityEngine;
using System;

[Serializable]
public class ShopItem
{
	public int count;
	public float priceAhahah;
}
public class SCRShopConfig : ScriptableObject
{
	public ShopItem[] coins;
	public ShopItem[] prem;
	public ShopItem[] fuel;
	public ShopItem[] blueprint;
}
