/*
 * Each LateUpdate, draws the grapple rope as quality+1 LineRenderer points from the gun tip to a
 * point that eases toward the hook. A sine wave is added along the rope, scaled by a Spring value
 * and by affectCurve. When GrapplingGun reports no grapple the line is cleared and the spring
 * reset, so each new grapple starts the wave again from velocity.
 */
using UnityEngine;

public class GrapplingRope : MonoBehaviour
{
    public LineRenderer lr;
    public GrapplingGun grapplingGun;
    public int quality;
    public float damper;
    public float strength;
    public float velocity;
    public float waveCount;
    public float waveHeight;
    public AnimationCurve affectCurve;
    Spring spring;
    private Vector3 currentGrapplePosition;

    private void Awake()
    {
        spring = new Spring();
        spring.SetTarget(0);
    }

    private void LateUpdate()
    {
        DrawRope();
    }
   

    public void DrawRope()
    {
        //If not grappling, don't draw rope
        if (!grapplingGun.Grappling())
        {
            currentGrapplePosition = grapplingGun.grappleTip.transform.position;

            spring.Reset();
            if (lr.positionCount > 0)
            {
                lr.positionCount = 0;
            }
            return;
        }

        if (lr.positionCount == 0)
        {
            spring.SetVelocity(velocity);
            lr.positionCount = quality + 1;
        }

        spring.SetDamper(damper);
        spring.SetStrength(strength);
        spring.Update(Time.deltaTime);

        var grapplePoint = grapplingGun.getHookPos();
        var gunTipPosition = grapplingGun.grappleTip.transform.position;
        var up = Quaternion.LookRotation((grapplePoint - gunTipPosition).normalized) * Vector3.up;

        // Covers 12*deltaTime of the remaining gap each frame, so the rope end reaches out instead
        // of jumping to the hook.
        currentGrapplePosition = Vector3.Lerp(currentGrapplePosition, grapplePoint, Time.deltaTime * 12f);

        for (var i = 0; i < quality; i++)
        {
            var delta = i / (float)quality;
            // The wave is zero at the tip, where delta is 0; the last point is set separately
            // below.
            var offset = up * waveHeight * Mathf.Sin(delta * waveCount * Mathf.PI) * spring.Value * affectCurve.Evaluate(delta);

            lr.SetPosition(i, Vector3.Lerp(gunTipPosition, currentGrapplePosition, delta) + offset);
        }

        lr.SetPosition(quality, currentGrapplePosition);
    }
}
