using UnityEngine;

public static class Hierarchy
{
    /// <summary>
    /// Finds a system by its tag, which is its type name ("Book", "MusicSystem", ...): the T on the
    /// active GameObject so tagged, or null when there is none.
    /// </summary>
    public static T GetComponentWithTag<T>() where T : Component
    {
        var gameObject = GameObject.FindWithTag(typeof(T).Name);
        return gameObject == null ? null : gameObject.GetComponent<T>();
    }
}
