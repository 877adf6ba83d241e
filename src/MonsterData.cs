/*
 * Serializable record of a monster's name, hit points and attack values.
 */
using System;
using UnityEngine;

[Serializable]
public class MonsterData
{
    public string name;
    public float _hp;
    public float _meleeAtackPoint;
    public float _rangedAttackPoint;
}
