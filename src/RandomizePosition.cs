/*
 * On Awake, moves the object to random integer local X and Z from -20 to 19, with Y at zero.
 */
using UnityEngine;

public class RandomizePosition : MonoBehaviour {
    public void Awake()
    {
        transform.localPosition = new Vector3(Random.Range(-20, 20), 0, Random.Range(-20, 20));
    }
}
