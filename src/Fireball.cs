using UnityEngine;

public class Fireball : MonoBehaviour
{
    public Camera CameraModel;
    public int FireballSpeed = 35;
    
    public GameObject PlayerHand;
    private PlayerWeapons pw;
    public GameObject FireBall;
    
    private void Awake()
    {
        pw = GetComponent<PlayerWeapons>();
    }

    private void Update()
    {
    	// Fires iff the weapon is activated and pressed Left Mouse Button
        if (pw.getCurrentWeapon() == "Fireball" && Input.GetMouseButtonDown(0))
        {
            ShootFireBall();
        }
    }

    public void ShootFireBall()
    {
    	// Instantiating the fireball 
        GameObject bullet = Instantiate(FireBall, PlayerHand.transform.position, Quaternion.identity);
        
        // Setting the "flow" of the projectile
        bullet.GetComponent<Rigidbody>().velocity = CameraModel.transform.forward * FireballSpeed;
        
        // Destroys fireball 10 seconds after trigger press to save up memory
        Destroy(bullet, 10);
    }
}
