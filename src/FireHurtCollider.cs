using UnityEngine;

[RequireComponent (typeof(BoxCollider))]
public class FireHurtCollider : MonoBehaviour
{
    private BoxCollider _collider;

    public void Start()
    {
        FindCollider();
    }
    public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            Messenger.Broadcast("KILLED_BY_FIRE");
        }
    }

    public void SetActive(bool active)
    {
        FindCollider(); //Make sure this is cached.
        _collider.enabled = active; //Disable the collider instead of destroying it.

        gameObject.SetActiveRecursively(active); //Also disable the debug-mesh if present
    }

    private void FindCollider()
    {
        if (_collider != null)
        {
            return;
        }

        _collider = GetComponent<BoxCollider>();
        if (_collider == null)
        {
            Debug.LogError("FireHurtCollider failed to find it's BoxCollider !");
        }
    }
}
