using UnityEngine;

/// <summary>
/// A creature called by a summon magic (AdventureScene.createSummonedCreature, prefab
/// "Prefabs/SummonedCreature"). It fights like any other creature; bSummoned, summoner and
/// summonedRemainTime, set by the scene, make it vanish in a puff of smoke when its time is up or
/// its summoner dies. MagicSystem uses MonsterSprite's playSmokeAnimation(bool) and activate(): only
/// the first summon of a cast plays the smoke sound.
/// </summary>
public class SummonedCreature : MonsterSprite {
}
