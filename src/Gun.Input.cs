using UnityEngine;

public partial class Gun {

    public virtual void reset() {
        isFiring = false;
        isPanning = false;
        mousePos = Vector3.zero;
        prevMouseLoc = Vector2.zero;
    }

    // The player's fire input: the left mouse button fires, the right one pans the gun.
    public virtual void Update() {
        if (car == null || !car.isPlayer) return;
        isFiring = Input.GetMouseButton(0);
        isPanning = Input.GetMouseButton(1);
    }
}
