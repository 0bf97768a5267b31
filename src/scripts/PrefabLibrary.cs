/*
 * Component holding prefab references for collectables, dig piles and two particle variants, plus
 * a default world info definition and a particle material.
 */
using UnityEngine;

public class PrefabLibrary : MonoBehaviour
{
    public CollectableWB collectable;
    public DigPileWB digPile;
    public WorldInfoDefinition defaultWorldInfoDefinition;

    public Particle2D particle;
    public Particle2D particleAlt;
    public Material particlesMaterial;
}
