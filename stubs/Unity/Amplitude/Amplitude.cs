// Stand-in for the Amplitude analytics SDK: nothing is sent; init and each event are logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Amplitude
{
    static Amplitude instance;

    public static Amplitude Instance => instance ?? (instance = new Amplitude());

    /// <summary>The SDK's own verbose switch; kept, has no effect here.</summary>
    public bool logging { get; set; }

    public void init(string apiKey) { Debug.Log("Amplitude: init"); }

    public void logEvent(string eventType, IDictionary<string, object> eventProperties)
    {
        var properties = eventProperties == null ? "" : string.Join(", ", eventProperties.Select(p => p.Key + "=" + p.Value));
        Debug.Log("Amplitude: event " + eventType + " {" + properties + "}");
    }
}
