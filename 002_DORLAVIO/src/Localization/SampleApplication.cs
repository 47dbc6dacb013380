namespace DORLAVIO.Localization
{
    /// <summary>
    /// The application that uses the framework: its resources (Languages, Skin …) lie beside its
    /// executable.
    /// </summary>
    static class SampleApplication
    {
        public static string ResourcesPath
        {
            get { return ModuleInfo.ApplicationDirectory; }
        }
    }
}
