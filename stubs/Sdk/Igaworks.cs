// Stand-in for the IGAWorks analytics SDK (IgaworksManager): retention and first-time events, which show nothing on a device.
public static class IgaworksManager
{
    public static void Retention(string activityName, string subActivityName) { }
    public static void FirstTimeExperience(string activityName, string subActivityName) { }
}
