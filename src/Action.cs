/*
 * Names three stances: stand, crouch and prone.
 */
using System;
using UnityEngine;

[Serializable]
public enum Action {
    Stand,
    Crouch,
    Prone,	
}
