namespace Data
{
    /// <summary>
    /// Server synchronization of activities and shots. The server has no requests for them, so
    /// nothing is ever queued and a reset (on a change of user) has nothing to drop.
    /// </summary>
    public static class SynchronizationManager
    {
        public static void Reset()
        {
        }
    }
}
