/*
 * Names four ways movement can carry over on a jump.
 */
using System;
using UnityEngine;

[Serializable]
public enum MovementTransferOnJump {
	None,
	InitTransfer,
	PermaTransfer,
	PermaLocked,
}
