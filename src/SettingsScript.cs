using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using TMPro;

public class SettingsScript : MonoBehaviour
{
    public GameObject SettingsPanelPrefab;
    public Button SettingsBackButton;
    public AudioMixer AudioMixer;
    public Slider VolumeSlider;
    
    public TMP_Dropdown ResolutionDropdown;
    public TMP_Dropdown RefreshRateDropdown;
    public TMP_Dropdown GraphicsDropdown;

    private void Update()
    {
    	// Menu can be closed with Escape key if the menu is present
    	if (Input.GetKeyDown(KeyCode.Escape))
        {
        	CloseMenu();
        }
    }
    
    private void Start()
    {	
    	// Setting up (if necessary) Resolution Dropdown data
    	ResolutionDropdown.ClearOptions();
        List<string> options = new List<string>();
        int currentResIndex = 0;

        foreach(Resolution res in Screen.resolutions)
        {
            options.Add(string.Format("{0} x {1} @ {2} Hz", res.width, res.height, res.refreshRate));
        }

        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            if (Screen.resolutions[i].width == Screen.width && Screen.resolutions[i].height == Screen.height)
            {
                currentResIndex = i;
            }
        }

        ResolutionDropdown.AddOptions(options);
        ResolutionDropdown.value = currentResIndex;
        ResolutionDropdown.RefreshShownValue();
        
        // Making Refresh Rate sticky
        int currentRefRateIndex = QualitySettings.vSyncCount;
        RefreshRateDropdown.value = currentRefRateIndex;
        RefreshRateDropdown.RefreshShownValue();
        
        // Making Graphics Quality sticky
        int currentGraphicsQuality = QualitySettings.GetQualityLevel();
        GraphicsDropdown.value = currentGraphicsQuality;
        GraphicsDropdown.RefreshShownValue();
        
        // Setting up PlayerPrefs and sliders for current variables
        SetPlayerPrefs();
    }
    
    // Setting up (if necessary) Playerprefs and sliders of changed input events
    private void SetPlayerPrefs()
    {
		// Refresh rate int
		QualitySettings.vSyncCount = PlayerPrefs.GetInt("vSyncCount", QualitySettings.vSyncCount);
		RefreshRateDropdown.value = PlayerPrefs.GetInt("vSyncCount", QualitySettings.vSyncCount);
		RefreshRateDropdown.RefreshShownValue();
		
		// Graphics quality int
		QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("QualityLevel", QualitySettings.GetQualityLevel()));
		GraphicsDropdown.value = PlayerPrefs.GetInt("QualityLevel", QualitySettings.GetQualityLevel());
		GraphicsDropdown.RefreshShownValue();
		
		// volume slider
		AudioMixer.SetFloat("volume", PlayerPrefs.GetFloat("MasterVolume"));
		VolumeSlider.value = PlayerPrefs.GetFloat("MasterVolume");
    }
    
    // Destroys the prefab, parameter doesn't really matter
    public void CloseMenu()
    {
    	Destroy(SettingsPanelPrefab);
    }
    
    // Sets the resolution based off dropdown text in sett up
    public void SetResolution(int resolutionIndex)
    {
        Resolution resolution = Screen.resolutions[resolutionIndex];
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen, resolution.refreshRate);
    }

    // This is for the volume mixer on damage and background music
    // Works with sounds
    public void SetVolume(float volume)
    {
        AudioMixer.SetFloat("volume", volume);
        PlayerPrefs.SetFloat("MasterVolume", volume);
        PlayerPrefs.Save();
    }

    // VSync wrapper function
    public void SetRefreshRate(int vSyncCount)
    {
        QualitySettings.vSyncCount = vSyncCount;
        PlayerPrefs.SetInt("vSyncCount", vSyncCount);
        PlayerPrefs.Save();
    }
    
    // Stites the quality the user plans
    public void SetQuality(int qualityIndex)
    {
        QualitySettings.SetQualityLevel(qualityIndex);
        PlayerPrefs.SetInt("QualityLevel", qualityIndex);
        PlayerPrefs.Save();
    }

    // Sets screen to full
    public void SetFullScreen(bool isFullScreen)
    {
        Screen.fullScreen = isFullScreen;
    }
}
