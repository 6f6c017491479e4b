/*
 * Turns the object every frame, in the editor as well, to face the assigned target.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LookAt : MonoBehaviour
{
    public Transform lookAt;
    
    protected void Update()
    {
        if (this.lookAt != null)
        {
            transform.LookAt(this.lookAt);
        }
    }
}
