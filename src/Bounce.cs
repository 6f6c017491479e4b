/*
 * Moves the object around its starting local position with smooth Perlin noise, using one noise
 * track per axis.
 */
using UnityEngine;

public class Bounce : MonoBehaviour
{
    public Vector3 bounceMagnitude = Vector3.one;
    public Vector3 bounceSpeed = Vector3.one;
    
    private Vector3 startLocalPosition;
    private Vector3 timeOffset;
    
    protected void Start()
    {
        this.startLocalPosition = transform.localPosition;
        
        // A random offset per instance keeps several bouncing objects from moving in step.
        this.timeOffset = new Vector3(Random.value, Random.value, Random.value);
    }
    
    protected void Update()
    {
        // Perlin values lie mostly in 0..1 and are remapped to -1..1, then scaled: a noise value
        // of 0.75 gives an offset of 0.5 times the magnitude.
        var newX = (Mathf.PerlinNoise(Time.time * this.bounceSpeed.x + this.timeOffset.x, this.timeOffset.x) * 2 - 1) *
                   this.bounceMagnitude.x;
        var newY = (Mathf.PerlinNoise(Time.time * this.bounceSpeed.y + this.timeOffset.y, this.timeOffset.y) * 2 - 1) *
                   this.bounceMagnitude.y;
        var newZ = (Mathf.PerlinNoise(Time.time * this.bounceSpeed.z + this.timeOffset.z, this.timeOffset.z) * 2 - 1) *
                   this.bounceMagnitude.z;

        var newLocalPositionOffset = new Vector3(newX, newY, newZ);
        
        this.transform.localPosition = this.startLocalPosition + newLocalPositionOffset;
    }
}
