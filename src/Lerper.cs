/*
 * Moves the object from where it stands when LerpTo is called to the target's pose over the given
 * duration, then snaps into place and plays "Tap_High" once.
 */
using UnityEngine;

public class Lerper : MonoBehaviour
{
    private SoundSystem _sounds;
    public SoundSystem sounds
    {
        get
        {
            if (_sounds == null)
            {
                _sounds = Hierarchy.GetComponentWithTag<SoundSystem>();
            }
    
            return _sounds;
        }
    }
    
    private Transform _to;
    private Vector3 _fromPosition;
    private Quaternion _fromRotation;
    private Timer _timer;
    
    /// <summary>
    /// The start pose is saved now, but the target is read every frame, so a moving target is
    /// followed.
    /// </summary>
    public void LerpTo(Transform to, float duration)
    {
        this._timer = new Timer(duration);
        this._fromPosition = transform.position;
        this._fromRotation = transform.rotation;
        this._to = to;
    }

    protected void Update()
    {
        if (_to != null)
        {
            // While the timer runs, position and rotation follow its progress, from 0 at the start
            // pose towards 1 at the target.
            if (this._timer)
            {
                transform.position = Vector3.Lerp(this._fromPosition, this._to.position, this._timer.progress);
                transform.rotation = Quaternion.Lerp(this._fromRotation, this._to.rotation, this._timer.progress);
            }
            else
            {
                transform.position = this._to.position;
                transform.rotation = this._to.rotation;
                sounds.Play("Tap_High");
                // Clearing the target stops further updates, so the arrival sound plays only once.
                this._to = null;
            }
        }
    }
}
