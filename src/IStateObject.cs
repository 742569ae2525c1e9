using UnityEngine;

/// <summary>
/// An object whose state the DynamicSave saves and resets (retry and game over).
/// </summary>
public interface IStateObject
{
	void SaveInitialState();
	void SaveState(Vector3 playerPos, Vector3 cameraPos);
	void ResetToInitialState();
	void ResetToPreviousState();
}
