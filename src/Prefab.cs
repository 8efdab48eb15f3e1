/*
 * Pairs a model to instantiate with how many copies to spawn.
 */
using System;
using UnityEngine;

[Serializable]
public class Prefab
{
	public GameObject model;
	public int count;
	
	public Prefab(GameObject prefab , int countPrefab)
	{
		model = prefab;
		count = countPrefab;
	}
}
