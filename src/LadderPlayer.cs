/*
 * An empty serializable component: it declares no fields or behaviour.
 */
using System;
using UnityEngine;

[Serializable]
public class LadderPlayer : MonoBehaviour {
}
