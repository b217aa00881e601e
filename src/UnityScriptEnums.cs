/*
 * Declares serializable enums with explicit integer values for mouse axes, coordinate axes,
 * falloff shapes, terrain feature kinds, main menu states and object enable states.
 */
using System;
using UnityEngine;

[Serializable]
public enum Axes
{
MouseXandY = 0,
MouseX = 1,
MouseY = 2,
}

[Serializable]
public enum DesiredAxis
{
X = 0,
Y = 1,
Z = 2,
}

[Serializable]
public enum FallOff
{
Gauss = 0,
Linear = 1,
Needle = 2,
}

[Serializable]
public enum FeatureType
{
Mountains = 0,
Hills = 1,
Plateaus = 2,
}

[Serializable]
public enum MainMenuState
{
IDLE = 0,
OPTIONS = 1,
GRAPHICS = 2,
ABOUT = 3,
CONECTION = 4,
}

[Serializable]
public enum ObjectState
{
ENABLED = 0,
DISABLED = 1,
ENABLING = 2,
DISABLING = 3,
}
