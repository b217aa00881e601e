/*
 * Runs one projectile from launch to explosion. fire, or fireShow for a display shot, sets the
 * team look, ignores the launcher's colliders, spawns trails and then checks every 0.05 s while
 * alive. UpdateCollisionCheck explodes on water, near a show target or once a locked enemy starts
 * moving away. It also locks a target for player rockets, using explodeDistThresh, which explode
 * reuses for its damage radius. explode runs once, because alive is its guard. It deals damage and
 * knockback and fades the light until the object is destroyed.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Rocket : MonoBehaviour {
  
    /// <summary>
    /// Overwritten by the launcher's gun type in fire. Show shots steer only when it is "rocket".
    /// </summary>
    private string type = "rocket";
    public float dmgCoef = 4.0f;
    Rigidbody rb;
    public int forceMag = 4000;
    public float forceMagUp = 1;
    public float duration = 4.0f;
    public float explodeDistThresh = 2.0f;
    public float additionalDamageArea = 20.0f;
    /// <summary>
    /// Scales the player-distance part of the lock radius. For example, at 1000 units the radius is
    /// 6 + 15 = 21.
    /// </summary>
    public float distToPlayerCoef = 0.015f;
    float curDistToPlayer;

    public GameObject detonator;
    public GameObject detonator_red;
    public GameObject detonator_blue;
    public GameObject smoketrailHot;
    public GameObject smoketrailHot_red;
    public GameObject smoketrailHot_blue;
    public GameObject smoketrail;
    object enemies;
		
    public GameObject fx_splash;
    public GameObject fx_splash2;
    public AudioClip snd_Launch;
    public AudioClip snd_Splash;
    AudioSource snd;
 
    Game g;
    Transform tf;
    Car closestEnemy;
		
		/// <summary>
		/// Starts huge so that the first "moving away" test (dist &gt; prevDist) cannot pass.
		/// </summary>
		int prevDist = 999999;
		Vector3 prevPos;
    [HideInInspector]
    public Car car;
    bool alive;
		/// <summary>
		/// Set only by fireShow. It stops the doDamage message in multiplayer, but the addHealth
		/// branch does not check it.
		/// </summary>
		bool forShowOnly;
		[HideInInspector]
		public Car enemyTargetForShowOnly;

    public virtual void  Awake (){
        tf = transform;
        rb = GetComponent<Rigidbody>();
        gameObject.tag = "rocket";

        g = (Game) FindObjectOfType(typeof(Game));
    }

	public virtual void  fireShow ( Car _car, Car forceTarget ){
		if(forceTarget){
			enemyTargetForShowOnly = forceTarget;
			// With collisions off, a show shot can end only through distance checks, water or its
			// lifetime.
			rigidbody.detectCollisions = false;
		}
		forShowOnly = true;
		
		StartCoroutine_Auto(fire(_car));
	}

    public virtual System.Collections.IEnumerator  fire ( Car _car  ){
        // Must be set before anything else, because explode and the polling loop both do nothing
        // once alive is false.
        alive = true;
        car = _car;
        type = car.gun.type;
        // Continuous detection keeps fast player rockets from passing through thin colliders
        // between physics steps.
        if(car.isPlayer)
            rb.collisionDetectionMode = CollisionDetectionMode.Continuous;

        if(object.Equals(g.multiplayerMode, "arena")){
            if(car.teamName == "blue"){
                smoketrailHot = smoketrailHot_blue;
                gameObject.GetComponent<Light>().color = Color.blue;
                smoketrailHot.renderer.sharedMaterial.color=Color.blue;
                detonator = detonator_blue;
            }
            else{
                // Any team name other than "blue" gets red. Writing sharedMaterial changes the
                // colour of every renderer that uses that material.
                smoketrailHot = smoketrailHot_red;
                gameObject.GetComponent<Light>().color = Color.red;
                smoketrailHot.renderer.sharedMaterial.color=Color.red;
                detonator = detonator_red;
            }
        }

        // disable collision with the launcher car
        foreach(Collider c in car.transform.GetComponentsInChildren<Collider>())
            if(c.enabled)
                Physics.IgnoreCollision(c, collider);

        // add trail
        smoketrail = (GameObject) Instantiate ( smoketrail, tf.position, 
                                               Quaternion.identity );
        // From here on, these fields hold scene copies rather than prefabs; Update moves them and
        // explode destroys them.
        smoketrailHot = (GameObject) Instantiate ( smoketrailHot, tf.position, 
                                                  Quaternion.identity );

        // audio
        snd = gameObject.AddComponent<AudioSource>();
        // The AudioSource is added at launch, so explode can call snd.Stop only after fire has
        // run.
        snd.PlayOneShot ( snd_Launch );

        prevPos = tf.position;
        // Sets a lifetime cap, so the rocket is removed after duration seconds even if it never
        // explodes.
        Destroy(gameObject, duration);
        // Keeps polling until explode or the missing-transform check clears alive.
        while ( alive  ){
            UpdateCollisionCheck();
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Keeps both trails on the rigidbody each frame. After death, velocity is zeroed so the hidden
    /// rocket stays put while its light fades.
    /// </summary>
    public virtual void  Update (){
        if(smoketrail)
            smoketrail.gameObject.transform.position = rb.position;
        if(smoketrailHot)
            smoketrailHot.gameObject.transform.position = rb.position;

        if(!alive)
            rigidbody.velocity = Vector3.zero;
    }

    public virtual void  UpdateCollisionCheck (){
        // A destroyed Unity object compares equal to null, so this also catches a destroyed
        // rocket.
        if(tf == null){
            print("WARNING: Rocket Transform already destroyed! (Abort Collision Check)");
            alive = false;
            return;
        }

        // Going below the water surface triggers explode. Repeat calls return at once because
        // explode clears alive before its first yield.
        if(g.water)
            if(tf.position.y <= g.water.transform.position.y)
                StartCoroutine_Auto(explode());

        int dist = 0;
        if(enemyTargetForShowOnly){
            // Turns the velocity toward a point 2 units along the target's up axis and keeps the
            // speed, so a rocket moving at 50 still moves at 50, now aimed at the target.
            if(type == "rocket"){
                Vector3 aimPoint = enemyTargetForShowOnly.tf.position + 
                    enemyTargetForShowOnly.tf.up*2.0f;
                Vector3 toTargetAim = aimPoint - tf.position;
                rb.velocity = toTargetAim.normalized * rb.velocity.magnitude;
            }
				
            // The distance is cut to an integer. The rocket explodes within 4 units, or once the
            // distance grows, which means it has passed the target.
            dist = (int) Vector3.Distance(tf.position , enemyTargetForShowOnly.tf.position);
            if(dist < 4 || dist > prevDist)
                StartCoroutine_Auto(explode());
				   prevDist = (int) Vector3.Distance(tf.position , enemyTargetForShowOnly.tf.position);
				}
		else if(closestEnemy != null){
            dist = (int) Vector3.Distance(tf.position , closestEnemy.tf.position);
            if(dist > prevDist)
                StartCoroutine_Auto(explode());
            prevDist = dist;
        }
        else {
            // Only player rockets lock targets, so enemy rockets without a show target explode
            // only on contact, on water or by timeout.
            if(!g.car) return;
            curDistToPlayer = Vector3.Distance(tf.position , g.car.tf.position);

            if(car.isPlayer){
                // The lock radius grows with distance from the player's car and is capped at 80,
                // which is reached near 4933 units.
                explodeDistThresh = 6.0f + curDistToPlayer * distToPlayerCoef;
                if(explodeDistThresh > 80)
                    explodeDistThresh = 80.0f;

                // Locks the first enemy in list order that is inside the radius, not always the
                // nearest one.
                foreach(Car enemy in g.getEnemies()) {
                    dist = (int) Vector3.Distance(tf.position , enemy.tf.position);
                    if(dist < explodeDistThresh && dist <= prevDist){
                        closestEnemy = enemy;
                        prevDist = dist;
                        break;
                    }
                }
            }
			}
    }

    /// <summary>
    /// Any contact counts, because the launcher's own colliders were ignored in fire.
    /// </summary>
    public virtual void  OnCollisionEnter ( Collision collision  ){				
        StartCoroutine_Auto(explode ());	
    }

    public virtual System.Collections.IEnumerator  explode (){
        // Makes explode run only once.
        if(!alive) yield break;

        snd.Stop();
        Instantiate ( detonator, transform.position, Quaternion.identity );

        // in case hit water
        if(g.water)
			if(tf.position.y < g.water.transform.position.y + 1){
            // Reached within one unit above the water surface or anywhere below it. Both splash
            // effects are tipped to -90 degrees on x.
            snd.PlayOneShot ( snd_Splash );
            GameObject fx = (GameObject) Instantiate(fx_splash, tf.position, Quaternion.identity);
            fx.transform.eulerAngles = new Vector3(-90, fx.transform.eulerAngles.y, fx.transform.eulerAngles.z);
            fx = (GameObject) Instantiate(fx_splash2, tf.position, Quaternion.identity);
            fx.transform.eulerAngles = new Vector3(-90, fx.transform.eulerAngles.y, fx.transform.eulerAngles.z);
        }

        // A player rocket affects every enemy; any other rocket affects only the player's car.
        Car[] enemies = null;
        // If no Game was found, the object is removed without damage.
        if(g == null){
            Destroy(gameObject);
            yield break;
        }
        if(car.isPlayer)
            enemies = (Car[]) g.getEnemies().ToBuiltin(typeof(Car));
        else if(g.car != null)
            enemies = new Car[] { g.car }; // rocket hit player
        
        Vector3 imp = Vector3.zero;
        float dist = 0;
        // The damage radius is the lock radius plus 20, for example 6 + 20 = 26.
        float dmgArea = explodeDistThresh + additionalDamageArea;
        if(enemies != null){
            foreach (Car enemy in enemies){
                dist = Vector3.Distance(rigidbody.position, enemy.rigidbody.position);
				if(dist < dmgArea){
				
                    // With a threshold of 6 and a coefficient of 4, dist 3 gives -5 - 12 = -17.
                    // The value rises to 0 at dist 7.25, so single-player damage ends well inside
                    // dmgArea.
                    float dmg = -5 - ((explodeDistThresh-dist) * dmgCoef); 
                    if(dmg > 0) dmg = 0;
                    // Whether this counts as multiplayer depends on the Boo runtime's truth
                    // conversion of multiplayerMode.
                    if(Boo.Lang.Runtime.RuntimeServices.ToBool(g.multiplayerMode)){
                        // Armour scales the base hit and distance reduces it. For example,
                        // coefficient 4, armour 2 and dist 3 give -8 + 3 = -5, and the value never
                        // goes above 0.
                        dmg = -dmgCoef * enemy.armorCoef;
                        dmg += dist;
                        if(dmg > 0) dmg = 0;
                        if(enemy.teamName == car.teamName)
                            dmg = 0;
								if(dmg < 0 && !forShowOnly){
                        	ArrayList p = new ArrayList ();
                            // The list is local player car, victim, damage, in that order. The
                            // first item is g.car, not the launcher.
                            p.Add(g.car);
                            p.Add(enemy);
                            p.Add(dmg);
                            car.SendMessage("doDamage", p);
						}
                    }
                    else{
                        // The player takes a tenth of the damage.
                        if(enemy.isPlayer)
                            enemy.addHealth(dmg * 0.1f);
                        else
                            enemy.addHealth(dmg);
                    }
					
					// Clamping dist after the damage step keeps the divisions below from blowing
					// up at close range. With a threshold of 6, dist is at least 3.
					if(dist < explodeDistThresh/2) dist = explodeDistThresh/2;
                 	// The push is the unnormalised offset to the enemy, plus rocket velocity and
                 	// an upward part, each divided by dist.
                 	imp = (enemy.rigidbody.position - rigidbody.position) + 
							(rb.velocity/dist) +
								new Vector3(0, forceMagUp/dist, 0);
	                // Divides once more by dist, so the push falls off quickly with range.
	                enemy.rb.AddForce(imp/dist*forceMag);
				}
            }
        }
        if(renderer)
            renderer.enabled = false;

        // Clearing alive stops the polling loop, makes Update zero the velocity and blocks any
        // repeat explosion.
        alive = false;

        if(tf.childCount != 0)
            tf.GetChild(0).renderer.enabled = false;
        // The smoke trail lingers for 0.5 s, the hot trail goes at once, and the rocket object
        // goes after 1 s.
        Destroy(smoketrail, 0.5f);
        Destroy(smoketrailHot);
        Destroy(gameObject, 1);
        while(!alive){
            // Each step keeps 96% of the intensity. Starting at 1, it takes about 40 steps to drop
            // below 0.2, unless the 1 s destroy comes first.
            GetComponent<Light>().light.intensity *= 0.96f;
            if(GetComponent<Light>().light.intensity < 0.2f){
                GetComponent<Light>().enabled = false;
                break;
            }
            yield return new WaitForSeconds(0.01f);
        }
    }
}
