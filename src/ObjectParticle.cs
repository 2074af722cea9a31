/*
 * Spawns the particle prefab at the point of a Player-tagged collider's bounds nearest this
 * object, both when it enters this trigger and when it leaves.
 */
using UnityEngine;
public class ObjectParticle:MonoBehaviour
{
   [SerializeField] private GameObject particle;

   private void OnTriggerEnter2D(Collider2D other)
   {
      if (other.gameObject.tag == "Player")
      {
         Instantiate(particle,other.bounds.ClosestPoint(transform.position), Quaternion.identity);
      }
   }
   
   private void OnTriggerExit2D(Collider2D other)
   {
      if (other.gameObject.tag == "Player")
      {
         Instantiate(particle,other.bounds.ClosestPoint(transform.position), Quaternion.identity);
      }
   }
}
