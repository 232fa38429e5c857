/*
 * Tracks the selected weapon, switched with number keys 1 to 3, shows only the matching weapon
 * object and dims the icons of the others to alpha 0.6. Other scripts such as Fireball and RPG
 * read the selection through getCurrentWeapon and fire only when it equals their own name.
 */
using System.Collections;
using UnityEngine;

public class PlayerWeapons : MonoBehaviour
{
	public GameObject pauseMenu;
    public UnityEngine.UI.RawImage rimgFireball;
    public UnityEngine.UI.RawImage rimgShotgun;
    public UnityEngine.UI.RawImage rimgRPG;
    public GameObject Fireball;
    public GameObject RPG;
    public GameObject Shotgun;
    private string currentWeapon = "Fireball";
    
    /// <summary>
    /// Filled once in Awake from the three inspector fields, so those must be assigned before the
    /// object wakes for refreshWeapon to find them.
    /// </summary>
    private ArrayList weapons = new ArrayList ();

    private void Awake()
    {
    	// Clean code - adding Fireball to weapons ArrayList
    	weapons.Add(Fireball);
    	weapons.Add(Shotgun);
    	weapons.Add(RPG);
    }
    
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            currentWeapon = "Fireball";
            refreshWeapon();
            rimgFireball.color = new Color(255, 255, 255, 255);
            rimgShotgun.color = new Color(255, 255, 255, 0.6f);
            rimgRPG.color = new Color(255, 255, 255, 0.6f);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            currentWeapon = "Shotgun";
            refreshWeapon();
            rimgFireball.color = new Color(255, 255, 255, 0.6f);
            rimgShotgun.color = new Color(255, 255, 255, 255);
            rimgRPG.color = new Color(255, 255, 255, 0.6f);
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            currentWeapon = "RPG";
            refreshWeapon();
            rimgFireball.color = new Color(255, 255, 255, 0.6f);
            rimgRPG.color = new Color(255, 255, 255, 255);
            rimgShotgun.color = new Color(255, 255, 255, 0.6f);
        }
    }
    
    public void refreshWeapon()
    {
    	foreach(GameObject weaponObj in weapons)
        {
        	// Matching is by GameObject name, so each weapon object must be named exactly
        	// Fireball, Shotgun or RPG to ever be shown.
        	if(weaponObj.name == currentWeapon)
        	{
        		weaponObj.SetActive(true);
        	}
        	else
        	{
        		weaponObj.SetActive(false);
        	}
        }
    }
    
    // Accessor of currentWeapon, used in Fireball, Shotgun, RPG scripts
    public string getCurrentWeapon()
    {
		// While the pause panel or a spawned settings canvas is up, the sentinel Nope matches no
		// weapon name, so no weapon fires.
		if(pauseMenu.activeSelf || GameObject.Find("SettingsCanvas(Clone)"))
    	{
    		return "Nope";
    	}
    	
    	return currentWeapon;
    }
}
