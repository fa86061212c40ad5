/*
 * A character upgrade item that adds side-effect keys, a lock key and a consumable flag.
 */
using Torretix.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CharacterItem : BaseUpgrade
{
    public List<string> sideEffects;

    public string lockKey;

    public bool consumable;
}
