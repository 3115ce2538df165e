using UnityEngine;

// A bitmap font imported from an .fnt file.
public class ImportFNT : MonoBehaviour
{
}
