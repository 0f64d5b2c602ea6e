// Stand-in for the Google Analytics v4 plug-in's tracker component (an online service): nothing is
// sent; the hits it is handed are kept, in order.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public readonly List<string> Hits = new List<string>();

    public void StartSession() => Hits.Add("session");

    public void LogScreen(string title) => Hits.Add("screen " + title);

    public void LogEvent(string category, string action, string label, long value) => Hits.Add($"event {category} {action} {label} {value}");

    public void LogException(string description, bool isFatal) => Hits.Add($"exception {description} {isFatal}");

    public void LogTiming(string category, long interval, string name, string label) => Hits.Add($"timing {category} {interval} {name} {label}");
}
