using UnityEngine;

// An item that a Manager holds.
public class ManagedItem : MonoBehaviour
{
}
