/// <summary>
/// The build number that the assembly version of the program carries (FrontPanelApp.cs); the build wrote this class.
/// It is the number the other parts of this tree are versioned with (3.2.8.50849).
/// </summary>
internal static class BuildNumber
{
    public const string BUILD_NUMBER = "50849";
}
