using System;

using UnityEngine;

/// <summary>
/// Per tile flags for tile maps
/// </summary>
[Flags]
public enum tk2dTileFlags {
	/// <summary>
	/// Flags use bits 24 to 26 only; FlipX with Rot90 is 0x5000000.
	/// </summary>
	None = 0,
	// Flip X
	FlipX = (1 << 24),
	// Flip Y
	FlipY = (1 << 25),
	// Rotate 90 degrees
	Rot90 = (1 << 26),
}
