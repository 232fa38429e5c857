/*
 * Simulates a one-dimensional damped spring that callers configure through the setters, advance
 * with Update and read through Value.
 */
using UnityEngine;

public class Spring
{
    private float strength;
    private float damper;
    private float target;
    private float velocity;
    private float value;

    public void Update(float deltaTime)
    {
        float direction = target - value >= 0 ? 1 : -1;
        float force = Mathf.Abs(target - value) * strength;
        // Explicit Euler step; e.g. target 1, value 0, strength 10, damper 0, deltaTime 0.1 gives
        // velocity 1 and then value 0.1.
        velocity += (force * direction - velocity * damper) * deltaTime;
        value += velocity * deltaTime;
    }

    public void Reset()
    {
        velocity = 0;
        value = 0;
    }

    public void SetValue(float value) { this.value = value; }
    public void SetTarget(float target) { this.target = target; }
    public void SetDamper(float damper) { this.damper = damper; }
    public void SetStrength(float strength) { this.strength = strength; }
    public void SetVelocity(float velocity) { this.velocity = velocity; }

    public float Value { get { return value; } }
}
