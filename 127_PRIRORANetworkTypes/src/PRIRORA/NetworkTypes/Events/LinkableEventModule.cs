namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// One entry of the list of event modules that a cue action can be linked to (015's EventActionViewModel builds
    /// it, 014's EventActionView picks from it): the event and its module, the cue the module is linked to (0 for
    /// none) with its scene name and number, and the module's place in its event. -1 ids stand for "None".
    /// </summary>
    public class LinkableEventModule
    {
        public LinkableEventModule(int eventUniqueId, int eventModuleUniqueId, int cueUniqueId, string eventName, int eventModuleIndex, string sceneName, string cueNumber)
        {
            EventUniqueId = eventUniqueId;
            EventModuleUniqueId = eventModuleUniqueId;
            CueUniqueId = cueUniqueId;
            EventName = eventName;
            EventModuleIndex = eventModuleIndex;
            SceneName = sceneName;
            CueNumber = cueNumber;
        }

        public int EventUniqueId { get; }
        public int EventModuleUniqueId { get; }
        public int CueUniqueId { get; }
        public string EventName { get; }
        public int EventModuleIndex { get; }
        public string SceneName { get; }
        public string CueNumber { get; }
    }
}
