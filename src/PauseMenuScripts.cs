using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PauseMenuScripts : MonoBehaviour
{
    public Camera Camera;
    public GameObject PauseMenuPanel;
    public GameObject SettingsPrefab;
    public GameObject EnvironmentFolder;
    public Slider fovSlider;
    public TMP_Text txtFov;
    
    private bool settingsOpen = false;
    public TMP_Text txtMapPercentage;
    private bool mapClearPointGiven = false;
    
    private int total;
    private float destroyedOld;
    
    private void Awake()
    {
    	// Seeting up boulder cleanup per map
    	foreach(Transform child in EnvironmentFolder.transform)
        {
        	total += 1;
        }
    }
    	
    private void Start()
    {
    	// Getting fov value from playerprefs
    	fovSlider.value = PlayerPrefs.GetFloat("FOV");
    }
    
    // Resets all Menu values if player destroys the prefab
    private void Update()
    {
    	if(settingsOpen == true && !GameObject.Find("SettingsCanvas(Clone)"))
        {
        	settingsOpen = false;
        	PauseMenuPanel.SetActive(true);
        }
    }
    
    // Opens Up settings, sets pause panel inactive black background
    public void openSettings()
    {
    	PauseMenuPanel.SetActive(false);
        Instantiate(SettingsPrefab, Camera.transform);
        settingsOpen = true;
    }
    
    // Reloads the map Environment
    public void reloadScene()
    {
    	string sceneName = SceneManager.GetActiveScene().name;
    	
    	if(sceneName != "LobbyScene")
    	{
    		SceneManager.LoadScene(sceneName);
    		mapClearPointGiven = true;
    	}
    }
    
    // Clears all broken boulders by deleting them on the map
    public void clearBroken()
    {
    	foreach(Transform child in EnvironmentFolder.transform)
        {
       		if(child.gameObject.GetComponent<Rigidbody>())
			{
            	Destroy(child.gameObject);
            	destroyedOld += 1;
			}
       	}
    }
    
    // Calculates map completion percentage
    public void CalculateDestroyed()
    {
    	int aliveBoulders = 0;
    	float removedBoulders = 0;
    
    	// Checks how many boulders are missing from map (broken)
    	foreach(Transform child in EnvironmentFolder.transform)
        {
        	aliveBoulders += 1;
        
        	// Checks if an obj has rigidbody = not whole
       		if(child.gameObject.GetComponent<Rigidbody>())
			{
            	removedBoulders += 1;
			}
       	}
       	
       	// Formulat to get decimal percentage done
       	txtMapPercentage.text = "Map Destroyed: " + (((removedBoulders + destroyedOld) / total) * 100).ToString("F" + 2) + "/100%";
       	
       	// Given Point for clearing the map to the leaderboard
       	if(aliveBoulders == 0 && mapClearPointGiven == false && GameObject.Find("PlayerInfo"))
       	{
       		mapClearPointGiven = true;
       		GameObject.Find("PlayerInfo").GetComponent<PlayerInfoScript>().AddMapClearPoint();
       	}
    }
    
    // Changes the FPS of the scene obj to what the slider is and saves float data for the slider
    public void changeFOV()
    {
    	Camera.fieldOfView = fovSlider.value;
    	txtFov.text = fovSlider.value.ToString();
    	PlayerPrefs.SetFloat("FOV", fovSlider.value);
    }
    
    // When back to menu button is pressed, quits the gmae
    public void exitGame()
    {
        Application.Quit();
    }
}
