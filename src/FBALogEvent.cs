/*
 * Serializable records for a named log event carrying an ordered list of type/value string pairs;
 * CreateLogEvent sets the name and AddParams appends pairs.
 */
using System.Collections.Generic;

[System.Serializable]
public class FBALogEventParams
{
    public string type;
    public string value;
}

[System.Serializable]
public class FBALogEvent
{
    public string EventType;
    public List<FBALogEventParams> Params;

    public FBALogEvent()
    {
        // Created here so AddParams never meets a null list.
        Params = new List<FBALogEventParams>();
    }

    public static FBALogEvent CreateLogEvent(string Type)
    {
        return new FBALogEvent()
        {
            EventType = Type
        };
    }

    public void AddParams(string Type, string Value)
    {
        Params.Add(new FBALogEventParams()
        {
            type = Type,
            value = Value
        });
    }
}
