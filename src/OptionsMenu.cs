using UnityEngine;

// The options menu on the main camera: the MENU button (GameManager) toggles it, and while it is
// visible it offers to leave the room.
public class OptionsMenu : MonoBehaviour {

	void toggleVisibleOptionMenu() {
		Game.optionsMenuVisible = !Game.optionsMenuVisible;
	}

	void OnGUI() {
		if (!Game.optionsMenuVisible) return;
		GUILayout.BeginArea(new Rect((Screen.width - 200) / 2, (Screen.height - 100) / 2, 200, 100));
		if (GUILayout.Button("LEAVE ROOM")) {
			Game.optionsMenuVisible = false;
			GameObject.Find("Photon").GetComponent<GameManager>().startLeaveRoom();
		}
		GUILayout.EndArea();
	}
}
