/*
 * Spins its object about an axis by advancing a target rotation each frame and easing the real
 * rotation toward it.
 */
using UnityEngine;

public class RotateOverTime : MonoBehaviour
{
    [SerializeField] private Vector3 rotationAxis = Vector3.up;
    [SerializeField] private float rotationSpeed = 30f;
    [SerializeField] private float smoothness = 5f;

    private Quaternion targetRotation;

    void Start()
    {
        targetRotation = transform.rotation;
    }

    void Update()
    {
        targetRotation *= Quaternion.Euler(rotationAxis * rotationSpeed * Time.deltaTime);
        // At smoothness 5 and 60 fps, each frame closes about 8% of the remaining gap.
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * smoothness);
    }
}
