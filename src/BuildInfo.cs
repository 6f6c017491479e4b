/*
 * Shows the build time, worked out from the assembly version number, together with gameVersion in
 * the attached Text.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class BuildInfo : MonoBehaviour
{
    public string gameVersion;
    protected void Awake()
    {
        Assembly currentAssembly = Assembly.GetExecutingAssembly();
        var version = currentAssembly.GetName().Version;
        var epoch = new System.DateTime(2000, 1, 1, 0, 0, 0);
        // The Build field counts days and Revision counts two-second steps from the epoch, so a
        // Revision of 100 adds 200 seconds.
        var buildTimeSpan = new System.TimeSpan(version.Build, 0, 0, version.Revision * 2);
        var buildTime = epoch.Add(buildTimeSpan);
        GetComponent<Text>().text = buildTime.ToString("HH:mm:ss on dd MMMM yyyy") +
                                    " (version " + gameVersion + ")";
    }
}
