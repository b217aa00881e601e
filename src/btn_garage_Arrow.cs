/*
 * Garage arrow that steps through the cars array, respawning the shown car at its matching
 * "carposN" marker and swapping the stats texture. The choice number and its locked flag are
 * static so btn_garage_Go can read them. A car is saved as chosen, to Game and PlayerPrefs, only
 * when the player's level meets its requirement.
 */
using System;
using UnityEngine;

[Serializable]
public class btn_garage_Arrow : MonoBehaviour
{
    [NonSerializedAttribute]
    public static bool curChoiceLocked;
    private Game g;
    public Texture btnTexture;
    public Texture btnTextureOV;
    public Texture[] statsTextures;
    public Renderer statsRenderer;
    public int arrowDir;
    private int totalTypes;
    private Transform carpos;
    public GameObject[] cars;
    [NonSerializedAttribute]
    public static GameObject garageCar;

    public btn_garage_Arrow() => arrowDir = 1;

    [NonSerializedAttribute]
    public static int curChosenNum = 1;

    public virtual void Start()
    {
        curChosenNum = 1;
        curChoiceLocked = false;
        renderer.material.mainTexture = btnTexture;
        g = (Game)FindObjectOfType(typeof(Game));
        totalTypes = cars.Length;
        carpos = GameObject.Find("carpos1").transform;
        if (!garageCar)
            garageCar = (GameObject)Instantiate(cars[0], carpos.position, carpos.localRotation);
        if (GameObject.Find("ground1"))
            updateGround();
        Game.chosenCarNum = curChosenNum;
    }

    public virtual void OnMouseEnter() => renderer.material.mainTexture = btnTextureOV;

    public virtual void OnMouseExit() => renderer.material.mainTexture = btnTexture;

    public virtual void OnMouseUp()
    {
        renderer.material.mainTexture = btnTexture;
        // The choice wraps both ways. With 5 cars, 1 stepped by -1 gives 0 and becomes 5, and 5
        // stepped by +1 becomes 1.
        curChosenNum += arrowDir;
        if (curChosenNum < 1)
            curChosenNum = totalTypes;
        else if (curChosenNum > totalTypes)
            curChosenNum = 1;
        Destroy(garageCar);
        carpos = GameObject.Find("carpos" + curChosenNum).transform;
        garageCar = (GameObject)Instantiate(cars[curChosenNum - 1], carpos.position, carpos.localRotation);
        statsRenderer.material.mainTexture = statsTextures[curChosenNum - 1];
        // A locked car is still shown, but the last unlocked choice stays in Game.chosenCarNum.
        if (Game.curPlayerLevel >= Game.reqLevelCars[curChosenNum - 1]) {
            Game.chosenCarNum = curChosenNum;
            PlayerPrefs.SetInt("chosenCarNum", Game.chosenCarNum);
            print("chosenCarNum=" + PlayerPrefs.GetInt("chosenCarNum"));
            curChoiceLocked = false;
        }
        else
            curChoiceLocked = true;
        if (GameObject.Find("ground1")) updateGround();
    }

    public virtual void updateGround()
    {
        // This assumes objects ground1 to ground5 exist. Only the ground matching the chosen car
        // keeps its collider.
        GameObject.Find("ground1").collider.enabled = false;
        GameObject.Find("ground2").collider.enabled = false;
        GameObject.Find("ground3").collider.enabled = false;
        GameObject.Find("ground4").collider.enabled = false;
        GameObject.Find("ground5").collider.enabled = false;
        GameObject.Find("ground" + curChosenNum).collider.enabled = true;
    }
}
