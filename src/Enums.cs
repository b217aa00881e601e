/*
 * Serializable enums that hold options for depth of field, bloom, lens flare, sun shafts, edge
 * detection, anti-aliasing and pick-up behaviour. Most start at 0, but DofResolution,
 * DofBlurriness, Dof34QualitySetting and BokehDestination have no zero member, so a default or
 * unset value matches none of their names.
 */
using System;
using UnityEngine;

[Serializable]
public enum DofQualitySetting {
	Low = 0,
	Medium = 1,
	High = 2,
}

[Serializable]
public enum Dof34QualitySetting {
	OnlyBackground = 1,
	BackgroundAndForeground = 2,
}

[Serializable]
public enum DofResolutionSetting {
	Low = 0,
	Normal = 1,
	High = 2,
}

/// <summary>
/// The numbers fall as the names rise (Low 4, High 2), so comparing the numbers runs opposite to
/// the names.
/// </summary>
[Serializable]
public enum DofResolution {
	Low = 4,
	Medium = 3,
	High = 2,
}

[Serializable]
public enum DofBlurriness {
	Low = 1,
	High = 2,
	/// <summary>
	/// The values double (1, 2, 4) rather than count up by one.
	/// </summary>
	VeryHigh = 4,
}

[Serializable]
public enum TweakMode {
	Simple = 0,
	Advanced = 1,
}

[Serializable]
public enum TweakMode34 {
	Basic = 0,
	Complex = 1,
}

[Serializable]
public enum HDRBloomMode {
	Auto = 0,
	On = 1,
	Off = 2,
}

[Serializable]
public enum LensflareStyle {
	Ghosting = 0,
	Hollywood = 1,
	Combined = 2,
}

[Serializable]
public enum LensflareStyle34 {
	Ghosting = 0,
	Anamorphic = 1,
	Combined = 2,
}

[Serializable]
public enum ColorCorrectionMode {
	Simple = 0,
	Advanced = 1,
}

[Serializable]
public enum ShaftsScreenBlendMode {
	Screen = 0,
	Add = 1,
}

[Serializable]
public enum BloomScreenBlendMode {
	Screen = 0,
	Add = 1,
}

[Serializable]
public enum BokehDestination {
	Background = 0x1,
	Foreground = 0x2,
	/// <summary>
	/// The values act as bit flags: 0x3 is 0x1 | 0x2, so masking with Background or Foreground
	/// tests for either part.
	/// </summary>
	BackgroundAndForeground = 0x3,
}

[Serializable]
public enum EdgeDetectMode {
	TriangleDepthNormals = 0,
	RobertsCrossDepthNormals = 1,
	SobelDepth = 2,
	SobelDepthThin = 3,
}

[Serializable]
public enum SunShaftsResolution {
	Low = 0,
	Normal = 1,
	High = 2,
}

[Serializable]
public enum AAMode {
	FXAA2 = 0,
	FXAA3Console = 1,
	FXAA1PresetA = 2,
	FXAA1PresetB = 3,
	NFAA = 4,
	SSAA = 5,
	DLAA = 6,
}


[Serializable]
public enum PickUpStyle {
    Replace = 0,
    Add = 1,
}
