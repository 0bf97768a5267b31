/*
 * Serializable item entry linking an ItemDefinition to an array of orb colour indexes.
 */
using UnityEngine;

[System.Serializable]
public struct SummoningSoulTabletWBItemInfo
{
    public ItemDefinition itemDefinition;

    public int[] orbColorIndexes;
}
