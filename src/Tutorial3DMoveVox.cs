/*
 * Attaches a Tutorial3DMoveVoxCube to each VoxCubeItem under this object, then resets this
 * object's scale and the TutorialWindow's scale to one.
 */
using UnityEngine;

public class Tutorial3DMoveVox : MonoBehaviour
{
    void Start()
    {
        VoxCubeItem[] cubes = transform.GetComponentsInChildren<VoxCubeItem>();
        foreach (var cube in cubes)
        {
            cube.gameObject.AddComponent<Tutorial3DMoveVoxCube>();
        }

        transform.localScale = Vector3.one;
        FindObjectOfType<TutorialWindow>().transform.localScale = Vector3.one;
    }
}
