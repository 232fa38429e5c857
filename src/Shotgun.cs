/*
 * Fires the shotgun and tracks its bullets. On a left click, when the PlayerWeapons component
 * reports "Shotgun" and canShoot is set, a camera raycast picks an aim point (the hit, or a point
 * maxBulletDistance ahead), and a bullet spawned at the tip is launched toward it. Every frame the
 * shared bullets list is pruned. A reload coroutine spins the model and re-enables firing when
 * done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shotgun : MonoBehaviour
{
    public Camera CameraModel;
    public GameObject ShotgunModel;
    public GameObject bulletPrefab;
    public GameObject ShotgunTip;
    public LayerMask ImpactLayers;

    public float maxBulletDistance = 300f;
    public float BulletSpeed = 65f;

    /// <summary>
    /// Cleared on each shot and set again only at the end of reload, so one shot per spin.
    /// </summary>
    private bool canShoot = true;

    private float rotationSpeed = 700f;
    /// <summary>
    /// At 700 degrees per second for 0.5 seconds the model turns roughly 350 degrees.
    /// </summary>
    private float rotationDuration = 0.5f;

    private List<GameObject> bullets = new List<GameObject>();

    private PlayerWeapons pw;

    private void Awake()
    {
        // Update reads pw every frame, so PlayerWeapons must sit on the same GameObject.
        pw = GetComponent<PlayerWeapons>();
    }

    void Update()
    {
        if (pw.getCurrentWeapon() == "Shotgun" && Input.GetMouseButtonDown(0) && canShoot) {
            ShootShotgun();
            canShoot = false;
            StartCoroutine(reload());
        }
        ProjectileShotgun();
    }

    void ShootShotgun()
    {
        RaycastHit hit;
        if (Physics.Raycast(CameraModel.transform.position, CameraModel.transform.forward, out hit, maxBulletDistance, ImpactLayers))
        {
            GameObject bullet = Instantiate(bulletPrefab);

            if (hit.transform.name.Contains("LavaBall(Clone)")) {
                Destroy(bullet.GetComponent<CapsuleCollider>());
            }

            bullet.transform.SetPositionAndRotation(ShotgunTip.transform.position, ShotgunTip.transform.rotation);

            bullets.Add(bullet);

            Rigidbody bulletRB = bullet.GetComponent<Rigidbody>();

            bulletRB.useGravity = false;
            // With velocity zeroed, the VelocityChange force sets speed to exactly BulletSpeed, 65
            // units per second by default.
            bulletRB.velocity = Vector3.zero; 
            bulletRB.angularVelocity = Vector3.zero; 

            // Aiming from the tip toward the camera's hit point makes the bullet converge on the
            // crosshair target.
            Vector3 direction = hit.point - ShotgunTip.transform.position;

            bulletRB.AddForce(direction.normalized * BulletSpeed, ForceMode.VelocityChange);

            Destroy(bullet, 10f);
        }
        else
        {
            // On a miss, hit holds no point, so one is set maxBulletDistance along the camera's
            // forward.
            hit.point = CameraModel.transform.position + CameraModel.transform.forward * maxBulletDistance;
            GameObject bullet = Instantiate(bulletPrefab);

            bullet.transform.SetPositionAndRotation(ShotgunTip.transform.position, ShotgunTip.transform.rotation);
            bullets.Add(bullet);

            Rigidbody bulletRB = bullet.GetComponent<Rigidbody>();

            bulletRB.useGravity = false;
            bulletRB.velocity = Vector3.zero;           
            bulletRB.angularVelocity = Vector3.zero;

            Vector3 direction = hit.point - ShotgunTip.transform.position;

            bulletRB.AddForce(direction.normalized * BulletSpeed, ForceMode.VelocityChange);

            Destroy(bullet, 10f);
        }
    }

    void ProjectileShotgun()
    {
        for (int i = 0; i < bullets.Count; i++)
        {
            GameObject projectile = bullets[i];

            // Bullets already removed by the 10-second timer compare equal to null here.
            if (projectile == null)
            {
                bullets.RemoveAt(i);
                // Stepping back keeps the element that shifted into slot i from being skipped.
                i--;
                continue;
            }

            if (Vector3.Distance(projectile.transform.position, ShotgunTip.transform.position) >= maxBulletDistance)
            {
                Destroy(projectile);
                bullets.RemoveAt(i);
                i--;
            }
        }
    }


    IEnumerator reload()
    {
        Quaternion initialRotation = ShotgunModel.transform.localRotation;
        float elapsedTime = 0;

        while (elapsedTime < rotationDuration)
        {
            float rotationStep = rotationSpeed * Time.deltaTime;

            ShotgunModel.transform.Rotate(Vector3.right, rotationStep);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // Restores the exact starting pose, since per-frame steps rarely total a whole turn.
        ShotgunModel.transform.localRotation = initialRotation;

        StopCoroutine(reload());

        canShoot = true;
    }

}
