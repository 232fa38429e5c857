/*
 * When something hits an object whose root is tagged Destructible, every collider on
 * explosionLayers within blastRadius of the first contact point that has no Rigidbody is made
 * visible and given one. Each such piece is launched along the main camera's forward direction and
 * gets an explosion impulse from the hit point. The number of pieces converted is then added to
 * the PlayerInfo object's session count, if that object exists.
 */
using UnityEngine;

public class CollisionScript : MonoBehaviour
{
    public LayerMask explosionLayers;
    public float blastRadius = 0.7f;
    public float blastVelocity = 5;
    private float explosionPower = 150f;

    private Collider[] hitColliders;

    private void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.transform.root.CompareTag("Destructible"))
        {
            Physify(col.contacts[0].point);
        }
    }

    //Add explosion effect
    private void Physify(Vector3 explosionPoint)
    {
        hitColliders = Physics.OverlapSphere(explosionPoint, blastRadius, explosionLayers);
        int PlayerBlockDestruction = 0;

        foreach (Collider hit in hitColliders)
        {
            // Only colliders without a Rigidbody are converted and counted, so a repeat hit on the
            // same area doesn't count the same piece twice.
            if (hit.GetComponent<Rigidbody>() == null)
            {
                hit.GetComponent<MeshRenderer>().enabled = true;
                hit.gameObject.AddComponent<Rigidbody>();
                Rigidbody rb = hit.GetComponent<Rigidbody>();
                rb.mass = 300;
                rb.isKinematic = false;
                rb.velocity = Camera.main.transform.forward * blastVelocity;
                rb.AddExplosionForce(explosionPower, explosionPoint, blastRadius, 1.0f, ForceMode.Impulse);
                rb.mass = 1;
                PlayerBlockDestruction++;
            }
        }

        if (GameObject.Find("PlayerInfo"))
        {
            GameObject.Find("PlayerInfo").GetComponent<PlayerInfoScript>().setCSBD(PlayerBlockDestruction);
        }
    }
}
