using System;
using System.Collections;
using UnityEngine;

// On the main camera of the menu scenes: shows in progText how far the game's scenes have
// streamed and sets readyToRun once they can all be loaded.
[Serializable]
public class Preload : MonoBehaviour
{
public GUIText progText;
public bool readyToRun;

public virtual void Awake()
{
    if (!progText && transform.FindChild("progText"))
        progText = (GUIText)transform.FindChild("progText").GetComponent(typeof(GUIText));
}

public virtual void Update()
{
    float total = 0;
    bool canLoad = true;
    for (int level = Game.offsetLevelNum; level < Game.offsetLevelNum + Game.numAvailableMaps + 1; level++) {
        total += Application.GetStreamProgressForLevel(level);
        canLoad = canLoad && Application.CanStreamedLevelBeLoaded(level);
    }
    if (progText)
        progText.text = "" + Mathf.FloorToInt(total / (Game.numAvailableMaps + 1) * 100) + "%";
    readyToRun = canLoad;
}
}
