/*
 * Aims and fires projectiles from a vehicle's gun each physics step: the player aims by mouse or
 * straight ahead, and single-player enemies lead the player's car. showFire replays a shot fired
 * elsewhere. Start finds the optional Turret/Shaft/GunTip/FirePoint chain under the parent, caches
 * the Car and Game, tags the car's colliders for the aim raycast and scales enemy fire stats.
 * FixedUpdate computes aimPos, slerps the gun toward it, counts down cShootLock, spawns a
 * Resources prefab with a Rocket when allowed, then turns the turret and eases the gun tip back.
 * setType sets power and rate per projectile type.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public partial class Gun : MonoBehaviour {
    private Game g;
    public string type = "rocket";
    private bool mouseAimEnabled;
    private float speedRot = 5.0f;
    private Car car;
    private float firePower = 200;
    /// <summary>
    /// Cooldown length in the units cShootLock loses at 60 per second, so 32 gives about 0.53 s
    /// between shots.
    /// </summary>
    private float fireRate = 32;
    private int aimPosLimitDownY = -10;
    /// <summary>
    /// Remaining cooldown; a shot is allowed only when this is zero or below.
    /// </summary>
    private float cShootLock = 0.0f;
    private bool isPlayer;
    [HideInInspector]
    public Transform tf;
    /// <summary>
    /// Multiplied by the distance to the player to decide how far ahead of the player's car an
    /// enemy aims.
    /// </summary>
    private float enemyFireAheadCoef = 0.01f;
    private float xmove;
    private float ymove;
    /// <summary>
    /// Mouse axis delta stored in the previous panning step and subtracted from mousePos in the
    /// next one.
    /// </summary>
    private Vector2 prevMouseLoc = new Vector2(0, 0);
    private GameObject turret;
    private GameObject shaft;
    private GameObject gunTip;
    private Transform firePoint;
    /// <summary>
    /// Resting local z of the gun tip; a cannon shot snaps the tip to z 0 and FixedUpdate eases it
    /// back toward this value.
    /// </summary>
    private float gunTipZ;
    [HideInInspector]
    public bool isFiring;
    [HideInInspector]
    public bool isPanning;
    [HideInInspector]
    public Vector3 mousePos = Vector3.zero;
    [HideInInspector]
    public Ray ray = new Ray();
    [HideInInspector]
    public Vector3 aimPos = Vector3.zero;

    public virtual void Start() {
        tf = transform;
        // The turret chain is optional; without it firePoint stays null and shots spawn from an
        // offset in front of the gun instead.
        if (tf.parent.transform.FindChild("Turret")) {
            turret = tf.parent.transform.FindChild("Turret").gameObject;
            shaft = turret.transform.FindChild("Shaft").gameObject;
            gunTip = shaft.transform.FindChild("GunTip").gameObject;
            firePoint = gunTip.transform.FindChild("FirePoint");
            gunTipZ = gunTip.transform.localPosition.z;
        }
        car = transform.parent.GetComponent<Car>();
        g = FindObjectOfType<Game>();
        // Read once here, so a later change on Game does not reach this gun.
        if (g != null) mouseAimEnabled = g.mouseAimEnabled;
        reset();
        setType(type);
        // Every collider on the car is tagged ignoreAim so an aim raycast that hits the car itself
        // is replaced by a far point.
        var cols = car.transform.GetComponentsInChildren<Collider>();
        for (int i = 0; i < cols.Length; i++) cols[i].tag = "ignoreAim";
        if (g != null && !Boo.Lang.Runtime.RuntimeServices.ToBool(g.multiplayerMode) && !car.isPlayer)    // enemy
        {
            firePower *= 0.7f;
            // Example with the default fireRate 32: unlockLevel 5 gives t 18 and 576, enemyID 2
            // adds 10 to make 586, and a bullet gun then gets 468.8; unlockLevel 15 gives t 8,
            // clamped up to 13. Setting cShootLock stops the enemy firing at once.
            int t = (23 - g.unlockLevel);
            if (t < 13) t = 13;    // limit it
            fireRate *= t;
            fireRate += car.enemyID * 5;
            if (type == "bullet") fireRate *= 0.8f;
            cShootLock = fireRate;
        }
    }

    /// <summary>
    /// carTypeNum 5 sets 350/18 first, but the bullet and cannon cases overwrite both values, so
    /// those stats remain only for other types such as rocket. A non-string newType leaves type
    /// null, which matches no case.
    /// </summary>
    public virtual void setType(object newType) {
        print("YYYYEEEEEESSSSS------- SET TYPE");
        this.type = newType as string;
        if (car.carTypeNum == 5) {
            print("YYYYEEEEEESSSSS");
            firePower = 350;
            fireRate = 18;
        }
        switch (type) {
            case "bullet":
                firePower = 200;
                fireRate = 32;
                if (car.carTypeNum == 4) {
                    firePower = 300;
                    fireRate = 26;
                }
                break;
            case "cannon":
                firePower = 200;
                fireRate = 70;
                speedRot = 2.0f;
                if (car.carTypeNum == 4) {
                    firePower = 250;
                    fireRate = 65;
                }
                break;
        }
    }

    /// <summary>
    /// Among all live Rocket objects whose car is this car, picks the one nearest the target and
    /// gives it the target for display; if none exists nothing changes.
    /// </summary>
    public virtual void queueTarget(Car target) {
        if (!target) { print("WARNING: no target:" + target); return; }
        Rocket closestRocket = null;
        float closestDist = 999999;
        var rockets = Object.FindObjectsOfType(typeof(Rocket)) as Rocket[];
        for (int i = 0; i < rockets.Length; i++)
            if (rockets[i].car == car) {
                float d = Vector3.Distance(rockets[i].transform.position, target.tf.position);
                if (d < closestDist) {
                    closestRocket = rockets[i];
                    closestDist = d;
                }
            }
        if (closestRocket) closestRocket.enemyTargetForShowOnly = target;
    }

    public virtual void FixedUpdate() {
        if (car == null || g == null) return;
        if (g.mode != "race" && g.mode != "battle" && g.mode != "flagCaptured") return;
        if (Game.optionsMenuVisible) return;

        // Default ray along the gun's forward axis, used for non-mouse aim and the far-point
        // fallbacks below.
        ray = new Ray(tf.position, tf.forward);
        Quaternion targetRot = new Quaternion();

        // are we the player?
        if (car.isPlayer) {
            if (mouseAimEnabled) {
                RaycastHit hit = new RaycastHit();
                // Mask of every layer except layer 2, Unity's built-in Ignore Raycast layer.
                int layerMask = 1 << 2;
                layerMask = ~layerMask;

                if (isPanning) {
                    // mousePos loses the previous step's axis delta and becomes an angle offset;
                    // Quaternion.EulerAngles takes radians, scaled here by 0.045.
                    mousePos -= (Vector3)prevMouseLoc;
                    prevMouseLoc = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
                    float aspectRatio = 0.045f;
                    var camDragRot = Quaternion.EulerAngles(mousePos.y * aspectRatio, -mousePos.x * aspectRatio, 0);
                    transform.localRotation = Quaternion.Slerp(transform.localRotation, camDragRot, speedRot * 3 * Time.deltaTime);
                    ray = Camera.main.ScreenPointToRay(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
                    aimPos = ray.GetPoint(10000.0f);
                    if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask)) {
                        if (hit.collider.tag != "ignoreAim") aimPos = hit.point;
                        else aimPos = ray.GetPoint(10000.0f);
                    }
                    // The rotation block below is skipped while panning, but this targetRot still
                    // orients the spawned projectile.
                    targetRot = Quaternion.LookRotation(aimPos - transform.position);
                } else {
                    mousePos = Input.mousePosition;
                    ray = Camera.main.ScreenPointToRay(mousePos);
                    aimPos = ray.GetPoint(10000.0f);
                    // Only cars aim at a surface hit; other vehicle types aim at the far point
                    // along the mouse ray.
                    if (car.type == "car") {
                        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
                            if (hit.collider.tag != "ignoreAim") aimPos = hit.point;
                    }
                }
            } else {
                aimPos = ray.GetPoint(10000.0f);
            }
        } else if (!Boo.Lang.Runtime.RuntimeServices.ToBool(g.multiplayerMode))   // enemy
          {
            if (car.enemyIsFinished) return;
            // Difference in path index between this enemy and the player; the enemy fires only
            // when it is 2 to 9 apart.
            int cpDiff = Mathf.Abs(car.pCurPathNum - g.car.pCurPathNum);
            float d = Vector3.Distance(tf.position, g.car.tf.position);
            int maxDist = 10; int minDist = 1;
            if (cpDiff > minDist && cpDiff < maxDist) {   // enemy is close enough to shoot at
                isFiring = true;
                Vector3 playerVel = g.car.rb.velocity;
                // Example at d 50: aim is the player position plus half its velocity, plus 0.5
                // along its forward and 1.5 up. For non-cars the forward lead is 50·0.01·50·0.01 =
                // 0.25, with height pinned one unit above the player.
                if (car.type == "car") aimPos = g.car.tf.position + playerVel * 0.5f + g.car.tf.forward * d * enemyFireAheadCoef + new Vector3(0, 3, 0) * d * enemyFireAheadCoef;
                else {
                    aimPos = g.car.tf.position + playerVel * 0.5f + g.car.tf.forward * d * enemyFireAheadCoef * d * enemyFireAheadCoef;
                    aimPos.y = g.car.tf.position.y + 1;
                }
            } else {
                isFiring = false;
                // Out of range: the gun relaxes toward a point 100 units straight ahead.
                aimPos = ray.GetPoint(100.0f);
            }
        }

        if (!isPanning) {
            targetRot = Quaternion.LookRotation(aimPos - transform.position);  // calc target rot
            if (car.type == "jet") {
                float targetX = transform.parent.rotation.eulerAngles.x; var v = targetRot.eulerAngles; v.x = targetX; targetRot.eulerAngles = v;  // lock x
            }
            // Roll always follows the parent; jets also keep the parent's pitch, so only yaw
            // tracks the aim.
            float targetZ = transform.parent.rotation.eulerAngles.z; var v2 = targetRot.eulerAngles; v2.z = targetZ; targetRot.eulerAngles = v2;  // lock z
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, speedRot * Time.deltaTime);
        }

        // Decrement scaled by deltaTime so the cooldown runs in time, not in steps.
        if (cShootLock > 0) cShootLock -= 60.0f * Time.deltaTime;
        if (isFiring && !(cShootLock > 0)) {
            if (car.rb == null) { print("WARNING: Gun parent is destroyed:" + car); return; }
            Rigidbody rig = null;
            Vector3 v;
            if (firePoint) v = firePoint.position;
            else v = transform.position + ray.direction * car.rb.velocity.magnitude * 0.1f + new Vector3(0, 0.5f, 0);
            var gunP = "Fire_Rocket";
            var missileP = "Rocket_motorwars";
            bool gravity = false;
            if (type == "cannon") {
                gunP = "Fire_Cannon";
                missileP = "Rocket_cannon";
                gravity = true;
                // Cannon recoil: the tip snaps back to local z 0 and the turret block eases it out
                // again.
                if (turret) { var ff = gunTip.transform.localPosition; ff.z = 0; gunTip.transform.localPosition = ff; }
            }
            // Prefab loaded by name on each shot; the velocity points from the spawn toward aimPos
            // at firePower, and only cannon shells use gravity.
            rig = Instantiate(((GameObject)Resources.Load(missileP)).rigidbody, v, targetRot) as Rigidbody;
            var fireEffect = Instantiate(Resources.Load(gunP), transform.position + ray.direction * 4, targetRot) as GameObject;
            fireEffect.transform.parent = transform;
            rig.velocity = (aimPos - rig.transform.position).normalized * firePower;
            rig.useGravity = gravity;
            StartCoroutine((rig.GetComponent(typeof(Rocket)) as Rocket).fire(car));

            cShootLock = fireRate;
            // In multiplayer a player's shot is also sent as showFire to its own car with a
            // one-item list, and its activity time is refreshed.
            if (Boo.Lang.Runtime.RuntimeServices.ToBool(g.multiplayerMode) && car.isPlayer) {
                var players = new ArrayList();
                players.Add(g.car);
                g.car.SendMessage("showFire", players);
                g.car.timeOfLastActivity = Time.time;
            }
        }

        if (turret) {
            Quaternion shaftTarget = Quaternion.identity;
            // Turret copies the gun rotation, then the raw quaternion x and z components, not
            // Euler angles, are zeroed.
            turret.transform.rotation = tf.rotation;
            var tr = turret.transform.localRotation; tr.x = 0; turret.transform.localRotation = tr;
            tr = turret.transform.localRotation; tr.z = 0; turret.transform.localRotation = tr;
            // Raises aimPos, a field, to gun height so the shaft is never aimed below horizontal.
            if (aimPos.y < tf.position.y) aimPos.y = tf.position.y;
            shaftTarget = Quaternion.LookRotation(aimPos - shaft.transform.position);
            shaft.transform.rotation = Quaternion.Slerp(shaft.transform.rotation, shaftTarget, speedRot * Time.deltaTime);
            if (shaft.transform.localRotation.x > 4) { var sr = shaft.transform.localRotation; sr.x = 4; shaft.transform.localRotation = sr; }
            // The gun is moved to the barrel's fire point each step, so the next ray starts there.
            tf.position = firePoint.transform.position;
            // Closes 10% of the remaining gap per step: with gunTipZ 1 the tip goes 0, 0.1, 0.19,
            // 0.271.
            if (gunTip.transform.localPosition.z < gunTipZ) { var gp = gunTip.transform.localPosition; gp.z += (gunTipZ - gp.z) * 0.1f; gunTip.transform.localPosition = gp; }
        }
    }

    /// <summary>
    /// Replays a shot with no cooldown or isFiring check, aiming at the target's position or 10000
    /// units ahead. Cannon prefabs are used only if a turret exists, and the Rocket gets fireShow
    /// instead of the fire coroutine.
    /// </summary>
    public virtual void showFire(Car target, object newType) {
        if (!tf) return;
        // A null newType keeps the current type and stats.
        if (newType != null) setType(newType);
        ray = new Ray(tf.position, tf.forward);
        if (target) aimPos = target.transform.position;
        else aimPos = ray.GetPoint(10000.0f);
        var targetRot = Quaternion.LookRotation(aimPos - transform.position);
        Rigidbody rig = null;
        Vector3 v;
        if (firePoint) v = firePoint.position;
        else v = transform.position + ray.direction * car.rb.velocity.magnitude * 0.1f + new Vector3(0, 0.5f, 0);
        var gunP = "Fire_Rocket";
        var missileP = "Rocket_motorwars";
        bool gravity = false;
        if (turret && type == "cannon") {
            gunP = "Fire_Cannon";
            missileP = "Rocket_cannon";
            gravity = true;
        }
        rig = Instantiate(((GameObject)Resources.Load(missileP)).rigidbody, v, targetRot) as Rigidbody;
        var fireEffect = Instantiate(Resources.Load(gunP), transform.position + ray.direction * 4, targetRot) as GameObject;
        fireEffect.transform.parent = transform;
        rig.velocity = (aimPos - rig.transform.position).normalized * firePower;
        rig.useGravity = gravity;
        (rig.GetComponent(typeof(Rocket)) as Rocket).fireShow(car, target);
        if (turret) {
            var ff = gunTip.transform.localPosition; ff.z = 0; gunTip.transform.localPosition = ff;
        }
    }
}
