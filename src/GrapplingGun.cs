/*
 * Handles the right-click grapple. A raycast from the camera sets the hook point, and a quarter
 * second later isGrappling turns on. A real hook pulls the CharacterController toward that point
 * every frame until it is within 1 unit, or until Space launches the player through
 * PlayerMovement. A miss makes a fake grapple aimed 100 units ahead that never pulls and switches
 * off after 0.55 s. The getters let the rope renderer draw either kind.
 */
using UnityEngine;

public class GrapplingGun : MonoBehaviour
{
    public CharacterController controller;
    public Camera CameraModel;
    private PlayerMovement pm;
    public GameObject grappleTip;
    public GameObject grapplePuller;
    public LayerMask grappableLayers;

    private float maxHookDistance = 100;
    private bool isGrappling = false;
    private Vector3 hookPosition;

    private Vector3 velocityMomentum;
    private bool fakeGrapple = false;


    private void Start()
    {
        pm = GetComponent<PlayerMovement>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(1))
        {
            grappleStart();
        }

        if (isGrappling)
        {
            grappleHandler();
        }
    }

    //MOUSE RIGHT
    private void grappleStart()
    {
        if (Physics.Raycast(CameraModel.transform.position, CameraModel.transform.forward, out RaycastHit hit, maxHookDistance, grappableLayers))
        {
            hookPosition = hit.point;
            Invoke("grappleBoolChanger", .25f);
            fakeGrapple = false;
            // A real hit cancels a pending stop left by an earlier miss, so that stop can't cut
            // this grapple short.
            CancelInvoke("stopFakeGrapple");
        }else
        {
            hookPosition = CameraModel.transform.position + CameraModel.transform.forward * maxHookDistance;
            Invoke("grappleBoolChanger", .25f);
            fakeGrapple = true;
            Invoke("stopFakeGrapple", .55f);
        }
    }
    private void grappleBoolChanger()
    {
        isGrappling = true;
    }

    private void grappleHandler()
    {
        if (fakeGrapple) return;

        Vector3 grappleHook = (hookPosition - transform.position).normalized;
        float minDistance = 10f;
        float maxDistance = 40f;
        
        // Pull speed is twice the distance, with the distance clamped to 10..40. For example, 25
        // units away moves 50 units/s, and 5 units away moves 20 units/s.
        float currentGrappleDistance = Mathf.Clamp(Vector3.Distance(transform.position, hookPosition), minDistance, maxDistance);

        float movingSpeed = 2f;
        controller.Move(grappleHook * currentGrappleDistance * movingSpeed * Time.deltaTime);

        float minimumStopDistance = 1f;
        if (Vector3.Distance(transform.position, hookPosition) < minimumStopDistance)
        {
            isGrappling = false;
            pm.ResetGravity();
        }

        //For Grapple Boost
        if (Input.GetKeyDown(KeyCode.Space))
        {
            pm.ResetGravity();
            float maxForce = 5f;
            float maxForwardBoost = 10f;
            // The boost is 5 times the clamped distance along the hook direction, and the vertical
            // part is replaced by +10 or -10 to match its sign. For example, at distance 20 and
            // aiming upward, the horizontal speed is at most 100 and y is 10.
            velocityMomentum = maxForce * currentGrappleDistance * grappleHook;

            //check whether to aid forward or backwards
            if (velocityMomentum.y > 0)
            {
                velocityMomentum.y = maxForwardBoost;
            }
            else
            {
                velocityMomentum.y = maxForwardBoost*-1;
            }
            
            pm.addVelocity(velocityMomentum);
            isGrappling = false;
        }
    }

    private void stopFakeGrapple()
    {
        isGrappling = false;
    }

    public Vector3 getHookPos()
    {
        return hookPosition;
    }

    public bool Grappling()
    {
        return isGrappling;
    }

    public bool fakeGrappling()
    {
        return fakeGrapple;
    }

    public void pullAnimation()
    {
        float pullSpeed = 680 * Time.deltaTime;
        grapplePuller.transform.Rotate(Vector3.up, pullSpeed);
    }
}
