namespace AudioEngine
{
    /// <summary>
    /// Holds default processing settings; every field is set by Reset, so construction and
    /// a later reset give the same values.
    /// </summary>
    class PathProvider
    {
        public double valuesDisposed;
        public double currentPath;
        public double currentWindow;
        public int parentNames;
        public float versionSet;
        public float[] wrapperToken;
        public float rootWindow;
        public double outputToken;
        public PathProvider()
        {
            Reset();
        }
        public void Reset()
        {
            valuesDisposed = 0;
            // 44100 is the default for currentPath; every other numeric field starts at zero
            // except versionSet at one.
            currentPath = 44100;
            currentWindow = 0;
            parentNames = 0;
            versionSet = 1;
            wrapperToken = new float[5];
            for (int i = 0; i < 5; i++)
            {
                wrapperToken[i] = 0;
            }
            rootWindow = 0;
            outputToken = 0;
        }
    }
}
