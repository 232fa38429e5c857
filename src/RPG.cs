using System.Collections.Generic;
using UnityEngine;

public class RPG : MonoBehaviour
{
    public Camera CameraModel;
    public GameObject RocketPrefab;
    public GameObject rpgTip;
    public LayerMask ImpactLayers;
    public float maxRocketDistance = 300f;
    public float rocketSpeed = 50f;
    private bool canShoot = true;
    private List<GameObject> rockets = new List<GameObject>();
    
    private PlayerWeapons pw;

    private void Awake()
    {
		pw = GetComponent<PlayerWeapons>();
    }

    private void Update()
    {
    	// Shot fired if weapon is active, can shoot timed function for projectile, cooldown 0.5 seconds
    	if (pw.getCurrentWeapon() == "RPG" && Input.GetMouseButtonDown(0) && canShoot)
        {
            ShootRPG();
            canShoot = false;
            Invoke("reload", 0.5f);
        }
        // function to flow projectiles and destory them when their too far
        ProjectileRPG();
    }
    
    // Spawns a rocket and launches it toward the aimed point
    private void ShootRPG()
    {
    	// Temporarily hides magazine tip till new round is loaded
     	rpgTip.SetActive(false);
        
        // Tries to make a collision ray on the object to recongize it is a target
        RaycastHit hit;

        // Projecting a ray based off the camera from the player for targeting purposes
        if (Physics.Raycast(CameraModel.transform.position, CameraModel.transform.forward, out hit, maxRocketDistance, ImpactLayers))
        {
        	// If the object tag is destructible, spawn a prefab projectile at the tip of the gun
            GameObject rocket = Instantiate(RocketPrefab);
            // Lava objects add up big time so we give them their original thrust
            // thank god this wasn't discovered earlier
            if(hit.transform.name.Contains("LavaBall(Clone)"))
            {
            	Destroy(rocket.GetComponent<BoxCollider>());
            }
            rocket.transform.SetPositionAndRotation(rpgTip.transform.position, rpgTip.transform.rotation);

            rockets.Add(rocket);

            // Collecting the prefab's rigidbody so we can make it travel with certain velocity on its spawn
            Rigidbody rb = rocket.GetComponent<Rigidbody>();
            rb.useGravity = false;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            Vector3 fireDirection = hit.point - rpgTip.transform.position;
            
            // Acutally launching the spawned prefab
            rb.AddForce(fireDirection.normalized * rocketSpeed, ForceMode.VelocityChange);

            // Preventing memory spikes by destorying the prefab 10 seconds after launch
            Destroy(rocket, 10);
        }
        // Else its either over the maximum distance or trying to shoot on the skybox
        else
        {
        	// Furthest distance reachable from the camera for target casting and then projecting a prefab to fly
            hit.point = CameraModel.transform.position + (CameraModel.transform.forward * maxRocketDistance);
			// Same copy and paste I did from above but with a different thrust property
            GameObject rocket = Instantiate(RocketPrefab);
            rocket.transform.SetPositionAndRotation(rpgTip.transform.position, rpgTip.transform.rotation);

            rockets.Add(rocket);

            Rigidbody rb = rocket.GetComponent<Rigidbody>();
            rb.useGravity = false;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            Vector3 fireDirection = hit.point - rpgTip.transform.position;
            
            rb.AddForce(fireDirection.normalized * rocketSpeed, ForceMode.VelocityChange);

            Destroy(rocket, 10);
        }
    }

    private void ProjectileRPG()
    {
    	// If the rocket is out of range or collides on an object, destroy it (this is for the added prefabs)
        // We collect the current rockets positions based off their launch location compared to theri current
        // distance from the RPG launcher, if its too far, destory the prefab
        for (int i = 0; i < rockets.Count; i++)
        {
            GameObject rocket = rockets[i];
            if (rocket == null)
            {
                rockets.RemoveAt(i);
                i--;
            }
            else if (Vector3.Distance(rocket.transform.position, rpgTip.transform.position) >= maxRocketDistance)
            {
                Destroy(rocket);
                rockets.RemoveAt(i);
                i--;
            }
        }
    }
    
    // Reloads the weapon ahead of the next shot
    private void reload()
    {
    	rpgTip.SetActive(true);
        canShoot = true;
    }
}
