using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The animal's reach. It keeps the objects inside its trigger; an object that enters is offered to
/// every item checker, and an object that leaves is unchecked by all.
/// </summary>
public class PlayerTriggerCollider : MonoBehaviour
{
    public List<Ability> itemCheckers = new List<Ability>();
    public List<GameObject> collidedObjects = new List<GameObject>();

    void OnTriggerEnter(Collider other)
    {
        GameObject item = other.gameObject;
        collidedObjects.Add(item);
        foreach (var checker in itemCheckers.ToArray())
            checker.CheckItem(item);
    }

    void OnTriggerExit(Collider other)
    {
        GameObject item = other.gameObject;
        collidedObjects.Remove(item);
        foreach (var checker in itemCheckers.ToArray())
            checker.UncheckItem(item);
    }
}
