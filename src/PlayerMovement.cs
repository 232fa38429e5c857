using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    public CharacterController controller;
    public Transform groundCheck;
    public float speed = 12f;
    public float gravity = -9.81f;
    public float jumpHeight = 3f;
    public float groundDistance = 0.4f;
    public LayerMask groundMask;
    private Vector3 velocity;
    private GrapplingGun gg;

    private bool isGrounded;

    public Transform playerBody;
    public Camera CameraModel;
    private float mouseSensitivity = 400f;
    private float xRotation = 0f;
    
    public GameObject PausePanel;
    public UnityEngine.UI.Slider sensitivitySlider;
    public TMPro.TMP_Text txtMouseS;
    private bool menuOpen = false;
    
    public void addVelocity(Vector3 vec3)
    {
    	velocity += vec3;
    }

    private void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        sensitivitySlider.value = PlayerPrefs.GetFloat("Mouse Sensitivity");
        gg = GetComponent<GrapplingGun>();
    }

    // Update is called once per frame
    private void Update()
    {
    	setSensitivity();
    	
    	// Setting the game state option open if ESC is pressed
    	if (Input.GetKeyDown(KeyCode.Escape) && menuOpen == false)
    	{
    		openPauseMenu();
    	}
    	else if(Input.GetKeyDown(KeyCode.Escape) && menuOpen == true)
    	{
    		closePauseMenu();
    	}
    	
    	// ESC is not pressed and the game state is set to running so take input
    	if(menuOpen == false)
    	{
    		CameraMovement();
    	
    		// Pull funciton being used
    		if(Input.GetKey(KeyCode.E) && gg.Grappling() && !gg.fakeGrappling())
    		{
    			ResetGravity();
    			gg.pullAnimation();
    		}
    	
    		TransformMovement();
    	}    	
    }
    
    private void TransformMovement()
    {
        isGrounded = Physics.CheckSphere(groundCheck.position, groundDistance, groundMask);

        if (isGrounded && velocity.y < 0)
        {
            velocity.y = -2;
        }

        float x = Input.GetAxis("Horizontal");
        float z = Input.GetAxis("Vertical");

        // Getting current orientation which inverts speed at 180 degrees
        Vector3 move = transform.right * x + transform.forward * z;

        controller.Move(move * speed * Time.deltaTime);

        if (Input.GetButtonDown("Jump") && isGrounded)
        {
            velocity.y = Mathf.Sqrt(jumpHeight * -2f * gravity);
        }

        // Gravity downward force
        velocity.y += gravity * Time.deltaTime;
            
        controller.Move(velocity * Time.deltaTime);
        
        // Realism turn down speed
        if(velocity.magnitude >= 0)
        {
        	float drag = 3f;
        	velocity.x -= drag * Time.deltaTime * velocity.x;
        	velocity.z -= drag * Time.deltaTime * velocity.z;
        }
    }
    
    private void CameraMovement()
    {
        // Receiving input form mouse cursor
        float mouseX = Input.GetAxis("Mouse X") * mouseSensitivity * Time.deltaTime;
        float mouseY = Input.GetAxis("Mouse Y") * mouseSensitivity * Time.deltaTime;

        // Rotations values tracker
        xRotation -= mouseY;
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);

        // Viewing direction changes with mouse forward, backward, left, right rotation axis
        CameraModel.transform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
        playerBody.transform.Rotate(Vector3.up * mouseX);
    }
    
    // Zero's out the gravity
    public void ResetGravity()
    {
    	velocity.y = 0;
    }
    
    // Opens the pause menu
    public void openPauseMenu()
    {
    	PausePanel.SetActive(true);
    	menuOpen = true;
    	Cursor.lockState = CursorLockMode.None;
    	gameObject.GetComponent<PauseMenuScripts>().CalculateDestroyed();
    }
    
    // Closes the pause menu (does not work if the settings panel is up)
    public void closePauseMenu()
    {
    	if(!GameObject.Find("SettingsCanvas(Clone)"))
    	{
    		PausePanel.SetActive(false);
    		menuOpen = false;
    		Cursor.lockState = CursorLockMode.Locked;
    	}
    }
    
    // Sets the mouse sensitivity of the game, playerpref is the save data bin, float type data
    // Has to be linked to a slider in the prefab
    public void setSensitivity()
    {
    	mouseSensitivity = sensitivitySlider.value;
    	txtMouseS.text = sensitivitySlider.value.ToString();
    	PlayerPrefs.SetFloat("Mouse Sensitivity", sensitivitySlider.value);
    }
    
    // Accessor of menuOpen
    public bool getMenuBool()
    {
    	return menuOpen;
    }
}
