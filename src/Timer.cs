using UnityEngine;

/// <summary>
/// Counts a duration down on scaled game time from the moment it is made. It reads true while time
/// remains, and false once finished or when null; a duration of 0 or less is finished at once.
/// </summary>
public class Timer
{
    private readonly float startTime;
    private readonly float duration;

    public Timer(float duration)
    {
        this.startTime = Time.time;
        this.duration = duration;
    }

    /// <summary>
    /// The share of the duration gone by, 0 to 1.
    /// </summary>
    public float progress => this.duration <= 0f ? 1f : Mathf.Clamp01((Time.time - this.startTime) / this.duration);

    /// <summary>
    /// The seconds left, never below 0.
    /// </summary>
    public float remaining => Mathf.Max(0f, this.startTime + this.duration - Time.time);

    public static implicit operator bool(Timer timer)
    {
        return timer != null && timer.remaining > 0f;
    }
}
