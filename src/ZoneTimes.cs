/// <summary>
/// Holds two serialized floats, moveZonetime and zoneSpeed, set in the Inspector.
/// </summary>
[System.Serializable]
public class ZoneTimes
{
    public float moveZonetime;
    public float zoneSpeed;
}
