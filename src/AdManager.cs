/*
 * Declares an empty class whose Start and Update methods do nothing.
 */
using UnityEngine;

public class AdManager {
    void Start()
    {
    }

    void Update()
    {
    }
}
