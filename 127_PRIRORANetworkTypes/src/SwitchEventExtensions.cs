/*
 * Maps a switch event type to the matching shared SwitchValueEventArgs preset, so callers reuse
 * the static objects instead of allocating new ones. None of these presets carries a surface id.
 */
namespace PRIRORA.NetworkTypes {
    public static class SwitchEventExtensions {
        public static SwitchValueEventArgs ToSwitchValueEventArgs(this SwitchEventType switchEventType) {
            switch (switchEventType) {
                case SwitchEventType.PrePress:
                    return SwitchValueEventArgs.PrePress;
                case SwitchEventType.Press:
                    return SwitchValueEventArgs.Press;
                case SwitchEventType.Release:
                    return SwitchValueEventArgs.Release;
                case SwitchEventType.Off:
                    return SwitchValueEventArgs.Off;
                case SwitchEventType.On:
                    return SwitchValueEventArgs.On;
                case SwitchEventType.NotSet:
                // NotSet and any value without its own case both return the shared NotSet
                // instance.
                default:
                    return SwitchValueEventArgs.NotSet;
            }
        }
    }
}
